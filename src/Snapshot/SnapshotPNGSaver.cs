/*
 * Saves snapshots as PNG files by supplying the PNG encoder and extension.
 */
using System.Windows.Media.Imaging;

namespace Core.Shared.Presentation.Snapshot
{
    public sealed class SnapshotPNGSaver : SnapshotSaver<PngBitmapEncoder>
    {
        #region Protected overrides
        protected override string Extension { get; } = "png";
        #endregion
    }
}
