using Core.Shared.Interfaces.Notifications;

namespace Core.Shared.Interfaces.Interactors
{
    /// <summary>
    /// Source of the text input of the windows added to it.
    /// </summary>
    public interface ITextInputSource
    {
        /// <summary>
        /// Raised before the controls see the text.
        /// </summary>
        INotification<TextInput> PreProcessTextInput { get; }

        /// <summary>
        /// Raised after the controls saw the text.
        /// </summary>
        INotification<TextInput> ProcessTextInput { get; }

        void AddWindow(object window);

        void RemoveWindow(object window);
    }
}
