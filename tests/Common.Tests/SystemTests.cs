/*
 * Runs Path2, ProcessExtensions and Oracle.GetTnsNames against the real environment variables,
 * process table and registry. Tests that change TEMP call ResetPath2 first. Dispose resets Path2,
 * TEMP and the ORACLE registry key so this state does not carry over into other tests.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Common.Extensions;
using Microsoft.Win32;
using Xunit;

namespace Common.Tests
{
    /// <summary>
    /// ProcessExtensions, Path2 and Oracle.GetTnsNames on this machine.
    /// </summary>
    public class SystemTests : IDisposable
    {
        private readonly TestFolder _folder = new TestFolder();

        public void Dispose()
        {
            ResetPath2();
            Environment.SetEnvironmentVariable("TEMP", Path.GetTempPath());
            // Passing false makes the delete do nothing when the key is absent.
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\ORACLE", false);
            _folder.Dispose();
        }

        private static void ResetPath2()
        {
            // Nulls both private static fields of Path2, so that later reads follow the current
            // TEMP, as the temp-folder tests expect.
            foreach (var name in new[] { "_osTempDirectory", "_tempDirectory" })
            {
                typeof(Path2).GetField(name, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            }
        }

        [Fact]
        public void RunningProcessIsWaitedFor()
        {
            var process = Process.Start("sleep", "1");
            Assert.True(process.IsRunning());
            var polls = 0;
            // The callback runs while the process is still alive. A one-second sleep polled every
            // 100 ms therefore gives polls above zero.
            process.WaitForExit(() => { polls++; System.Threading.Thread.Sleep(100); });
            Assert.True(polls > 0);
            Assert.False(process.IsRunning());

            var byName = Process.Start("sleep", "2");
            System.Threading.Thread.Sleep(500); // until it runs under its own name
            Assert.True(ProcessExtensions.IsRunning("sleep"));
            ProcessExtensions.WaitForExit("sleep", () => System.Threading.Thread.Sleep(100), 1);
            Assert.False(byName.IsRunning());
            // A whitespace-only name is rejected with ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => ProcessExtensions.IsRunning(" "));
        }

        [Fact]
        public void ParentIsNotFoundWithoutPerformanceCounters()
        {
            var self = Process.GetCurrentProcess();
            // TryGetParent fails here and returns the process itself as the out value.
            Assert.False(self.TryGetParent(out var parent));
            Assert.Same(self, parent);
        }

        [Fact]
        public void TempSubdirectoryIsMadeAndRemoved()
        {
            Environment.SetEnvironmentVariable("TEMP", _folder.Path);
            ResetPath2();
            // OSTempDirectory is TEMP with a trailing separator added.
            Assert.Equal(_folder.Path + Path.DirectorySeparatorChar, Path2.OSTempDirectory);

            Path2.InitTempSubdirectory();
            var sub = Path2.TempDirectory;
            Assert.True(Directory.Exists(sub));
            Assert.StartsWith(Path2.OSTempDirectory, sub);
            Assert.NotEqual(Path2.OSTempDirectory, sub);

            // Deleting the subdirectory makes TempDirectory fall back to the OS temp folder.
            Path2.DeleteTempSubdirectory();
            Assert.False(Directory.Exists(sub));
            Assert.Equal(Path2.OSTempDirectory, Path2.TempDirectory);
        }

        [Fact]
        public void TempMustBeSetAndExist()
        {
            ResetPath2();
            Environment.SetEnvironmentVariable("TEMP", null);
            // With TEMP unset, reading fails with "is not defined". With TEMP naming a missing
            // folder, reading through TempDirectory fails with "not found".
            Assert.Contains("is not defined", Assert.Throws<Exception>(() => Path2.OSTempDirectory).Message);
            Environment.SetEnvironmentVariable("TEMP", _folder.File("missing"));
            Assert.Contains("not found", Assert.Throws<Exception>(() => Path2.TempDirectory).Message);
        }

        [Fact]
        public void ProgramFiles86ComesFromTheEnvironment()
        {
            Environment.SetEnvironmentVariable("ProgramFiles(x86)", @"C:\Program Files (x86)");
            Assert.Equal(@"C:\Program Files (x86)", Path2.ProgramFiles86Path);
        }

        /// <summary>
        /// Creates home\NETWORK\ADMIN\TNSNAMES.ORA with a comment line and two entries whose
        /// descriptions span several lines. It returns home so callers can store that path in the
        /// registry.
        /// </summary>
        private string WriteTnsNames(string home)
        {
            Directory.CreateDirectory(Path.Combine(home, "NETWORK", "ADMIN"));
            File.WriteAllText(Path.Combine(home, "NETWORK", "ADMIN", "TNSNAMES.ORA"),
                "# tnsnames.ora\nORCL = (DESCRIPTION =\n    (ADDRESS = (PROTOCOL = TCP)(HOST = dbhost)(PORT = 1521))\n" +
                "    (CONNECT_DATA = (SERVICE_NAME = orcl)))\n\nSALES.WORLD=\n  (DESCRIPTION = (ADDRESS = (PROTOCOL = TCP)(HOST = db2)(PORT = 1521)))\n");
            return home;
        }

        [Fact]
        public void TnsNamesAreFoundThroughTheRegistry()
        {
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\ORACLE", false);
            Assert.Empty(Oracle.GetTnsNames());

            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\ORACLE"))
            {
                // A value directly under the ORACLE key that points at a home is enough to find
                // the file.
                key.SetValue("VOBHOME2.0", WriteTnsNames(_folder.File("home32")));
            }
            // Names come back in file order, with the comment and the indented continuation lines
            // left out.
            Assert.Equal(new object[] { "ORCL", "SALES.WORLD" }, Oracle.GetTnsNames().ToArray());

            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\ORACLE");
            // LAST_HOME set to "2" selects the HOME2 key, whose ORACLE_HOME value gives the home.
            Registry.LocalMachine.CreateSubKey(@"SOFTWARE\ORACLE\ALL_HOMES").SetValue("LAST_HOME", "2");
            Registry.LocalMachine.CreateSubKey(@"SOFTWARE\ORACLE\HOME2").SetValue("ORACLE_HOME", WriteTnsNames(_folder.File("home64")));
            Assert.Equal(new object[] { "ORCL", "SALES.WORLD" }, Oracle.GetTnsNames().ToArray());

            // A LAST_HOME whose key has no ORACLE_HOME falls back to the KEY_ORA... keys' TNS_ADMIN.
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\ORACLE");
            Registry.LocalMachine.CreateSubKey(@"SOFTWARE\ORACLE\ALL_HOMES").SetValue("LAST_HOME", "3");
            Registry.LocalMachine.CreateSubKey(@"SOFTWARE\ORACLE\HOME3").Close();
            Registry.LocalMachine.CreateSubKey(@"SOFTWARE\ORACLE\KEY_OraClient12Home1")
                .SetValue("TNS_ADMIN", Path.Combine(WriteTnsNames(_folder.File("admin")), "NETWORK", "ADMIN"));
            Assert.Equal(new object[] { "ORCL", "SALES.WORLD" }, Oracle.GetTnsNames().ToArray());
        }
    }
}
