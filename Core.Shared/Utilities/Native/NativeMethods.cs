/*
 * Gets a shell icon handle for a name through SHGetFileInfo. GetIcon sends a directory or
 * normal-file attribute together with SHGFI_USEFILEATTRIBUTES, so the shell picks the icon from
 * the name and that attribute rather than reading the path on disk. The large or small flag
 * selects the icon size. The handle is unmanaged, and DestroyIcon is public so the caller can free
 * it.
 */
using System;
using System.Runtime.InteropServices;

namespace Core.Shared.Utilities.Native
{
    /// <summary>
    /// Windows shell and user32 calls.
    /// </summary>
    public static class NativeMethods
    {
        #region Native

        private const uint FILE_ATTRIBUTE_DIRECTORY = 0x10;
        private const uint FILE_ATTRIBUTE_NORMAL = 0x80;

        private const uint SHGFI_ICON = 0x100;
        private const uint SHGFI_LARGEICON = 0x0;
        private const uint SHGFI_SMALLICON = 0x1;
        private const uint SHGFI_USEFILEATTRIBUTES = 0x10;

        /// <summary>
        /// Sequential layout with Auto charset makes the two strings marshal as fixed-size
        /// character buffers inside the struct, so field order and sizes must match the native
        /// structure.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool DestroyIcon(IntPtr hIcon);

        #endregion

        #region Interface

        /// <summary>
        /// Handle of the shell icon for a file or folder of that name (the file need not exist);
        /// the caller destroys it with DestroyIcon.
        /// </summary>
        public static IntPtr GetIcon(string name, bool folder, bool large)
        {
            var fileInfo = new SHFILEINFO();

            // cbFileInfo passes the marshalled size of the struct so the shell knows how much it
            // may write into fileInfo.
            SHGetFileInfo(name,
                          folder ? FILE_ATTRIBUTE_DIRECTORY : FILE_ATTRIBUTE_NORMAL,
                          ref fileInfo,
                          (uint)Marshal.SizeOf(fileInfo),
                          SHGFI_ICON | SHGFI_USEFILEATTRIBUTES | (large ? SHGFI_LARGEICON : SHGFI_SMALLICON));

            return fileInfo.hIcon;
        }

        #endregion
    }
}
