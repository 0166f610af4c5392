using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace SydaTia.Converters
{
    /// <summary>
    /// 侧边菜单项边框色：输入 (bool IsActive, MenuItemType)；选中的二级菜单项显示边框
    /// </summary>
    public class MenuItemBorderColorConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values == null || values.Length < 2 || !(values[0] is bool) || !(values[1] is MenuItemType))
            {
                return DependencyProperty.UnsetValue;
            }

            // Only active items below first level get a border. It uses RGB 1E,88,E5, the same
            // value as the first-level active background.
            if ((bool)values[0] && (MenuItemType)values[1] != MenuItemType.FirstLevel)
            {
                return new SolidColorBrush(Color.FromRgb(0x1E, 0x88, 0xE5));
            }

            return new SolidColorBrush(Colors.Transparent);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
