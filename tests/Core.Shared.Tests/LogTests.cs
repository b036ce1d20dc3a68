/*
 * Tests the file log: a log named before initialization, the line format, the LastLog callback on
 * dispose, and rolling by size. Each test writes to its own temp folder, and Dispose deletes that
 * folder with its contents.
 */
using System;
using System.IO;
using System.Linq;
using Core.Shared.Interfaces.Log;
using Core.Shared.Utilities.Dispose;
using Core.Shared.Utilities.Log;
using Xunit;

namespace Core.Shared.Tests
{
    public class LogTests : IDisposable
    {
        private string Folder { get; } = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }

        [Fact]
        public void GetLog_WritesTimeLevelNameAndMessageLines_AndLastLogOnDispose()
        {
            var disposeStack = new DisposeStack();
            var log = LogFactory.GetLog("Named");
            // This line comes before Initialize and never reaches the file, which ends up with
            // only three lines.
            log.WriteInfo("before initialize");
            // 10 and 20 are the size limit in megabytes and the number of files kept, going by the
            // rolling test, where 1 and 3 give at most 1 MB per file and three files.
            var logGenerator = LogFactory.Initialize<DefaultLogGenerator>(disposeStack, "process", Folder, 10, 20, false);
            // LastLog runs when the stack is disposed and writes the End line.
            logGenerator.LastLog = () => log.WriteEnd("stopped");

            log.WriteInfo("hello");
            log.WriteError("failed");
            disposeStack.Dispose();
            // Nothing written after dispose reaches the file.
            log.WriteInfo("after dispose");

            var lines = File.ReadAllLines(Path.Combine(Folder, "process.log"));
            Assert.Equal(3, lines.Length);
            Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3} Info Named hello$", lines[0]);
            Assert.EndsWith(" Error Named failed", lines[1]);
            Assert.EndsWith(" End Named stopped", lines[2]);
        }

        [Fact]
        public void Write_PastTheMaximumSize_RollsAndKeepsAtMostTheMaximumNumberOfFiles()
        {
            var disposeStack = new DisposeStack();
            var logGenerator = LogFactory.Initialize<DefaultLogGenerator>(disposeStack, "process", Folder, 1, 3, false);
            // 4000 lines of about 1 KB make roughly 4 MB, which overflows the 1 MB limit several
            // times, so older files are dropped and three remain.
            var message = new string('x', 1000);

            for (var i = 0; i < 4000; i++)
            {
                logGenerator.Write("Named", LogLevel.Info, i + " " + message);
            }
            disposeStack.Dispose();

            var files = Directory.GetFiles(Folder).Select(Path.GetFileName).OrderBy(x => x).ToArray();
            Assert.Equal(new[] { "process.1.log", "process.2.log", "process.log" }, files);
            Assert.All(files, x => Assert.True(new FileInfo(Path.Combine(Folder, x)).Length <= 1024 * 1024));
            // process.log holds the newest line, and the numbered files hold earlier ones.
            Assert.Contains(" 3999 ", File.ReadLines(Path.Combine(Folder, "process.log")).Last());
            // process.2.log starts with a whole entry, so rolling did not cut a line in two.
            Assert.Contains(" Info Named ", File.ReadLines(Path.Combine(Folder, "process.2.log")).First());
        }
    }
}
