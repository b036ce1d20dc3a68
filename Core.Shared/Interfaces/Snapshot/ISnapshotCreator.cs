using Core.Shared.Interfaces.Snapshot.Models;

namespace Core.Shared.Interfaces.Snapshot
{
    public interface ISnapshotCreator
    {
        /// <summary>
        /// Fills the snapshot's pixels from the element; false when it could not.
        /// </summary>
        bool TakeSnapshot(object snapshotElement, SnapshotData snapshot);
    }
}
