/*
 * The library's example: what a program that uses Common does at start-up. It shows the splash
 * screen while it writes its start-up steps to the shared log (they appear on the splash's status
 * line), restores and saves its main form's position in an INI file, and ends once the splash
 * screen has closed itself.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Common;

namespace StartupExample
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            var log = CAXGlobal.Instance.LogFile;
            var splash = new SplashScreen();
            splash.Show();

            foreach (var step in new[] { "Reading settings", "Preparing the main form", "Ready" })
            {
                log.AddToLog(step);
                Thread.Sleep(500);
            }

            var iniFile = Path.Combine(Path2.TempDirectory, "StartupExample.ini");
            var mainForm = new Form { Name = "MainForm", Text = "StartupExample" };
            FormPos.Load(ref mainForm, iniFile);
            mainForm.Show();
            FormPos.Save(mainForm, iniFile);
            mainForm.Close();

            Application.Run(splash);
            Console.WriteLine("Log: " + log.LogFileName);
            Console.WriteLine("Form position kept in: " + iniFile);
        }
    }
}
