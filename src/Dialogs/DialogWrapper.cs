/*
 * Wraps a WPF Window and its IDialogContext data context, and exposes them through dialog, show,
 * notification and task interfaces. Public interface members run window work on UIDispatcher
 * through Invoke, while the six notifications are always raised through the separate
 * DispatcherForNotifications. Each show hooks Loaded and Closed handlers that raise Opened and
 * Closed and then unhook themselves; Closing becomes a CancelRequested notification whenever the
 * context's BlockClose is set. For a modal dialog with a parent context, the parent's BlockClose
 * is forced on from construction until this dialog closes, then restored. The task completes only
 * when ITask.SetTaskCompleted is called, not on close.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;

using Core.Shared.Interfaces.Dispatchers;
using Core.Shared.Interfaces.Dialogs;
using Core.Shared.Interfaces.Notifications;
using Core.Shared.Utilities.Dispose;
using Core.Shared.Utilities.Global;
using Core.Shared.Utilities.Notifications;
using IDispatcher = Core.Shared.Interfaces.Dispatchers.IDispatcher;
using IDisposeStack = Core.Shared.Interfaces.Dispose.IDisposeStack;
using IDialog = Core.Shared.Interfaces.Dialogs.IDialog;
using Core.Shared.Interfaces.Tasks;
using Core.Shared.Interfaces;

namespace Core.Shared.Presentation.Dialogs
{
    /// <summary>
    /// Every interface is implemented explicitly; the *Itf properties give typed access to this
    /// same instance without casts.
    /// </summary>
    public sealed class DialogWrapper : Empty, IDialog, IShowDialog, IDialogNotifications, IRaiseDialogNotifications, ITask
    {
        private IDisposeStack DisposeStack { get; }

		private IDispatcher UIDispatcher { get; }
			/// <summary>
			/// Used for every notification raise, kept apart from UIDispatcher, which runs the
			/// window operations.
			/// </summary>
			private IDispatcher DispatcherForNotifications { get; }

		public Window Dialog { get; }

		/// <summary>
		/// Each notification is created once per wrapper and labelled with its own property name;
		/// the IDialogNotifications members hand out these same instances.
		/// </summary>
		private Notification<IDialog> DialogOpened { get; } = new Notification<IDialog>(nameof(DialogOpened));

		private Notification<IDialog> CancelRequested { get; } = new Notification<IDialog>(nameof(CancelRequested));

		private Notification<IDialog> ResetRequested { get; } = new Notification<IDialog>(nameof(ResetRequested));

		private Notification<IDialog> ApplyRequested { get; } = new Notification<IDialog>(nameof(ApplyRequested));

		private Notification<IDialog> OKRequested { get; } = new Notification<IDialog>(nameof(OKRequested));

		private Notification<IDialog> DialogClosed { get; } = new Notification<IDialog>(nameof(DialogClosed));

        public IDialog DialogItf => this;
        public IShowDialog ShowDialogItf => this;
        public IRaiseDialogNotifications RaiseDialogNotificationsItf => this;
        public ITask TaskItf => this;

		/// <summary>
		/// The context lives only in the window's DataContext, so reading it touches the Window and
		/// must happen on its UI thread; the getter casts, so a DataContext that is not an
		/// IDialogContext makes every read throw InvalidCastException.
		/// </summary>
		private IDialogContext DialogContext
		{
			get => (IDialogContext)Dialog.DataContext;
			set => Dialog.DataContext = value;
		}

		private string Id{ get; }

		/// <summary>
		/// Local time of the most recent show attempt that passed the visibility check.
		/// </summary>
		private DateTime ShownAt { get; set; }

		private bool Modal { get; }

		private IDialogContext ParentDialogContext { get; }

		/// <summary>
		/// The parent's BlockClose value saved before this dialog overrides it, restored in
		/// OnClosed.
		/// </summary>
		private bool ParentBlockClose { get; }

		/// <summary>
		/// Completed only by ITask.SetTaskCompleted; both IDialog.Task and ITask.Task return its
		/// task.
		/// </summary>
		private TaskCompletionSource<IDialog> TaskCompletionSource { get; } = new TaskCompletionSource<IDialog>();

		public DialogWrapper()
        {
        }

		public DialogWrapper(IDisposeStack disposeStack, IDispatcher uiDispatcher, IDispatcher dispatcherForNotifications, Window dialog, IDialogContext dialogContext, bool modal, IDialogContext parentDialogContext)
        {
            DisposeStack = disposeStack;
			UIDispatcher = uiDispatcher;
			DispatcherForNotifications = dispatcherForNotifications;
			Dialog = dialog;
			DialogContext = dialogContext;
			Modal = modal;
			ParentDialogContext = parentDialogContext;
            // Example: a parent with BlockClose false is set to true while this modal dialog
            // exists, and OnClosed puts false back; a non-modal dialog leaves the parent
            // untouched.
            if (modal && parentDialogContext != null)
            {
                ParentBlockClose = parentDialogContext.BlockClose;
                parentDialogContext.BlockClose = true;
            }

            // Id is copied once here; later changes to the context's Id are not seen.
            Id = dialogContext.Id;
            // The first delegate registers the window with the global key and text-input handling
            // and attaches three handlers; the second undoes exactly those steps, so any handler
            // added to one must be mirrored in the other.
            DisposeStack.Push(new DisposableAction(() =>
            {
				GlobalShortcut.KeyEvents.AddWindow(dialog);
				GlobalShortcut.TextInput.AddWindow(dialog);
                dialog.Closing += OnClosing;
                dialog.Activated += OnActivated;
                dialog.Deactivated += OnDeactivated;
            }, () =>
            {
                GlobalShortcut.KeyEvents.RemoveWindow(dialog);
                GlobalShortcut.TextInput.RemoveWindow(dialog);
                dialog.Closing -= OnClosing;
                dialog.Activated -= OnActivated;
                dialog.Deactivated -= OnDeactivated;
            }));
        }

        /// <summary>
        /// Lets the close proceed when BlockClose is off; otherwise cancels it and reports a
        /// CancelRequested notification so listeners can decide how to close.
        /// </summary>
        private void OnClosing(object sender, CancelEventArgs e)
        {
            if (!DialogContext.BlockClose)
                return;

			DispatcherForNotifications.Raise(CancelRequested, this);
			e.Cancel = true;
        }

        /// <summary>
        /// Returns false without doing anything when the window is already visible.
        /// </summary>
        private bool ShowWithoutBlocking()
        {
            if (Dialog.IsVisible)
                return false;

            ShownAt = DateTime.Now;
            // Handlers are attached before showing so the first Loaded and Closed of this show are
            // caught; they detach themselves, so each show adds them afresh.
            Dialog.Loaded += OnLoaded;
            Dialog.Closed += OnClosed;
            // A window that implements IShowDialog, such as WindowEx, shows itself so its own
            // pre-show steps run.
            if (Dialog is IShowDialog showDialog)
                return showDialog.ShowWithoutBlocking();

            Dialog.Show();
            return true;
        }

        /// <summary>
        /// Returns false, not null, when already visible; otherwise returns the window's dialog
        /// result once the blocking show ends.
        /// </summary>
        private bool? ShowAndBlock()
        {
            if (Dialog.IsVisible)
                return false;

            ShownAt = DateTime.Now;
            Dialog.Closed += OnClosed;
            if (Dialog is IShowDialog showDialog)
                return showDialog.ShowAndBlock();

            return Dialog.ShowDialog();
        }

        private void Hide()
        {
            Dialog.Hide();
        }

        /// <summary>
        /// BlockClose is cleared first so OnClosing does not cancel this close and raise
        /// CancelRequested instead.
        /// </summary>
        private void Close()
        {
			DialogContext.BlockClose = false;
            Dialog.Close();
        }

        /// <summary>
        /// Unhooks itself so Opened is raised once per show.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Dialog.Loaded -= OnLoaded;
			DispatcherForNotifications.Raise(DialogOpened, this);
        }

        /// <summary>
        /// Restores the parent's saved BlockClose before announcing the close.
        /// </summary>
        private void OnClosed(object sender, EventArgs eventArgs)
        {
            if (Modal && ParentDialogContext != null)
                ParentDialogContext.BlockClose = ParentBlockClose;

            Dialog.Closed -= OnClosed;
			DispatcherForNotifications.Raise(DialogClosed, this);
        }

        /// <summary>
        /// Keeps the context's IsActive in step with window activation and deactivation.
        /// </summary>
        private void OnActivated(object sender, EventArgs e)
        {
            DialogContext.IsActive = true;
        }

        private void OnDeactivated(object sender, EventArgs e)
        {
            DialogContext.IsActive = false;
        }

		#region Task

		Task ITask.Task => TaskCompletionSource.Task;

		void ITask.SetTaskCompleted()
		{
			// TaskCompletionSource.SetResult throws InvalidOperationException if called a second
			// time.
			TaskCompletionSource.SetResult(this);
		}

		#endregion

		#region IDialogNotifications

		INotification<IDialog> IDialogNotifications.Opened => DialogOpened;

		INotification<IDialog> IDialogNotifications.CancelRequested => CancelRequested;

		INotification<IDialog> IDialogNotifications.ApplyRequested => ApplyRequested;

		INotification<IDialog> IDialogNotifications.ResetRequested => ResetRequested;

		INotification<IDialog> IDialogNotifications.OKRequested => OKRequested;

		INotification<IDialog> IDialogNotifications.Closed => DialogClosed;

		#endregion

		#region IDialog

		IDialogNotifications IDialog.Notifications => this;

		string IDialog.Id => Id;

        DateTime IDialog.ShownAt => ShownAt;

		IDisposeStack IDialog.DisposeStack => DisposeStack;

		IDispatcher IDialog.UIDispatcher => UIDispatcher;

		/// <summary>
		/// Marshals the read onto the UI thread so callers on other threads can fetch the context.
		/// </summary>
		IDialogContext IDialog.DialogContext => UIDispatcher.Invoke(() => DialogContext, DispatcherPriority.Normal);

		Object IDialog.Window => Dialog;

		bool IDialog.Modal => Modal;

		Task<IDialog> IDialog.Task => TaskCompletionSource.Task;

		TDialogContext IDialog.GetDialogContext<TDialogContext>()
		{
			// The cast runs on the UI thread; a context of another type throws
			// InvalidCastException to the caller.
			return UIDispatcher.Invoke(() => (TDialogContext)DialogContext, DispatcherPriority.Normal);
		}

		void IDialog.Hide()
		{
			UIDispatcher.Invoke(Hide, DispatcherPriority.Normal);
		}

		void IDialog.Close()
		{
			UIDispatcher.Invoke(Close, DispatcherPriority.Normal);
		}

		#endregion

		#region IShowDialog

		bool IShowDialog.ShowWithoutBlocking()
		{
			return UIDispatcher.Invoke(ShowWithoutBlocking, DispatcherPriority.Normal);
		}

		bool? IShowDialog.ShowAndBlock()
		{
			return UIDispatcher.Invoke(ShowAndBlock, DispatcherPriority.Normal);
		}

		#endregion

		#region IRaiseDialogNotifications

		/// <summary>
		/// The dialog argument, not this wrapper, is the payload sent to listeners.
		/// </summary>
		void IRaiseDialogNotifications.RaiseCancelRequested(IDialog dialog)
		{
			DispatcherForNotifications.Raise(CancelRequested, dialog);
		}

		void IRaiseDialogNotifications.RaiseResetRequested(IDialog dialog)
		{
			DispatcherForNotifications.Raise(ResetRequested, dialog);
		}

		void IRaiseDialogNotifications.RaiseApplyRequested(IDialog dialog)
		{
			DispatcherForNotifications.Raise(ApplyRequested, dialog);
		}

		void IRaiseDialogNotifications.RaiseOKRequested(IDialog dialog)
		{
			DispatcherForNotifications.Raise(OKRequested, dialog);
		}

		#endregion
	}
}
