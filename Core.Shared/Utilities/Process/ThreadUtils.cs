/*
 * Guards that throw InvalidOperationException, naming the thread, when the caller is or is not on
 * a given thread.
 */
using System;
using System.Threading;

namespace Core.Shared.Utilities.Process
{
    public static class ThreadUtils
    {
        /// <summary>
        /// Compares Thread objects by reference through Thread.CurrentThread.
        /// </summary>
        public static void ThrowWhenIAmOnYourThread(Thread thread)
        {
            if (Thread.CurrentThread == thread)
            {
                throw new InvalidOperationException($"Not allowed on thread {thread.Name}");
            }
        }

        public static void ThrowWhenIAmNotOnYourThread(Thread thread)
        {
            if (Thread.CurrentThread != thread)
            {
                throw new InvalidOperationException($"Only allowed on thread {thread.Name}");
            }
        }
    }
}
