using System;
using System.Threading.Tasks;
using Core.Shared.Interfaces.Dispatchers;
using Core.Shared.Interfaces.Dispose;
using Core.Shared.Interfaces.Generics;

namespace Core.Shared.Interfaces.Dialogs
{
    /// <summary>
    /// Shows dialogs for dialog contexts; createDialogContextFunc gets the dialog's own dispose
    /// stack and the UI dispatcher.
    /// </summary>
    public interface IDialogs
    {
        IDialogsNotifications Notifications { get; }

        IDispatcher UIDispatcher { get; }

        /// <summary>
        /// The open dialog whose context is of type TDialogContext, if any.
        /// </summary>
        Result<IDialog> IsShowing<TDialogContext>();

        IDialog Show<TDialogContext>(Func<(IDisposeStack disposeStack, IDispatcher dispatcher), TDialogContext> createDialogContextFunc,
            string parentDialogId, bool modal, bool topmost) where TDialogContext : IDialogContext;

        /// <summary>
        /// Shows the dialog; the task completes when it has closed.
        /// </summary>
        Task<IDialog> ShowAsync<TDialogContext>(Func<(IDisposeStack disposeStack, IDispatcher dispatcher), TDialogContext> createDialogContextFunc,
            string parentDialogId, bool modal, bool topmost) where TDialogContext : IDialogContext;

        bool? ShowAndBlock<TDialogContext>(Func<(IDisposeStack disposeStack, IDispatcher dispatcher), TDialogContext> createDialogContextFunc,
            string parentDialogId, bool modal, bool topmost) where TDialogContext : IDialogContext;

        void CloseDialog<T>();

        void CloseDialog(string id);

        void CloseAllDialogs();
    }
}
