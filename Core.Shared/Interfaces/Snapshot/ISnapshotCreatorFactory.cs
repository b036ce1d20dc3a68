/*
 * Gives the snapshot creator for a snapshot type: rendering the element, or copying the screen.
 */
namespace Core.Shared.Interfaces.Snapshot
{
    public interface ISnapshotCreatorFactory
    {
        ISnapshotCreator Create(SnapshotType snapshotType);
    }
}
