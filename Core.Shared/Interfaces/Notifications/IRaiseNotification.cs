using System;

namespace Core.Shared.Interfaces.Notifications
{
    public interface IRaiseNotification<T>
    {
        /// <summary>
        /// Calls the handlers in the order they were added, until stopRaising returns true after one.
        /// </summary>
        void Raise(T value, Func<bool> stopRaising);
    }
}
