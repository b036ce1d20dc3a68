using Core.Shared.Utilities.Dialogs;

namespace Core.Shared.Utilities.Browse
{
    /// <summary>
    /// View model of the browse dialog.
    /// </summary>
    public sealed class BrowseViewModel : DialogContext
    {
    }
}
