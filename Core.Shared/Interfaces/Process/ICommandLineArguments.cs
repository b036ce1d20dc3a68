using System.Collections.Generic;

namespace Core.Shared.Interfaces.Process
{
    /// <summary>
    /// The arguments the process was started with.
    /// </summary>
    public interface ICommandLineArguments
    {
        IReadOnlyList<string> Arguments { get; }
    }
}
