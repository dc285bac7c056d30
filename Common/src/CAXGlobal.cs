/*
 * Gives the process one shared object that owns a message box and, on demand, a log file; whenever
 * a log is created or assigned, its AddToLog methods are registered on the message box as text and
 * exception callbacks. It also reports the running program's product name.
 */
using System;
using System.Reflection;

namespace Common
{
    public class CAXGlobal : ICAXGlobal
    {
        /// <summary>
        /// Static, so one log is shared by every instance, while each instance holds its own
        /// message box.
        /// </summary>
        private static ILogFile _logfile;
        readonly MessageBoxA _messagebox;
        public ILogFile LogFile
        {
            get
            {
                if (_logfile == null)
                {
                    _logfile = new Common.LogFile();
                    RegisterLogFileDelegates();
                }
                return _logfile;
            }
            set
            {
                _logfile = value;
                RegisterLogFileDelegates();
            }
        }

        private void RegisterLogFileDelegates()
        {
            var cb = new MessageBoxA.TextCallback(_logfile.AddToLog);
            _messagebox.RegisterDelegate(cb);

            var cb2 = new MessageBoxA.ExCallback(_logfile.AddToLog);
            _messagebox.RegisterDelegate(cb2);
        }

        public MessageBoxA MessageBox { get { return _messagebox; } }

        public string GetProductName()
        {
            // The entry assembly can be null, for example under an unmanaged host, so the assembly
            // containing this class is used instead.
            var pa = Attribute.GetCustomAttribute(Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly(), typeof(AssemblyProductAttribute)) as AssemblyProductAttribute;

            if (pa == null) { throw new Exception("ProductName could not be resolved."); }
            return pa.Product;

        }

        private static ICAXGlobal _instance;
        public static ICAXGlobal Instance
        {
            // The instance is created on first read and then reused.
            get { return _instance ?? (_instance = new CAXGlobal()); }
        }
        public CAXGlobal()
        {
            _messagebox = new MessageBoxA();
        }
        public static bool IsBatchMode { get; set; }


    }
}
