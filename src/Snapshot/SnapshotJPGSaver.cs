using System.Windows.Media.Imaging;

namespace Core.Shared.Presentation.Snapshot
{
    /// <summary>
    /// Save a snapshot on a JPG file.
    /// </summary>
    public sealed class SnapshotJPGSaver : SnapshotSaver<JpegBitmapEncoder>
    {
        /// <summary>
        /// Gets file extension.
        /// </summary>
        protected override string Extension => "jpg";
    }
}
