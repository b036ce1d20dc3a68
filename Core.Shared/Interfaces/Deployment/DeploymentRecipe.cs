using System.Collections.Generic;

namespace Core.Shared.Interfaces.Deployment
{
    /// <summary>
    /// Ordered steps of a deployment; the stages of one step may run in parallel. Applications
    /// derive from it and add their steps in their constructor.
    /// </summary>
    public class DeploymentRecipe
    {
        #region Properties

        /// <summary>
        /// The steps in the order they run, each with its stages in the order they were given.
        /// </summary>
        public IReadOnlyList<IReadOnlyList<DeploymentStage>> Steps => AddedSteps;

        private List<IReadOnlyList<DeploymentStage>> AddedSteps { get; } = new List<IReadOnlyList<DeploymentStage>>();

        #endregion

        #region Interface

        /// <summary>
        /// Adds a step that runs after the steps added before it.
        /// </summary>
        /// <param name="stages">One or more stages that may run in parallel.</param>
        protected void AddStep(params DeploymentStage[] stages)
        {
            AddedSteps.Add(stages);
        }

        #endregion
    }
}
