namespace Core.Shared.Interfaces.Dialogs
{
    public interface IShowDialog
    {
        /// <summary>
        /// Shows the dialog and returns; false when it was already visible.
        /// </summary>
        bool ShowWithoutBlocking();

        /// <summary>
        /// Shows the dialog and returns its result once it has closed.
        /// </summary>
        bool? ShowAndBlock();
    }
}
