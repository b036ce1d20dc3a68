using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Core.Shared.Utilities.Resources
{
    public static class ResourceLoader
    {
        /// <summary>
        /// The bytes of the calling assembly's embedded resource whose name ends in "." + name;
        /// throws when there is none.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] LoadBytes(string name)
        {
            var assembly = Assembly.GetCallingAssembly();
            var resourceName = assembly.GetManifestResourceNames().Single(x => x.EndsWith("." + name));

            using (var stream = assembly.GetManifestResourceStream(resourceName))
            using (var memoryStream = new MemoryStream())
            {
                stream.CopyTo(memoryStream);

                return memoryStream.ToArray();
            }
        }
    }
}
