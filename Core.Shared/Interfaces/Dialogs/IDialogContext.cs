using System;

namespace Core.Shared.Interfaces.Dialogs
{
    /// <summary>
    /// The data context of a dialog window; the dialogs service sets the Request actions, which
    /// the view model calls to ask for the matching notification.
    /// </summary>
    public interface IDialogContext
    {
        /// <summary>
        /// Unique id; the open dialogs are tracked by it.
        /// </summary>
        string Id { get; }

        bool TopMost { get; set; }

        /// <summary>
        /// While true, closing the window asks for cancel instead.
        /// </summary>
        bool BlockClose { get; set; }

        /// <summary>
        /// The dialog window is the active window.
        /// </summary>
        bool IsActive { get; set; }

        Action RequestCancel { get; set; }

        Action RequestReset { get; set; }

        Action RequestApply { get; set; }

        Action RequestOK { get; set; }

        DialogResult DialogResult { get; set; }
    }
}
