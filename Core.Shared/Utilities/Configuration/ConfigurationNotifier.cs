using Core.Shared.Interfaces.Configuration;
using Core.Shared.Interfaces.Notifications;
using Core.Shared.Utilities.Lambdas;
using Core.Shared.Utilities.Notifications;

namespace Core.Shared.Utilities.Configuration
{
    /// <summary>
    /// Tells who listens that the configuration of type TConfiguration was updated.
    /// </summary>
    public static class ConfigurationNotifier<TConfiguration> where TConfiguration : ConfigurationModel
    {
        #region Properties

        private static Notification<ConfigurationUpdatedArgs> UpdatedNotification { get; } = new Notification<ConfigurationUpdatedArgs>(nameof(Updated));

        public static INotification<ConfigurationUpdatedArgs> Updated => UpdatedNotification;

        #endregion

        #region Interface

        /// <summary>
        /// Raises Updated on the calling thread.
        /// </summary>
        public static void RaiseUpdated(bool updateReceived)
        {
            UpdatedNotification.RaiseNotificationItf.Raise(new ConfigurationUpdatedArgs(updateReceived), FunctionPresets.NoStop);
        }

        #endregion
    }
}
