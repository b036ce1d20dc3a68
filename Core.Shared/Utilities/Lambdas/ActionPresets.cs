using System;

namespace Core.Shared.Utilities.Lambdas
{
    public static class ActionPresets
    {
        /// <summary>
        /// Action that does nothing.
        /// </summary>
        public static Action NOOP { get; } = () => { };
    }
}
