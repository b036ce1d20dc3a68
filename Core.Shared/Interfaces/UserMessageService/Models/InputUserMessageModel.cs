namespace Core.Shared.Interfaces.UserMessageService.Models
{
    /// <summary>
    /// A message that asks the user for a text.
    /// </summary>
    public sealed class InputUserMessageModel : UserMessageModel
    {
        #region Properties

        /// <summary>
        /// The user gave the input rather than cancelling.
        /// </summary>
        public bool Provided { get; set; }

        public string Input { get; set; }

        #endregion

        #region Constructors

        public InputUserMessageModel()
        {
            Type = UserMessageType.Input;
        }

        #endregion
    }
}
