using System.Threading.Tasks;

namespace Core.Shared.Interfaces.Tasks
{
    /// <summary>
    /// Work that others can await until it is marked completed.
    /// </summary>
    public interface ITask
    {
        Task Task { get; }

        void SetTaskCompleted();
    }
}
