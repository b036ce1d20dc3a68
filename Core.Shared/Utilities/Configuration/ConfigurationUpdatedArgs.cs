namespace Core.Shared.Utilities.Configuration
{
    public sealed class ConfigurationUpdatedArgs
    {
        #region Properties

        /// <summary>
        /// A new configuration was received, so the application needs a restart.
        /// </summary>
        public bool UpdateReceived { get; }

        #endregion

        #region Constructors

        public ConfigurationUpdatedArgs(bool updateReceived)
        {
            UpdateReceived = updateReceived;
        }

        #endregion
    }
}
