using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace SydaTia.Converters
{
    /// <summary>
    /// 侧边菜单项文字颜色：输入 (bool IsActive, MenuItemType)
    /// </summary>
    public class MenuItemForeColorConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values == null || values.Length < 2 || !(values[0] is bool) || !(values[1] is MenuItemType))
            {
                return DependencyProperty.UnsetValue;
            }

            // Inactive items use RGB 33,33,33 text. Active first-level items get white text over
            // their filled background, and other levels get 1E,88,E5 to match their border.
            if (!(bool)values[0])
            {
                return new SolidColorBrush(Color.FromRgb(0x33, 0x33, 0x33));
            }

            if ((MenuItemType)values[1] == MenuItemType.FirstLevel)
            {
                return new SolidColorBrush(Colors.White);
            }

            return new SolidColorBrush(Color.FromRgb(0x1E, 0x88, 0xE5));
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
