using System;
using Core.Shared.Interfaces.Dispose;
using Core.Shared.Interfaces.Log;
using Core.Shared.Utilities.Dispose;
using Core.Shared.Utilities.Log;

namespace Core.Shared.Utilities.Process
{
    /// <summary>
    /// Base of the handlers that log an unhandled exception and end the process.
    /// </summary>
    public abstract class UnhandledExceptionHandlerBase : DisposableObjectBase
    {
        #region Properties

        protected ILog Log { get; }

        private ILogGenerator LogGenerator { get; }

        #endregion

        #region Constructors

        protected UnhandledExceptionHandlerBase(IDisposeStack disposeStack, ILogGenerator logGenerator) : base(disposeStack)
        {
            Log = LogFactory.GetLog(GetType());
            LogGenerator = logGenerator;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Logs, disposes the log generator so the file is complete, and exits with code 1.
        /// </summary>
        protected void ForceExit(Exception exception)
        {
            Log.WriteError($"Exiting after {exception?.GetType().Name}: {exception?.Message}");

            LogGenerator.Dispose();

            Environment.Exit(1);
        }

        #endregion
    }
}
