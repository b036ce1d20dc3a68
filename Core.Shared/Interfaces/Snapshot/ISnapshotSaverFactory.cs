/*
 * Gives the snapshot saver that encodes snapshots in the given file format.
 */
using Core.Shared.Interfaces.FileAndDisk;

namespace Core.Shared.Interfaces.Snapshot
{
    public interface ISnapshotSaverFactory
    {
        ISnapshotSaver Create(FileFormat fileFormat);
    }
}
