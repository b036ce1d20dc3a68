/*
 * Dispatcher helpers that queue work without waiting, run a function on the thread pool and post
 * its result back, and translate the shared dispatcher priority enum to WPF's.
 */
using System;
using System.Windows.Threading;
using System.Threading.Tasks;

public static class WPFDispatcherExtensions
{
    public static void Post(this Dispatcher dispatcher, Action action, DispatcherPriority priority = DispatcherPriority.Normal)
    {
        dispatcher.BeginInvoke(action, priority);
    }

    public static void RunAsync<TInput, TResult>(this Dispatcher dispatcher, TInput input, Func<TInput, TResult> asyncFunction, Action<TResult> resultAction, DispatcherPriority priority = DispatcherPriority.Normal)
    {
        Task.Run(() =>
        {
            // The function runs on a pool thread, and only its result is marshalled back through
            // Post. If asyncFunction throws, nothing is posted and resultAction never runs.
            var result = asyncFunction(input);
            dispatcher.Post(() => resultAction(result), priority);
        });
    }

    public static DispatcherPriority ToWPFDispatcherPriority(this Core.Shared.Interfaces.Dispatchers.DispatcherPriority priority, bool onWPFDispatcherThread)
    {
        // On the dispatcher thread the requested priority is ignored and Send is returned, even
        // for values the switch below would reject.
        if (onWPFDispatcherThread)
        {
            return DispatcherPriority.Send;
        }

        switch (priority)
        {
            case Core.Shared.Interfaces.Dispatchers.DispatcherPriority.Render:
                return DispatcherPriority.Render;
            case Core.Shared.Interfaces.Dispatchers.DispatcherPriority.Normal:
                return DispatcherPriority.Normal;
            case Core.Shared.Interfaces.Dispatchers.DispatcherPriority.Background:
                return DispatcherPriority.Background;
            case Core.Shared.Interfaces.Dispatchers.DispatcherPriority.Idle:
                // Idle maps to ContextIdle, not to WPF's Idle.
                return DispatcherPriority.ContextIdle;
            
            default:
                throw new ArgumentOutOfRangeException($"priority: {priority}");
        }
    }
}
