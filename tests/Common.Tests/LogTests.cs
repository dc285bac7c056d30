/*
 * Exercises the log both through the shared CAXGlobal instance and through fresh LogFile objects
 * pointed at files in a per-test folder. Each test writes entries and then reads the file back
 * with Read. Dispose turns batch mode off and closes the global log, because that instance is
 * shared across tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace Common.Tests
{
    public class LogTests : IDisposable
    {
        private readonly TestFolder _folder = new TestFolder();

        public void Dispose()
        {
            CAXGlobal.IsBatchMode = false;
            CAXGlobal.Instance.LogFile.Close();
            _folder.Dispose();
        }

        /// <summary>
        /// Closes the log, then returns the whole file, or an empty string if no log file exists.
        /// Calling it twice on the same log also works.
        /// </summary>
        private static string Read(ILogFile log)
        {
            log.Close();
            return File.Exists(log.LogFileName) ? File.ReadAllText(log.LogFileName) : string.Empty;
        }

        [Fact]
        public void MessageBoxInBatchModeLogsWhatItWouldShow()
        {
            CAXGlobal.IsBatchMode = true;
            var global = CAXGlobal.Instance;
            // In batch mode the global log is expected inside Path2's temp directory, under a name
            // that starts with the product name.
            Assert.StartsWith(Path2.TempDirectory + global.GetProductName(), global.LogFile.LogFileName);

            // In batch mode Show returns DialogResult.None for a message or for an exception, and
            // the text goes to the log; for an exception that text includes its type name.
            Assert.Equal(DialogResult.None, global.MessageBox.Show("disk is full"));
            Assert.Equal(DialogResult.None, global.MessageBox.Show(new InvalidOperationException("bad state")));
            var logged = Read(global.LogFile);
            Assert.Contains("disk is full", logged);
            Assert.Contains("System.InvalidOperationException: bad state", logged);

            // The message box writes to whichever LogFile the global holds at that moment. The old
            // log is put back afterwards because the instance is shared.
            var previous = global.LogFile;
            global.LogFile = new LogFile();
            global.LogFile.ChangeLogLocation(_folder.File("replaced.log"));
            global.MessageBox.Show("after the change");
            Assert.Contains("after the change", Read(global.LogFile));
            global.LogFile = previous;
        }

        [Fact]
        public void RegisteredDelegateHearsEachEntryUntilUnregistered()
        {
            var log = new LogFile();
            log.ChangeLogLocation(_folder.File("a.log"));
            var heard = new List<string>();
            Action<string> listener = heard.Add;
            // The listener is registered twice, yet heard ends with only two items, so a duplicate
            // registration must not double the calls.
            log.RegisterDelegate(listener);
            log.RegisterDelegate(listener);

            log.AddToLog("one");
            // With false the entry skips the listeners but still reaches the file.
            log.AddToLog("quiet", false);
            log.AddToLog("two", new Exception("inner"));
            log.UnregisterDelegate(listener);
            log.AddToLog("three");

            Assert.Equal(2, heard.Count);
            Assert.Equal("one", heard[0]);
            Assert.Contains("inner", heard[1]);
            Assert.Contains("quiet", Read(log));
            Assert.Contains("three", Read(log));
        }

        [Fact]
        public void DiagnosticsAreWrittenOnlyWhenEnabled()
        {
            var log = new LogFile();
            log.ChangeLogLocation(_folder.File("d.log"));
            // This entry is dropped because diagnostics are off by default. Once they are enabled,
            // text and exceptions are written after "# ".
            log.AddDiagnosticsToLog("hidden");
            log.IsDiagnosticsEnable = true;
            log.AddDiagnosticsToLog("shown");
            log.AddDiagnosticsToLog(new Exception("diagnosed"));

            var logged = Read(log);
            Assert.DoesNotContain("hidden", logged);
            Assert.Contains("# shown", logged);
            Assert.Contains("# System.Exception: diagnosed", logged);
        }

        /// <summary>
        /// Each row gives two expectations: whether the added file's name appears as a header, and
        /// whether the file is deleted afterwards. Default does both, and each flag turns one off.
        /// </summary>
        [Theory]
        [InlineData(FileEncludingInfo.Default, true, true)]
        [InlineData(FileEncludingInfo.IgnoreHeader, false, true)]
        [InlineData(FileEncludingInfo.NotDeleteFile, true, false)]
        [InlineData(FileEncludingInfo.IgnoreHeader | FileEncludingInfo.NotDeleteFile, false, false)]
        public void AddFileToLogFollowsItsFlags(FileEncludingInfo info, bool header, bool deleted)
        {
            var log = new LogFile();
            log.ChangeLogLocation(_folder.File("f.log"));
            var added = _folder.File("report.txt");
            File.WriteAllText(added, "report line");

            log.AddFileToLog(added, info);

            var logged = Read(log);
            Assert.Contains("report line", logged);
            Assert.Equal(header, logged.Contains("report.txt"));
            Assert.Equal(deleted, !File.Exists(added));
        }

        [Fact]
        public void ChangeLogLocationKeepsEarlierEntries()
        {
            var log = new LogFile();
            log.ChangeLogLocation(_folder.File("first.log"));
            log.AddToLog("before");
            log.ChangeLogLocation(_folder.File("second.log"));
            log.AddToLog("after");

            // Moving the log removes the first file and carries its entries into the second, ahead
            // of later ones.
            Assert.False(File.Exists(_folder.File("first.log")));
            var logged = Read(log);
            Assert.True(logged.IndexOf("before") < logged.IndexOf("after") && logged.Contains("before"));
        }
    }
}
