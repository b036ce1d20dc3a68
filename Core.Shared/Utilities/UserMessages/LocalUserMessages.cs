/*
 * Runs the user message service inside this process. Add and ProvideInput store nothing; they only
 * post a raise of a notification to the notification dispatcher. Subscribers therefore run later
 * on that dispatcher's thread, and the caller returns at once. Both notifications are private
 * Notification instances exposed only as INotification through the explicit interface, so outside
 * code can subscribe but cannot raise.
 */
using Core.Shared.Interfaces.Dispatchers;
using Core.Shared.Interfaces.Notifications;
using Core.Shared.Interfaces.UserMessageService;
using Core.Shared.Interfaces.UserMessageService.Models;
using Core.Shared.Utilities.Notifications;

namespace Core.Shared.Utilities.UserMessages
{
    /// <summary>
    /// User messages within this process; notifications are raised on the given dispatcher.
    /// </summary>
    public sealed class LocalUserMessages : IUserMessageService, IUserMessageServiceNotifications
    {
        #region Properties

        private IDispatcher DispatcherForNotifications { get; }

        private Notification<UserMessageModel> UserMessageAdded { get; } = new Notification<UserMessageModel>(nameof(UserMessageAdded));

        private Notification<InputUserMessageModel> InputProvided { get; } = new Notification<InputUserMessageModel>(nameof(InputProvided));

        /// <summary>
        /// Gives code that holds the concrete type access to the explicitly implemented service
        /// members.
        /// </summary>
        public IUserMessageService UserMessageServiceItf => this;

        #endregion

        #region Constructors

        public LocalUserMessages(IDispatcher dispatcherForNotifications)
        {
            DispatcherForNotifications = dispatcherForNotifications;
        }

        #endregion

        #region IUserMessageService

        IUserMessageServiceNotifications IUserMessageService.Notifications => this;

        void IUserMessageService.Add(UserMessageModel userMessageModel)
        {
            DispatcherForNotifications.Raise(UserMessageAdded, userMessageModel);
        }

        void IUserMessageService.ProvideInput(InputUserMessageModel inputUserMessageModel, bool provided, string input)
        {
            // The model is changed before the raise is posted, so handlers see the answer on the
            // same instance the asker holds and can match it by reference.
            inputUserMessageModel.Provided = provided;
            inputUserMessageModel.Input = input;

            DispatcherForNotifications.Raise(InputProvided, inputUserMessageModel);
        }

        #endregion

        #region IUserMessageServiceNotifications

        INotification<UserMessageModel> IUserMessageServiceNotifications.UserMessageAdded => UserMessageAdded;

        INotification<InputUserMessageModel> IUserMessageServiceNotifications.InputProvided => InputProvided;

        #endregion
    }
}
