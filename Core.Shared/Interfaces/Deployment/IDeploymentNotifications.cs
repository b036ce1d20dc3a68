using System.Collections.Generic;
using Core.Shared.Interfaces.Notifications;

namespace Core.Shared.Interfaces.Deployment
{
    /// <summary>
    /// What a deployment controller raises, on its notifications dispatcher.
    /// </summary>
    public interface IDeploymentNotifications
    {
        /// <summary>
        /// The deployment ended: succeeded, and the reasons it failed (none when it succeeded).
        /// </summary>
        INotification<(bool, IEnumerable<string>)> DeploymentDone { get; }

        INotification UndoDeploymentStarted { get; }

        /// <summary>
        /// Every stage is undone; carries the restart flag given to UndoDeploy.
        /// </summary>
        INotification<bool> DeploymentUndone { get; }
    }
}
