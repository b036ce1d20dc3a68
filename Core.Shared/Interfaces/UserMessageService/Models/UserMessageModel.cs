namespace Core.Shared.Interfaces.UserMessageService.Models
{
    /// <summary>
    /// A message to the user of a participant.
    /// </summary>
    public class UserMessageModel
    {
        #region Properties

        public UserMessageType Type { get; set; }

        /// <summary>
        /// The participant the message is for, or Participants.All / Participants.Me.
        /// </summary>
        public string Target { get; set; }

        /// <summary>
        /// Id of the dialog the message belongs to, if any.
        /// </summary>
        public string Context { get; set; }

        public string Message { get; set; }

        #endregion
    }
}
