/*
 * Holds the process arguments as a read-only list. The given array is stored as it is, not copied.
 */
using System.Collections.Generic;
using Core.Shared.Interfaces.Process;

namespace Core.Shared.Utilities.Process
{
    public sealed class CommandLineArguments : ICommandLineArguments
    {
        #region Properties

        public IReadOnlyList<string> Arguments { get; }

        #endregion

        #region Constructors

        public CommandLineArguments(string[] args)
        {
            Arguments = args;
        }

        #endregion
    }
}
