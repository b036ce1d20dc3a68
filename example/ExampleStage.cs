/*
 * Replaces the global key, text input and local user message services. It then registers the two
 * user message view models with a new Dialogs object and wires the launcher and zoom keys to
 * disposeStack. The main window is fetched on the UI thread and hooked last, through a
 * DisposableAction whose undo detaches it from both input sources. WPF objects belong to the UI
 * thread, so all window work goes through uiDispatcher.Invoke.
 */
using System.Windows;
using Core.Shared.Interfaces.Deployment;
using Core.Shared.Interfaces.Dispose;
using Core.Shared.Interfaces.Generics;
using Core.Shared.Presentation.Dialogs;
using Core.Shared.Presentation.Interactors;
using Core.Shared.Presentation.UserMessages.Input;
using Core.Shared.Presentation.UserMessages.MessageBox;
using Core.Shared.Utilities.Deployment;
using Core.Shared.Utilities.Dispose;
using Core.Shared.Utilities.Global;
using Core.Shared.Utilities.UserMessages;
using Core.Shared.Utilities.UserMessages.Input;
using Core.Shared.Utilities.UserMessages.MessageBox;

namespace Example
{
    /// <summary>
    /// Sets up the key and text input sources, the user messages, the dialogs, the input dialog
    /// launcher and the zoom keys; disposing the stack undoes it.
    /// </summary>
    public sealed class ExampleStage : DeploymentStage
    {
        public override Result Deploy(DeploymentModel deploymentModel, IDisposeStack disposeStack)
        {
            var uiDispatcher = deploymentModel.UIDispatcher;

            GlobalShortcut.KeyEvents = new KeyEventsSource();
            GlobalShortcut.TextInput = new TextInputSource();
            GlobalShortcut.LocalUserMessages = new LocalUserMessages(deploymentModel.DispatcherForNotifications);

            var dialogs = new Dialogs(disposeStack, uiDispatcher, deploymentModel.DispatcherForNotifications);
            // Maps each view model type to the dialog window that shows it; MainWindow later shows
            // a MessageBoxViewModel through this same dialogs object.
            dialogs.RegisterDialogsItf.RegisterDialog<MessageBoxViewModel, MessageBoxDialog>();
            dialogs.RegisterDialogsItf.RegisterDialog<InputViewModel, InputDialog>();

            new InputDialogLauncher(disposeStack, dialogs, GlobalShortcut.Settings.UserMessagesPoster);

            GlobalShortcut.UISettings.AddZoomFactorInteractors(disposeStack);

            // Read inside Invoke because Application.Current.MainWindow may only be touched on the
            // UI thread.
            var mainWindow = uiDispatcher.Invoke(() => (MainWindow)Application.Current.MainWindow);

            // The window gets its dialogs and joins both input sources in one UI-thread call. The
            // undo removes it from the sources but leaves Dialogs set.
            disposeStack.Push(new DisposableAction(() => uiDispatcher.Invoke(() =>
                                                   {
                                                       mainWindow.Dialogs = dialogs;
                                                       GlobalShortcut.KeyEvents.AddWindow(mainWindow);
                                                       GlobalShortcut.TextInput.AddWindow(mainWindow);
                                                   }),
                                                   () => uiDispatcher.Invoke(() =>
                                                   {
                                                       GlobalShortcut.KeyEvents.RemoveWindow(mainWindow);
                                                       GlobalShortcut.TextInput.RemoveWindow(mainWindow);
                                                   })));

            return Result.OK();
        }
    }
}
