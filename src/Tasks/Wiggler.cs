/*
 * Rotates the shared UI slightly back and forth whenever a whole timer interval passes with no
 * key-up or mouse move in the main window or in any open dialog. The input handlers call Defer,
 * which posts a flag set to the dispatcher. Each timer tick starts the wiggle unless that flag was
 * set, then clears it. Dialog open and close notifications add and remove the same handlers on
 * each dialog's window, so input there also counts.
 */
#region

using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Core.Shared.Interfaces.Dialogs;
using Core.Shared.Interfaces.Dispatchers;
using Core.Shared.Interfaces.Dispose;
using Core.Shared.Translations;
using Core.Shared.Utilities;
using Core.Shared.Utilities.Dispose;
using Core.Shared.Utilities.Global;
using Core.Shared.Utilities.Tasks;

#endregion

namespace Core.Shared.Presentation.Tasks {
  public sealed partial class Wiggler : DisposableObjectBase {
    #region Properties

    private TimeSpan WiggleDelay { get; }

    private IDispatcher Dispatcher { get; }

    /// <summary>
    /// A key-up or mouse move was seen since the last tick.
    /// </summary>
    private bool Activity { get; set; }

    #endregion

    #region Constructors

    private static string Id => nameof(Wiggler);

    public Wiggler(IDisposeStack disposeStack, IDispatcher dispatcher,
                   IInputElement window, IDialogs dialogs, TimeSpan interval) : base(disposeStack) {
      // Each of the three wiggle steps holds for this long, so one wiggle lasts about 600 ms
      // before the angle is reset.
      WiggleDelay = TimeSpan.FromMilliseconds(200);

      Dispatcher = dispatcher;

      dialogs.Notifications.DialogOpened.Associate(DisposeStack, DialogOpened);
      dialogs.Notifications.DialogClosed.Associate(DisposeStack, DialogClosed);

      DisposeStack.Push(
        new DisposableAction(() => { window.PreviewKeyUp += OnPreviewKeyUp; },
          () => { window.PreviewKeyUp -= OnPreviewKeyUp; }));
      DisposeStack.Push(new DisposableAction(() => { window.MouseMove += OnMouseMove; },
        () => { window.MouseMove -= OnMouseMove; }));

      // Sleeping (partially) depends on the above being initialized
      new SleepTimer(DisposeStack, Dispatcher, Id, Id).TimerItf.Start(() => {
        // The wiggle runs without being awaited, so the tick returns at once. Activity is cleared
        // either way, so new input must arrive within the next interval to skip the next wiggle.
        if (!Activity) TaskExtensions.NoWait(WiggleAsync());

        Activity = false;
      }, interval);
    }

    #endregion

    #region Private functions

    private void DialogOpened(IDialog dialog) {
      var window = (IInputElement)dialog.Window;

      window.PreviewKeyUp += OnPreviewKeyUp;
      window.MouseMove += OnMouseMove;
    }

    private void DialogClosed(IDialog dialog) {
      var window = (IInputElement)dialog.Window;

      window.PreviewKeyUp -= OnPreviewKeyUp;
      window.MouseMove -= OnMouseMove;
    }

    public void Defer() {
      // Once the flag is set, further events post nothing until the next tick clears it, so rapid
      // mouse moves do not each queue a dispatcher item.
      if (Activity) return;

      Dispatcher.Post(() => Activity = true);
    }

    private async Task WiggleAsync() {
      // Example: the angle goes to 1, then 0, then -1, each held for WiggleDelay, and the final
      // assignment returns it to 0 so the UI does not stay tilted.
      foreach (var angle in new[] { 1, 0, -1 }) {
        GlobalShortcut.UISettings.RotateAngle = angle;
        await Task.Delay(WiggleDelay);
      }

      GlobalShortcut.UISettings.RotateAngle = 0;
    }

    private void OnPreviewKeyUp(object sender, KeyEventArgs e) { Defer(); }

    private void OnMouseMove(object sender, MouseEventArgs e) { Defer(); }
    #endregion
  }
}
