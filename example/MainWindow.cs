/*
 * A window built in code with a progress bar, two buttons and an answer line. The progress methods
 * show the bar and disable the buttons, or the reverse. The message box button awaits Dialogs.Show
 * and prints the chosen result. The input button subscribes to InputProvided and then adds an
 * input request; it prints the first answer to that very request and unsubscribes. Dialogs must be
 * set before the message box button is used.
 */
using System.Windows;
using System.Windows.Controls;
using Core.Shared.Interfaces.Dialogs;
using Core.Shared.Interfaces.UserMessageService.Models;
using Core.Shared.Interfaces.Windows;
using Core.Shared.Utilities.Dispose;
using Core.Shared.Utilities.Global;
using Core.Shared.Utilities.UserMessages.MessageBox;

namespace Example
{
    /// <summary>
    /// A progress bar while the application starts and stops, a button that shows a message box
    /// and a button that asks for input, with the answers below them.
    /// </summary>
    public sealed class MainWindow : Window, IMainWindow
    {
        #region Properties

        /// <summary>
        /// Set by ExampleStage once the dialogs are registered.
        /// </summary>
        public IDialogs Dialogs { get; set; }

        private ProgressBar ProgressBar { get; } = new ProgressBar { IsIndeterminate = true, Height = 8 };

        private StackPanel Buttons { get; } = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 10, 0, 10) };

        private TextBlock Answer { get; } = new TextBlock();

        #endregion

        #region Constructors

        public MainWindow()
        {
            Title = "Example";

            var messageBoxButton = new Button { Content = "Show a message box", Margin = new Thickness(0, 0, 10, 0) };
            messageBoxButton.Click += (_, __) => ShowMessageBox();

            var inputButton = new Button { Content = "Ask for input" };
            inputButton.Click += (_, __) => AskForInput();

            Buttons.Children.Add(messageBoxButton);
            Buttons.Children.Add(inputButton);

            // The progress bar, the buttons and the answer stack vertically in that order.
            Content = new StackPanel { Margin = new Thickness(10), Children = { ProgressBar, Buttons, Answer } };
        }

        #endregion

        #region IMainWindow

        public void StartProgressIndication()
        {
            ProgressBar.Visibility = Visibility.Visible;
            Buttons.IsEnabled = false;
        }

        public void StopProgressIndication()
        {
            ProgressBar.Visibility = Visibility.Collapsed;
            Buttons.IsEnabled = true;
        }

        #endregion

        #region Helpers

        private async void ShowMessageBox()
        {
            var messageBoxViewModel = new MessageBoxViewModel(UserMessageType.ConfirmationWarning, "Do you want to go on?");

            // The view model is kept in a variable so that its Result, set through the dialog, can
            // be read once the task completes.
            await Dialogs.Show(_ => messageBoxViewModel, null, true, false).Task;

            Answer.Text = $"Message box: {messageBoxViewModel.Result}";
        }

        private void AskForInput()
        {
            var inputUserMessageModel = new InputUserMessageModel { Target = Participants.Me, Message = "What is your name?" };
            // A stack of its own, so this single subscription can be ended from inside its own
            // handler.
            var subscription = new DisposeStack();

            GlobalShortcut.LocalUserMessages.Notifications.InputProvided.Associate(subscription, x =>
            {
                // InputProvided fires for every answered input, so only the answer to this
                // request, matched by reference, is handled.
                if (x != inputUserMessageModel)
                {
                    return;
                }

                // Disposing removes the handler. Raise loops over a snapshot, so removing it
                // during the raise is allowed.
                subscription.Dispose();

                // Handlers run on the notification dispatcher, so the text is set by posting to
                // the window's own dispatcher.
                Dispatcher.Post(() => Answer.Text = x.Provided ? $"Input: {x.Input}" : "Input: cancelled");
            });

            // Subscribing before adding means the answer cannot arrive before the handler is in
            // place.
            GlobalShortcut.LocalUserMessages.Add(inputUserMessageModel);
        }

        #endregion
    }
}
