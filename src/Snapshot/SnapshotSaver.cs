/*
 * Encodes snapshot pixels with the encoder given as the type argument, either to a timestamped
 * file in a directory or to an in-memory byte array; derived classes only supply the file
 * extension.
 */
using Core.Shared.Interfaces.Generics;
using Core.Shared.Interfaces.Snapshot;
using Core.Shared.Interfaces.Snapshot.Models;
using Core.Shared.Utilities.FileAndDisk;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace Core.Shared.Presentation.Snapshot
{
    public abstract class SnapshotSaver<TBitmapEncoder> : ISnapshotSaver
                                        where TBitmapEncoder : BitmapEncoder, new()
    {
        #region Private methods
        private Result<string> SaveSnapshot(SnapshotData snapshot, string snapshotDir, string snapshotFileNamePrefix)
        {
            // The file name combines the prefix, a timestamp and the derived class's extension.
            var file = Path.Combine(snapshotDir, IOUtils.GetFileNameWithTimeStamp(snapshotFileNamePrefix, Extension));
            // Pixels are wrapped in an Rgb24 bitmap, then encoded; the path is returned even on
            // failure, with the failure message passed along.
            var saveResult = SnapshotUtils.SaveToFile<TBitmapEncoder>(SnapshotUtils.PixelsToBitmapSource(snapshot.Pixels, snapshot.Area.Width, snapshot.Area.Height,
                                                                                                          SnapshotData.DefaultBytesPerPixel), file);
            return new Result<string>(saveResult.Succeeded, file, saveResult.Message);
        }
        private static byte[] GetEncodedBytes(SnapshotData snapshot)
        {
            // Returns an empty array when encoding throws.
            return SnapshotUtils.ToByteArray<TBitmapEncoder>(SnapshotUtils.PixelsToBitmapSource(snapshot.Pixels, snapshot.Area.Width, snapshot.Area.Height, SnapshotData.DefaultBytesPerPixel));
        }
        #endregion

        #region ISnapshotSaver imlpementation
        /// <summary>
        /// The save runs on a thread-pool thread through Task.Run, so the bitmap is created and
        /// encoded there.
        /// </summary>
        Task<Result<string>> ISnapshotSaver.SaveSnapshotAsync(SnapshotData snapshot, string snapshotDir, string snapshotFileNamePrefix) => Task.Run(() => SaveSnapshot(snapshot, snapshotDir, snapshotFileNamePrefix));
        byte[] ISnapshotSaver.GetEncodedBytes(SnapshotData snapshot) => GetEncodedBytes(snapshot);
        #endregion

        #region Protected abstractions & overrides
        protected abstract string Extension { get; }
        #endregion
    }
}
