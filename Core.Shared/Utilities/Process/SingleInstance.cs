using System.Threading;
using Core.Shared.Interfaces.Dispose;
using Core.Shared.Utilities.Dispose;

namespace Core.Shared.Utilities.Process
{
    /// <summary>
    /// A named mutex that only one holder of a name takes at a time.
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
        /// True when this holder takes the lock of the name, without waiting; an abandoned lock
        /// counts as taken. It holds the lock until disposed.
        /// </summary>
        public bool Register()
        {
            var mutex = DisposeStack.Push(new Mutex(false, Name));

            bool taken;

            try
            {
                taken = mutex.WaitOne(0);
            }
            catch (AbandonedMutexException)
            {
                taken = true;
            }

            if (taken)
            {
                DisposeStack.Push(new DisposableAction(mutex.ReleaseMutex));
            }

            return taken;
        }

        #endregion
    }
}
