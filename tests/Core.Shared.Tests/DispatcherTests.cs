/*
 * Tests the dispatcher, which runs posted or invoked work on a thread of its own. Create builds
 * one on a dispose stack that Dispose tears down after each test. Passing disallowInvokes makes
 * Invoke throw while Post still works. Suspend holds queued work back, so a test can enqueue
 * several items and then check the order Resume runs them in.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Core.Shared.Interfaces.Dispatchers;
using Core.Shared.Utilities.Dispatchers;
using Core.Shared.Utilities.Dispose;
using Xunit;

namespace Core.Shared.Tests
{
    public class DispatcherTests : IDisposable
    {
        private DisposeStack DisposeStack { get; } = new DisposeStack();

        private IDispatcher Create(bool disallowInvokes = false)
        {
            return new Dispatcher(DisposeStack, "Test", "Test", ApartmentState.MTA, false, disallowInvokes);
        }

        public void Dispose()
        {
            DisposeStack.Dispose();
        }

        [Fact]
        public void Invoke_ReturnsTheResultFromTheDispatcherThread()
        {
            var dispatcher = Create();

            var threadId = dispatcher.Invoke(() => Environment.CurrentManagedThreadId);

            Assert.Equal(dispatcher.ThreadId, threadId);
            // The dispatcher thread is also checked to differ from the test thread.
            Assert.NotEqual(Environment.CurrentManagedThreadId, threadId);
        }

        [Fact]
        public void Invoke_RethrowsTheWorksException()
        {
            var dispatcher = Create();

            // The exception thrown on the dispatcher thread reaches the caller with the same type
            // and message.
            var exception = Assert.Throws<ArgumentException>(() => dispatcher.Invoke(() => throw new ArgumentException("work failed")));

            Assert.Equal("work failed", exception.Message);
        }

        [Fact]
        public void Invoke_WhenInvokesAreDisallowed_ThrowsButPostRuns()
        {
            var dispatcher = Create(true);
            var posted = new ManualResetEventSlim();

            Assert.Throws<InvalidOperationException>(() => dispatcher.Invoke(() => { }));
            // posted.Set is passed as a method group and becomes the posted work.
            dispatcher.Post(posted.Set);

            Assert.True(posted.Wait(5000));
        }

        [Fact]
        public void Post_WhileSuspended_WaitsThenRunsByPriorityThenInOrder()
        {
            var dispatcher = Create();
            var calls = new List<string>();
            dispatcher.Suspend();

            // Five items are queued while suspended. They are expected to run as Render, then both
            // Normal items in posting order, then Background, then Idle; a Post without a priority
            // counts as Normal.
            dispatcher.Post(() => calls.Add("idle"), DispatcherPriority.Idle);
            dispatcher.Post(() => calls.Add("normal 1"));
            dispatcher.Post(() => calls.Add("background"), DispatcherPriority.Background);
            dispatcher.Post(() => calls.Add("render"), DispatcherPriority.Render);
            dispatcher.Post(() => calls.Add("normal 2"));
            // The pause gives a suspended dispatcher time to run anything, so the empty list shows
            // nothing ran.
            Thread.Sleep(100);
            Assert.Empty(calls);
            dispatcher.Resume();
            dispatcher.WaitForIdle();

            Assert.Equal(new[] { "render", "normal 1", "normal 2", "background", "idle" }, calls);
        }

        [Fact]
        public void Revoke_CancelsQueuedWorkOfThatContextOnly()
        {
            var dispatcher = Create();
            var calls = new List<string>();
            dispatcher.Suspend();

            // The third argument is a context, and Revoke drops only the queued work posted with
            // that context.
            dispatcher.Post(() => calls.Add("revoked"), DispatcherPriority.Normal, "revoked");
            dispatcher.Post(() => calls.Add("kept"), DispatcherPriority.Normal, "kept");
            dispatcher.Revoke("revoked");
            dispatcher.Resume();
            dispatcher.WaitForIdle();

            Assert.Equal(new[] { "kept" }, calls);
        }

        [Fact]
        public void WaitForIdle_ReturnsOnlyAfterTheQueuedWorkRan()
        {
            var dispatcher = Create();
            var done = false;

            dispatcher.Post(() =>
            {
                // The sleep means done would still be false if WaitForIdle returned before the
                // work finished.
                Thread.Sleep(200);
                done = true;
            });
            dispatcher.WaitForIdle();

            Assert.True(done);
        }
    }
}
