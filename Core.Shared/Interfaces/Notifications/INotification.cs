using System;
using Core.Shared.Interfaces.Dispose;

namespace Core.Shared.Interfaces.Notifications
{
    /// <summary>
    /// Notification without value.
    /// </summary>
    public interface INotification
    {
        /// <summary>
        /// Adds the handler; disposing the stack removes it.
        /// </summary>
        void Associate(IDisposeStack disposeStack, Action action);
    }
}
