using Core.Shared.Interfaces.Dialogs;
using Core.Shared.Interfaces.Dispatchers;
using Core.Shared.Interfaces.Dispose;
using Core.Shared.Interfaces.UserMessageService.Models;
using Core.Shared.Utilities.Dialogs;

namespace Core.Shared.Utilities.UserMessages.Input
{
    /// <summary>
    /// View model of the input dialog: the question of an input message and the text typed.
    /// </summary>
    public sealed class InputViewModel : DialogContext
    {
        #region Properties

        private string inputValue;

        public string Message { get; }

        public string InputValue
        {
            get => inputValue;
            set => Set(ref inputValue, value);
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="disposeStack">DisposeStack of the dialog.</param>
        /// <param name="dispatcher">UI dispatcher.</param>
        /// <param name="dialogs">Dialogs the input dialog is shown by.</param>
        /// <param name="inputUserMessageModel">The message that asks for input; its Input is the initial text.</param>
        public InputViewModel(IDisposeStack disposeStack, IDispatcher dispatcher, IDialogs dialogs, InputUserMessageModel inputUserMessageModel)
        {
            Message = inputUserMessageModel.Message;
            inputValue = inputUserMessageModel.Input;
        }

        #endregion
    }
}
