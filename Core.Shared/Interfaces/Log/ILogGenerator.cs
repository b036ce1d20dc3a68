using System;

namespace Core.Shared.Interfaces.Log
{
    /// <summary>
    /// Writes the lines of every log; disposing it closes the output.
    /// </summary>
    public interface ILogGenerator : IDisposable
    {
        /// <summary>
        /// Called once when the generator is disposed, before the output closes.
        /// </summary>
        Action LastLog { get; set; }

        void Initialize(string processName, string logFolderPath, int maximumFileSizeInMB, int maximumNumberOfFiles, bool autoFlush);

        void Write(string name, LogLevel level, string message);
    }
}
