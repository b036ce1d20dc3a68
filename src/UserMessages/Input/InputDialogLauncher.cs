/*
 * Shows an input dialog for each input-type user message addressed to this launcher's target, to
 * All or to Me, and reports the user's answer back to the local user message store. Messages
 * arrive through a notification and are filtered. Matching messages are then handled on the UI
 * dispatcher, where the dialog is shown and its cancel, OK and closed notifications are tied to
 * the dialog's own dispose stack. OK sends the entered value as accepted. Cancel, or closing the
 * dialog with no result set, sends an empty rejected input and marks the result CancelApp.
 */
#region

using System.Windows;
using Core.Shared.Interfaces.Dialogs;
using Core.Shared.Interfaces.Dispatchers;
using Core.Shared.Interfaces.Dispose;
using Core.Shared.Interfaces.UserMessageService;
using Core.Shared.Interfaces.UserMessageService.Models;
using Core.Shared.Translations;
using Core.Shared.Utilities;
using Core.Shared.Utilities.Dispose;
using Core.Shared.Utilities.Global;
using Core.Shared.Utilities.UserMessages.Input;

#endregion

namespace Core.Shared.Presentation.UserMessages.Input {
  public partial class InputDialogLauncher : DisposableObjectBase {
    #region Properties

    private IDispatcher UIDispatcher { get; }

    private IDialogs Dialogs { get; }

    /// <summary>
    /// Target of the input messages this launcher shows, besides All and Me.
    /// </summary>
    private string TargetOfInterest { get; }

    #endregion

    #region Constructors

    public InputDialogLauncher(IDisposeStack disposeStack,
                               IDialogs dialogs, string targetOfInterest) : base(disposeStack) {
      UIDispatcher = dialogs.UIDispatcher;
      Dialogs = dialogs;
      TargetOfInterest = targetOfInterest;

      // Associations
      GlobalShortcut.LocalUserMessages.Notifications.UserMessageAdded.Associate(DisposeStack,
        OnUserMessageAdded);
    }

    #endregion

    #region Private functions

    private void OnUserMessageAdded(UserMessageModel userMessage) {
      // Only Input messages are shown, and only for the three targets checked next; any other
      // target is ignored.
      if (userMessage.Type != UserMessageType.Input) return;

      if (userMessage.Target == TargetOfInterest ||
          userMessage.Target == Participants.All ||
          userMessage.Target == Participants.Me) {
        UIDispatcher.Post(() => { HandleUserMessageAdded(userMessage); });
      }
    }

    private void HandleUserMessageAdded(UserMessageModel userMessage) {
      // The cast relies on every Input-type message being an InputUserMessageModel; any other type
      // would throw here.
      var inputUserMessageModel = (InputUserMessageModel)userMessage;
      var dialog = Dialogs.Show<InputViewModel>(args =>
          new InputViewModel(args.Item1, args.Item2, Dialogs, inputUserMessageModel),
        userMessage.Context, true, false);

      // Handle any actions needed on the dialog that was opened
      dialog.Notifications.CancelRequested.Associate(dialog.DisposeStack, x => {
        // Cancel and OK set DialogResult before closing, so the Closed handler sees a defined
        // result and does not report the input a second time.
        UIDispatcher.Post(() => {
          GlobalShortcut.LocalUserMessages.ProvideInput(inputUserMessageModel, false, string.Empty);
          x.DialogContext.DialogResult = DialogResult.CancelApp;
          x.Close();
        });
      });

      dialog.Notifications.OKRequested.Associate(dialog.DisposeStack, x => {
        UIDispatcher.Post(() => {
          GlobalShortcut.LocalUserMessages.ProvideInput(inputUserMessageModel, true,
            x.GetDialogContext<InputViewModel>().InputValue);
          x.DialogContext.DialogResult = DialogResult.OK;
          x.Close();
        });
      });

      dialog.Notifications.Closed.Associate(dialog.DisposeStack, x => {
        UIDispatcher.Post(() => {
          // Only a close with no result yet, such as closing the window directly, reports a
          // cancelled input here.
          if (x.DialogContext.DialogResult != DialogResult.Undefined) return;

          GlobalShortcut.LocalUserMessages.ProvideInput(inputUserMessageModel, false, string.Empty);
          x.DialogContext.DialogResult = DialogResult.CancelApp;
        });
      });
    }

    #endregion
  }
}
