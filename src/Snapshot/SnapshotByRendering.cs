/*
 * Renders a WPF Visual offscreen into a bitmap the size of the snapshot area, at a resolution
 * scaled by the UI's DPI factor, and converts the rendered pixels into the snapshot's buffer.
 */
using System.Windows.Media.Imaging;
using Core.Shared.Interfaces.Log;
using Core.Shared.Interfaces.Snapshot;
using Core.Shared.Interfaces.Snapshot.Models;
using Core.Shared.Utilities.Global;
using Core.Shared.Utilities.Log;

namespace Core.Shared.Presentation.Snapshot
{
    public class SnapshotByRendering : ISnapshotCreator
    {
        #region ISnapshotCreator implementation
        public bool TakeSnapshot(object snapshotElement, SnapshotData snapshot)
        {
            // Anything that is not a Visual is logged and reported as a failed snapshot.
            if (!(snapshotElement is System.Windows.Media.Visual visual))
            {
                Log.WriteError($"{snapshotElement} is not a {nameof(System.Windows.Media.Visual)}");
                return false;
            }

            // Horizontal and vertical resolution are the base DPI times the UI scale factor on
            // each axis.
            var bitmap = new RenderTargetBitmap(snapshot.Area.Width,
                                                snapshot.Area.Height,
                                                GlobalShortcut.UISettings.DpiScaleFactor.X * SnapshotUtils.DPI, 
                                                GlobalShortcut.UISettings.DpiScaleFactor.Y * SnapshotUtils.DPI, 
                                                RenderPixelFormat);

            // Sized for the render format: a 100 by 50 area at four bytes per pixel needs 20000
            // bytes.
            var renderPixels = new byte[snapshot.Area.Width * snapshot.Area.Height * RenderBytesPerPixel];

            bitmap.Render(visual);
            SnapshotUtils.BitmapSourceToPixels(bitmap, renderPixels);
            // Swaps the blue and red channels and drops the fourth byte while copying into the
            // snapshot's pixels at its own bytes per pixel.
            SnapshotUtils.ConvertFromBGR2RGB(renderPixels, RenderBytesPerPixel, snapshot.Pixels, SnapshotData.DefaultBytesPerPixel, snapshot.Area.Width, snapshot.Area.Height);

            return true;
        }
        #endregion

        #region Private members
        private static ILog Log { get; } = LogFactory.GetLog(typeof(SnapshotByRendering));

        private static System.Windows.Media.PixelFormat RenderPixelFormat { get; } = System.Windows.Media.PixelFormats.Pbgra32;
        /// <summary>
        /// Pbgra32 has 32 bits per pixel, so this is 4.
        /// </summary>
        private static ushort RenderBytesPerPixel { get; } = (ushort)(RenderPixelFormat.BitsPerPixel / 8);
        #endregion
    }
}
