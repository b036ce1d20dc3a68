using System;

namespace Core.Shared.Utilities.Formatters
{
    public static class DateTimeFormatter
    {
        /// <summary>
        /// Formats with format when it is given, else as the options say, in the current culture.
        /// </summary>
        public static string Format(DateTime dateTime, string format, DateTimeFormatOptions options)
        {
            if (!format.IsNullOrEmpty())
            {
                return dateTime.ToString(format);
            }

            switch (options)
            {
                case DateTimeFormatOptions.ShortDate:
                    return dateTime.ToShortDateString();
                default:
                    throw new ArgumentOutOfRangeException(nameof(options), options, null);
            }
        }
    }
}
