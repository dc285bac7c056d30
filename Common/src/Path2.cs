/*
 * Resolves and caches the process's temp folders. OSTempDirectory reads and checks the TEMP
 * variable once, and TempDirectory is a settable working folder that falls back to it; the two
 * static fields are shared by every caller in the process. InitTempSubdirectory points
 * TempDirectory at a new random folder under the OS temp path, and DeleteTempSubdirectory removes
 * that folder and reverts, so the two are meant to be called as a pair. Every path returned ends
 * with a directory separator, so callers can append file names directly.
 */
using System;
using System.IO;

namespace Common
{
    public class Path2
    {
        private static string _osTempDirectory;
        private static string _tempDirectory;

        public static string OSTempDirectory
        {
            get
            {
                // The value is cached after the first successful read; both failure cases throw
                // and leave the cache empty, so the next access tries again.
                if (String.IsNullOrEmpty(_osTempDirectory))
                {
                    String directoryName = Environment.GetEnvironmentVariable("TEMP");
                    if (String.IsNullOrEmpty(directoryName))
                        throw new Exception("TEMP directory is not defined. Please first set operating system environment variable 'TEMP' to correct folder");

                    if (!directoryName.EndsWith(Path.DirectorySeparatorChar.ToString()))
                        directoryName += Path.DirectorySeparatorChar;

                    if (!Directory.Exists(directoryName))
                        throw new Exception("TEMP directory '" + directoryName +
                                            "' not found. Please first set operating system environment variable 'TEMP' to correct folder");

                    _osTempDirectory = directoryName;

                }
                return _osTempDirectory;
            }
        }

        public static string TempDirectory
        {
            get
            {
                // An empty cache falls back to the OS temp folder through the setter, which also
                // normalizes the path.
                if (String.IsNullOrEmpty(_tempDirectory))
                {
                    // Get path for the OS temp directory
                    TempDirectory = OSTempDirectory;
                }
                return _tempDirectory;
            }
            set
            {
                if (String.IsNullOrEmpty(value))
                {
                    throw new Exception("TEMP directory is not defined");
                }
                else
                {
                    // The separator is added before the existence check and the store, so "tmp"
                    // and "tmp\" end up as the same cached value.
                    if (!value.EndsWith(Path.DirectorySeparatorChar.ToString()))
                        value += Path.DirectorySeparatorChar;

                    // If directory not ther, then create it.
                    if (!Directory.Exists(value))
                    {
                        Directory.CreateDirectory(value);
                    }
                    _tempDirectory = value;
                }
            }
        }

        public static void InitTempSubdirectory()
        {
            // Dropping the extension from GetRandomFileName's eight-plus-three name leaves an
            // eight-character folder name; it is appended directly because OSTempDirectory already
            // ends with a separator.
            string subdirectory = OSTempDirectory +
                Path.GetFileNameWithoutExtension(Path.GetRandomFileName());

            Directory.CreateDirectory(subdirectory);

            TempDirectory = subdirectory;
        }

        public static void DeleteTempSubdirectory()
        {
            try
            {
                // Skipped when no subdirectory is active, so the shared OS temp folder itself is
                // never deleted here; any failure is swallowed, and TempDirectory then keeps
                // pointing at the subdirectory.
                if (TempDirectory != OSTempDirectory)
                {
                    Directory.Delete(TempDirectory, true);
                    TempDirectory = OSTempDirectory;
                }
            }
            catch (Exception)
            {
            }
        }


        public static string ProgramFiles86Path
        {
            get
            {
                // A 64-bit process (pointer size 8), or a 32-bit process under WOW64 where
                // PROCESSOR_ARCHITEW6432 is set, runs on a 64-bit OS that keeps 32-bit programs
                // under ProgramFiles(x86); otherwise ProgramFiles is already that folder.
                if (8 == IntPtr.Size
                    || (!String.IsNullOrEmpty(Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432"))))
                {
                    return Environment.GetEnvironmentVariable("ProgramFiles(x86)");
                }

                return Environment.GetEnvironmentVariable("ProgramFiles");
            }
        }
    }
}
