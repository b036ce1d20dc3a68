using System;

namespace Core.Shared.Utilities.Lambdas
{
    public static class FunctionPresets
    {
        /// <summary>
        /// Stop condition for raising a notification that never stops it.
        /// </summary>
        public static Func<bool> NoStop { get; } = () => false;
    }
}
