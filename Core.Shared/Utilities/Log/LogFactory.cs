using System;
using Core.Shared.Interfaces.Dispose;
using Core.Shared.Interfaces.Log;

namespace Core.Shared.Utilities.Log
{
    public static class LogFactory
    {
        #region Properties

        /// <summary>
        /// The generator every log writes through; null before Initialize.
        /// </summary>
        private static ILogGenerator LogGenerator { get; set; }

        #endregion

        #region Interface

        /// <summary>
        /// Creates the generator, makes it current and pushes it on the stack.
        /// </summary>
        public static ILogGenerator Initialize<TLogGenerator>(IDisposeStack disposeStack, string processName, string logFolderPath,
            int maximumFileSizeInMB, int maximumNumberOfFiles, bool autoFlush) where TLogGenerator : ILogGenerator, new()
        {
            var logGenerator = new TLogGenerator();

            logGenerator.Initialize(processName, logFolderPath, maximumFileSizeInMB, maximumNumberOfFiles, autoFlush);

            LogGenerator = disposeStack.Push(logGenerator);

            return logGenerator;
        }

        /// <summary>
        /// A log that writes through the current generator, and nowhere while there is none.
        /// </summary>
        public static ILog GetLog(string name)
        {
            return new NamedLog(name);
        }

        public static ILog GetLog(Type type)
        {
            return GetLog(type.Name);
        }

        #endregion

        #region Helpers

        private sealed class NamedLog : ILog
        {
            private string Name { get; }

            public NamedLog(string name)
            {
                Name = name;
            }

            public void Write(LogLevel level, string message)
            {
                LogGenerator?.Write(Name, level, message);
            }
        }

        #endregion
    }
}
