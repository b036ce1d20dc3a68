using System;
using System.Windows;
using Core.Shared.Interfaces.Dispatchers;
using Core.Shared.Interfaces.Dispose;
using Core.Shared.Interfaces.Log;
using Core.Shared.Presentation.Dispatchers;
using Core.Shared.Utilities.Dispose;
using Core.Shared.Utilities.Process;

namespace Core.Shared.Presentation.Process
{
    /// <summary>
    /// Handler to generate a log in an Unhandled Dispatcher Exception.
    /// </summary>
    public class UnhandledDispatcherExceptionHandler : UnhandledExceptionHandlerBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="disposeStack">DisposeStack.</param>
        /// <param name="application">Application.</param>
        /// <param name="logGenerator">A Log Generator.</param>
        public UnhandledDispatcherExceptionHandler(IDisposeStack disposeStack, Application application, ILogGenerator logGenerator)
            : base(disposeStack, logGenerator)
        {
            // Subscription and unsubscription are pushed together, so disposing the stack detaches
            // this handler from the application.
            DisposeStack.Push(new DisposableAction(() => application.DispatcherUnhandledException += OnUnhandledDispatcherException,
                                                   () => application.DispatcherUnhandledException -= OnUnhandledDispatcherException));

            // Also listens to failures raised by every WPFDispatcherWrapper, which are reported
            // through their shared static notification.
            WPFDispatcherWrapper.UnhandledException.Associate(DisposeStack, OnDispatcherUnhandledException);
        }

        /// <summary>
        /// Method that receives UnhandledDispatcherExceptionEventArgs notification.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="dispatcherUnhandledExceptionEventArgs">The event args data</param>
        private void OnUnhandledDispatcherException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs dispatcherUnhandledExceptionEventArgs)
        {
            // The exception is logged first, because ForceExit may end the process before any
            // later write.
            Log.WriteError($"A Unhandled Dispatcher Exception occurred:{Environment.NewLine}{dispatcherUnhandledExceptionEventArgs.Exception}");
            ForceExit(dispatcherUnhandledExceptionEventArgs.Exception);
        }

        /// <summary>
        /// Method that receives DispatcherException notification.
        /// </summary>
        /// <param name="dispatcherException">The event args data</param>
        private void OnDispatcherUnhandledException((IDispatcher IDispatcher, DispatcherException DispatcherException) dispatcherException)
        {
            // The dispatcher name is the WPF thread name and may be null if the thread was never
            // named.
            Log.WriteError($"An UnhandledException occurred in {dispatcherException.IDispatcher.Name}:{Environment.NewLine}{dispatcherException.DispatcherException.Exception}");
            ForceExit(dispatcherException.DispatcherException.Exception);
        }
    }
}
