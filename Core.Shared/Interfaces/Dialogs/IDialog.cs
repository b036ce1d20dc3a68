using System;
using System.Threading.Tasks;
using Core.Shared.Interfaces.Dispatchers;
using Core.Shared.Interfaces.Dispose;

namespace Core.Shared.Interfaces.Dialogs
{
    /// <summary>
    /// A dialog that is shown.
    /// </summary>
    public interface IDialog
    {
        IDialogNotifications Notifications { get; }

        string Id { get; }

        DateTime ShownAt { get; }

        /// <summary>
        /// Disposed when the dialog closes.
        /// </summary>
        IDisposeStack DisposeStack { get; }

        IDispatcher UIDispatcher { get; }

        IDialogContext DialogContext { get; }

        /// <summary>
        /// The window that shows the dialog.
        /// </summary>
        object Window { get; }

        bool Modal { get; }

        /// <summary>
        /// Completes when the dialog has closed.
        /// </summary>
        Task<IDialog> Task { get; }

        TDialogContext GetDialogContext<TDialogContext>();

        void Hide();

        void Close();
    }
}
