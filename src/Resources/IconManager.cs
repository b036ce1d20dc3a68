/*
 * Returns shell icons for file names as WPF images, fetching each icon natively once per
 * extension, folder flag and size flag and then serving it from a static cache.
 */
using Core.Shared.Utilities.Native;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Core.Shared.Presentation.Resources
{
    public static class IconManager
    {

        #region Private members
        private static Dictionary<string, ImageSource> IconCache { get; } = new Dictionary<string, ImageSource>();
        #endregion

        #region Public methods
        public static ImageSource FindIconForFilename(string fileName, bool folder, bool large)
        {
            // Returns null only for a null name; a name without extension yields an empty string,
            // which still gets its own cache entry.
            var extension = Path.GetExtension(fileName);
            if (extension == null)
            {
                return null;
            }

            // Example key: ".txt" with folder false and large true gives ".txtFalseTrue".
            var key = $"{extension}{folder}{large}";
            if (IconCache.TryGetValue(key, out var icon))
            {
                return icon;
            }

            // On a cache miss the native icon is cloned and released, then the clone is converted
            // and disposed.
            icon = GetFileIcon(fileName, folder, large).ToImageSource();
            IconCache.Add(key, icon);
            return icon;
        }
        #endregion

        #region Helpers
        private static ImageSource ToImageSource(this Icon icon)
        {
            // The bitmap copies the icon, so the cloned icon's own handle is released here.
            using (icon)
            {
                return Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
        }

        private static Icon GetFileIcon(string name, bool folder, bool large)
        {
            var hIcon = NativeMethods.GetIcon(name, folder, large);
            // Cloning gives a managed copy, so the native handle can be destroyed straight away
            // while the copy stays usable.
            var icon = (Icon)Icon.FromHandle(hIcon).Clone();
            NativeMethods.DestroyIcon(hIcon);
            return icon;
        }
        #endregion

       
    }

}
