/*
 * A deployment recipe whose only step is ExampleStage.
 */
using Core.Shared.Interfaces.Deployment;

namespace Example
{
    public sealed class ExampleRecipe : DeploymentRecipe
    {
        public ExampleRecipe()
        {
            AddStep(new ExampleStage());
        }
    }
}
