using System;
using System.Runtime.CompilerServices;

namespace Core.Shared.Interfaces.Dispatchers
{
    /// <summary>
    /// A thread that runs queued work in priority order.
    /// </summary>
    public interface IDispatcher
    {
        string Id { get; }

        /// <summary>
        /// Name of the dispatcher (for debugging).
        /// </summary>
        string Name { get; }

        int ThreadId { get; }

        bool IsRunning { get; }

        /// <summary>
        /// The dispatcher thread has not any window.
        /// </summary>
        bool Hidden { get; }

        /// <summary>
        /// Invokes are not allowed on this dispatcher.
        /// </summary>
        bool DisallowInvokes { get; }

        /// <summary>
        /// Runs the function on the dispatcher thread, waits and returns its result.
        /// </summary>
        TResult Invoke<TResult>(Func<TResult> function, DispatcherPriority priority = DispatcherPriority.Normal, string context = null,
            [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string memberName = "");

        /// <summary>
        /// Runs the action on the dispatcher thread and waits for it.
        /// </summary>
        void Invoke(Action action, DispatcherPriority priority = DispatcherPriority.Normal, string context = null,
            [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string memberName = "");

        /// <summary>
        /// Queues the action and returns at once.
        /// </summary>
        void Post(Action action, DispatcherPriority priority = DispatcherPriority.Normal, string context = null,
            [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string memberName = "");

        /// <summary>
        /// Posts from another thread; on the dispatcher thread the action runs at once.
        /// </summary>
        void PostWhenNotOnYourThread(Action action, DispatcherPriority priority = DispatcherPriority.Normal, string context = null,
            [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string memberName = "");

        /// <summary>
        /// Cancels the queued work of the context.
        /// </summary>
        void Revoke(string context);

        void WaitForIdle();

        bool AmIOnYourThread();

        void ThrowWhenIAmNotOnYourThread();

        void ThrowWhenIAmOnYourThread();

        void Suspend();

        void Resume();
    }
}
