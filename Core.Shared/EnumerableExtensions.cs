/*
 * Joins the items' string forms with the delimiter between them; an empty source gives an empty
 * string.
 */
using System.Collections.Generic;

// ReSharper disable once CheckNamespace
public static class EnumerableExtensions
{
    public static string ToDelimitedString<T>(this IEnumerable<T> source, string delimiter)
    {
        return string.Join(delimiter, source);
    }
}
