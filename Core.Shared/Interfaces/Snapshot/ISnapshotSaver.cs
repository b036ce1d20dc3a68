using System.Threading.Tasks;
using Core.Shared.Interfaces.Generics;
using Core.Shared.Interfaces.Snapshot.Models;

namespace Core.Shared.Interfaces.Snapshot
{
    public interface ISnapshotSaver
    {
        /// <summary>
        /// Saves the snapshot to a time-stamped file in snapshotDir; the result carries the file's
        /// path.
        /// </summary>
        Task<Result<string>> SaveSnapshotAsync(SnapshotData snapshot, string snapshotDir, string snapshotFileNamePrefix);

        /// <summary>
        /// The snapshot encoded in the saver's file format.
        /// </summary>
        byte[] GetEncodedBytes(SnapshotData snapshot);
    }
}
