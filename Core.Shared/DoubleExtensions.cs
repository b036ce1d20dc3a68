using System;

// ReSharper disable once CheckNamespace
public static class DoubleExtensions
{
    public static bool IsZero(this double value)
    {
        return Math.Abs(value) < double.Epsilon;
    }
}
