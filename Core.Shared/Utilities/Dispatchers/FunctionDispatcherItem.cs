using System;
using Core.Shared.Interfaces.Dispatchers;

namespace Core.Shared.Utilities.Dispatchers
{
    public sealed class FunctionDispatcherItem<TResult> : DispatcherItem
    {
        #region Properties

        private Func<TResult> Function { get; }

        /// <summary>
        /// Result of the function; default while it has not run, was cancelled or threw.
        /// </summary>
        public TResult Result { get; private set; }

        #endregion

        #region Constructors

        public FunctionDispatcherItem(Func<TResult> function, DispatcherPriority priority, string context)
            : base(priority, context, false)
        {
            Function = function;
        }

        #endregion

        #region Helpers

        protected override void Execute()
        {
            Result = Function();
        }

        #endregion
    }
}
