using System;
using System.Linq;
using Microsoft.Win32;

namespace Core.Shared.Utilities.Process
{
    public static class HostingEnvironment
    {
        #region Properties

        /// <summary>
        /// Words in the BIOS manufacturer or product that mark a virtual machine.
        /// </summary>
        private static string[] VirtualMarkers { get; } = { "VMware", "VirtualBox", "innotek", "QEMU", "Xen", "Parallels", "Virtual Machine" };

        public static int MaxDegreeOfParallelism => Environment.ProcessorCount;

        #endregion

        #region Interface

        /// <summary>
        /// Whether the BIOS names a virtual machine, and the manufacturer it names.
        /// </summary>
        public static (bool, string) RunningVirtual()
        {
            using (var bios = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DESCRIPTION\System\BIOS"))
            {
                var manufacturer = bios?.GetValue("SystemManufacturer") as string ?? string.Empty;
                var product = bios?.GetValue("SystemProductName") as string ?? string.Empty;

                var isVirtual = VirtualMarkers.Any(x => manufacturer.IndexOf(x, StringComparison.OrdinalIgnoreCase) >= 0 ||
                                                        product.IndexOf(x, StringComparison.OrdinalIgnoreCase) >= 0);

                return (isVirtual, manufacturer);
            }
        }

        /// <summary>
        /// Whether the session is a remote desktop session rather than the console.
        /// </summary>
        public static bool RunningRemote()
        {
            var sessionName = Environment.GetEnvironmentVariable("SESSIONNAME");

            return !string.IsNullOrEmpty(sessionName) && !sessionName.Equals("Console", StringComparison.OrdinalIgnoreCase);
        }

        #endregion
    }
}
