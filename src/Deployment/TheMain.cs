/*
 * Runs a WPF application's whole lifetime on the calling thread. It loads configuration, sets up
 * logging and single-instance registration, and loads the session only for the instance that
 * registers. It starts deployment before creating the application and window, then runs the
 * dispatcher loop. Closing the window, Windows session ending, a configuration update and a failed
 * deployment all call UndoDeploy. The DeploymentUndone notification shuts the dispatcher down,
 * which ends Application.Run. Everything registered on the DisposeStack is disposed before
 * configuration and session are saved and an optional restart is launched.
 */
using Core.Shared.Interfaces.Deployment;
using Core.Shared.Interfaces.Dialogs;
using Core.Shared.Interfaces.Dispatchers;
using Core.Shared.Interfaces.Dispose;
using Core.Shared.Interfaces.Log;
using Core.Shared.Interfaces.Process;
using Core.Shared.Interfaces.Windows;
using Core.Shared.Presentation.Configuration;
using Core.Shared.Presentation.Dialogs;
using Core.Shared.Presentation.Dispatchers;
using Core.Shared.Presentation.Process;
using Core.Shared.Presentation.Windows;
using Core.Shared.Translations;
using Core.Shared.Utilities.Configuration;
using Core.Shared.Utilities.Deployment;
using Core.Shared.Utilities.Dispatchers;
using Core.Shared.Utilities.Dispose;
using Core.Shared.Utilities.Global;
using Core.Shared.Utilities.Log;
using Core.Shared.Utilities.Process;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using DispatcherPriority = System.Windows.Threading.DispatcherPriority;

