using System;

namespace Core.Shared.Interfaces.Dispose
{
    /// <summary>
    /// Collects disposables and disposes them in reverse order of pushing.
    /// </summary>
    public interface IDisposeStack : IDisposable
    {
        /// <summary>
        /// Pushes the disposable and returns it.
        /// </summary>
        T Push<T>(T disposable) where T : IDisposable;
    }
}
