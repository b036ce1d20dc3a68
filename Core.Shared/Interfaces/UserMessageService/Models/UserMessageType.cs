/*
 * Kinds of user message; InputUserMessageModel sets Input in its constructor, while a plain
 * UserMessageModel starts as Default, the first member.
 */
namespace Core.Shared.Interfaces.UserMessageService.Models
{
    public enum UserMessageType
    {
        Default,
        UnexpectedError,
        ErrorDetails,
        Info,
        Success,
        Warning,
        Confirmation,
        FreezedConfirmation,
        ConfirmationWarning,
        FreezedConfirmationWarning,
        ConfirmationSaveCancel,
        ConfirmationCancel,
        UnresponsiveError,
        Input
    }
}
