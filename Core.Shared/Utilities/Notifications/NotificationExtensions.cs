using Core.Shared.Interfaces.Dispatchers;
using Core.Shared.Utilities.Lambdas;

namespace Core.Shared.Utilities.Notifications
{
    public static class NotificationExtensions
    {
        /// <summary>
        /// Posts the raise onto the dispatcher, so the handlers run on its thread and the caller
        /// does not wait for them.
        /// </summary>
        public static void Raise<T>(this IDispatcher dispatcher, Notification<T> notification, T value)
        {
            dispatcher.Post(() => notification.RaiseNotificationItf.Raise(value, FunctionPresets.NoStop));
        }
    }
}
