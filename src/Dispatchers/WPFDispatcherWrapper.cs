using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using Core.Shared.Interfaces.Dispatchers;
using Core.Shared.Interfaces.Dispose;
using Core.Shared.Interfaces.Log;
using Core.Shared.Interfaces.Notifications;
using Core.Shared.Utilities.Dispatchers;
using Core.Shared.Utilities.Dispose;
using Core.Shared.Utilities.Notifications;
using Core.Shared.Utilities.Process;
using DispatcherPriority = Core.Shared.Interfaces.Dispatchers.DispatcherPriority;
using Dispatcher = System.Windows.Threading.Dispatcher;

namespace Core.Shared.Presentation.Dispatchers
{
    /// <summary>
    /// Wrapper for System.Windows.Threading.Dispatcher
    /// </summary>
    public sealed class WPFDispatcherWrapper : DisposableObjectBase,
                                             IDispatcher
    {
        /// <summary>
        /// Id of the WPFDispatcher.
        /// </summary>
        private static string WPFDispatcherId => "WPFDispatcher";

        /// <summary>
        /// Unhandled exception notification of all the WPFDispatchers.
        /// </summary>
        private static readonly Notification<(IDispatcher, DispatcherException)> Exception = new Notification<(IDispatcher, DispatcherException)>(nameof(Exception));

        /// <summary>
        /// The WPFDispatcher unhandled exception notification.
        /// </summary>
        public static INotification<(IDispatcher, DispatcherException)> UnhandledException => Exception;

        /// <summary>
        /// Dispatcher.
        /// </summary>
        private Dispatcher Dispatcher { get; }

        /// <summary>
        /// Idle notification.
        /// </summary>
        private ManualResetEventSlim Idle { get; }

        /// <summary>
        /// The dispatcher thread has not any window.
        /// </summary>
        private bool Hidden { get; }

        /// <summary>
        /// Invokes are not allowed on this dispatcher.
        /// </summary>
        private bool DisallowInvokes { get; }

        /// <summary>
        /// If != null, the DispatcherProcessing is suspended.
        /// </summary>
        private DispatcherProcessingDisabled? DispatcherProcessingDisabled { get; set; }

        /// <summary>
        /// Get dispatcher as IDispatcher
        /// </summary>
        public IDispatcher DispatcherItf => this;

        /// <summary>
        /// Synchronization.
        /// </summary>
        private object Synchronization { get; } = new object();

        /// <summary>
        /// DispatcherItems in a state of invoke or post.
        /// </summary>
        private List<DispatcherItem> DispatcherItems { get; } = new List<DispatcherItem>();

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="disposeStack">DisposeStack to capture to dispose after all.</param>
        /// <param name="dispatcher">System.Threading.Dispatcher to wrapper</param>
        public WPFDispatcherWrapper(IDisposeStack disposeStack, Dispatcher dispatcher) : base(disposeStack)
        {
            // Hidden and DisallowInvokes are always false here, so the interface checks on them
            // never fire for this type.
            Dispatcher = dispatcher;
            Hidden = false;
            DisallowInvokes = false;
            // Starts signalled, so Suspend does not block while no operation has begun yet.
            Idle = DisposeStack.Push(new ManualResetEventSlim(true));
            // Hooks keep Idle in step with the WPF queue: reset when an operation starts, set when
            // the queue runs dry.
            DisposeStack.Push(new DisposableAction(() => Dispatcher.Hooks.OperationStarted += OnOperationStarted,
                                                   () => Dispatcher.Hooks.OperationStarted -= OnOperationStarted));
            DisposeStack.Push(new DisposableAction(() => Dispatcher.Hooks.DispatcherInactive += OnDispatcherInactive,
                                                   () => Dispatcher.Hooks.DispatcherInactive -= OnDispatcherInactive));
        }

        /// <summary>
        /// Add DispatcherItem to control.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dispatcherItem"></param>
        private T Add<T>(T dispatcherItem) where T : DispatcherItem
        {
            // Items are tracked under the lock because Revoke can enumerate the list from another
            // thread.
            lock (Synchronization)
            {
                DispatcherItems.Add(dispatcherItem);
            }

            return dispatcherItem;
        }

        /// <summary>
        /// Remove DispatcherItem to control.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dispatcherItem"></param>
        private T Remove<T>(T dispatcherItem) where T : DispatcherItem
        {
            lock (Synchronization)
            {
                DispatcherItems.Remove(dispatcherItem);
            }

            return dispatcherItem;
        }

        /// <summary>
        /// Invoke
        /// </summary>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="function">function to invoke</param>
        /// <param name="priority">Priority Call</param>
        /// <param name="context">Context</param>
        /// <param name="caller">Called.</param>
        /// <returns></returns>
        private TResult Invoke<TResult>(Func<TResult> function, DispatcherPriority priority, string context, string caller)
        {
            // Once shutdown has begun, work is dropped and the default result is returned instead
            // of being queued.
            if (Dispatcher.HasShutdownStarted || Dispatcher.HasShutdownFinished)
            {
                return default(TResult);
            }

            // The item is registered before dispatch so Revoke can cancel it while it waits in the
            // queue.
            var dispatcherItem = Add(new FunctionDispatcherItem<TResult>(function, priority, context));

            // The mapped priority depends on whether the caller is already on the dispatcher
            // thread.
            // If Execute rethrows, the item is still removed from the list.
            try
            {
                Dispatcher.Invoke(() => Execute(dispatcherItem), priority.ToWPFDispatcherPriority(Dispatcher.CheckAccess()));
            }
            finally
            {
                Remove(dispatcherItem);
            }

            return dispatcherItem.Result;
        }

        /// <summary>
        /// Invoke
        /// </summary>
        /// <param name="action">Action to invoke</param>
        /// <param name="priority">Priority Call</param>
        /// <param name="context">Context</param>
        /// <param name="caller">Called.</param>
        /// <returns></returns>
        private void Invoke(Action action, DispatcherPriority priority, string context, string caller)
        {
            if (Dispatcher.HasShutdownStarted || Dispatcher.HasShutdownFinished)
            {
                return;
            }

            var dispatcherItem = Add(new ActionDispatcherItem(action, priority, context));

            try
            {
                Dispatcher.Invoke(() => Execute(dispatcherItem), priority.ToWPFDispatcherPriority(Dispatcher.CheckAccess()));
            }
            finally
            {
                Remove(dispatcherItem);
            }
        }

        /// <summary>
        /// Post
        /// </summary>
        /// <param name="action">Action to post</param>
        /// <param name="priority">Priority Call</param>
        /// <param name="context">Context</param>
        /// <param name="caller">Called.</param>
        private void Post(Action action, DispatcherPriority priority, string context, string caller)
        {
            if (Dispatcher.HasShutdownStarted || Dispatcher.HasShutdownFinished)
            {
                return;
            }

            // The trailing true marks the item as posted rather than invoked.
            var dispatcherItem = Add(new ActionDispatcherItem(action, priority, context, true));

            // Removal happens on the dispatcher thread after execution, because the caller has
            // already returned.
            Dispatcher.Post(() =>
                            {
                                try
                                {
                                    Execute(dispatcherItem);
                                }
                                finally
                                {
                                    Remove(dispatcherItem);
                                }
                            }, priority.ToWPFDispatcherPriority(false));
        }

        /// <summary>
        /// Revoke.
        /// </summary>
        /// <param name="context">Context of revoked.</param>
        private void Revoke(string context)
        {
            // Cancels every pending item whose context matches exactly; items already run are
            // unaffected by Cancel only as far as the item allows.
            lock (Synchronization)
            {
                // ReSharper disable once InvokeAsExtensionMethod
                foreach (var item in Enumerable.Where(DispatcherItems, x => x.Context == context))
                {
                    item.Cancel();
                }
            }
        }

        /// <summary>
        /// Execute DispatcherItem
        /// </summary>
        /// <param name="dispatcherItem"></param>
        private void Execute(DispatcherItem dispatcherItem)
        {
            // The item captures its own exception, so failures are reported here instead of
            // escaping Invoke.
            dispatcherItem.Invoke();

            if (!dispatcherItem.HasError)
            {
                return;
            }

            var dispatcherException = new DispatcherException
                                      {
                                          Exception = dispatcherItem.Exception
                                      };

            // Listeners may mark the exception handled; raising passes a check so handling can be
            // seen during dispatch.
            Exception.RaiseNotificationItf.Raise((this, dispatcherException), () => dispatcherException.Handled);

            // An unhandled failure is rethrown on the dispatcher thread, where it reaches
            // Application.DispatcherUnhandledException.
            if (!dispatcherException.Handled)
            {
                throw dispatcherItem.Exception;
            }
        }

        /// <summary>
        /// Method that receives OperationStarted notifications.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void OnOperationStarted(object sender, DispatcherHookEventArgs eventArgs)
        {
            // Any started operation means the dispatcher is busy, so waiters on Idle must block
            // again.
            Idle.Reset();
        }

        /// <summary>
        /// Method that receives DispatcherInactive notifications.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void OnDispatcherInactive(object sender, EventArgs eventArgs)
        {
            Idle.Set();
        }

        /// <summary>
        /// Id of dispatcher.
        /// </summary>
        string IDispatcher.Id => WPFDispatcherId;

        /// <summary>
        /// Name of dispatcher.
        /// (for debugging)
        /// </summary>
        string IDispatcher.Name => Dispatcher.Thread.Name;

        /// <summary>
        /// ManagedThreadId associated.
        /// </summary>
        int IDispatcher.ThreadId => Dispatcher.Thread.ManagedThreadId;

        /// <summary>
        /// Running and not disabled and not IsDisposed.
        /// </summary>
        bool IDispatcher.IsRunning => !IsDisposed && (!(Dispatcher.HasShutdownStarted ||
                                                        Dispatcher.HasShutdownFinished)) && DispatcherProcessingDisabled == null;

        /// <summary>
        /// The dispatcher thread has not any window.
        /// </summary>
        bool IDispatcher.Hidden => Hidden;

        /// <summary>
        /// Invokes are not allowed on this dispatcher.
        /// </summary>
        bool IDispatcher.DisallowInvokes => DisallowInvokes;

        /// <summary>
        /// Invoke.
        /// </summary>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="function">Function to Invoke</param>
        /// <param name="priority">Priority Call</param>
        /// <param name="context">Context</param>
        /// <param name="filePath"></param>
        /// <param name="lineNumber"></param>
        /// <param name="memberName"></param>
        /// <returns></returns>
        TResult IDispatcher.Invoke<TResult>(Func<TResult> function, DispatcherPriority priority, string context, string filePath, int lineNumber, string memberName)
        {
            // Guards the synchronous paths; Post has no such check.
            if (DisallowInvokes)
            {
                throw new InvalidOperationException($"Invoke is not allowed on Dispatcher {Dispatcher.Thread.Name}");
            }

            return Invoke(function, priority, context, Caller.From(filePath, lineNumber, memberName));
        }

        /// <summary>
        /// Invoke.
        /// </summary>
        /// <param name="action">Action to Invoke</param>
        /// <param name="priority">Priority Call</param>
        /// <param name="context">Context</param>
        /// <param name="filePath"></param>
        /// <param name="lineNumber"></param>
        /// <param name="memberName"></param>
        /// <returns></returns>
        void IDispatcher.Invoke(Action action, DispatcherPriority priority, string context, string filePath, int lineNumber, string memberName)
        {
            if (DisallowInvokes)
            {
                throw new InvalidOperationException($"Invoke is not allowed on Dispatcher {Dispatcher.Thread.Name}");
            }

            Invoke(action, priority, context, Caller.From(filePath, lineNumber, memberName));
        }

        /// <summary>
        /// Post
        /// </summary>
        /// <param name="action">Action to Invoke</param>
        /// <param name="priority">Priority Call</param>
        /// <param name="context">Context</param>
        /// <param name="filePath"></param>
        /// <param name="lineNumber"></param>
        /// <param name="memberName"></param>
        void IDispatcher.Post(Action action, DispatcherPriority priority, string context, string filePath, int lineNumber, string memberName)
        {
            Post(action, priority, context, Caller.From(filePath, lineNumber, memberName));
        }

        /// <summary>
        /// Post if this dispatcher is not this thread, invoke ussually.
        /// </summary>
        /// <param name="action"></param>
        /// <param name="priority"></param>
        /// <param name="context"></param>
        /// <param name="filePath"></param>
        /// <param name="lineNumber"></param>
        /// <param name="memberName"></param>
        void IDispatcher.PostWhenNotOnYourThread(Action action, DispatcherPriority priority, string context, string filePath, int lineNumber, string memberName)
        {
            // WPFDispatcher's CHeckAccess is based on normal Thread.Id, but normal threads can have more than one queue.
            if (Dispatcher.CheckAccess())
            {
                // On its own thread the action runs at once, avoiding a deferred post that would
                // reorder work.
                Invoke(action, priority, context, $"{filePath}, {lineNumber}, {memberName}.");
            }
            else
            {
                Post(action, priority, context, Caller.From(filePath, lineNumber, memberName));
            }
        }

        /// <summary>
        /// Revoke DispatcherItems
        /// </summary>
        /// <param name="context">Context of revoked.</param>
        void IDispatcher.Revoke(string context)
        {
            Revoke(context);
        }

        /// <summary>
        /// Wait for dispatcher Idle.
        /// </summary>
        void IDispatcher.WaitForIdle()
        {
            // A no-op queued at Background priority only runs after higher priority work is
            // drained, so returning means the queue reached that level.
            Invoke(() => { }, DispatcherPriority.Background, string.Empty, nameof(IDispatcher.WaitForIdle));
        }

        /// <summary>
        /// AmIOnYourThread(true) or no (false)
        /// </summary>
        bool IDispatcher.AmIOnYourThread()
        {
            return Dispatcher.CheckAccess();
        }

        /// <summary>
        /// If I am not on Your Thread then throw Exception
        /// </summary>
        void IDispatcher.ThrowWhenIAmNotOnYourThread()
        {
            ThreadUtils.ThrowWhenIAmNotOnYourThread(Dispatcher.Thread);
        }

        /// <summary>
        /// If I am on Your Thread then throw Exception
        /// </summary>
        void IDispatcher.ThrowWhenIAmOnYourThread()
        {
            ThreadUtils.ThrowWhenIAmOnYourThread(Dispatcher.Thread);
        }

        /// <summary>
        /// Suspend Dispatcher
        /// </summary>
        void IDispatcher.Suspend()
        {
            // Suspending from the dispatcher thread would deadlock on Idle.Wait, so it is refused.
            ThreadUtils.ThrowWhenIAmOnYourThread(Dispatcher.Thread);
            // DisableProcessing must be called on the dispatcher thread, so it is obtained through
            // Invoke.
            DispatcherProcessingDisabled = Dispatcher.Invoke(() => Dispatcher.DisableProcessing());
            // Blocks until the queue reports inactive, so no operation is still running when
            // Suspend returns.
            Idle.Wait();
        }

        /// <summary>
        /// Resume Dispatcher
        /// </summary>
        void IDispatcher.Resume()
        {
            ThreadUtils.ThrowWhenIAmOnYourThread(Dispatcher.Thread);
            // Disposing the token re-enables processing; calling Resume without Suspend does
            // nothing. Like DisableProcessing, the dispose must run on the dispatcher thread.
            Dispatcher.Invoke(() => DispatcherProcessingDisabled?.Dispose());
            DispatcherProcessingDisabled = null;
        }
    }
}
