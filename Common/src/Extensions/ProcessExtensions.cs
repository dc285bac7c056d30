/*
 * Polling helpers test whether a process, given by instance or by name, is still listed and wait
 * until it is gone. Parent lookup goes through the Windows Process performance counters: a PID is
 * first mapped to its counter instance name, and that instance's Creating Process ID is then read.
 */
namespace Common.Extensions
{
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;

    public static class ProcessExtensions
    {
        /// <summary>
        /// Default callback between polls: blocks the calling thread for one second.
        /// </summary>
        private static readonly Action WaitingAction = () => Thread.Sleep(1000);

        /// <summary>
        /// Supported in .NET 4.5 https://msdn.microsoft.com/en-us/library/system.diagnostics.process.hasexited(v=vs.110).aspx
        /// Otherwise, https://msdn.microsoft.com/en-us/library/system.diagnostics.process.exited(v=vs.110).aspx
        /// </summary>
        public static bool IsRunning(this Process process)
        {
            // Looks the Id up in a fresh snapshot of all processes on every call.
            return Process.GetProcesses().Any(p => p.Id == process.Id);
        }

        /// <summary>
        /// Has no timeout. Called with no argument, the framework's instance Process.WaitForExit()
        /// is chosen over this extension, so this overload runs only when a callback is passed.
        /// </summary>
        public static void WaitForExit(this Process process, Action waitingCallback = null)
        {
            var callback = waitingCallback ?? WaitingAction;

            while (process.IsRunning())
            {
                callback();
            }
        }

        public static bool IsRunning(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentNullException(nameof(name));
            }

            var processes = Process.GetProcessesByName(name);

            return processes.Any();
        }

        /// <summary>
        /// Timeout is in minutes, and 0 or less means no limit. With timeout 2, the loop stops at
        /// the first check after two minutes and returns without signalling it.
        /// </summary>
        public static void WaitForExit(string name, Action waitingCallback = null, int timeout = 0)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentNullException(nameof(name));
            }

            var startTime = DateTime.Now;

            var callback = waitingCallback ?? WaitingAction;

            while (IsRunning(name))
            {
                if (timeout > 0)
                {
                    if ((DateTime.Now - startTime).TotalMinutes >= timeout)
                    {
                        break;
                    }
                }

                callback();
            }
        }

        /// <summary>
        /// Same-named processes appear as name, name#1, name#2 and so on. Each is probed until its
        /// ID Process value equals pid; otherwise the last name tried is returned.
        /// </summary>
        private static string FindIndexedProcessName(int pid)
        {
            var processName = Process.GetProcessById(pid).ProcessName;
            var processesByName = Process.GetProcessesByName(processName);
            string processIndexedName = null;

            for (var index = 0; index < processesByName.Length; index++)
            {
                processIndexedName = index == 0 ? processName : $"{processName}#{index}";
                using var processId = new PerformanceCounter("Process", "ID Process", processIndexedName);
                if ((int)processId.NextValue() == pid)
                {
                    return processIndexedName;
                }
            }

            return processIndexedName;
        }

        private static Process FindPidFromIndexedProcessName(string indexedProcessName)
        {
            using var parentId = new PerformanceCounter("Process", "Creating Process ID", indexedProcessName);
            // The float counter value is cast to int, and GetProcessById throws if the parent has
            // already exited.
            return Process.GetProcessById((int)parentId.NextValue());
        }

        public static Process GetParent(this Process process)
        {
            return FindPidFromIndexedProcessName(FindIndexedProcessName(process.Id));
        }

        public static bool TryGetParent(this Process process, out Process result)
        {
            try
            {
                result = FindPidFromIndexedProcessName(FindIndexedProcessName(process.Id));
                return true;
            }
            catch (Exception)
            {
                // On any failure, result is the process itself, not null.
                result = process;
                return false;
            }
        }
    }
}
