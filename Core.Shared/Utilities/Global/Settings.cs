namespace Core.Shared.Utilities.Global
{
    /// <summary>
    /// Settings of the application that are not about the user interface.
    /// </summary>
    public sealed class Settings
    {
        #region Properties

        /// <summary>
        /// Name under which this application posts user messages.
        /// </summary>
        public string UserMessagesPoster { get; set; }

        #endregion
    }
}
