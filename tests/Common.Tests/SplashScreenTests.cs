/*
 * Shows the real SplashScreen and checks its labels. The version text comes from the executable's
 * file version, the status label follows new global log entries, and the title label can be set by
 * a splash.config file next to the executable. Dispose deletes that config file so one test cannot
 * affect the other.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace Common.Tests
{
    /// <summary>
    /// The splash screen under Xvfb.
    /// </summary>
    public class SplashScreenTests : IDisposable
    {
        private readonly TestFolder _folder = new TestFolder();
        private readonly string _config = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "splash.config");

        public void Dispose()
        {
            File.Delete(_config);
            _folder.Dispose();
        }

        [Fact]
        public void ShowsLogEntriesAndClosesItself()
        {
            var splash = new SplashScreen();
            splash.Show();
            Assert.Equal(FileVersionInfo.GetVersionInfo(Application.ExecutablePath).FileVersion, splash.LabelVersion.Text);
            Assert.Equal("AlveLia", splash.Label1);

            CAXGlobal.Instance.LogFile.AddToLog("Loading modules");
            Assert.Equal("Loading modules", splash.LabelStatus.Text);

            var watch = Stopwatch.StartNew();
            // Pumps the message loop so the splash can close itself; it is expected to be disposed
            // no sooner than 2 seconds and no later than 10.
            while (!splash.IsDisposed && watch.ElapsedMilliseconds < 10000)
            {
                Application.DoEvents();
            }
            Assert.True(splash.IsDisposed);
            Assert.InRange(watch.ElapsedMilliseconds, 2000, 10000);

            // After disposal, new log entries no longer change the status text.
            CAXGlobal.Instance.LogFile.AddToLog("after closing");
            Assert.Equal("Loading modules", splash.LabelStatus.Text);
        }

        [Fact]
        public void LabelComesFromSplashConfig()
        {
            File.WriteAllText(_config, "<SplashConfig><Label>Configured title</Label></SplashConfig>");
            using (var splash = new SplashScreen())
            {
                Assert.Equal("Configured title", splash.Label1);
                Assert.Equal(string.Empty, splash.Label2);
            }
        }
    }
}
