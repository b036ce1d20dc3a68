/*
 * Notifications of one dialog, each carrying the dialog itself: when it opens and closes, and the
 * cancel, reset, apply and OK requests that its dialog context asks for.
 */
using Core.Shared.Interfaces.Notifications;

namespace Core.Shared.Interfaces.Dialogs
{
    public interface IDialogNotifications
    {
        INotification<IDialog> Opened { get; }

        INotification<IDialog> CancelRequested { get; }

        INotification<IDialog> ApplyRequested { get; }

        INotification<IDialog> ResetRequested { get; }

        INotification<IDialog> OKRequested { get; }

        INotification<IDialog> Closed { get; }
    }
}
