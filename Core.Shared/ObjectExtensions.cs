using System;
using Newtonsoft.Json;

// ReSharper disable once CheckNamespace
public static class ObjectExtensions
{
    /// <summary>
    /// Disposes the value when it is disposable; anything else, null included, is left alone.
    /// </summary>
    public static void TryDispose(this object value)
    {
        (value as IDisposable)?.Dispose();
    }

    /// <summary>
    /// Deep copy through JSON, so the copy shares no objects with the source. Replace keeps the
    /// values a constructor puts in collections from being doubled.
    /// </summary>
    public static T CloneTo<T>(this object source)
    {
        return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(source),
            new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace });
    }
}
