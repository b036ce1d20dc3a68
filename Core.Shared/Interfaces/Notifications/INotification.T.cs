using System;
using Core.Shared.Interfaces.Dispose;

namespace Core.Shared.Interfaces.Notifications
{
    /// <summary>
    /// Notification that carries a value of T to its handlers.
    /// </summary>
    public interface INotification<T>
    {
        /// <summary>
        /// Adds the handler; disposing the stack removes it.
        /// </summary>
        void Associate(IDisposeStack disposeStack, Action<T> action);
    }
}
