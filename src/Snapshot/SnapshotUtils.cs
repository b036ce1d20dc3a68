/*
 * Helpers shared by the snapshot classes: encoding a BitmapSource to a file or to bytes, copying
 * pixels in and out of bitmaps, swapping channel order row by row in parallel and turning a Rect
 * into a scaled Area.
 */
using Core.Shared.Interfaces.Generics;
using Core.Shared.Interfaces.Snapshot.Models;
using Core.Shared.Utilities.FileAndDisk;
using Core.Shared.Utilities.Global;
using Core.Shared.Utilities.Process;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Core.Shared.Presentation.Snapshot
{
    public static class SnapshotUtils
    {
        #region Public properties
        /// <summary>
        /// Base resolution for bitmaps built here; SnapshotByRendering multiplies it by the UI
        /// scale factor.
        /// </summary>
        public static int DPI => 96;
        #endregion

        #region Public methods
        /// <summary>
        /// Exceptions from encoding, directory creation or writing become a failed Result carrying
        /// the exception message.
        /// </summary>
        public static Result SaveToFile<T>(BitmapSource bitmap, string fileName) where T : BitmapEncoder, new()
        {
            try
            {
                var encoder = new T();

                encoder.Frames.Add(BitmapFrame.Create(bitmap));

                CreateDirectoryWhenNotExists(fileName);

                // File.Create replaces a file that already exists at the same path.
                using (var stream = File.Create(fileName))
                {
                    encoder.Save(stream);
                }

                return Result.OK();
            }
            catch (Exception ex)
            {
                return Result.Failed(ex.Message);
            }
        }

        public static byte[] ToByteArray<T>(BitmapSource bitmap) where T : BitmapEncoder, new()
        {
            try
            {
                var encoder = new T();

                encoder.Frames.Add(BitmapFrame.Create(bitmap));

                using (var stream = new MemoryStream())
                {
                    encoder.Save(stream);
                    return stream.ToArray();
                }
            }
            catch (Exception)
            {
                // Any encoding error is swallowed and surfaces only as an empty array.
                return Array.Empty<byte>();
            }
        }
        private static void CreateDirectoryWhenNotExists(string fileName)
        {
            var dir = Path.GetDirectoryName(fileName);
            if (dir != null)
            {
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
            }
        }

        public static void BitmapSourceToPixels(BitmapSource bitmapSource, byte[] pixels)
        {
            // The stride is width times bytes per pixel with no row padding; a 100-pixel-wide
            // Pbgra32 source gives 400, and the buffer must hold stride times height bytes.
            bitmapSource.CopyPixels(pixels, bitmapSource.PixelWidth * (bitmapSource.Format.BitsPerPixel / 8), 0);
        }

        public static BitmapSource PixelsToBitmapSource(byte[] pixels, int width, int height, ushort bytesPerPixel)
        {
            // The format is fixed at Rgb24, so the stride below matches it only for three bytes
            // per pixel; 10 pixels wide then gives 30 bytes per row.
            var bitmap = new WriteableBitmap(width, height, DPI, DPI, PixelFormats.Rgb24, null);
            bitmap.WritePixels(new Int32Rect(0, 0, width, height), pixels, width * bytesPerPixel, 0);
            return bitmap;
        }

        public static void ConvertFromBGR2RGB(byte[] sourcePixels, ushort sourceNumberOfBytesPerPixels,
                                              byte[] destinationPixels, ushort destinationNumberOfBytesPerPixels, int width, int height)
        {
            // Each row works on its own byte range in both buffers, so rows can be handled in
            // parallel up to the configured degree.
            Parallel.For(0, height, new ParallelOptions { MaxDegreeOfParallelism = HostingEnvironment.MaxDegreeOfParallelism }, row =>
            {
                var iSource = row * width * sourceNumberOfBytesPerPixels;
                var iDestination = row * width * destinationNumberOfBytesPerPixels;
                for (var x = 0; x < width; x++)
                {
                    var b = sourcePixels[iSource + 0]; // B
                    var g = sourcePixels[iSource + 1]; // G
                    var r = sourcePixels[iSource + 2]; // R

                    // Example: a source pixel B=10, G=20, R=30 is written as 30, 20, 10; any bytes
                    // past the third are skipped in the source and left untouched in the
                    // destination.
                    destinationPixels[iDestination + 0] = r;
                    destinationPixels[iDestination + 1] = g;
                    destinationPixels[iDestination + 2] = b;

                    iSource += sourceNumberOfBytesPerPixels;
                    iDestination += destinationNumberOfBytesPerPixels;
                }
            });
        }

        /// <summary>
        /// Left and Top are only rounded up, while Width and Height are scaled by DPI and zoom
        /// before rounding up; a width of 100.2 at scale 1.5 and zoom 1 becomes 150.3 and then 151.
        /// </summary>
        public static Area ToArea(this Rect rect) => new Area
        {
            Left = (int)Math.Ceiling(rect.Left),
            Top = (int)Math.Ceiling(rect.Top),
            Width = (int)Math.Ceiling(rect.Width * GlobalShortcut.UISettings.DpiScaleFactor.X * GlobalShortcut.UISettings.ZoomFactor),
            Height = (int)Math.Ceiling(rect.Height * GlobalShortcut.UISettings.DpiScaleFactor.Y * GlobalShortcut.UISettings.ZoomFactor),
        };

        #endregion
    }
}
