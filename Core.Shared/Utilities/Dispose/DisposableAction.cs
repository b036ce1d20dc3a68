using System;

namespace Core.Shared.Utilities.Dispose
{
    /// <summary>
    /// Runs an action when disposed, once.
    /// </summary>
    public sealed class DisposableAction : IDisposable
    {
        #region Properties

        private Action OnDispose { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="onDispose">Runs on Dispose.</param>
        public DisposableAction(Action onDispose)
        {
            OnDispose = onDispose;
        }

        /// <summary>
        /// Constructor, for a subscribe and unsubscribe pair.
        /// </summary>
        /// <param name="action">Runs now.</param>
        /// <param name="onDispose">Runs on Dispose.</param>
        public DisposableAction(Action action, Action onDispose) : this(onDispose)
        {
            action();
        }

        #endregion

        #region Interface

        public void Dispose()
        {
            var onDispose = OnDispose;

            OnDispose = null;

            onDispose?.Invoke();
        }

        #endregion
    }
}