namespace Core.Shared.Presentation.Deployment
{
    /// <summary>
    /// Each type argument needs a parameterless constructor, because configuration, session,
    /// application, window and recipe are all created with new().
    /// </summary>
    public sealed class TheMain<TConfiguration, TSession, TApplication, TMainWindow, TDeploymentRecipe>
        where TConfiguration : UIConfigurationModel, new()
        where TSession : Interfaces.Configuration.SessionModel, new()
        where TApplication : Application, new()
        where TMainWindow : Window, IMainWindow, new()
        where TDeploymentRecipe : DeploymentRecipe, new()
    {
        #region Properties

        /// <summary>
        /// Captured on the thread that calls Run; progress posts and the final shutdown are queued
        /// through it.
        /// </summary>
        private System.Windows.Threading.Dispatcher UIDispatcher { get; set; }

        private Application Application { get; set; }

        /// <summary>
        /// Stays null until after deployment starts, which is why the progress posts use a
        /// null-conditional call.
        /// </summary>
        private Window MainWindow { get; set; }

        /// <summary>
        /// Set by the already-running check or by a failed deployment; a non-empty value turns a
        /// zero application exit code into 1.
        /// </summary>
        private string FailReasons { get; set; }

        #endregion

        #region Interface

        /// <summary>
        /// Uses the current dispatcher and Application.Run, so the caller's thread becomes the UI
        /// thread and must be STA as WPF requires.
        /// </summary>
        public (int ExitCode, string FailReasons) Run(string[] args, string configurationSubFolder, ushort numberOfDeploymentThreads = 3,
            string userMessagesPoster = "Anonymous", bool allowMissingConfigurationItems = false, bool allowMissingSessionItems = false)
        {
            var restartApplication = false;
            // Makes "." resolve to the executable's folder, both for the first configuration
            // lookup and for the restart's working directory.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);

            Thread.CurrentThread.Name = "Main UI Thread";

            GlobalShortcut.Settings = new Settings()
            {
                UserMessagesPoster = userMessagesPoster
            };

            var exitCode = 0;

            var commandLineArguments = new CommandLineArguments(args);

            var (configurationPath, configuration) = LoadConfiguration(configurationSubFolder, allowMissingConfigurationItems);

            // This unmodified copy is passed to SaveJson as the original when saving at the end.
            var loadedConfiguration = configuration.CloneTo<TConfiguration>();

            // The log folder is a sibling of the configuration folder, for example
            // C:\App\Configuration gives C:\App\Log.
            var logFolderPath = Path.GetFullPath(Path.Combine(configurationPath, "..\\Log"));

            var wasSessionLockTaken = false;

            var sessionPath = string.Empty;

            // Default session objects remain in use by an instance that did not register, and they
            // are never saved.
            var session = new TSession();

            var loadedSession = new TSession();

            using (var disposeStack = new DisposeStack())
            {
                var processName = ProcessUtils.GetProcessName();

                var logGenerator = LogFactory.Initialize<DefaultLogGenerator>(disposeStack
                        , processName
                        , logFolderPath
                        , 10
                        , 20
                        , true);

                var log = LogFactory.GetLog(nameof(TheMain<TConfiguration, TSession, TApplication, TMainWindow, TDeploymentRecipe>));

                logGenerator.LastLog = () =>
                {
                    log.WriteEnd("Stopped " + processName);
                };

                log.WriteBegin("Starting " + processName);

                var singleInstance = new SingleInstance(disposeStack, processName);

                // Only the registering instance loads the session and later saves configuration
                // and session; other instances save nothing.
                if (singleInstance.Register())
                {
                    wasSessionLockTaken = true;
                }
                else
                {
                    if (!configuration.UI.AllowMultipleInstances)
                    {
                        FailReasons = string.Format(Strings.string_AreadyRunning_Exiting, processName);

                        // Returning inside the using block disposes everything pushed onto the
                        // stack so far, including the log.
                        return (1, FailReasons);
                    }
                }

                if (wasSessionLockTaken)
                {
                    (sessionPath, session) = LoadSession(configurationPath, allowMissingSessionItems);

                    session.SetIsMaster(true);

                    loadedSession = session.CloneTo<TSession>();
                }

                new UnhandledExceptionHandler(disposeStack, logGenerator);

                log.WriteInfo($"ProcessorCount: {Environment.ProcessorCount}");

                // Virtual or remote hosts force software rendering, overriding the configured
                // render mode.
                if (HostingEnvironment.RunningVirtual().Item1 || HostingEnvironment.RunningRemote())
                {
                    log.WriteInfo("Setting RenderOptions.ProcessRenderMode to RenderMode.SoftwareOnly");

                    RenderOptions.ProcessRenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
                }
                else
                {
                    RenderOptions.ProcessRenderMode = configuration.UI.ProcessRenderMode;
                }

                UIDispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;

                var uiDispatcher = new WPFDispatcherWrapper(disposeStack, UIDispatcher);

                TranslationsProvider.SetCulture(null);

                var uiSettings = new UISettings(disposeStack, uiDispatcher, ApplicationBlocker.MainWindowBlocked)
                {
                    BlurBackgroundWhenDisabled = configuration.UI.BlurBackgroundWhenDisabled,
                    ZoomFactor = configuration.UI.ZoomFactor,
                    DpiScaleFactor = WindowUtils.GetDpiScaleFactor()
                };

                GlobalShortcut.UISettings = uiSettings;

                // Notifications are raised on this separate MTA dispatcher, not on the UI thread.
                var dispatcherForNotifications = new Utilities.Dispatchers.Dispatcher(disposeStack, "DispatcherForNotifications", "Notifications", ApartmentState.MTA, false, true);

                var deploymentController = CreateDeploymentController(commandLineArguments, configuration, session, logGenerator, uiDispatcher, dispatcherForNotifications, disposeStack, numberOfDeploymentThreads);

                // On success the application keeps running. On failure the reasons are joined with
                // blank lines and an undo starts, which ends in DeploymentUndone and shutdown.
                deploymentController.Notifications.DeploymentDone.Associate(disposeStack, deploymentResult =>
                {
                    StopProgressIndication();

                    log.WriteEnd("Started " + processName);

                    if (deploymentResult.Item1)
                    {
                        return;
                    }

                    FailReasons = deploymentResult.Item2.ToDelimitedString(Environment.NewLine + Environment.NewLine);

                    deploymentController.UndoDeploy(false);
                });

                deploymentController.Notifications.UndoDeploymentStarted.Associate(disposeStack, () =>
                {
                    log.WriteBegin("Stopping " + processName);

                    StartProgressIndication();
                });

                // The flag from the undo decides whether the process restarts. Background priority
                // lets Normal-priority posts such as the stop of progress indication run before
                // the shutdown.
                deploymentController.Notifications.DeploymentUndone.Associate(disposeStack, x =>
                {
                    restartApplication = x;

                    StopProgressIndication();

                    UIDispatcher.BeginInvokeShutdown(DispatcherPriority.Background);
                });

                // Deployment starts before the window exists, so progress posts check for a null
                // window. The start is posted first, so a deployment that finishes before the
                // window is shown still has its stop run after it.
                StartProgressIndication();

                deploymentController.Deploy(new TDeploymentRecipe());

                Application = CreateApplication();

                new UnhandledDispatcherExceptionHandler(disposeStack, Application, logGenerator);

                MainWindow = CreateMainWindow();

                MainWindow.ApplyPlacement(configuration.UI.Bounds, configuration.UI.WindowState, configuration.UI.MinimumSize);

                // Closing is always cancelled, so the window only goes away through the dispatcher
                // shutdown after the undo completes.
                MainWindow.Closing += (_, eventArgs) =>
                {
                    log.WriteInfo($"{nameof(MainWindow)}.{nameof(Window.Closing)}");

                    eventArgs.Cancel = true;

                    deploymentController.UndoDeploy(false);
                };

                // Windows session ending is cancelled the same way, and the undo is started in its
                // place.
                Application.SessionEnding += (_, eventArgs) =>
                {
                    log.WriteInfo($"{nameof(Application)}.{nameof(System.Windows.Application.SessionEnding)}");

                    eventArgs.Cancel = true;

                    deploymentController.UndoDeploy(false);
                };

                // Only notifications that actually carry an update trigger an undo, and the true
                // argument requests a restart once it is undone.
                ConfigurationNotifier<TConfiguration>.Updated.Associate(disposeStack, notificationArgs =>
                {
                    if (!notificationArgs.UpdateReceived)
                    {
                        return;
                    }

                    log.WriteInfo($"Configuration is updated, application needs to be restarted.");

                    deploymentController.UndoDeploy(true);
                });

                // Blocks until the dispatcher shuts down.
                var applicationExitCode = Application.Run(MainWindow);

                // Copies a zoom the user changed at run time back into the configuration so that
                // it is saved.
                configuration.UI.ZoomFactor = GlobalShortcut.UISettings.ZoomFactor;

                // If the loop ended while the undo is still in progress, the process exits at once
                // with code 0, skipping disposal, saving and restart.
                if (deploymentController.State == DeploymentState.UndoingDeployed)
                {
                    Environment.Exit(0);
                }

                // A non-zero exit code from the application takes precedence over recorded fail
                // reasons.
                if (applicationExitCode != 0)
                {
                    exitCode = applicationExitCode;
                }
                else if (!FailReasons.IsNullOrEmpty())
                {
                    exitCode = 1;
                }
            }

            // Saving runs after the dispose stack is emptied, and only for the instance that
            // registered.
            if (wasSessionLockTaken)
            {
                SaveConfiguration(configuration, loadedConfiguration, configurationPath);

                SaveSession(session, loadedSession, sessionPath);
            }

            // A restart happens only on a clean exit that an undo with restart requested.
            if (exitCode == 0 && restartApplication)
            {
                RestartApplication();
            }

            return (exitCode, FailReasons);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Tries the Configuration folder under the current directory first, then %ProgramData%,
        /// optionally with the given subfolder, and its Configuration folder. If both fail, it
        /// falls back to defaults, and saving later targets that second folder.
        /// </summary>
        private static (string ConfigurationPath, TConfiguration Configuration) LoadConfiguration(string programDataSubFolder, bool allowMissingMembers)
        {
            var configurationPath = Path.Combine(Path.GetFullPath("."), "Configuration");

            var loadConfigurationResult = ConfigurationJsonSerializer.LoadJson<TConfiguration>(configurationPath, "Configuration.json", allowMissingMembers);

            if (loadConfigurationResult.Succeeded)
            {
                return (configurationPath, loadConfigurationResult.Value);
            }

            var programDataPath = Environment.ExpandEnvironmentVariables("%ProgramData%");

            if (!string.IsNullOrEmpty(programDataSubFolder))
            {
                programDataPath = Path.Combine(programDataPath, programDataSubFolder);
            }

            configurationPath = Path.Combine(programDataPath, "Configuration");

            loadConfigurationResult = ConfigurationJsonSerializer.LoadJson<TConfiguration>(configurationPath, "Configuration.json", allowMissingMembers);

            if (loadConfigurationResult.Succeeded)
            {
                return (configurationPath, loadConfigurationResult.Value);
            }

            var configuration = new TConfiguration();

            // Defaults receive the folder path, whereas default sessions receive the full
            // Session.json path.
            configuration.OnLoaded(configurationPath);

            return (configurationPath, configuration);
        }

        private static void SaveConfiguration(TConfiguration configuration, TConfiguration originalConfiguration, string configurationPath)
        {
            ConfigurationJsonSerializer.SaveJson(configuration, configurationPath, originalConfiguration, "Configuration.json");
        }

        private static (string SessionPath, TSession Session) LoadSession(string configurationFolder, bool allowMissingMembers)
        {
            // The session folder is a sibling of the configuration folder, for example
            // C:\App\Configuration gives C:\App\Session.
            var sessionPath = Path.GetFullPath(Path.Combine(configurationFolder, "..\\Session"));

            var loadSessionResult = ConfigurationJsonSerializer.LoadJson<TSession>(sessionPath, "Session.json", allowMissingMembers);

            if (loadSessionResult.Succeeded)
            {
                return (sessionPath, loadSessionResult.Value);
            }

            var session = new TSession();

            session.OnLoaded(Path.Combine(sessionPath, "Session.json"));

            return (sessionPath, session);
        }

        private static void SaveSession(TSession session, TSession originalSession, string sessionPath)
        {
            ConfigurationJsonSerializer.SaveJson(session, sessionPath, originalSession, "Session.json");
        }

        private static IDeploymentController CreateDeploymentController(ICommandLineArguments commandLineArguments
            , Interfaces.Configuration.ConfigurationModel configuration
            , Interfaces.Configuration.SessionModel session
            , ILogGenerator logGenerator
            , IDispatcher uiDispatcher
            , IDispatcher dispatcherForNotifications
            , IDisposeStack disposeStack
            , ushort numberOfDeploymentThreads)
        {
            var deploymentModel = new DeploymentModel(commandLineArguments, logGenerator, uiDispatcher, dispatcherForNotifications, configuration, session);

            // The controller and its model share the notification dispatcher, and the controller
            // is registered on the dispose stack.
            return new DeploymentController(disposeStack, dispatcherForNotifications, deploymentModel, numberOfDeploymentThreads);
        }

        private static TApplication CreateApplication()
        {
            return new TApplication();
        }

        private static TMainWindow CreateMainWindow()
        {
            return new TMainWindow();
        }

        private void StartProgressIndication()
        {
            // A Normal-priority post runs after the window is shown if the window does not exist
            // yet.
            UIDispatcher.Post(() => (MainWindow as IMainWindow)?.StartProgressIndication(), DispatcherPriority.Normal);
        }

        private void StopProgressIndication()
        {
            UIDispatcher.Post(() => (MainWindow as IMainWindow)?.StopProgressIndication(), DispatcherPriority.Normal);
        }

        /// <summary>
        /// Launches the executable with the process name in the current directory without waiting;
        /// the using only releases the Process handle.
        /// </summary>
        private static void RestartApplication()
        {
            var startInfo = new ProcessStartInfo
            {
                FileName = ProcessUtils.GetProcessName() + ".exe",
                WorkingDirectory = Directory.GetCurrentDirectory(),
                UseShellExecute = false
            };

            using var notUsed = System.Diagnostics.Process.Start(startInfo);
        }

        #endregion
    }
}
