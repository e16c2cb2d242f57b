using System.Windows;

namespace DatenBeispieleAnzeigen
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
    }
}
