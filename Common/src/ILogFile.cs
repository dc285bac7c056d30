/*
 * Declares the logging contract, with overloads for text, exceptions and diagnostics, optional
 * invocation of registered delegates, and callback delegate types for progress and status
 * reporting.
 */
namespace Common
{
    using System;

    /// <summary>
    /// Flags can be combined: IgnoreHeader | NotDeleteFile equals 3, and Default (0) sets neither.
    /// </summary>
    [Flags]
    public enum FileEncludingInfo
    {
        Default = 0,

        IgnoreHeader = 1,

        NotDeleteFile = 2
    }

    public interface ILogFile
    {
        bool IsDiagnosticsEnable { get; set; }

        void Close();

        string LogFileName { get; }

        /// <summary>
        /// Takes any Delegate type, so the callback signature is not checked at compile time.
        /// </summary>
        void RegisterDelegate(Delegate toRegisterDelegate);

        void UnregisterDelegate(Delegate toUnregisterDelegate);

        void UnregisterDelegate();

        void AddToLog(string text);

        /// <summary>
        /// The bool overloads let the caller choose whether the registered delegates are also
        /// invoked for this entry.
        /// </summary>
        void AddToLog(string text, bool invokeRegisteredDelegates);

        void AddToLog(string text, Exception ex);

        void AddToLog(string text, Exception ex, bool invokeRegisteredDelegates);

        void AddToLog(Exception ex);

        void AddToLog(Exception ex, bool invokeRegisteredDelegates);

        void ChangeLogLocation(string newLogFilePath);

        void AddFileToLog(string filePath, FileEncludingInfo encludingInfo = FileEncludingInfo.Default);

        /// <summary>
        /// Add text to the log with a "#" tag.
        /// 
        /// When the option "Client log file activation" is checked, diagnostics messages are enabled in Axapta.
        /// 
        /// It allows you to get more detailed messages in the Axapta logs (even for messages not declared as Diagnostics).
        /// 
        /// Diagnostics messages can be also controlled with the property "IsDiagnosticsEnable".
        /// Warning: if "Client log file activation" is checked, and if "IsDiagnosticsEnable" set to FALSE
        /// the diagnostics messages will be added to the Axapta log file, but NOT to CAXGlobal.LogFile.
        /// </summary>
        /// <param name="text"></param>
        void AddDiagnosticsToLog(string text);

        /// <summary>
        /// Add text and exception infos to the log with a "#" tag
        /// </summary>
        /// <param name="text"></param>
        /// <param name="ex"></param>
        void AddDiagnosticsToLog(string text, Exception ex);

        void AddDiagnosticsToLog(Exception ex);
    }

    /// <summary>
    /// Callback signatures: InitProgressCallback takes a maximum, ProgressCallback a single step
    /// with no data, ProgressStyleCallback a WinForms ProgressBarStyle and StatusTextCallback the
    /// text.
    /// </summary>
    public delegate void InitProgressCallback(int maximum);

    public delegate void ProgressCallback();

    public delegate void ProgressStyleCallback(System.Windows.Forms.ProgressBarStyle style);

    public delegate void StatusTextCallback(string text);
}
