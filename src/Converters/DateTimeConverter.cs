/*
 * Formats bound DateTime values for display through DateTimeFormatter and parses edited strings
 * back into dates.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Core.Shared.Utilities;
using Core.Shared.Utilities.Formatters;

namespace Core.Shared.Presentation.Converters
{
    public sealed class DateTimeConverter : IValueConverter
    {
        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null and non-date values display as empty text.
            if (!(value is DateTime dateTime))
            {
                return string.Empty;
            }

            string format = string.Empty;
            DateTimeFormatOptions options = DateTimeFormatOptions.ShortDate;
            // A string parameter supplies the format with the default ShortDate options. A
            // DateTimeFormatOptions parameter supplies options with an empty format. Anything else
            // uses both defaults.
            if (parameter is string formatParam)
            {
                format = formatParam;
            }
            else if (parameter is DateTimeFormatOptions optionsParam)
            {
                options = optionsParam;
            }
            return DateTimeFormatter.Format(dateTime, format, options);
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is string dateString))
            {
                return value;
            }
            // TryParse without a provider uses the current thread culture, not the culture
            // argument. Text that fails to parse is returned unchanged.
            if (DateTime.TryParse(dateString, out DateTime dateTime))
            {
                return dateTime;
            }
            return value;
        }
    }
}
