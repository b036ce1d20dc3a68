using System;
using Core.Shared.Interfaces.Dispose;

namespace Core.Shared.Utilities.Dispose
{
    /// <summary>
    /// Base of the objects that live on a parent dispose stack and keep what they hold on their own.
    /// </summary>
    public abstract class DisposableObjectBase : IDisposable
    {
        #region Properties

        /// <summary>
        /// Disposed when this object is disposed.
        /// </summary>
        protected IDisposeStack DisposeStack { get; } = new DisposeStack();

        protected bool IsDisposed { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="disposeStack">Parent stack that disposes this object.</param>
        protected DisposableObjectBase(IDisposeStack disposeStack)
        {
            disposeStack.Push(this);
        }

        #endregion

        #region Interface

        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }

            IsDisposed = true;

            DisposeStack.Dispose();
        }

        #endregion
    }
}
