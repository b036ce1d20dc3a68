using System;
using System.Collections.Generic;
using Core.Shared.Interfaces.Dispose;

namespace Core.Shared.Utilities.Dispose
{
    public sealed class DisposeStack : IDisposeStack
    {
        #region Properties

        private Stack<IDisposable> Disposables { get; } = new Stack<IDisposable>();

        private object Synchronization { get; } = new object();

        #endregion

        #region Interface

        public T Push<T>(T disposable) where T : IDisposable
        {
            lock (Synchronization)
            {
                Disposables.Push(disposable);
            }

            return disposable;
        }

        /// <summary>
        /// Pops and disposes one item at a time, so items pushed while disposing are disposed too,
        /// and a second call finds nothing left.
        /// </summary>
        public void Dispose()
        {
            while (TryPop(out var disposable))
            {
                disposable.Dispose();
            }
        }

        #endregion

        #region Helpers

        private bool TryPop(out IDisposable disposable)
        {
            lock (Synchronization)
            {
                disposable = Disposables.Count > 0 ? Disposables.Pop() : null;
            }

            return disposable != null;
        }

        #endregion
    }
}
