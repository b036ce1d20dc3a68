/*
 * A value-less notification built on Notification<object>. Associate wraps a parameterless action
 * in a lambda that ignores the raised value.
 */
using System;
using Core.Shared.Interfaces.Dispose;
using Core.Shared.Interfaces.Notifications;

namespace Core.Shared.Utilities.Notifications
{
    /// <summary>
    /// Notification without value; it is raised with null.
    /// </summary>
    public sealed class Notification : Notification<object>, INotification
    {
        #region Constructors

        public Notification(string name) : base(name)
        {
        }

        #endregion

        #region Interface

        public void Associate(IDisposeStack disposeStack, Action action)
        {
            // Each call builds a new lambda, so only the dispose stack it was pushed on can remove
            // it.
            Associate(disposeStack, _ => action());
        }

        #endregion
    }
}
