using System;

namespace Core.Shared.Interfaces.Tasks
{
    public interface ITimer
    {
        /// <summary>
        /// Runs the action every interval.
        /// </summary>
        void Start(Action action, TimeSpan interval);
    }
}
