/*
 * Shows the ItemList of a passed VMGassennetzAnzeigen in the listViewTabelle list view, and also
 * sets that same object as the window's DataContext.
 */
using System.Windows;
using DatenBeispieleAnzeigen.ViewModels;

namespace DatenBeispieleAnzeigen.Windows
{
    public partial class WindowExpandedTableView : Window
    {
        private VMGassennetzAnzeigen tableDataManager;

        public WindowExpandedTableView(VMGassennetzAnzeigen _tableDataManager)
        {
            InitializeComponent();
            tableDataManager = _tableDataManager;
            this.DataContext = tableDataManager;
            listViewTabelle.ItemsSource = tableDataManager.ItemList;
        }
    }
}
