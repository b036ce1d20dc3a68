namespace Core.Shared.Interfaces.Deployment
{
    /// <summary>
    /// Where a deployment stands.
    /// </summary>
    public enum DeploymentState
    {
        NotDeployed,
        Deploying,
        Deployed,
        UndoingDeployed,
        Undeployed
    }
}
