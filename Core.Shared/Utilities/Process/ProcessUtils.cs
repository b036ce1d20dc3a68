namespace Core.Shared.Utilities.Process
{
    public static class ProcessUtils
    {
        /// <summary>
        /// Name of the current process, without extension.
        /// </summary>
        public static string GetProcessName()
        {
            return System.Diagnostics.Process.GetCurrentProcess().ProcessName;
        }
    }
}
