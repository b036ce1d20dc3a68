/*
 * Bundles what DeploymentController passes, as the same instance, to each stage's Deploy call: the
 * command-line arguments, the log generator, two dispatchers, the configuration and the session.
 * Every property is get-only and set once in the constructor.
 */
using Core.Shared.Interfaces.Configuration;
using Core.Shared.Interfaces.Dispatchers;
using Core.Shared.Interfaces.Log;
using Core.Shared.Interfaces.Process;

namespace Core.Shared.Utilities.Deployment
{
    /// <summary>
    /// What the application gives the stages of its deployment.
    /// </summary>
    public sealed class DeploymentModel
    {
        #region Properties

        public ICommandLineArguments CommandLineArguments { get; }

        public ILogGenerator LogGenerator { get; }

        public IDispatcher UIDispatcher { get; }

        public IDispatcher DispatcherForNotifications { get; }

        public ConfigurationModel Configuration { get; }

        public SessionModel Session { get; }

        #endregion

        #region Constructors

        /// <summary>
        /// Nothing is checked, so a null argument is stored as given and only fails in the stage
        /// that uses it.
        /// </summary>
        public DeploymentModel(ICommandLineArguments commandLineArguments, ILogGenerator logGenerator, IDispatcher uiDispatcher, IDispatcher dispatcherForNotifications,
            ConfigurationModel configuration, SessionModel session)
        {
            CommandLineArguments = commandLineArguments;
            LogGenerator = logGenerator;
            UIDispatcher = uiDispatcher;
            DispatcherForNotifications = dispatcherForNotifications;
            Configuration = configuration;
            Session = session;
        }

        #endregion
    }
}
