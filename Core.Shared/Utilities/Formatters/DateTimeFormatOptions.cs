namespace Core.Shared.Utilities.Formatters
{
    public enum DateTimeFormatOptions
    {
        /// <summary>
        /// The short date of the current culture.
        /// </summary>
        ShortDate
    }
}
