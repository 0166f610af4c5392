using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace SydaTia.Converters
{
    /// <summary>
    /// 侧边菜单项背景色：输入 (bool IsActive, MenuItemType)
    /// </summary>
    public class MenuItemBgColorConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Both the bool and the MenuItemType must be present; otherwise UnsetValue lets the
            // binding fall back.
            if (values == null || values.Length < 2 || !(values[0] is bool) || !(values[1] is MenuItemType))
            {
                return DependencyProperty.UnsetValue;
            }

            if (!(bool)values[0])
            {
                return new SolidColorBrush(Colors.Transparent);
            }

            // Only active items are filled: first-level items with RGB 1E,88,E5, and other levels
            // with the lighter RGB E8,F1,FB.
            if ((MenuItemType)values[1] == MenuItemType.FirstLevel)
            {
                return new SolidColorBrush(Color.FromRgb(0x1E, 0x88, 0xE5));
            }

            return new SolidColorBrush(Color.FromRgb(0xE8, 0xF1, 0xFB));
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
