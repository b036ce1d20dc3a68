using System.Threading;
using Core.Shared.Interfaces.Dispose;
using Core.Shared.Utilities.Dispose;

namespace Core.Shared.Utilities.Process
{
    /// <summary>
    /// A named mutex that tells the first holder of a name from the others.
    /// </summary>
    public sealed class SingleInstance : DisposableObjectBase
    {
        #region Properties

        private string Name { get; }

        #endregion

        #region Constructors

        public SingleInstance(IDisposeStack disposeStack, string name) : base(disposeStack)
        {
            Name = name;
        }

        #endregion

        #region Interface

        /// <summary>
        /// True when this is the first holder of the name; it holds it until disposed.
        /// </summary>
        public bool Register()
        {
            var mutex = DisposeStack.Push(new Mutex(true, Name, out var createdNew));

            if (createdNew)
            {
                DisposeStack.Push(new DisposableAction(mutex.ReleaseMutex));
            }

            return createdNew;
        }

        #endregion
    }
}
