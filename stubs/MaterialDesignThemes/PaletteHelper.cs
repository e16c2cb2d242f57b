// Stand-in for MaterialDesignThemes.Wpf, which no registry serves here: only the palette
// switch that the program calls. It makes the windows' background dark or light through
// the application's system colour resources. In dark mode, implicit styles give black text
// to the controls whose default templates keep light backgrounds, and white text to the
// ComboBox's items, whose drop-down takes the dark window colour.
using System;
using System.Windows;
using System.Windows.Controls;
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
            foreach (Type type in new[] { typeof(Button), typeof(GridViewColumnHeader), typeof(ComboBox), typeof(ComboBoxItem) })
            {
                if (!isDark)
                {
                    resources.Remove(type);
                    continue;
                }
                Style style = new Style(type);
                style.Setters.Add(new Setter(Control.ForegroundProperty, type == typeof(ComboBoxItem) ? Brushes.White : Brushes.Black));
                resources[type] = style;
            }
        }
    }
}
