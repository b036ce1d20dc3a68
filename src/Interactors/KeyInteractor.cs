using System;
using System.Windows.Input;
using Core.Shared.Interfaces.Interactors;
using Core.Shared.Utilities.Dispose;
using Core.Shared.Utilities.Global;
using Core.Shared.Utilities.Notifications;
using Core.Shared.Interfaces.Dispose;

namespace Core.Shared.Presentation.Interactors
{
    /// <summary>
    /// Interactor to handle Key
    /// </summary>
    public class KeyInteractor : DisposableObjectBase
    {
        /// <summary>
        /// The kay need to handle.
        /// </summary>
        private Key Key { get; }

        /// <summary>
        /// KeyState to handle.
        /// </summary>
        private KeyState KeyState { get; }

        /// <summary>
        /// Optional ModifierKeys to handle.
        /// </summary>
        private ModifierKeys ModifierKeys { get; }

        /// <summary>
        /// Optional Predicate to handle key.
        /// </summary>
        private Func<bool> Predicate { get; }

        /// <summary>
        /// Action to invoke when key has handled
        /// </summary>
        public Func<bool> ProcessKey { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="disposeStack">Stack to push this on Dispose.</param>
        /// <param name="key">Key to handle</param>
        /// <param name="keyState">KeyState to handle</param>
        /// <param name="modifierKeys">Optional ModifierKeys to handle.</param>
        /// <param name="predicate">Optional Predicate to handle key.</param>
        /// <param name="processKey">Action to invoke when key has handled.</param>
        public KeyInteractor(IDisposeStack disposeStack, Key key, KeyState keyState, ModifierKeys modifierKeys, Func<bool> predicate, Func<bool> processKey )
            : base(disposeStack)
        {
            // Fields are set before subscribing so the handler never sees them uninitialised.
            Key = key;
            KeyState = keyState;
            ModifierKeys = modifierKeys;
            Predicate = predicate;
            ProcessKey = processKey;
            // Throws before subscribing, so a missing source leaves nothing attached to the
            // dispose stack.
            if (GlobalShortcut.KeyEvents == null)
            {
                throw new InvalidOperationException($"You need to specify a GlobalShortcut.{nameof(GlobalShortcut.KeyEvents)} in your Deployment Controller");
            }

            // Both subscriptions are tied to the dispose stack, so disposing the interactor stops
            // key handling.
            GlobalShortcut.KeyEvents.PreProcessKey.Associate(DisposeStack, OnProcessKey);
            GlobalShortcut.KeyEvents.ProcessKey.Associate(DisposeStack, OnProcessKey);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="disposeStack">Stack to push this on Dispose.</param>
        /// <param name="key">Key to handle</param>
        /// <param name="keyState">KeyState to handle</param>
        /// <param name="modifierKeys">Optional ModifierKeys to handle.</param>
        /// <param name="predicate">Optional Predicate to handle key.</param>
        /// <param name="processKey">Action to invoke when key has handled</param>
        public KeyInteractor(IDisposeStack disposeStack, Key key, KeyState keyState, ModifierKeys modifierKeys, Func<bool> predicate, Action processKey)
            : this(disposeStack, key, keyState, modifierKeys, predicate, () =>
                                                                         {
                                                                             // An Action handler always reports the key as
                                                                             // handled.
                                                                             processKey();
                                                                             return true;
                                                                         })
        {
        }

        /// <summary>
        /// Process notification.
        /// </summary>
        /// <param name="keyEvent"></param>
        private void OnProcessKey(KeyEvent keyEvent)
        {
            // Modifiers must match exactly; Ctrl+Shift+S does not match a Ctrl+S interactor.
            // Predicate is called only after the key checks; without one, every match counts.
            if (keyEvent.Key == Key && keyEvent.KeyState == KeyState && keyEvent.ModifierKeys == ModifierKeys && (Predicate == null || Predicate()))
            {
                // The return value of ProcessKey decides whether WPF stops routing the key.
                keyEvent.Handled = ProcessKey();
            }
        }
    }
}
