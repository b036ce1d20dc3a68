using Core.Shared.Interfaces.UserMessageService.Models;
using Core.Shared.Utilities.Dialogs;

namespace Core.Shared.Utilities.UserMessages.MessageBox
{
    /// <summary>
    /// View model of the message box: the message, its type (which decides the buttons) and the
    /// button the user chose.
    /// </summary>
    public sealed class MessageBoxViewModel : DialogContext
    {
        #region Properties

        public UserMessageType Type { get; }

        public string Message { get; }

        /// <summary>
        /// The button the user chose; NoConfirmedResult until then.
        /// </summary>
        public UserMessageConfirmedResult Result { get; set; }

        #endregion

        #region Constructors

        public MessageBoxViewModel(UserMessageType type, string message)
        {
            Type = type;
            Message = message;
        }

        #endregion
    }
}
