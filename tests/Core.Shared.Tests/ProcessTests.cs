/*
 * Tests the single-instance lock. A second registration under the same name is refused while the
 * first holder lives, and a new one succeeds once that holder is gone, even though the refused one
 * still exists. Holder registers on a thread of its own and keeps its dispose stack open until
 * Dispose releases the thread and joins it.
 */
using System;
using System.Threading;
using Core.Shared.Utilities.Dispose;
using Core.Shared.Utilities.Process;
using Xunit;

namespace Core.Shared.Tests
{
    public class ProcessTests
    {
        [Fact]
        public void SingleInstance_OnceTheHolderIsGone_ANewInstanceTakesTheLockWhileARefusedOneLives()
        {
            // A random name keeps test runs from clashing with each other or with a real instance.
            var name = Guid.NewGuid().ToString("N");

            using var first = new Holder(name);
            using var second = new Holder(name);
            Assert.True(first.Registered);
            Assert.False(second.Registered);
            // first is disposed here and again by its using at the end; the second call just sets
            // the event and joins a thread that has already ended.
            first.Dispose();
            using var third = new Holder(name);

            Assert.True(third.Registered);
        }

        /// <summary>
        /// Registers and later disposes on a thread of its own, as a separate process would.
        /// </summary>
        private sealed class Holder : IDisposable
        {
            private readonly ManualResetEventSlim _release = new ManualResetEventSlim();
            private readonly Thread _thread;

            public Holder(string name)
            {
                var registered = new ManualResetEventSlim();

                _thread = new Thread(() =>
                {
                    using (var disposeStack = new DisposeStack())
                    {
                        Registered = new SingleInstance(disposeStack, name).Register();
                        registered.Set();
                        // The stack, and with it the registration, stays alive until Dispose sets
                        // _release.
                        _release.Wait();
                    }
                });
                _thread.Start();
                // The constructor waits here, so Registered is set before the caller reads it.
                registered.Wait();
            }

            public bool Registered { get; private set; }

            public void Dispose()
            {
                _release.Set();
                _thread.Join();
            }
        }
    }
}
