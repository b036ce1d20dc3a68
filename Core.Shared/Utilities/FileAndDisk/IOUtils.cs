using System;

namespace Core.Shared.Utilities.FileAndDisk
{
    public static class IOUtils
    {
        /// <summary>
        /// "prefix_yyyyMMdd_HHmmss_fff.extension", so files made one after another do not collide.
        /// </summary>
        public static string GetFileNameWithTimeStamp(string fileNamePrefix, string extension)
        {
            return $"{fileNamePrefix}_{DateTime.Now:yyyyMMdd_HHmmss_fff}.{extension}";
        }
    }
}
