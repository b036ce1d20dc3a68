/*
 * Appends timestamped log lines to a file in the log folder and rolls to numbered files when the
 * next line would push it past the size limit. Initialize stores the limits, creates the folder
 * and opens the base file; until then, and after Dispose, Write returns without writing. Write
 * builds the line outside the lock, then under the lock counts its encoded bytes, rolls if needed
 * and writes. Roll closes the writer, shifts the numbered files up and reopens an empty base file.
 */
using System;
using System.IO;
using Core.Shared.Interfaces.Log;

namespace Core.Shared.Utilities.Log
{
    /// <summary>
    /// Writes "time level name message" lines to &lt;folder&gt;/&lt;processName&gt;.log. Past the maximum
    /// size the file rolls to &lt;processName&gt;.1.log, older files move up one number, and no more than
    /// the maximum number of files are kept.
    /// </summary>
    public sealed class DefaultLogGenerator : ILogGenerator
    {
        #region Properties

        public Action LastLog { get; set; }

        private string LogFolderPath { get; set; }

        private string ProcessName { get; set; }

        private long MaximumFileSize { get; set; }

        private int MaximumNumberOfFiles { get; set; }

        private bool AutoFlush { get; set; }

        private StreamWriter Writer { get; set; }

        /// <summary>
        /// Bytes in the current file, counted as written, since the writer may still buffer them.
        /// </summary>
        private long FileSize { get; set; }

        private object Synchronization { get; } = new object();

        #endregion

        #region Interface

        public void Initialize(string processName, string logFolderPath, int maximumFileSizeInMB, int maximumNumberOfFiles, bool autoFlush)
        {
            ProcessName = processName;
            LogFolderPath = logFolderPath;
            // The long factors keep the product from overflowing int; for example, 10 gives
            // 10,485,760 bytes.
            MaximumFileSize = maximumFileSizeInMB * 1024L * 1024L;
            MaximumNumberOfFiles = maximumNumberOfFiles;
            AutoFlush = autoFlush;

            Directory.CreateDirectory(LogFolderPath);

            Open();
        }

        public void Write(string name, LogLevel level, string message)
        {
            var line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {level} {name} {message}{Environment.NewLine}";

            lock (Synchronization)
            {
                if (Writer == null)
                {
                    return;
                }

                var size = Writer.Encoding.GetByteCount(line);

                // An empty file always takes the line, even one larger than the limit, so a single
                // long line cannot cause a roll on every write.
                if (FileSize > 0 && FileSize + size > MaximumFileSize)
                {
                    Roll();
                }

                Writer.Write(line);

                FileSize += size;
            }
        }

        /// <summary>
        /// Calls LastLog, then closes the file; later writes are dropped.
        /// </summary>
        public void Dispose()
        {
            // LastLog is cleared before it runs, so a second Dispose does not call it again; it
            // runs outside the lock, so it can still log through Write.
            var lastLog = LastLog;

            LastLog = null;

            lastLog?.Invoke();

            lock (Synchronization)
            {
                Writer?.Dispose();
                Writer = null;
            }
        }

        #endregion

        #region Helpers

        private string FilePath(int number)
        {
            return Path.Combine(LogFolderPath, number == 0 ? $"{ProcessName}.log" : $"{ProcessName}.{number}.log");
        }

        private void Open()
        {
            var stream = new FileStream(FilePath(0), FileMode.Append, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete);

            // Append mode starts at the end, so an existing file's bytes count toward the limit.
            FileSize = stream.Length;

            Writer = new StreamWriter(stream)
            {
                AutoFlush = AutoFlush
            };
        }

        private void Roll()
        {
            Writer.Dispose();

            // With 3 files, this deletes .2.log, then .1 moves to .2 and the base file to .1,
            // leaving at most three files.
            File.Delete(FilePath(MaximumNumberOfFiles - 1));

            for (var number = MaximumNumberOfFiles - 2; number >= 0; number--)
            {
                if (File.Exists(FilePath(number)))
                {
                    File.Move(FilePath(number), FilePath(number + 1));
                }
            }

            Open();
        }

        #endregion
    }
}
