using Core.Shared.Interfaces.Notifications;

namespace Core.Shared.Interfaces.Interactors
{
    /// <summary>
    /// Source of the key events of the windows added to it.
    /// </summary>
    public interface IKeyEventsSource
    {
        /// <summary>
        /// Raised before the controls see the key.
        /// </summary>
        INotification<KeyEvent> PreProcessKey { get; }

        /// <summary>
        /// Raised after the controls saw the key.
        /// </summary>
        INotification<KeyEvent> ProcessKey { get; }

        void AddWindow(object window);

        void RemoveWindow(object window);
    }
}
