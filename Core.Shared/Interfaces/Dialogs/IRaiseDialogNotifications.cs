/*
 * Raises the request notifications of a given dialog; each method matches one request notification
 * of IDialogNotifications.
 */
namespace Core.Shared.Interfaces.Dialogs
{
    public interface IRaiseDialogNotifications
    {
        void RaiseCancelRequested(IDialog dialog);

        void RaiseResetRequested(IDialog dialog);

        void RaiseApplyRequested(IDialog dialog);

        void RaiseOKRequested(IDialog dialog);
    }
}
