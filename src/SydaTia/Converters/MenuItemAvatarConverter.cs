using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace SydaTia.Converters
{
    /// <summary>
    /// 菜单项/列表项图标：输入 (string AvatarName, bool IsActive)。
    /// 图标取应用资源中名为 AvatarName（选中时优先取 AvatarName + "_Active"）的图片或画刷，没有时为透明
    /// </summary>
    public class MenuItemAvatarConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // UnsetValue is returned while the inputs aren't ready yet (fewer than two values, or
            // [1] not a bool), so WPF falls back to the default.
            if (values == null || values.Length < 2 || !(values[1] is bool))
            {
                return DependencyProperty.UnsetValue;
            }

            string avatarName = values[0] as string;
            if (string.IsNullOrEmpty(avatarName) || Application.Current == null)
            {
                return Brushes.Transparent;
            }

            object resource = null;
            // When active, the name + "_Active" resource is tried first. For example,
            // "VideoFileIcon" is looked up as "VideoFileIcon_Active", then plain "VideoFileIcon"
            // if that is absent.
            if ((bool)values[1])
            {
                resource = Application.Current.TryFindResource(avatarName + "_Active");
            }
            if (resource == null)
            {
                resource = Application.Current.TryFindResource(avatarName);
            }

            // An ImageSource resource is wrapped in a Uniform ImageBrush. A Brush resource is used
            // as is, and anything else gives transparent.
            if (resource is ImageSource)
            {
                return new ImageBrush(resource as ImageSource) { Stretch = Stretch.Uniform };
            }

            return resource as Brush ?? Brushes.Transparent;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
