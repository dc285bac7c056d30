/*
 * Buffers section, key and value settings in memory and writes them to one profile file on Commit,
 * with one Settings.SaveSettings call per section, so each section's existing keys are merged with
 * the buffered ones. RequestCommit reports whether anything has been saved since the last Commit
 * or Clear().
 */
using System.Collections.Generic;

namespace Common
{
    public class SaveSettingsSet : ISaveSettingsSet
    {
        private readonly Dictionary<string, Dictionary<string, string>> _values = new Dictionary<string, Dictionary<string, string>>();
        private readonly string _fileName;
        private bool _dirty;

        public SaveSettingsSet(string fileName)
        {
            _fileName = fileName;
        }

        public bool RequestCommit
        {
            get { return _dirty; }
        }

        /// <summary>
        /// A repeated key overwrites the earlier value, so only the last value for each section and
        /// key reaches the file.
        /// </summary>
        public void SaveSetting(string section, string key, string value)
        {
            Dictionary<string, string> sectionValues;
            if (!_values.ContainsKey(section))
            {
                sectionValues = new Dictionary<string, string>();
                _values.Add(section, sectionValues);
            }
            else
            {
                sectionValues = _values[section];
            }
            if (sectionValues.ContainsKey(key))
            {
                sectionValues[key] = value;
            }
            else
            {
                sectionValues.Add(key, value);
            }
            _dirty = true;
        }

        public void SaveBooleanSetting(string fileName, string section, string key, bool value)
        {
            SaveSetting(section, key, value ? "1" : "0");
        }

        public void Clear()
        {
            _values.Clear();
            _dirty = false;
        }

        public void Clear(string section)
        {
            if (_values.ContainsKey(section))
            {
                _values[section].Clear();
            }
        }

        public void Commit()
        {
            // A section emptied by Clear(section) is still passed on with no keys, and
            // SaveSettings then writes it back with only the keys it already had.
            foreach (KeyValuePair<string, Dictionary<string, string>> s in _values)
            {
                Settings.SaveSettings(_fileName, s.Key, s.Value);
            }
            _dirty = false;
        }
    }
}
