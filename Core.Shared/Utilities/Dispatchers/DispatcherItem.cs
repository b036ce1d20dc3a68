using System;
using Core.Shared.Interfaces.Dispatchers;

namespace Core.Shared.Utilities.Dispatchers
{
    /// <summary>
    /// One piece of dispatcher work; it keeps the exception it throws instead of letting it escape.
    /// </summary>
    public abstract class DispatcherItem
    {
        #region Properties

        public DispatcherPriority Priority { get; }

        public string Context { get; }

        /// <summary>
        /// Posted (nobody waits for it) rather than invoked.
        /// </summary>
        public bool Posted { get; }

        public bool Cancelled { get; private set; }

        public Exception Exception { get; private set; }

        public bool HasError => Exception != null;

        #endregion

        #region Constructors

        protected DispatcherItem(DispatcherPriority priority, string context, bool posted)
        {
            Priority = priority;
            Context = context;
            Posted = posted;
        }

        #endregion

        #region Interface

        /// <summary>
        /// Runs the work unless it was cancelled.
        /// </summary>
        public void Invoke()
        {
            if (Cancelled)
            {
                return;
            }

            try
            {
                Execute();
            }
            catch (Exception exception)
            {
                Exception = exception;
            }
        }

        public void Cancel()
        {
            Cancelled = true;
        }

        #endregion

        #region Helpers

        protected abstract void Execute();

        #endregion
    }
}
