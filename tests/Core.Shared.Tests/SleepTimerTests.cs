/*
 * Tests that the sleep timer posts its action to the given dispatcher at each interval and stops
 * once its own dispose stack is disposed. The timer lives on a stack separate from the
 * dispatcher's, so it can be disposed mid-test while the dispatcher keeps running.
 */
using System;
using System.Threading;
using Core.Shared.Utilities.Dispatchers;
using Core.Shared.Utilities.Dispose;
using Core.Shared.Utilities.Tasks;
using Xunit;

namespace Core.Shared.Tests
{
    public class SleepTimerTests
    {
        [Fact]
        public void SleepTimer_PostsTheActionEveryIntervalUntilDisposed()
        {
            using var disposeStack = new DisposeStack();
            var dispatcher = new Dispatcher(disposeStack, "Timer", "Timer", ApartmentState.MTA, false, false);
            var timerStack = new DisposeStack();
            var ticks = 0;
            var threeTicks = new CountdownEvent(3);

            new SleepTimer(timerStack, dispatcher, "Test", "Test").TimerItf.Start(() =>
            {
                Assert.True(dispatcher.DispatcherItf.AmIOnYourThread());
                Interlocked.Increment(ref ticks);
                // Checking the count first keeps Signal from being called on ticks after the
                // third, when the count is already zero.
                if (threeTicks.CurrentCount > 0) threeTicks.Signal();
            }, TimeSpan.FromMilliseconds(20));
            Assert.True(threeTicks.Wait(5000));
            timerStack.Dispose();
            // Lets any tick that was already queued run before the count is taken.
            dispatcher.DispatcherItf.WaitForIdle();
            var ticksWhenDisposed = ticks;
            // Another 100 ms, five intervals, with no new tick shows the timer has stopped.
            Thread.Sleep(100);

            Assert.Equal(ticksWhenDisposed, ticks);
        }
    }
}
