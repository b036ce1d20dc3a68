/*
 * Wraps an Action as dispatcher work. The base Invoke calls Execute unless the item was cancelled,
 * and stores any exception instead of throwing it.
 */
using System;
using Core.Shared.Interfaces.Dispatchers;

namespace Core.Shared.Utilities.Dispatchers
{
    public sealed class ActionDispatcherItem : DispatcherItem
    {
        #region Properties

        private Action Action { get; }

        #endregion

        #region Constructors

        /// <summary>
        /// Posted defaults to false, meaning a caller waits for it.
        /// </summary>
        public ActionDispatcherItem(Action action, DispatcherPriority priority, string context, bool posted = false)
            : base(priority, context, posted)
        {
            Action = action;
        }

        #endregion

        #region Helpers

        protected override void Execute()
        {
            Action();
        }

        #endregion
    }
}
