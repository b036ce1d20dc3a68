// ReSharper disable once CheckNamespace
public static class StringExtensions
{
    public static bool IsNullOrEmpty(this string value)
    {
        return string.IsNullOrEmpty(value);
    }

    /// <summary>
    /// The first length characters, or the whole string when it is shorter.
    /// </summary>
    public static string Left(this string value, int length)
    {
        return value.Length <= length ? value : value.Substring(0, length);
    }

    /// <summary>
    /// The string between two encapsulator characters, for example "a" becomes "\"a\"".
    /// </summary>
    public static string Encapsulate(this string value, char encapsulator)
    {
        return encapsulator + value + encapsulator;
    }
}
