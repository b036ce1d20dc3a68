using Core.Shared.Interfaces.UserMessageService.Models;

namespace Core.Shared.Interfaces.UserMessageService
{
    /// <summary>
    /// Carries user messages to whoever shows them, and the user's input back.
    /// </summary>
    public interface IUserMessageService
    {
        IUserMessageServiceNotifications Notifications { get; }

        void Add(UserMessageModel userMessageModel);

        /// <summary>
        /// Records the user's reply to an input message.
        /// </summary>
        void ProvideInput(InputUserMessageModel inputUserMessageModel, bool provided, string input);
    }
}
