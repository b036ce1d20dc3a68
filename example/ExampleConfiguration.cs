/*
 * An empty configuration type that only fills TheMain's configuration type argument.
 */
using Core.Shared.Presentation.Configuration;

namespace Example
{
    public sealed class ExampleConfiguration : UIConfigurationModel
    {
    }
}
