/*
 * Maps a UserMessageType to how a message is presented: how long it stays shown, which buttons it
 * offers, and which of those is the default. The duration method covers every listed type. The two
 * button methods accept only Confirmation, FreezedConfirmation, ConfirmationWarning and
 * UnresponsiveError. Any other type, including ConfirmationSaveCancel and ConfirmationCancel,
 * throws ArgumentOutOfRangeException there, so callers must ask for buttons only for those four.
 */
using System;
using Core.Shared.Interfaces.UserMessageService.Models;

namespace Core.Shared.Presentation.UserMessages
{
    public static class UserMessageUIMapper
    {
        /// <summary>
        /// Every listed type shares 9000, and only UnresponsiveError gets the longer 120000. A
        /// value outside the listed cases throws.
        /// </summary>
        public static double GetMessageShowDuration(UserMessageType userMessageType)
        {
            switch (userMessageType)
            {
                case UserMessageType.Default:
                case UserMessageType.UnexpectedError:
                case UserMessageType.ErrorDetails:
                case UserMessageType.Info:
                case UserMessageType.Success:
                case UserMessageType.Warning:
                case UserMessageType.Confirmation:
                case UserMessageType.FreezedConfirmation:
                case UserMessageType.ConfirmationWarning:
                case UserMessageType.FreezedConfirmationWarning:
                case UserMessageType.ConfirmationSaveCancel:
                case UserMessageType.ConfirmationCancel:
                    return 9000;

                case UserMessageType.UnresponsiveError:
                    return 120000;
                default:
                    throw new ArgumentOutOfRangeException($"userMessageType: {userMessageType}");
            }
        }

        /// <summary>
        /// The result is a flag set: ConfirmationWarning combines Yes and No, while the other three
        /// offer Ok alone.
        /// </summary>
        public static UserMessageConfirmedResult GetAvailableButtonsFor(UserMessageType userMessageType)
        {
            switch (userMessageType)
            {
                case UserMessageType.Confirmation:
                    return UserMessageConfirmedResult.Ok;
                case UserMessageType.FreezedConfirmation:
                    return UserMessageConfirmedResult.Ok;
                case UserMessageType.ConfirmationWarning:
                    return UserMessageConfirmedResult.Yes | UserMessageConfirmedResult.No;
                case UserMessageType.UnresponsiveError:
                    return UserMessageConfirmedResult.Ok;
                default:
                    throw new ArgumentOutOfRangeException($"userMessageType: {userMessageType}");
            }
        }

        /// <summary>
        /// For each accepted type the default is one of the buttons GetAvailableButtonsFor returns
        /// for it. For ConfirmationWarning the default is No rather than Yes.
        /// </summary>
        public static UserMessageConfirmedResult GetDefaultButtonFor(UserMessageType userMessageType)
        {
            switch (userMessageType)
            {
                case UserMessageType.Confirmation:
                    return UserMessageConfirmedResult.Ok;
                case UserMessageType.FreezedConfirmation:
                    return UserMessageConfirmedResult.Ok;
                case UserMessageType.ConfirmationWarning:
                    return UserMessageConfirmedResult.No;
                case UserMessageType.UnresponsiveError:
                    return UserMessageConfirmedResult.Ok;
                default:
                    throw new ArgumentOutOfRangeException($"userMessageType: {userMessageType}");
            }
        }
    }
}
