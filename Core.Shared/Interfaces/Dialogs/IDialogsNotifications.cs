/*
 * Counterparts of a dialog's own Opened and Closed, raised for every dialog the service shows.
 */
using Core.Shared.Interfaces.Notifications;

namespace Core.Shared.Interfaces.Dialogs
{
    public interface IDialogsNotifications
    {
        INotification<IDialog> DialogOpened { get; }

        INotification<IDialog> DialogClosed { get; }
    }
}
