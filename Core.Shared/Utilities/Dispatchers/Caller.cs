namespace Core.Shared.Utilities.Dispatchers
{
    public static class Caller
    {
        /// <summary>
        /// Describes the place that queued dispatcher work, for the log.
        /// </summary>
        public static string From(string filePath, int lineNumber, string memberName)
        {
            return $"{filePath}, {lineNumber}, {memberName}.";
        }
    }
}
