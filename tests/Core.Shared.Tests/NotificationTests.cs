/*
 * Tests notifications: handlers run in subscription order, raising stops once the stop condition
 * returns true, a handler leaves when the dispose stack it was associated with is disposed, and
 * raising through a dispatcher runs handlers on that dispatcher's thread.
 */
using System.Collections.Generic;
using System.Threading;
using Core.Shared.Interfaces.Dispatchers;
using Core.Shared.Utilities.Dispatchers;
using Core.Shared.Utilities.Dispose;
using Core.Shared.Utilities.Notifications;
using Xunit;

namespace Core.Shared.Tests
{
    public class NotificationTests
    {
        [Fact]
        public void Raise_CallsHandlersInSubscriptionOrderUntilStopRaising()
        {
            var notification = new Notification<int>("Test");
            var calls = new List<string>();
            using var disposeStack = new DisposeStack();
            notification.Associate(disposeStack, x => calls.Add("first " + x));
            notification.Associate(disposeStack, x => calls.Add("second " + x));
            notification.Associate(disposeStack, x => calls.Add("third " + x));

            // The condition is checked between handlers. After the second handler Count is 2, so
            // the third never runs.
            notification.RaiseNotificationItf.Raise(1, () => calls.Count == 2);

            Assert.Equal(new[] { "first 1", "second 1" }, calls);
        }

        [Fact]
        public void Associate_HandlerIsGoneAfterItsStackIsDisposed()
        {
            var notification = new Notification<int>("Test");
            var calls = new List<string>();
            using var kept = new DisposeStack();
            var disposed = new DisposeStack();
            notification.Associate(kept, _ => calls.Add("kept"));
            notification.Associate(disposed, _ => calls.Add("disposed"));

            // Disposing a stack removes the handler associated with it, and the other stack's
            // handler stays.
            disposed.Dispose();
            // A condition that always returns false lets every remaining handler run.
            notification.RaiseNotificationItf.Raise(1, () => false);

            Assert.Equal(new[] { "kept" }, calls);
        }

        [Fact]
        public void RaiseThroughDispatcher_RunsHandlersOnTheDispatcherThread()
        {
            using var disposeStack = new DisposeStack();
            // The final true disallows Invoke, so handlers reach the dispatcher thread only by
            // posting.
            IDispatcher dispatcher = new Dispatcher(disposeStack, "Notifications", "Notifications", ApartmentState.MTA, false, true);
            var notification = new Notification("Test");
            var raised = new ManualResetEventSlim();
            var onDispatcherThread = false;
            notification.Associate(disposeStack, () =>
            {
                onDispatcherThread = dispatcher.AmIOnYourThread();
                raised.Set();
            });

            dispatcher.Raise(notification, null);

            Assert.True(raised.Wait(5000));
            // onDispatcherThread is read only after Wait returns, and the handler sets it before
            // signalling raised.
            Assert.True(onDispatcherThread);
        }
    }
}
