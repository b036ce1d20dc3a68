using Core.Shared.Interfaces.Snapshot.Models;

namespace Core.Shared.Interfaces.Snapshot
{
    /// <summary>
    /// The element to take a snapshot of and its area.
    /// </summary>
    public interface ISnapshotAreaProvider
    {
        Area Area { get; }

        object Element { get; }
    }
}
