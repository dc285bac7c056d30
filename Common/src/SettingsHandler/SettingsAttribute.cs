/*
 * Maps a property to a section and key; without Key, a whole section.
 */
using System;

namespace Common.SettingsHandler
{
    public class SettingsAttribute : Attribute
    {
        public string Section { get; set; }
        public string Key { get; set; }
        public string DefaultValue { get; set; }
    }
}
