/*
 * Maps an appointment status to the background brush a WPF binding draws, one way only; each call
 * builds a new brush, and unlisted statuses fall back to white.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

using SydaTia.ViewModels;

namespace SydaTia.Converters
{
    public class StatusEnumToBGConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed AppointmentTypeEnum, because unboxing null or another type
            // throws instead of returning a brush.
            switch ((AppointmentTypeEnum)value)
            {
                case AppointmentTypeEnum.Selection:
                    return new SolidColorBrush(Color.FromArgb(0xFF, 94, 198, 116));

                case AppointmentTypeEnum.Occupied:
                    // This colour is parsed from a hex string through BrushConverter at run time.
                    return new BrushConverter().ConvertFrom("#6face9");

                case AppointmentTypeEnum.Disabled:
                    return new SolidColorBrush(Colors.LightGray);

                case AppointmentTypeEnum.OccupiedByMe:
                    return new SolidColorBrush(Color.FromArgb(0xFF, 142, 195, 255));
                    
                case AppointmentTypeEnum.None:
                default:
                    return new SolidColorBrush(Colors.White);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any binding that writes back through this converter fails here.
            throw new NotSupportedException();
        }
    }
}
