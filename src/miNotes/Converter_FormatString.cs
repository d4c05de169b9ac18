using System;
using System.Globalization;
using System.Windows.Data;

namespace miNotes
{
    /// <summary>
    /// Formats the value with the format string given as the parameter, such as "{0:M}".
    /// </summary>
    public class Converter_FormatString : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.Format(culture, parameter as string, value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
