using System;
using System.Collections.Generic;
using System.Linq;
using Core.Shared;

// ReSharper disable once CheckNamespace
public static class EmptyExtensions
{
    /// <summary>
    /// First item that matches, or the empty instance of T when none does.
    /// </summary>
    public static T FirstOrEmpty<T>(this IEnumerable<T> source, Func<T, bool> predicate) where T : Empty, new()
    {
        return source.FirstOrDefault(predicate) ?? Empty<T>.Instance;
    }
}
