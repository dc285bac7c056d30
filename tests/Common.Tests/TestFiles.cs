using System;
using System.IO;

namespace Common.Tests
{
    /// <summary>
    /// A fresh folder under the OS temp folder for one test, removed afterwards; sets TEMP, which
    /// Path2 and so the log need.
    /// </summary>
    public class TestFolder : IDisposable
    {
        public readonly string Path;

        public TestFolder()
        {
            Environment.SetEnvironmentVariable("TEMP", System.IO.Path.GetTempPath());
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "CommonTests" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
        }

        public string File(string name) => System.IO.Path.Combine(Path, name);

        public void Dispose()
        {
            Directory.Delete(Path, true);
        }
    }
}
