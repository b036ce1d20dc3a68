using Core.Shared.Interfaces.Dispose;
using Core.Shared.Interfaces.Generics;
using Core.Shared.Utilities.Deployment;

namespace Core.Shared.Interfaces.Deployment
{
    /// <summary>
    /// One unit of deployment; it is undone by disposing the stack it was given.
    /// </summary>
    public abstract class DeploymentStage
    {
        #region Interface

        /// <summary>
        /// Deploys the stage and pushes its undo onto the stack.
        /// </summary>
        /// <param name="deploymentModel">What the application gives its stages.</param>
        /// <param name="disposeStack">Stack of this stage alone; disposing it undoes the stage.</param>
        /// <returns>OK, or Failed with the reason the deployment stops.</returns>
        public abstract Result Deploy(DeploymentModel deploymentModel, IDisposeStack disposeStack);

        #endregion
    }
}
