/*
 * Captures the on-screen pixels under the snapshot area, similar to a print screen. The capture
 * goes into a 24-bit GDI bitmap, is converted to a WPF BitmapSource through an in-memory BMP,
 * copied into the snapshot's buffer and has its channels swapped in place. The element is only
 * type-checked; the captured region comes from the snapshot's area.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows;
using Core.Shared.Interfaces.Log;
using Core.Shared.Interfaces.Snapshot;
using Core.Shared.Interfaces.Snapshot.Models;
using Core.Shared.Utilities.Log;

namespace Core.Shared.Presentation.Snapshot
{
    public class SnapshotLikePrintScreen : ISnapshotCreator
    {
        public bool TakeSnapshot(object snapshotElement, SnapshotData snapshot)
        {
            if (snapshotElement is FrameworkElement == false)
            {
                Log.WriteError($"{snapshotElement} is not a {nameof(FrameworkElement)}");
                return false;
            }

            var success = true;
            try
            {
                using (var bitmap = new System.Drawing.Bitmap(snapshot.Area.Width, snapshot.Area.Height, PixelFormat.Format24bppRgb))
                {
                    using (var graphics = Graphics.FromImage(bitmap))
                    {
                        // Copies from screen coordinates at the area's left and top to the
                        // bitmap's origin at the area's full size.
                        graphics.CopyFromScreen(snapshot.Area.Left, snapshot.Area.Top, 0, 0, new System.Drawing.Size(snapshot.Area.Width, snapshot.Area.Height), CopyPixelOperation.SourceCopy);
                    }

                    SnapshotUtils.BitmapSourceToPixels(BitmapSourceFromBitmap(bitmap), snapshot.Pixels);
                    // In-place conversion works because each pixel's three bytes are read before
                    // any of them is written.
                    SnapshotUtils.ConvertFromBGR2RGB(snapshot.Pixels, SnapshotData.DefaultBytesPerPixel, snapshot.Pixels, SnapshotData.DefaultBytesPerPixel, snapshot.Area.Width, snapshot.Area.Height);
                }
            }
            catch (Exception ex)
            {
                // Any exception from capture or conversion is logged and reported as false instead
                // of propagating.
                Log.WriteError(ex.ToString());
                success = false;
            }

            return success;
        }
        private static System.Windows.Media.Imaging.BitmapSource BitmapSourceFromBitmap(Image bitmap)
        {
            using (var memory = new System.IO.MemoryStream())
            {
                // The stream is rewound after saving so the decoder reads the BMP from its start.
                bitmap.Save(memory, ImageFormat.Bmp);
                memory.Seek(0, System.IO.SeekOrigin.Begin);

                // OnLoad reads all pixels before the stream is disposed, and PreservePixelFormat
                // keeps the decoded format.
                var bitmapImage = new System.Windows.Media.Imaging.WriteableBitmap(
                    System.Windows.Media.Imaging.BitmapDecoder.Create(
                        memory,
                        System.Windows.Media.Imaging.BitmapCreateOptions.PreservePixelFormat,
                        System.Windows.Media.Imaging.BitmapCacheOption.OnLoad).Frames.Single());

                // Freezing makes the bitmap read-only and usable from other threads.
                bitmapImage.Freeze();

                return bitmapImage;
            }
        }

        #region Private members
        private static ILog Log { get; } = LogFactory.GetLog(typeof(SnapshotLikePrintScreen));
        #endregion
    }
}
