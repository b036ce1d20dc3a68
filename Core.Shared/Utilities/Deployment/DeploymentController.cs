using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Core.Shared.Interfaces.Deployment;
using Core.Shared.Interfaces.Dispatchers;
using Core.Shared.Interfaces.Dispose;
using Core.Shared.Interfaces.Log;
using Core.Shared.Interfaces.Notifications;
using Core.Shared.Utilities.Dispose;
using Core.Shared.Utilities.Log;
using Core.Shared.Utilities.Notifications;

namespace Core.Shared.Utilities.Deployment
{
    /// <summary>
    /// Deploys the steps of a recipe in order on a background task, the stages of one step in
    /// parallel, and undoes the stages in reverse order. Notifications are raised on the
    /// notifications dispatcher.
    /// </summary>
    public sealed class DeploymentController : DisposableObjectBase,
                                               IDeploymentController,
                                               IDeploymentNotifications
    {
        #region Properties

        private static ILog Log { get; } = LogFactory.GetLog(typeof(DeploymentController));

        private IDispatcher DispatcherForNotifications { get; }

        private DeploymentModel DeploymentModel { get; }

        private ushort NumberOfDeploymentThreads { get; }

        private Notification<(bool, IEnumerable<string>)> DeploymentDone { get; } = new Notification<(bool, IEnumerable<string>)>(nameof(DeploymentDone));

        private Notification UndoDeploymentStarted { get; } = new Notification(nameof(UndoDeploymentStarted));

        private Notification<bool> DeploymentUndone { get; } = new Notification<bool>(nameof(DeploymentUndone));

        /// <summary>
        /// The stacks of the stages that were started, in recipe order.
        /// </summary>
        private List<IDisposeStack> StageDisposeStacks { get; } = new List<IDisposeStack>();

        /// <summary>
        /// The running or finished deployment, or null before Deploy.
        /// </summary>
        private Task DeployTask { get; set; }

        private DeploymentState State { get; set; }

        private bool UndoTaken { get; set; }

        /// <summary>
        /// Lock of the state, the undo flag, the deploy task and the stage stacks.
        /// </summary>
        private object Synchronization { get; } = new object();

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="disposeStack">Parent stack that disposes the controller.</param>
        /// <param name="dispatcherForNotifications">Dispatcher the notifications are raised on.</param>
        /// <param name="deploymentModel">Given to every stage.</param>
        /// <param name="numberOfDeploymentThreads">Most stages of one step that run at once.</param>
        public DeploymentController(IDisposeStack disposeStack, IDispatcher dispatcherForNotifications, DeploymentModel deploymentModel, ushort numberOfDeploymentThreads)
            : base(disposeStack)
        {
            DispatcherForNotifications = dispatcherForNotifications;
            DeploymentModel = deploymentModel;
            NumberOfDeploymentThreads = numberOfDeploymentThreads;
        }

        #endregion

        #region Helpers

        private void Run(DeploymentRecipe deploymentRecipe)
        {
            SetStateUnlessUndoTaken(DeploymentState.Deploying);

            var reasons = new List<string>();

            foreach (var stages in deploymentRecipe.Steps)
            {
                reasons.AddRange(RunStep(stages));

                if (reasons.Count > 0)
                {
                    break;
                }
            }

            SetStateUnlessUndoTaken(DeploymentState.Deployed);

            DispatcherForNotifications.Raise(DeploymentDone, (reasons.Count == 0, (IEnumerable<string>)reasons));
        }

        /// <summary>
        /// Runs the stages of one step and returns their reasons in recipe order.
        /// </summary>
        private IEnumerable<string> RunStep(IReadOnlyList<DeploymentStage> stages)
        {
            var disposeStacks = stages.Select(_ => new DisposeStack()).ToArray();
            var reasons = new string[stages.Count];

            lock (Synchronization)
            {
                StageDisposeStacks.AddRange(disposeStacks);
            }

            var next = -1;

            void Work()
            {
                int i;

                while ((i = Interlocked.Increment(ref next)) < stages.Count)
                {
                    reasons[i] = RunStage(stages[i], disposeStacks[i]);
                }
            }

            // Threads of their own rather than the pool's, so stages that block cannot starve
            // each other of parallelism; this thread is one of them.
            var helpers = Enumerable.Range(1, Math.Min(NumberOfDeploymentThreads, stages.Count) - 1)
                                    .Select(_ => StartOnOwnThread(Work))
                                    .ToArray();

            Work();

            Task.WaitAll(helpers);

            return reasons.Where(x => x != null);
        }

        /// <summary>
        /// Returns the reason the stage failed, or null when it succeeded.
        /// </summary>
        private string RunStage(DeploymentStage stage, IDisposeStack disposeStack)
        {
            try
            {
                var result = stage.Deploy(DeploymentModel, disposeStack);

                return result.Succeeded ? null : result.Message ?? string.Empty;
            }
            catch (Exception exception)
            {
                Log.WriteError($"Deployment stage {stage.GetType().Name} failed:{Environment.NewLine}{exception}");

                return exception.Message;
            }
        }

        private void Undo(bool restart)
        {
            IDisposeStack[] disposeStacks;

            lock (Synchronization)
            {
                disposeStacks = Enumerable.Reverse(StageDisposeStacks).ToArray();
            }

            foreach (var disposeStack in disposeStacks)
            {
                try
                {
                    disposeStack.Dispose();
                }
                catch (Exception exception)
                {
                    Log.WriteError($"Undoing a deployment stage failed:{Environment.NewLine}{exception}");
                }
            }

            lock (Synchronization)
            {
                State = DeploymentState.Undeployed;
            }

            DispatcherForNotifications.Raise(DeploymentUndone, restart);
        }

        private static Task StartOnOwnThread(Action action)
        {
            return Task.Factory.StartNew(action, CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }

        private void SetStateUnlessUndoTaken(DeploymentState state)
        {
            lock (Synchronization)
            {
                if (!UndoTaken)
                {
                    State = state;
                }
            }
        }

        #endregion

        #region IDeploymentController

        IDeploymentNotifications IDeploymentController.Notifications => this;

        DeploymentState IDeploymentController.State
        {
            get
            {
                lock (Synchronization)
                {
                    return State;
                }
            }
        }

        void IDeploymentController.Deploy(DeploymentRecipe deploymentRecipe)
        {
            lock (Synchronization)
            {
                DeployTask = StartOnOwnThread(() => Run(deploymentRecipe));
            }
        }

        void IDeploymentController.UndoDeploy(bool restart)
        {
            Task deployTask;

            lock (Synchronization)
            {
                if (UndoTaken)
                {
                    return;
                }

                UndoTaken = true;
                State = DeploymentState.UndoingDeployed;
                deployTask = DeployTask ?? Task.CompletedTask;
            }

            DispatcherForNotifications.Raise(UndoDeploymentStarted, null);

            deployTask.ContinueWith(_ => Undo(restart), TaskScheduler.Default);
        }

        #endregion

        #region IDeploymentNotifications

        INotification<(bool, IEnumerable<string>)> IDeploymentNotifications.DeploymentDone => DeploymentDone;

        INotification IDeploymentNotifications.UndoDeploymentStarted => UndoDeploymentStarted;

        INotification<bool> IDeploymentNotifications.DeploymentUndone => DeploymentUndone;

        #endregion
    }
}
