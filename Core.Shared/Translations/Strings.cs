using System.Globalization;
using System.Resources;

namespace Core.Shared.Translations
{
    /// <summary>
    /// The texts of Strings.resx in the current culture.
    /// </summary>
    public static class Strings
    {
        #region Properties

        private static ResourceManager ResourceManager { get; } = new ResourceManager(typeof(Strings).FullName, typeof(Strings).Assembly);

        /// <summary>
        /// Culture of the texts; null means the current UI culture.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        /// <summary>
        /// "{0} is already running, exiting."
        /// </summary>
        public static string string_AreadyRunning_Exiting => ResourceManager.GetString(nameof(string_AreadyRunning_Exiting), Culture);

        #endregion
    }
}
