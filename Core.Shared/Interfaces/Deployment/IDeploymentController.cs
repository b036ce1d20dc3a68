namespace Core.Shared.Interfaces.Deployment
{
    /// <summary>
    /// Deploys a recipe and undoes it, both in the background.
    /// </summary>
    public interface IDeploymentController
    {
        IDeploymentNotifications Notifications { get; }

        DeploymentState State { get; }

        /// <summary>
        /// Starts deploying the recipe and returns at once; DeploymentDone tells the outcome.
        /// </summary>
        void Deploy(DeploymentRecipe deploymentRecipe);

        /// <summary>
        /// Starts undoing the deployment and returns at once; only the first call counts.
        /// </summary>
        /// <param name="restart">Carried by DeploymentUndone.</param>
        void UndoDeploy(bool restart);
    }
}
