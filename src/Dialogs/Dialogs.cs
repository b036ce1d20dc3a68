/*
 * Maps dialog-context types to window types, shows dialogs on the UI dispatcher and tracks those
 * that are open by their context Id. Every show path goes through PrepareShow, which optionally
 * blocks the application, builds the context and window, picks the owner, wraps both in a
 * DialogWrapper, wires the context's request callbacks, records the wrapper and subscribes to its
 * Opened and Closed notifications. When a dialog closes, HandleDialogClosed disposes its stack,
 * forgets it, gives focus back to its owner, unblocks if it was modal, completes its task and
 * raises DialogClosed. A context type must be registered before it can be shown. Disposing this
 * object closes every open dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Core.Shared.Interfaces.Dialogs;
using Core.Shared.Interfaces.Dispatchers;
using Core.Shared.Interfaces.Dispose;
using Core.Shared.Interfaces.Generics;
using Core.Shared.Interfaces.Notifications;
using Core.Shared.Utilities.Dispose;
using Core.Shared.Utilities.Notifications;

namespace Core.Shared.Presentation.Dialogs
{
  public sealed class Dialogs : DisposableObjectBase, IDialogs, IRegisterDialogs, IDialogsNotifications
  {
    private IDispatcher UIDispatcher { get; }
    private IDispatcher DispatcherForNotifications { get; }
    private Notification<IDialog> DialogOpened { get; } = new Notification<IDialog>(nameof(DialogOpened));
    private Notification<IDialog> DialogClosed { get; } = new Notification<IDialog>(nameof(DialogClosed));

    /// <summary>
    /// Keyed by the context type's simple Name, so two context types with the same name in
    /// different namespaces share one entry.
    /// </summary>
    private Dictionary<string, Type> RegisteredDialogs { get; } = new Dictionary<string, Type>();
    /// <summary>
    /// Keyed by the dialog context's Id; parent lookups and CloseDialog(id) rely on this key.
    /// </summary>
    private Dictionary<string, DialogWrapper> OpenDialogs { get; } = new Dictionary<string, DialogWrapper>();

    public Dialogs(IDisposeStack disposeStack, IDispatcher uiDispatcher, IDispatcher dispatcherForNotifications) : base(disposeStack)
    {
      UIDispatcher = uiDispatcher;
      DispatcherForNotifications = dispatcherForNotifications;

      // Pushed onto the dispose stack, so disposing this object closes all dialogs that are still
      // open.
      DisposeStack.Push(new DisposableAction(CloseAllDialogs));
    }

    public IRegisterDialogs RegisterDialogsItf => this;
    public IDialogs DialogsItf => this;

    #region IDialogs Members

    IDialogsNotifications IDialogs.Notifications => this;
    IDispatcher IDialogs.UIDispatcher => UIDispatcher;

    /// <summary>
    /// These interface members forward to the private methods through UIDispatcher.Invoke, so the
    /// dictionaries and windows are handled on the UI thread.
    /// </summary>
    Result<IDialog> IDialogs.IsShowing<TDialogContext>() => UIDispatcher.Invoke(() => IsShowing<TDialogContext>());

    void IRegisterDialogs.RegisterDialog<TDialogContext, TDialog>()
      => UIDispatcher.Invoke(() => RegisterDialog(typeof(TDialogContext), typeof(TDialog)));

    IDialog IDialogs.Show<TDialogContext>(Func<(IDisposeStack disposeStack, IDispatcher dispatcher), TDialogContext> createDialogContextFunc,
      string parentDialogId, bool modal, bool topmost)
        => UIDispatcher.Invoke(() => Show(createDialogContextFunc, parentDialogId, modal, topmost));

    /// <summary>
    /// Returns the wrapper's Task, which completes in HandleDialogClosed when the dialog closes.
    /// </summary>
    Task<IDialog> IDialogs.ShowAsync<TDialogContext>(Func<(IDisposeStack disposeStack, IDispatcher dispatcher), TDialogContext> createDialogContextFunc,
      string parentDialogId, bool modal, bool topmost)
        => UIDispatcher.Invoke(() => Show(createDialogContextFunc, parentDialogId, modal, topmost).Task);

    bool? IDialogs.ShowAndBlock<TDialogContext>(Func<(IDisposeStack disposeStack, IDispatcher dispatcher), TDialogContext> createDialogContextFunc,
      string parentDialogId, bool modal, bool topmost)
        => UIDispatcher.Invoke(() => ShowAndBlock(createDialogContextFunc, parentDialogId, modal, topmost));

    void IDialogs.CloseDialog<T>() => UIDispatcher.Invoke(CloseDialog<T>);

    void IDialogs.CloseDialog(string id) => UIDispatcher.Invoke(() => CloseDialog(id));

    void IDialogs.CloseAllDialogs() => UIDispatcher.Invoke(CloseAllDialogs);

    #endregion

    void CloseDialog<T>()
    {
      // Matches on the exact runtime type, so subclasses of T are not closed. The ToList snapshot
      // keeps removals triggered by closing from changing the sequence being enumerated.
      OpenDialogs
        .Where(x => x.Value.DialogItf.DialogContext.GetType() == typeof(T)).ToList()
        .ForEach(x => x.Value.DialogItf.Close());
    }

    void CloseDialog(string id)
    {
      // When no open dialog has this Id, nothing happens.
      var dialogToClose = OpenDialogs.Values.FirstOrDefault(x => x.DialogItf.Id == id);
      dialogToClose?.DialogItf.Close();
    }

    void CloseAllDialogs()
    {
      OpenDialogs.Values.ToList().ForEach(x => x.DialogItf.Close());
    }

    void RegisterDialog(Type dataContextType, Type dialogType)
    {
      // Dictionary.Add throws ArgumentException if a context type with the same simple name is
      // already registered.
      RegisteredDialogs.Add(dataContextType.Name, dialogType);
    }

    DialogWrapper PrepareShow<TDialogContext>(Func<(IDisposeStack disposeStack, IDispatcher dispatcher), TDialogContext> createDialogContextFunc,
      string parentDialogId, bool modal, bool topMost) where TDialogContext : IDialogContext
    {
      var name = typeof(TDialogContext).Name;
      // Checked first, so an unregistered type throws before anything is blocked or created.
      if (!RegisteredDialogs.ContainsKey(name))
      {
        throw new ArgumentException($"{name} has no associated (registered) dialog, check StagePlatformDeployment class.");
      }

      // Blocking happens before the window exists, so the new dialog is not among the windows
      // disabled; it is undone in HandleDialogClosed when the dialog was modal, or in the catch
      // below when preparing fails.
      if (modal) ApplicationBlocker.Block();

      // Each dialog gets its own stack, which is handed to the context factory and disposed when
      // the dialog closes or when preparing fails.
      IDisposeStack disposeStack = new DisposeStack();

      try
      {
        var dialogContext = UIDispatcher.Invoke(() =>
        {
          var d = createDialogContextFunc((disposeStack, UIDispatcher));
          d.TopMost = topMost;
          return d;
        });

        var dialog = UIDispatcher.Invoke(() => (Window)Activator.CreateInstance(RegisteredDialogs[name]));
        // The owner defaults to the main window. A parent Id that is empty or no longer open falls
        // back to it silently.
        var ownerDialog = Application.Current.MainWindow;
        IDialogContext parentDialogContext = null;
        if (!parentDialogId.IsNullOrEmpty() && OpenDialogs.ContainsKey(parentDialogId))
        {
          ownerDialog = OpenDialogs[parentDialogId].Dialog;
          parentDialogContext = OpenDialogs[parentDialogId].DialogItf.DialogContext;
        }

        // The owner is assigned only when the calling thread has access to the new window.
        if (dialog.CheckAccess())
        {
          dialog.Owner = ownerDialog;
        }

        var dialogWrapper = UIDispatcher.Invoke(() =>
          new DialogWrapper(disposeStack, UIDispatcher, DispatcherForNotifications, dialog, dialogContext, modal, parentDialogContext));
        // Each request callback on the context is routed to the matching wrapper notification, so
        // the context can ask to cancel, reset, apply or confirm without knowing the window.
        dialogContext.RequestCancel = () => dialogWrapper.RaiseDialogNotificationsItf.RaiseCancelRequested(dialogWrapper);

        dialogContext.RequestReset = () => dialogWrapper.RaiseDialogNotificationsItf.RaiseResetRequested(dialogWrapper);

        dialogContext.RequestApply = () => dialogWrapper.RaiseDialogNotificationsItf.RaiseApplyRequested(dialogWrapper);

        dialogContext.RequestOK = () => dialogWrapper.RaiseDialogNotificationsItf.RaiseOKRequested(dialogWrapper);

        // Adding before subscribing ensures OnDialogOpened finds the wrapper; a duplicate context Id
        // makes Add throw, and the catch below unblocks the windows.
        OpenDialogs.Add(dialogContext.Id, dialogWrapper);

        // These will be disposed when dialog disposes
        dialogWrapper.DialogItf.Notifications.Opened.Associate(disposeStack, OnDialogOpened);
        // The Closed subscription drives HandleDialogClosed, which undoes the block and the
        // OpenDialogs entry taken here.
        dialogWrapper.DialogItf.Notifications.Closed.Associate(disposeStack, OnDialogClosed);

        return dialogWrapper;
      }
      catch
      {
        // A failed prepare undoes the block and the hooks it took, since no Closed will follow.
        if (modal) ApplicationBlocker.Unblock();
        disposeStack.Dispose();
        throw;
      }
    }

    Result<IDialog> IsShowing<TDialogContext>()
    {
      // Matches the exact context type and returns the first open dialog found, or a failed Result
      // with "Not showing".
      var dialogShowing = OpenDialogs.Values.FirstOrDefault(x => x.DialogItf.DialogContext.GetType() == typeof(TDialogContext));

      return dialogShowing is { } ? Result.OK((IDialog)dialogShowing) : Result.Failed("Not showing");
    }

    IDialog Show<TDialogContext>(Func<(IDisposeStack disposeStack, IDispatcher dispatcher), TDialogContext> createDialogContextFunc,
      string parentDialogId, bool modal, bool topmost) where TDialogContext : IDialogContext
    {
      var dialogWrapper = PrepareShow(createDialogContextFunc, parentDialogId, modal, topmost);
      // Returns right after the window is shown; closing is handled later through the Closed
      // notification.
      dialogWrapper.ShowDialogItf.ShowWithoutBlocking();

      return dialogWrapper;
    }

    bool? ShowAndBlock<TDialogContext>(Func<(IDisposeStack disposeStack, IDispatcher dispatcher), TDialogContext> createDialogContextFunc,
      string parentDialogId, bool modal, bool topmost)
      where TDialogContext : IDialogContext
    {
      var dialogWrapper = PrepareShow(createDialogContextFunc, parentDialogId, modal, topmost);
      // Returns the window's bool? result once the dialog has closed.
      return dialogWrapper.ShowDialogItf.ShowAndBlock();
    }

    #region IDialogsNotifications Members

    INotification<IDialog> IDialogsNotifications.DialogOpened => DialogOpened;
    INotification<IDialog> IDialogsNotifications.DialogClosed => DialogClosed;

    #endregion

    void OnDialogOpened(IDialog dialog)
    {
      // Compares each wrapper with the notified dialog. An unknown or already removed dialog is
      // ignored.
      var dialogWrapper = OpenDialogs.Values.FirstOrEmpty(openDialog => openDialog.Equals(dialog));
      if (dialogWrapper.IsEmpty)
      {
        return;
      }

      // The handling is handed to the UI dispatcher, because the notification may arrive on
      // another thread.
      UIDispatcher.PostWhenNotOnYourThread(() => HandleDialogOpened(dialogWrapper));
    }

    void OnDialogClosed(IDialog dialog)
    {
      var dialogWrapper = OpenDialogs.Values.FirstOrEmpty(openDialog => openDialog.Equals(dialog));
      if (dialogWrapper.IsEmpty)
      {
        return;
      }

      UIDispatcher.PostWhenNotOnYourThread(() => HandleDialogClosed(dialogWrapper));
    }

    void HandleDialogOpened(DialogWrapper dialogWrapper)
    {
      DispatcherForNotifications.Raise(DialogOpened, dialogWrapper.DialogItf);
    }

    void HandleDialogClosed(DialogWrapper dialogWrapper)
    {
      // Disposed first, which drops the Opened and Closed subscriptions and everything the context
      // pushed onto the stack.
      dialogWrapper.DialogItf.DisposeStack.Dispose();

      OpenDialogs.Remove(dialogWrapper.DialogItf.Id);
      // Focus returns to the dialog's owner, or to the main window when the owner is unset or not
      // accessible from this thread.
      Window ownerWindow = Application.Current.MainWindow;
      if (dialogWrapper.Dialog.CheckAccess() && dialogWrapper.Dialog.Owner != null)
      {
        ownerWindow = dialogWrapper.Dialog.Owner;
      }

      ownerWindow?.Activate();

      // Unblocking comes before Focus, because a disabled window cannot take keyboard focus.
      if (dialogWrapper.DialogItf.Modal) ApplicationBlocker.Unblock();
      ownerWindow?.Focus();

      // Completes the task returned by ShowAsync, so awaiting callers resume only after cleanup
      // and the unblock.
      dialogWrapper.TaskItf.SetTaskCompleted();

      // DialogClosed is raised last, after the dialog is no longer in OpenDialogs, so handlers
      // that call IsShowing no longer see it.
      DispatcherForNotifications.Raise(DialogClosed, dialogWrapper.DialogItf);
    }
  }
}
