/*
 * Reads and writes INI-style profile files through the Windows private-profile functions. Reads
 * allocate a string buffer, let the API fill it, and grow the buffer by 1,024 characters until the
 * result fits; the list reads split the API's null-separated output. Whole-section writes read the
 * section first, merge the new pairs in and write the section back in one call, while single
 * writes go straight through WritePrivateProfileString. Write failures become exceptions that
 * carry the Win32 error text.
 */
using System;
using System.Collections;
using System.Text;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO;
using System.ComponentModel;

namespace Common
{
    public class Settings
    {
        /// <summary>
        /// Private, so the class is used only through its static members.
        /// </summary>
        private Settings()
        {
        }

        [DllImport("kernel32", EntryPoint = "WritePrivateProfileStringW", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int WritePrivateProfileString(string lpApplicationName,
            string lpKeyName, string lpString, string lpFileName);

        [DllImport("kernel32.dll", EntryPoint = "WritePrivateProfileSectionW", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int WritePrivateProfileSection(
            string lpAppName, // section name
            string lpString, // key name
            string lpFileName // initialization file 
        );

        [DllImport("kernel32", EntryPoint = "GetPrivateProfileStringW", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int GetPrivateProfileString
        (string lpApplicationName, string lpKeyName, string lpDefault
            , string lpReturnedString, int size, string lpFileName);

        [DllImport("kernel32.dll", EntryPoint = "GetPrivateProfileSectionW", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int GetPrivateProfileSection(
            string lpAppName, // section name
            string lpReturnedString, // addr. of the buffer that receives the key 
            int nSize, // size of buffer
            string lpFileName // initialization file
        );

        public static string GetSetting(string fileName, string section, string key, string @default)
        {
            // Starts at 32,768 characters (2^15).
            int bufferSize = Convert.ToInt32(Math.Pow(2, 15)); // initial size of the buffer
            string setting = null;

            // With a null section or key the API returns nSize minus two when it truncates, so a
            // result of bufferSize - 2 or more is treated as possibly cut off and the buffer grows
            // by 1,024; e.g. 32,766 characters from a 32,768 buffer triggers a retry with 33,792.
            while (bufferSize < int.MaxValue)
            {
                setting = new string('\0', bufferSize); // buffer    

                // result is the number of characters copied to the buffer
                int result = GetPrivateProfileString(section, key, @default, setting, setting.Length, fileName);

                //  Note: If neither lpApplicationName nor lpKeyName is NULL and the 
                //         supplied destination buffer is too small to hold the requested 
                //         string, the string is truncated and followed by a null character, 
                //         and the return value is equal to nSize minus one.

                if (result < bufferSize - 2)
                {
                    // result is less than the size handed over, 
                    // -> received string therefore not truncated

                    // Cut to length 
                    setting = setting.Substring(0, result);

                    break;
                }
                else
                    bufferSize += Convert.ToInt32(Math.Pow(2, 10));
            }


            // When key is null the result holds every key name of the section, each followed by a
            // null character; when section is also null, it holds every section name.
            return setting;
        }

        public static string GetSetting(string fileName, string section, string key)
        {
            return GetSetting(fileName, section, key, null);
        }

        public static string[] GetSetting(string fileName, string section)
        {
            string buffer = GetSetting(fileName, section, null, null);

            if (!string.IsNullOrEmpty(buffer))
            {
                // The list ends with an extra null before the final terminator, and dropping the
                // last character keeps Split from yielding a trailing empty entry; e.g. "a\0b\0"
                // becomes "a\0b" and splits into two names.
                buffer = buffer.Substring(0, buffer.Length - 1);
            }

            string[] subValues = buffer.Split('\0');

            // A section with no keys leaves a single empty string, which is replaced by an empty
            // array.
            if ((subValues.GetUpperBound(0) == 0) && (string.IsNullOrEmpty(subValues[0])))
            {
                subValues = new String[0];
            }

            return subValues;
        }

        public static string[] GetSetting(string fileName)
        {
            // Same parsing as the overload above, but it lists section names instead of key names.
            string buffer = GetSetting(fileName, null, null, null);

            if (!string.IsNullOrEmpty(buffer))
            {
                buffer = buffer.Substring(0, buffer.Length - 1);
            }

            string[] subValues = buffer.Split('\0');

            if ((subValues.GetUpperBound(0) == 0) && (string.IsNullOrEmpty(subValues[0])))
            {
                subValues = new String[0];
            }

            return subValues;
        }


        public static void SaveSetting(string fileName, string section, string key, string value)
        {
            // Creating the file first with Encoding.Unicode gives it a UTF-16 byte order mark, so
            // the profile API writes Unicode text into it rather than ANSI text.
            if (!File.Exists(fileName))
            {
                using (new StreamWriter(fileName, true, Encoding.Unicode))
                {
                }
            }

            // A null key deletes the whole section and a null value deletes the key; CopySection
            // relies on the first case.
            if (WritePrivateProfileString(section, key, value, fileName) == 0)
            {
                throw new Exception("File '" + fileName + "': " + new Win32Exception(Marshal.GetLastWin32Error()).Message);
            }
        }

        public static void SaveSettings(string fileName, string section,
            IEnumerable<KeyValuePair<string, string>> keysWithValues)
        {
            
            if (!File.Exists(fileName))
            {
                using (new StreamWriter(fileName, true, Encoding.Unicode))
                {
                }
            }
            
            // Keys are compared case-insensitively, as the profile API does, so "Name" and "name"
            // merge into one entry; the new value wins because keysWithValues is applied after the
            // file's pairs.
            var sourceValues = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
            foreach (var pair in GetSettings(fileName, section))
                sourceValues[pair.Key] = pair.Value;
            foreach (var kvp in keysWithValues)
                sourceValues[kvp.Key] = kvp.Value;
            var targetBuffer = new StringBuilder();
            foreach (var kvp in sourceValues)
            {
                targetBuffer.Append(kvp.Key);
                targetBuffer.Append("=");
                targetBuffer.Append(kvp.Value);
                targetBuffer.Append('\x0');
            }
            // WritePrivateProfileSection replaces the section's entire contents with this
            // null-separated list, which is why the existing keys were merged in first.
            if (WritePrivateProfileSection(section, targetBuffer.ToString(), fileName) == 0)
            {
                throw new Exception("File '" + fileName + "': " + new Win32Exception(Marshal.GetLastWin32Error()).Message);
            }
        }

 

        public static IList<KeyValuePair<string, string>> GetSettings(string fileName, string section)
        {
            int bufferSize = Convert.ToInt32(Math.Pow(2, 15)); // initial size of the buffer
            string sectionData = string.Empty;

            while (bufferSize < int.MaxValue)
            {
                sectionData = new string('\0', bufferSize); // init buffer
                // A result of 0 means the section is missing or empty, and both cases yield an
                // empty list.
                int result = GetPrivateProfileSection(section, sectionData, sectionData.Length, fileName);

                // -> the supplied buffer is large enough to hold the entire section and its keys.
                if (result == 0)
                {
                    // the specified file name has no such section.
                    return (new List<KeyValuePair<string, string>>());
                }
                if (result < bufferSize - 2)
                {
                    // The count excludes only the final null, so cutting one more character drops
                    // the last pair's terminator; e.g. "a=1\0b=2\0\0" returns 8 and leaves
                    // "a=1\0b=2".
                    sectionData = sectionData.Substring(0, result - 1);
                    break;
                }
                else
                    bufferSize += Convert.ToInt32(Math.Pow(2, 10));
            }

            var settingList = new List<KeyValuePair<string, string>>();
            foreach (string data in sectionData.Split('\0'))
            {
                // Splits at the first '=' only, so values may contain '='; an entry without one
                // gets an empty value.
                var keyAndValue = data.Split(new[]{'='}, 2);
                settingList.Add(new KeyValuePair<string, string>(keyAndValue[0], keyAndValue.Length > 1 ? keyAndValue[1] : string.Empty));
            }

            return settingList;
        }

        public static void CopySection(string source,
                                       string sourceSection,
                                       string target,
                                       string targetSection)
        {
            CopySection(source, sourceSection, target, targetSection, true);
        }

        public static void CopySection(string source,
                                       string sourceSection,
                                       string target,
                                       string targetSection,
                                       bool clearTargetSectionFirst)
        {
            string[] keys;

            // A null key deletes the target section before the copy, so keys that are not in the
            // source do not survive.
            if (clearTargetSectionFirst) SaveSetting(target, targetSection, null, null);

            keys = GetSetting(source, sourceSection);

            // Each value is read separately, and a missing value is written as "".
            foreach (var key in keys)
                SaveSetting(target, targetSection, key, GetSetting(source, sourceSection, key, ""));
        }

        public static bool GetBooleanSetting(string fileName, string section, string key, bool defaultValue)
        {
            // The default is passed as "1" or "0", so a missing key yields defaultValue; only "1"
            // or any casing of "True" counts as true, and anything else, such as "yes", is false.
            var result = GetSetting(fileName, section, key, defaultValue ? "1" : "0");
            if (result == "1")
                return true;
            if (String.Compare(result, "True", true) == 0)
                return true;
            return false;
        }

        public static void SaveBooleanSetting(string fileName, string section, string key, bool value)
        {
            SaveSetting(fileName, section, key, value ? "1" : "0");
        }
    }
}
