using System;

namespace Core.Shared.Interfaces.Dispatchers
{
    /// <summary>
    /// An exception thrown by dispatcher work; a listener sets Handled to keep it from being rethrown.
    /// </summary>
    public sealed class DispatcherException
    {
        #region Properties

        public Exception Exception { get; set; }

        public bool Handled { get; set; }

        #endregion
    }
}
