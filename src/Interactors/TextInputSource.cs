using System.Windows;
using System.Windows.Input;
using Core.Shared.Interfaces.Interactors;
using Core.Shared.Interfaces.Notifications;
using Core.Shared.Utilities.Notifications;

namespace Core.Shared.Presentation.Interactors
{
    /// <summary>
    /// Source of the text input of the windows.
    /// </summary>
    public sealed class TextInputSource : ITextInputSource
    {
        /// <summary>
        /// Gets the 'PreProcessTextInput' event.
        /// </summary>
        private Notification<TextInput> PreProcessTextInput { get; } = new Notification<TextInput>(nameof(PreProcessTextInput));

        /// <summary>
        /// Gets the 'ProcessTextInput' event.
        /// </summary>
        private Notification<TextInput> ProcessTextInput { get; } = new Notification<TextInput>(nameof(ProcessTextInput));

        /// <summary>
        /// Gets the 'PreProcessTextInput' event.
        /// </summary>
        INotification<TextInput> ITextInputSource.PreProcessTextInput => PreProcessTextInput;

        /// <summary>
        /// Gets the 'ProcessTextInput' event.
        /// </summary>
        INotification<TextInput> ITextInputSource.ProcessTextInput => ProcessTextInput;

        /// <summary>
        /// Add 'window' to control.
        /// </summary>
        /// <param name="window"></param>
        void ITextInputSource.AddWindow(object window)
        {
            // Objects that are not IInputElement are ignored silently, so non-WPF windows can be
            // passed.
            if (!(window is IInputElement inputElement))
            {
                return;
            }

            // Attaching the same window twice doubles the handlers, and each notification is then
            // raised twice per input.
            inputElement.PreviewTextInput += OnPreviewTextInput;
            inputElement.TextInput += OnTextInput;
        }

        /// <summary>
        /// Remove 'window' to control.
        /// </summary>
        /// <param name="window"></param>
        void ITextInputSource.RemoveWindow(object window)
        {
            if (!(window is IInputElement inputElement))
            {
                return;
            }

            // Must receive the same window instance passed to AddWindow, or the handlers stay
            // attached.
            inputElement.PreviewTextInput -= OnPreviewTextInput;
            inputElement.TextInput -= OnTextInput;
        }

        /// <summary>
        /// Handle TextCompostionEventArgs and send notification.
        /// </summary>
        /// <param name="textCompositionEventArgs"></param>
        /// <param name="notification"></param>
        private static bool HandleTextInput(TextCompositionEventArgs textCompositionEventArgs, Notification<TextInput> notification)
        {
            // A fresh TextInput per event keeps one listener's Handled flag from leaking into the
            // next input.
            var textInput = new TextInput
                            {
                                Text = textCompositionEventArgs.Text,
                                Handled = false
                            };

            // The check lets raising see the Handled flag set by listeners as it goes.
            notification.RaiseNotificationItf.Raise(textInput, () => textInput.Handled);

            return textInput.Handled;
        }

        /// <summary>
        /// Preview TextInput 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="textCompositionEventArgs"></param>
        private void OnPreviewTextInput(object sender, TextCompositionEventArgs textCompositionEventArgs)
        {
            // Marking the preview handled stops WPF from raising TextInput, so ProcessTextInput is
            // then skipped.
            textCompositionEventArgs.Handled = HandleTextInput(textCompositionEventArgs, PreProcessTextInput);
        }

        /// <summary>
        /// TextInput
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="textCompositionEventArgs"></param>
        private void OnTextInput(object sender, TextCompositionEventArgs textCompositionEventArgs)
        {
            textCompositionEventArgs.Handled = HandleTextInput(textCompositionEventArgs, ProcessTextInput);
        }
    }
}
