using System.Globalization;

namespace Core.Shared.Translations
{
    public static class TranslationsProvider
    {
        /// <summary>
        /// Sets the culture of the texts; null means the current UI culture.
        /// </summary>
        public static void SetCulture(CultureInfo culture)
        {
            Strings.Culture = culture ?? CultureInfo.CurrentUICulture;
        }
    }
}
