/*
 * Code-behind for a WPF page whose constructor only calls InitializeComponent to build the layout
 * declared in its XAML.
 */
using Gasse20.Calc;
using DatenBeispieleAnzeigen.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace DatenBeispieleAnzeigen.Pages
{
    public partial class PageVorverarbeitung : Page
    {
        #region Konstruktor / Ctr
        public PageVorverarbeitung()
        {
            InitializeComponent();
        }
        #endregion
    }
}
