/*
 * Subscribes to the app domain's UnhandledException event for as long as its dispose stack lives.
 * It logs the exception object and then leaves through ForceExit.
 */
using System;
using Core.Shared.Interfaces.Dispose;
using Core.Shared.Interfaces.Log;
using Core.Shared.Utilities.Dispose;

namespace Core.Shared.Utilities.Process
{
    /// <summary>
    /// Logs an exception no thread handled and ends the process.
    /// </summary>
    public sealed class UnhandledExceptionHandler : UnhandledExceptionHandlerBase
    {
        #region Constructors

        public UnhandledExceptionHandler(IDisposeStack disposeStack, ILogGenerator logGenerator) : base(disposeStack, logGenerator)
        {
            // Pushed as one pair, so disposing the stack unsubscribes the same handler that was
            // subscribed.
            DisposeStack.Push(new DisposableAction(() => AppDomain.CurrentDomain.UnhandledException += OnUnhandledException,
                                                   () => AppDomain.CurrentDomain.UnhandledException -= OnUnhandledException));
        }

        #endregion

        #region Helpers

        private void OnUnhandledException(object sender, UnhandledExceptionEventArgs eventArgs)
        {
            Log.WriteError($"An unhandled exception occurred:{Environment.NewLine}{eventArgs.ExceptionObject}");
            // ExceptionObject need not be an Exception; the as-cast then yields null, which
            // ForceExit's null-conditional message tolerates.
            ForceExit(eventArgs.ExceptionObject as Exception);
        }

        #endregion
    }
}
