/*
 * Appends timestamped entries to a log file for the product, opening one UTF-8 stream on the first
 * write and keeping it open until Close or a change of location. Every AddToLog and
 * AddDiagnosticsToLog overload goes through Write, which writes under a lock and then, outside the
 * lock, passes the bare text to the registered delegates unless the caller turns that off.
 * ChangeLogLocation moves what has been written so far to the new path. AddFileToLog copies a
 * file's text in as a single entry.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

namespace Common
{
    /// <summary>
    /// Log file in the temp directory, named after the product. Each entry is one timestamped
    /// record; registered delegates that take a string are told of each entry's text.
    /// </summary>
    public class LogFile : ILogFile
    {
        /// <summary>
        /// Written between the timestamp and the text, so a diagnostics entry reads
        /// "&lt;timestamp&gt; # text".
        /// </summary>
        private const string DiagnosticsTag = "# ";

        // contains delegates to execute when an entry is added
        private readonly ArrayList _delegatesCollection = new ArrayList();
        /// <summary>
        /// Guards _writer and the switch of LogFileName between Write, Close and ChangeLogLocation.
        /// </summary>
        private readonly object _lock = new object();
        /// <summary>
        /// Null until the first Write and again after Close; the next Write reopens it in append
        /// mode at the current LogFileName.
        /// </summary>
        private StreamWriter _writer;

        public LogFile()
        {
            LogFileName = Path2.TempDirectory + CAXGlobal.Instance.GetProductName() + ".log";
        }

        /// <summary>
        /// False by default, so the AddDiagnosticsToLog overloads write nothing until it is set.
        /// </summary>
        public bool IsDiagnosticsEnable { get; set; }

        public string LogFileName { get; private set; }

        public void Close()
        {
            lock (_lock)
            {
                _writer?.Close();
                _writer = null;
            }
        }

        public void RegisterDelegate(Delegate toRegisterDelegate)
        {
            // Delegate equality compares target and method, so registering the same handler twice
            // keeps one copy.
            if (!_delegatesCollection.Contains(toRegisterDelegate))
            {
                // add delegate if not already in collection!
                _delegatesCollection.Add(toRegisterDelegate);
            }
        }

        public void UnregisterDelegate(Delegate toUnregisterDelegate)
        {
            _delegatesCollection.Remove(toUnregisterDelegate);
        }

        public void UnregisterDelegate()
        {
            _delegatesCollection.Clear();
        }

        public void AddToLog(string text)
        {
            AddToLog(text, true);
        }

        public void AddToLog(string text, bool invokeRegisteredDelegates)
        {
            Write(string.Empty, text, invokeRegisteredDelegates);
        }

        public void AddToLog(string text, Exception ex)
        {
            AddToLog(text, ex, true);
        }

        public void AddToLog(string text, Exception ex, bool invokeRegisteredDelegates)
        {
            // The exception's ToString, which carries the type, message and stack trace, follows
            // the text on its own line.
            Write(string.Empty, text + Environment.NewLine + ex, invokeRegisteredDelegates);
        }

        public void AddToLog(Exception ex)
        {
            AddToLog(ex, true);
        }

        public void AddToLog(Exception ex, bool invokeRegisteredDelegates)
        {
            Write(string.Empty, ex.ToString(), invokeRegisteredDelegates);
        }

        public void AddDiagnosticsToLog(string text)
        {
            if (IsDiagnosticsEnable) Write(DiagnosticsTag, text, true);
        }

        public void AddDiagnosticsToLog(string text, Exception ex)
        {
            if (IsDiagnosticsEnable) Write(DiagnosticsTag, text + Environment.NewLine + ex, true);
        }

        public void AddDiagnosticsToLog(Exception ex)
        {
            if (IsDiagnosticsEnable) Write(DiagnosticsTag, ex.ToString(), true);
        }

        public void ChangeLogLocation(string newLogFilePath)
        {
            lock (_lock)
            {
                // Close releases the stream before the file is read and deleted. The nested lock
                // in Close is re-entered by the same thread, so it does not block. The text is
                // appended to any file already at the new path.
                Close();
                if (File.Exists(LogFileName))
                {
                    File.AppendAllText(newLogFilePath, File.ReadAllText(LogFileName));
                    File.Delete(LogFileName);
                }
                LogFileName = newLogFilePath;
            }
        }

        public void AddFileToLog(string filePath, FileEncludingInfo encludingInfo = FileEncludingInfo.Default)
        {
            var content = File.ReadAllText(filePath);
            // IgnoreHeader drops the "Content of file" line, and NotDeleteFile keeps the source
            // file. The content is written with delegates off, so callbacks never receive file
            // dumps.
            if ((encludingInfo & FileEncludingInfo.IgnoreHeader) == 0)
            {
                content = "Content of file '" + filePath + "':" + Environment.NewLine + content;
            }
            Write(string.Empty, content, false);

            if ((encludingInfo & FileEncludingInfo.NotDeleteFile) == 0)
            {
                File.Delete(filePath);
            }
        }

        private void Write(string tag, string text, bool invokeRegisteredDelegates)
        {
            lock (_lock)
            {
                if (_writer == null)
                {
                    // shared, so the log can be read while the program runs
                    var stream = new FileStream(LogFileName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete);
                    // AutoFlush puts each entry on disk as soon as it is written, so a reader of
                    // the shared file sees it at once.
                    _writer = new StreamWriter(stream, Encoding.UTF8) { AutoFlush = true };
                }
                // Local time down to milliseconds, a space, the tag (empty for plain entries),
                // then the text.
                _writer.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + tag + text);
            }

            if (!invokeRegisteredDelegates) return;
            // The callbacks run outside the lock and over a copy of the list, so a callback that
            // registers or unregisters does not disturb the loop. DynamicInvoke passes the text
            // alone, without timestamp or tag. A delegate that does not take one string throws,
            // and that exception, like any other a callback throws, is swallowed.
            foreach (Delegate item in (ArrayList)_delegatesCollection.Clone())
            {
                try
                {
                    item.DynamicInvoke(text);
                }
                catch
                {
                }
            }
        }
    }
}
