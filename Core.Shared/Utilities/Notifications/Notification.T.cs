/*
 * Keeps a handler list guarded by one lock. Associate pushes a DisposableAction onto the caller's
 * stack: its first action adds the handler and its second removes it, so the handler lives as long
 * as that stack. Raise copies the list under the lock, then calls the handlers outside it in the
 * order they were added. List.Remove drops only the first equal delegate, so a delegate associated
 * twice is called twice and each dispose removes one copy.
 */
using System;
using System.Collections.Generic;
using Core.Shared.Interfaces.Dispose;
using Core.Shared.Interfaces.Notifications;
using Core.Shared.Utilities.Dispose;

namespace Core.Shared.Utilities.Notifications
{
    /// <summary>
    /// Notification that calls its handlers on the raising thread.
    /// </summary>
    public class Notification<T> : INotification<T>, IRaiseNotification<T>
    {
        #region Properties

        /// <summary>
        /// Name of the notification (for debugging).
        /// </summary>
        public string Name { get; }

        public IRaiseNotification<T> RaiseNotificationItf => this;

        private List<Action<T>> Handlers { get; } = new List<Action<T>>();

        private object Synchronization { get; } = new object();

        #endregion

        #region Constructors

        public Notification(string name)
        {
            Name = name;
        }

        #endregion

        #region Interface

        public void Associate(IDisposeStack disposeStack, Action<T> action)
        {
            disposeStack.Push(new DisposableAction(() => Add(action), () => Remove(action)));
        }

        #endregion

        #region IRaiseNotification

        void IRaiseNotification<T>.Raise(T value, Func<bool> stopRaising)
        {
            // A snapshot, so handlers may associate or dispose while being called.
            Action<T>[] handlers;

            lock (Synchronization)
            {
                // The copy is taken under the lock so that a concurrent Add or Remove cannot
                // change the list while ToArray runs.
                handlers = Handlers.ToArray();
            }

            foreach (var handler in handlers)
            {
                handler(value);

                // The check runs after each handler, so with any handlers present the first one
                // always runs. With no handlers, stopRaising is never called.
                if (stopRaising())
                {
                    return;
                }
            }
        }

        #endregion

        #region Helpers

        private void Add(Action<T> action)
        {
            lock (Synchronization)
            {
                Handlers.Add(action);
            }
        }

        private void Remove(Action<T> action)
        {
            lock (Synchronization)
            {
                Handlers.Remove(action);
            }
        }

        #endregion
    }
}
