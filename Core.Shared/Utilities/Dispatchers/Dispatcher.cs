/*
 * Runs work on one dedicated background thread, taking items from a list kept in priority order
 * and guarded by one lock. Post only queues an item; Invoke queues it and blocks until it has run,
 * been revoked or been dropped by Stop, then rethrows its exception, and on the dispatcher thread
 * itself it runs the item inline instead. The worker loop, waiting invokers, WaitForIdle and
 * Suspend all wait on the same monitor and re-check their own condition after each PulseAll. The
 * thread starts in the constructor and stops when the object's own dispose stack is disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using Core.Shared.Interfaces.Dispatchers;
using Core.Shared.Interfaces.Dispose;
using Core.Shared.Interfaces.Log;
using Core.Shared.Utilities.Dispose;
using Core.Shared.Utilities.Log;
using Core.Shared.Utilities.Process;

namespace Core.Shared.Utilities.Dispatchers
{
    /// <summary>
    /// Dispatcher with a thread of its own. Work runs by priority (Render, Normal, Background, Idle)
    /// and in queuing order within a priority; disposing stops the thread and drops queued work.
    /// </summary>
    public sealed class Dispatcher : DisposableObjectBase,
                                     IDispatcher
    {
        #region Properties

        private static ILog Log { get; } = LogFactory.GetLog(typeof(Dispatcher));

        private string Id { get; }

        private string Name { get; }

        private bool Hidden { get; }

        private bool DisallowInvokes { get; }

        private Thread Thread { get; }

        /// <summary>
        /// Queued items, highest priority first.
        /// </summary>
        private List<DispatcherItem> Queue { get; } = new List<DispatcherItem>();

        /// <summary>
        /// The item running now, or null.
        /// </summary>
        private DispatcherItem Current { get; set; }

        private bool Suspended { get; set; }

        private bool Stopped { get; set; }

        /// <summary>
        /// Lock of the queue; waiters are pulsed on every change.
        /// </summary>
        private object Synchronization { get; } = new object();

        public IDispatcher DispatcherItf => this;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="disposeStack">DisposeStack that stops the dispatcher.</param>
        /// <param name="id">Id of the dispatcher.</param>
        /// <param name="name">Name of its thread.</param>
        /// <param name="apartmentState">Apartment state of its thread.</param>
        /// <param name="hidden">The dispatcher thread has not any window.</param>
        /// <param name="disallowInvokes">Invokes throw; only posts are allowed.</param>
        public Dispatcher(IDisposeStack disposeStack, string id, string name, ApartmentState apartmentState, bool hidden, bool disallowInvokes)
            : base(disposeStack)
        {
            Id = id;
            Name = name;
            Hidden = hidden;
            DisallowInvokes = disallowInvokes;

            // IsBackground lets the process exit even while this thread is still waiting for work.
            Thread = new Thread(Run)
                     {
                         Name = name,
                         IsBackground = true
                     };
            // The apartment state can only be set before the thread starts, which is why this
            // comes before the push below that calls Start.
            Thread.TrySetApartmentState(apartmentState);

            // DisposableAction runs Thread.Start now and Stop when this object's dispose stack is
            // disposed, so the thread lives from construction until the dispatcher is disposed.
            DisposeStack.Push(new DisposableAction(Thread.Start, Stop));
        }

        #endregion

        #region Helpers

        private void Run()
        {
            while (true)
            {
                DispatcherItem dispatcherItem;

                lock (Synchronization)
                {
                    // Any PulseAll wakes every waiter, so the condition is checked again after
                    // each wake; Stopped is tested first, so a suspended dispatcher can still be
                    // stopped.
                    while (!Stopped && (Suspended || Queue.Count == 0))
                    {
                        Monitor.Wait(Synchronization);
                    }

                    if (Stopped)
                    {
                        return;
                    }

                    // Enqueue keeps the list sorted, so index 0 is the highest-priority,
                    // earliest-queued item; setting Current in the same lock means a waiting
                    // invoker always finds its item either queued or current until it is done.
                    dispatcherItem = Queue[0];
                    Queue.RemoveAt(0);
                    Current = dispatcherItem;
                }

                // The item runs outside the lock, so other threads can post, revoke or wait while
                // it runs.
                Execute(dispatcherItem);

                lock (Synchronization)
                {
                    Current = null;
                    // Wakes invokers waiting for this item, WaitForIdle and Suspend.
                    Monitor.PulseAll(Synchronization);
                }
            }
        }

        private void Execute(DispatcherItem dispatcherItem)
        {
            // Invoke stores any exception in the item, so a failing item never ends this loop.
            dispatcherItem.Invoke();

            // Nobody waits for a posted item, so its failure can only be logged.
            if (dispatcherItem.HasError && dispatcherItem.Posted)
            {
                Log.WriteError($"Posted work failed on Dispatcher {Name}:{Environment.NewLine}{dispatcherItem.Exception}");
            }
        }

        private void Enqueue(DispatcherItem dispatcherItem)
        {
            lock (Synchronization)
            {
                // Once stopped, new items are dropped; an invoker then finds its item neither
                // current nor queued and returns at once.
                if (Stopped)
                {
                    return;
                }

                // After the last item of the same or a higher priority.
                var index = Queue.FindIndex(x => x.Priority < dispatcherItem.Priority);

                // FindIndex returns the first item of lower priority. For a queue of Render,
                // Normal, Normal, Idle, a new Normal item goes in at index 3, after the existing
                // Normal items; when no lower item exists, the index is -1 and the item is
                // appended.
                Queue.Insert(index < 0 ? Queue.Count : index, dispatcherItem);

                Monitor.PulseAll(Synchronization);
            }
        }

        /// <summary>
        /// Runs the item at once on the dispatcher thread, else queues it and waits until it ran or
        /// was revoked; its exception is rethrown to the caller.
        /// </summary>
        private void InvokeAndWait(DispatcherItem dispatcherItem)
        {
            // On its own thread the item must run inline: queuing it and waiting would block the
            // very thread that has to run it.
            if (Thread.CurrentThread == Thread)
            {
                dispatcherItem.Invoke();
            }
            else
            {
                Enqueue(dispatcherItem);

                lock (Synchronization)
                {
                    // Ends when the item has run, was removed by Revoke, or was cleared by Stop; a
                    // removed item has no exception, so a function item then returns its default
                    // Result.
                    while (Current == dispatcherItem || Queue.Contains(dispatcherItem))
                    {
                        Monitor.Wait(Synchronization);
                    }
                }
            }

            if (dispatcherItem.HasError)
            {
                // ExceptionDispatchInfo rethrows on the caller's thread while keeping the original
                // stack trace.
                ExceptionDispatchInfo.Capture(dispatcherItem.Exception).Throw();
            }
        }

        private void ThrowWhenInvokesAreDisallowed()
        {
            if (DisallowInvokes)
            {
                throw new InvalidOperationException($"Invoke is not allowed on Dispatcher {Name}");
            }
        }

        private void Stop()
        {
            lock (Synchronization)
            {
                Stopped = true;

                // Cancelled items will not run even if something still holds them, and clearing
                // the list releases invokers waiting on them.
                Queue.ForEach(x => x.Cancel());
                Queue.Clear();

                Monitor.PulseAll(Synchronization);
            }

            // Join waits for Run to return, which includes any item still running; it is skipped
            // on the dispatcher thread, since a thread cannot wait for itself to end.
            if (Thread.CurrentThread != Thread)
            {
                Thread.Join();
            }
        }

        #endregion

        #region IDispatcher

        string IDispatcher.Id => Id;

        string IDispatcher.Name => Name;

        int IDispatcher.ThreadId => Thread.ManagedThreadId;

        /// <summary>
        /// False once disposed, while suspended, or after the thread has ended.
        /// </summary>
        bool IDispatcher.IsRunning => !IsDisposed && !Suspended && Thread.IsAlive;

        bool IDispatcher.Hidden => Hidden;

        bool IDispatcher.DisallowInvokes => DisallowInvokes;

        TResult IDispatcher.Invoke<TResult>(Func<TResult> function, DispatcherPriority priority, string context, string filePath, int lineNumber, string memberName)
        {
            ThrowWhenInvokesAreDisallowed();

            var dispatcherItem = new FunctionDispatcherItem<TResult>(function, priority, context);

            InvokeAndWait(dispatcherItem);

            return dispatcherItem.Result;
        }

        void IDispatcher.Invoke(Action action, DispatcherPriority priority, string context, string filePath, int lineNumber, string memberName)
        {
            ThrowWhenInvokesAreDisallowed();

            InvokeAndWait(new ActionDispatcherItem(action, priority, context));
        }

        void IDispatcher.Post(Action action, DispatcherPriority priority, string context, string filePath, int lineNumber, string memberName)
        {
            // The posted flag makes Execute log a failure, since no caller is waiting to receive
            // it.
            Enqueue(new ActionDispatcherItem(action, priority, context, true));
        }

        void IDispatcher.PostWhenNotOnYourThread(Action action, DispatcherPriority priority, string context, string filePath, int lineNumber, string memberName)
        {
            // On its own thread the action runs before this call returns and its exception reaches
            // the caller; from any other thread it is posted and the call returns at once.
            // DisallowInvokes is not checked on either path.
            if (Thread.CurrentThread == Thread)
            {
                InvokeAndWait(new ActionDispatcherItem(action, priority, context));
            }
            else
            {
                DispatcherItf.Post(action, priority, context, filePath, lineNumber, memberName);
            }
        }

        void IDispatcher.Revoke(string context)
        {
            lock (Synchronization)
            {
                // Only queued items match; an item that is already running is not stopped.
                foreach (var dispatcherItem in Queue.Where(x => x.Context == context))
                {
                    dispatcherItem.Cancel();
                }

                // Removes by the Cancelled flag, so items cancelled earlier go too.
                Queue.RemoveAll(x => x.Cancelled);

                // Wakes invokers of the removed items so they can return.
                Monitor.PulseAll(Synchronization);
            }
        }

        /// <summary>
        /// Waits until the queue is empty and nothing runs.
        /// </summary>
        void IDispatcher.WaitForIdle()
        {
            // Throws when called from the dispatcher thread, since that thread would wait for work
            // that only it can run.
            ThreadUtils.ThrowWhenIAmOnYourThread(Thread);

            lock (Synchronization)
            {
                // Also returns once the dispatcher is stopped, so callers do not wait forever
                // after it is disposed.
                while (!Stopped && (Current != null || Queue.Count > 0))
                {
                    Monitor.Wait(Synchronization);
                }
            }
        }

        bool IDispatcher.AmIOnYourThread()
        {
            return Thread.CurrentThread == Thread;
        }

        void IDispatcher.ThrowWhenIAmNotOnYourThread()
        {
            ThreadUtils.ThrowWhenIAmNotOnYourThread(Thread);
        }

        void IDispatcher.ThrowWhenIAmOnYourThread()
        {
            ThreadUtils.ThrowWhenIAmOnYourThread(Thread);
        }

        /// <summary>
        /// Stops taking queued work and returns once the running item is done.
        /// </summary>
        void IDispatcher.Suspend()
        {
            // On the dispatcher thread, Current would be the caller's own item and could never
            // become null.
            ThreadUtils.ThrowWhenIAmOnYourThread(Thread);

            lock (Synchronization)
            {
                Suspended = true;

                // Run pulses after each item finishes, which ends this wait; Run then waits
                // because Suspended is set.
                while (Current != null)
                {
                    Monitor.Wait(Synchronization);
                }
            }
        }

        void IDispatcher.Resume()
        {
            ThreadUtils.ThrowWhenIAmOnYourThread(Thread);

            lock (Synchronization)
            {
                Suspended = false;

                // Wakes Run, which has been waiting while Suspended was set.
                Monitor.PulseAll(Synchronization);
            }
        }

        #endregion
    }
}
