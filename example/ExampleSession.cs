/*
 * An empty session model used as TheMain's session type argument.
 */
using Core.Shared.Interfaces.Configuration;

namespace Example
{
    public sealed class ExampleSession : SessionModel
    {
    }
}
