using System;
using System.Threading;
using Core.Shared.Interfaces.Dispatchers;
using Core.Shared.Interfaces.Dispose;
using Core.Shared.Interfaces.Tasks;
using Core.Shared.Utilities.Dispose;

namespace Core.Shared.Utilities.Tasks
{
    /// <summary>
    /// Timer whose thread sleeps an interval, then posts the action to the dispatcher under its
    /// context, until disposed; disposing also revokes a tick still queued.
    /// </summary>
    public sealed class SleepTimer : DisposableObjectBase,
                                     ITimer
    {
        #region Properties

        private IDispatcher Dispatcher { get; }

        private string Name { get; }

        private string Context { get; }

        private ManualResetEventSlim Stopping { get; }

        public ITimer TimerItf => this;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="disposeStack">DisposeStack that stops the timer.</param>
        /// <param name="dispatcher">Dispatcher the action runs on.</param>
        /// <param name="name">Name of the timer thread.</param>
        /// <param name="context">Context of the posted actions.</param>
        public SleepTimer(IDisposeStack disposeStack, IDispatcher dispatcher, string name, string context) : base(disposeStack)
        {
            Dispatcher = dispatcher;
            Name = name;
            Context = context;
            Stopping = DisposeStack.Push(new ManualResetEventSlim());
        }

        #endregion

        #region ITimer

        void ITimer.Start(Action action, TimeSpan interval)
        {
            var thread = new Thread(() =>
                                    {
                                        while (!Stopping.Wait(interval))
                                        {
                                            Dispatcher.Post(action, DispatcherPriority.Normal, Context);
                                        }
                                    })
                         {
                             Name = Name,
                             IsBackground = true
                         };

            DisposeStack.Push(new DisposableAction(thread.Start, () =>
                                                                 {
                                                                     Stopping.Set();
                                                                     thread.Join();
                                                                     Dispatcher.Revoke(Context);
                                                                 }));
        }

        #endregion
    }
}
