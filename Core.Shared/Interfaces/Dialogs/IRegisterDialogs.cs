namespace Core.Shared.Interfaces.Dialogs
{
    public interface IRegisterDialogs
    {
        /// <summary>
        /// Dialog contexts of type TDialogContext are shown in windows of type TDialog.
        /// </summary>
        void RegisterDialog<TDialogContext, TDialog>();
    }
}
