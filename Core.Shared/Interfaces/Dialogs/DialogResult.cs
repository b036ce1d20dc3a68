namespace Core.Shared.Interfaces.Dialogs
{
    /// <summary>
    /// How a dialog was answered.
    /// </summary>
    public enum DialogResult
    {
        Undefined,
        OK,
        CancelApp
    }
}
