using System.Windows;
using System.Windows.Input;
using Core.Shared.Interfaces.Interactors;
using Core.Shared.Interfaces.Notifications;
using Core.Shared.Utilities.Notifications;

namespace Core.Shared.Presentation.Interactors
{
    /// <summary>
    /// Source of the key events of the windows.
    /// </summary>
    public sealed class KeyEventsSource : IKeyEventsSource
    {
        /// <summary>
        /// Gets the 'PreProcessKey' event.
        /// </summary>
        private Notification<KeyEvent> PreProcessKey { get; } = new Notification<KeyEvent>(nameof(PreProcessKey));

        /// <summary>
        /// Gets the 'ProcessKey' event.
        /// </summary>
        private Notification<KeyEvent> ProcessKey { get; } = new Notification<KeyEvent>(nameof(ProcessKey));

        /// <summary>
        /// Gets the 'PreProcessKey' event.
        /// </summary>
        INotification<KeyEvent> IKeyEventsSource.PreProcessKey => PreProcessKey;

        /// <summary>
        /// Gets the 'ProcessKey' event.
        /// </summary>
        INotification<KeyEvent> IKeyEventsSource.ProcessKey => ProcessKey;

        /// <summary>
        /// Add 'window' to control.
        /// </summary>
        /// <param name="window"></param>
        void IKeyEventsSource.AddWindow(object window)
        {
            // Non-IInputElement windows are ignored, so callers need not filter them.
            if (!(window is IInputElement inputElement))
            {
                return;
            }

            // Preview and bubbling events feed separate notifications, letting listeners act
            // before or after controls see the key.
            inputElement.PreviewKeyDown += OnPreviewKeyDown;
            inputElement.PreviewKeyUp += OnPreviewKeyUp;
            inputElement.KeyDown += OnKeyDown;
            inputElement.KeyUp += OnKeyUp;
        }

        /// <summary>
        /// Remove 'window' to control.
        /// </summary>
        /// <param name="window"></param>
        void IKeyEventsSource.RemoveWindow(object window)
        {
            if (!(window is IInputElement inputElement))
            {
                return;
            }

            // Must receive the same instance given to AddWindow for the handlers to detach.
            inputElement.PreviewKeyDown -= OnPreviewKeyDown;
            inputElement.PreviewKeyUp -= OnPreviewKeyUp;
            inputElement.KeyDown -= OnKeyDown;
            inputElement.KeyUp -= OnKeyUp;
        }

        /// <summary>
        /// Handle KeyDown KeyEventArgs and send notification. 
        /// </summary>
        /// <param name="keyEventArgs">Contains the data for the key event.</param>
        /// <param name="notification">Notification to send</param>
        private static bool HandleKeyDown(KeyEventArgs keyEventArgs, Notification<KeyEvent> notification)
        {
            // Modifiers are read from the global keyboard state at event time, not from the event
            // args.
            var keyEvent = new KeyEvent
                           {
                               Key = RealKey(keyEventArgs),
                               KeyState = KeyState.Down,
                               ModifierKeys = Keyboard.Modifiers,
                               Handled = false
                           };

            // The check lets raising see the Handled flag set by listeners.
            notification.RaiseNotificationItf.Raise(keyEvent, () => keyEvent.Handled);

            return keyEvent.Handled;
        }

        /// <summary>
        /// Handle KeyUp KeyEventArgs and send notification. 
        /// </summary>
        /// <param name="keyEventArgs">Contains the data for the key event.</param>
        /// <param name="notification">Notification to send</param>
        private static bool HandleKeyUp(KeyEventArgs keyEventArgs, Notification<KeyEvent> notification)
        {
            var keyEvent = new KeyEvent
                           {
                               Key = RealKey(keyEventArgs),
                               KeyState = KeyState.Up,
                               ModifierKeys = Keyboard.Modifiers,
                               Handled = false
                           };

            notification.RaiseNotificationItf.Raise(keyEvent, () => keyEvent.Handled);

            return keyEvent.Handled;
        }

        /// <summary>
        /// Gets the keys that produced the given KeyDown or KeyUp event.
        /// </summary>
        /// <param name="keyEventArgs">Contains the data for the key event.</param>
        /// <returns></returns>
        private static Key RealKey(KeyEventArgs keyEventArgs)
        {
            // WPF reports Alt combinations, IME input and dead keys under placeholder keys; the
            // real key is taken from the matching property.
            switch (keyEventArgs.Key)
            {
                // For example, Alt+F arrives as Key.System with SystemKey F, and F is reported.
                case Key.System:
                    return keyEventArgs.SystemKey;
                case Key.ImeProcessed:
                    return keyEventArgs.ImeProcessedKey;
                case Key.DeadCharProcessed:
                    return keyEventArgs.DeadCharProcessedKey;
                default:
                    return keyEventArgs.Key;
            }
        }

        /// <summary>
        /// Preview KeyDown 
        /// </summary>
        /// <param name="sender">The 'sender' object.</param>
        /// <param name="keyEventArgs">Contains the data for the key event.</param>
        private void OnPreviewKeyDown(object sender, KeyEventArgs keyEventArgs)
        {
            // A handled preview stops WPF from raising KeyDown, so ProcessKey listeners are then
            // skipped.
            keyEventArgs.Handled = HandleKeyDown(keyEventArgs, PreProcessKey);
        }

        /// <summary>
        /// KeyDown
        /// </summary>
        /// <param name="sender">The 'sender' object.</param>
        /// <param name="keyEventArgs">Contains the data for the key event.</param>
        private void OnKeyDown(object sender, KeyEventArgs keyEventArgs)
        {
            keyEventArgs.Handled = HandleKeyDown(keyEventArgs, ProcessKey);
        }

        /// <summary>
        /// Preview KeyUp
        /// </summary>
        /// <param name="sender">The 'sender' object.</param>
        /// <param name="keyEventArgs">Contains the data for the key event.</param>
        private void OnPreviewKeyUp(object sender, KeyEventArgs keyEventArgs)
        {
            keyEventArgs.Handled = HandleKeyUp(keyEventArgs, PreProcessKey);
        }

        /// <summary>
        /// KeyUp
        /// </summary>
        /// <param name="sender">The 'sender' object.</param>
        /// <param name="keyEventArgs">Contains the data for the key event.</param>
        private void OnKeyUp(object sender, KeyEventArgs keyEventArgs)
        {
            keyEventArgs.Handled = HandleKeyUp(keyEventArgs, ProcessKey);
        }
    }
}
