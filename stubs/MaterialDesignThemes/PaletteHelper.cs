// Stand-in for MaterialDesignThemes.Wpf, which no registry serves here: only the palette
// switch that the program calls. It makes the windows' background dark or light through
// the application's system colour resources.
using System.Windows;
using System.Windows.Media;

namespace MaterialDesignThemes.Wpf
{
    public class PaletteHelper
    {
        public void SetLightDark(bool isDark)
        {
            ResourceDictionary resources = Application.Current.Resources;
            resources[SystemColors.WindowBrushKey] = isDark ? new SolidColorBrush(Color.FromRgb(0x30, 0x30, 0x30)) : Brushes.White;
            resources[SystemColors.ControlBrushKey] = isDark ? new SolidColorBrush(Color.FromRgb(0x42, 0x42, 0x42)) : SystemColors.ControlBrush;
            resources[SystemColors.WindowTextBrushKey] = isDark ? Brushes.White : Brushes.Black;
            resources[SystemColors.ControlTextBrushKey] = isDark ? Brushes.White : Brushes.Black;
        }
    }
}
