/*
 * Fills and saves objects whose properties carry SettingsAttribute, using reflection over public,
 * private, instance and static properties. ReadSettings creates a new T and sets each marked
 * property from the settings file, and WriteSettings turns each marked property into text and
 * stores it. A property with a Key maps to one value converted with the invariant culture, and one
 * without a Key maps a whole section to a Dictionary<string,string>. A failure on one property is
 * logged and skipped, so the others are still processed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Globalization;
using System.IO;

namespace Common.SettingsHandler
{
    public class SettingsHandler
    {
        public static T ReadSettings<T>(string settingsFile) where T : new()
        {
            // A missing file fails at once with ArgumentException instead of yielding an object
            // full of defaults.
            if (!File.Exists(settingsFile))
            {
                throw (new System.ArgumentException("Settingsfile does not exist"));
            }

            var settings = new T();
            foreach (var prop in GetPropertiesWithSettingsAttribute<T>())
            {
                // Any exception for this property, including a failed conversion, is caught below,
                // and the property keeps the value new T() gave it.
                try
                {
                    var att = (SettingsAttribute)(prop.GetCustomAttributes(typeof(SettingsAttribute), true).First());
                    if (!string.IsNullOrEmpty(att.Key))
                    {
                        // An empty DefaultValue counts as none, so the call without a default is
                        // used.
                        if (!string.IsNullOrEmpty(att.DefaultValue))
                        {
                            object value = Settings.GetSetting(settingsFile, att.Section, att.Key, att.DefaultValue);
                            // ChangeType with the invariant culture turns text such as "123.345"
                            // into 123.345 whatever the machine's locale is.
                            prop.SetValue(settings, Convert.ChangeType(value, prop.PropertyType, CultureInfo.InvariantCulture), null);
                        }
                        else
                        {
                            object value = Settings.GetSetting(settingsFile, att.Section, att.Key);
                            prop.SetValue(settings, Convert.ChangeType(value, prop.PropertyType, CultureInfo.InvariantCulture), null);
                        }
                    }
                    else
                    {
                        // We have a dictionary
                        string[] keyArray = Settings.GetSetting(settingsFile, att.Section);
                        var dic = new Dictionary<string, string>();
                        foreach (var dicKey in keyArray)
                        {
                            var dicValue=Settings.GetSetting(settingsFile, att.Section,dicKey);
                            // A key repeated in keyArray makes Add throw, so the dictionary is
                            // never assigned to the property.
                            dic.Add(dicKey, dicValue);
                        }
                        prop.SetValue(settings, dic, null);
                   
                    }
                }
                catch (Exception ex)
                {
                    CAXGlobal.Instance.LogFile.AddToLog(string.Format("Error reading property '{0}' for settings class '{1}'",prop.Name,typeof(T).Name), ex);
                }

            }

            return settings;
        }

        /// <summary>
        /// Read and write both call this, so they work on the same set of properties.
        /// </summary>
        private static List<PropertyInfo> GetPropertiesWithSettingsAttribute<T>() where T : new()
        {
            return typeof(T).GetProperties(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                        .Where(p => p.GetCustomAttributes(typeof(SettingsAttribute), true).Any()).ToList();
        }

        public static void WriteSettings<T>(string settingsFile, T settings) where T : new()
        {
            foreach (var prop in GetPropertiesWithSettingsAttribute<T>())
            {
                try
                {
                    var att = (SettingsAttribute)(prop.GetCustomAttributes(typeof(SettingsAttribute), true).First());
                    if (!string.IsNullOrEmpty(att.Key))
                    {
                        var paramArray = prop.GetIndexParameters();
                        // Each value is written as invariant-culture text, the same form
                        // ReadSettings parses back.
                        var propValue = Convert.ToString(prop.GetValue(settings, paramArray), CultureInfo.InvariantCulture);
                        Settings.SaveSetting(settingsFile, att.Section, att.Key, propValue);
                    }
                    else
                    {
                        // We are handling a dictionary for a section.
                        var paramArray = prop.GetIndexParameters();
                        var propValue = prop.GetValue(settings, paramArray);
                        Settings.SaveSetting(settingsFile, att.Section, null, null);//remove section
                        // A null dictionary throws here after the section has already been
                        // removed, and the error is logged.
                        foreach (var dicItem in (Dictionary<string, string>)propValue)
                        {
                            Settings.SaveSetting(settingsFile, att.Section, dicItem.Key, dicItem.Value);
                        }
                    }
                }
                catch (Exception ex)
                {
                    CAXGlobal.Instance.LogFile.AddToLog(string.Format("Error saving property '{0}' for settings class '{1}'", prop.Name, typeof(T).Name), ex);
                }
            }
        }        
    }
}
