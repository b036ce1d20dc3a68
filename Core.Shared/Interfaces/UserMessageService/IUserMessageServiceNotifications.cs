/*
 * Raised when a message is added, and when ProvideInput records the user's reply to an input
 * message.
 */
using Core.Shared.Interfaces.Notifications;
using Core.Shared.Interfaces.UserMessageService.Models;

namespace Core.Shared.Interfaces.UserMessageService
{
    public interface IUserMessageServiceNotifications
    {
        INotification<UserMessageModel> UserMessageAdded { get; }

        INotification<InputUserMessageModel> InputProvided { get; }
    }
}
