/*
 * Each test writes through one API and reads back through Settings.GetSetting or GetSettings, so
 * the read side checks the write side. The constructor fixes the INI path inside a fresh folder,
 * which Dispose deletes. Because of this, the file exists only once a test has written to it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Common.SettingsHandler;
using Xunit;

namespace Common.Tests
{
    /// <summary>
    /// INI settings through Settings, SaveSettingsSet, SettingsHandler and FormPos, on real files.
    /// </summary>
    public class SettingsTests : IDisposable
    {
        private readonly TestFolder _folder = new TestFolder();
        private readonly string _ini;

        public SettingsTests()
        {
            _ini = _folder.File("settings.ini");
        }

        public void Dispose()
        {
            _folder.Dispose();
        }

        [Fact]
        public void ValueWrittenIsReadBackAndMissingKeyGivesDefault()
        {
            Settings.SaveSetting(_ini, "Main", "Name", "first");
            // The second write lands on the same entry despite the different case, and its
            // surrounding spaces are trimmed when read.
            Settings.SaveSetting(_ini, "MAIN", "name", " second value ");

            Assert.Equal("second value", Settings.GetSetting(_ini, "main", "NAME"));
            Assert.Equal("fallback", Settings.GetSetting(_ini, "Main", "Missing", "fallback"));
            // A missing section with no default gives an empty string.
            Assert.Equal(string.Empty, Settings.GetSetting(_ini, "Nowhere", "Name"));
        }

        [Fact]
        public void SectionsAndKeysAreListedAndDeleted()
        {
            Settings.SaveSetting(_ini, "A", "one", "1");
            Settings.SaveSetting(_ini, "A", "two", "2");
            Settings.SaveSetting(_ini, "B", "three", "3");
            // The one-argument overload lists section names and the two-argument overload lists a
            // section's keys, both in the order they were written.
            Assert.Equal(new[] { "A", "B" }, Settings.GetSetting(_ini));
            Assert.Equal(new[] { "one", "two" }, Settings.GetSetting(_ini, "A"));

            // A null value deletes the key. A null key as well deletes the whole section, after
            // which listing its keys gives an empty result.
            Settings.SaveSetting(_ini, "A", "one", null);
            Assert.Equal(new[] { "two" }, Settings.GetSetting(_ini, "A"));
            Settings.SaveSetting(_ini, "A", null, null);
            Assert.Equal(new[] { "B" }, Settings.GetSetting(_ini));
            Assert.Empty(Settings.GetSetting(_ini, "A"));
        }

        [Fact]
        public void SaveSettingsMergesIntoTheSection()
        {
            // The file is written as UTF-16 with a comment line, so the merge has to read an
            // existing file and keep lines it did not write.
            File.WriteAllText(_ini, "[S]\r\n; a comment\r\nkept=old\r\nchanged=old\r\n", System.Text.Encoding.Unicode);
            Settings.SaveSettings(_ini, "S", new Dictionary<string, string> { { "CHANGED", "new" }, { "added", "a=b" } });

            // A case-insensitive dictionary throws on keys that differ only in case, so this also
            // shows that CHANGED replaced changed instead of adding a second key.
            var values = Settings.GetSettings(_ini, "S").ToDictionary(p => p.Key, p => p.Value, StringComparer.OrdinalIgnoreCase);
            Assert.Equal(4, values.Count);
            Assert.Contains("; a comment", File.ReadAllText(_ini));
            Assert.Equal("old", values["kept"]);
            Assert.Equal("new", values["changed"]);
            // A value containing '=' comes back whole.
            Assert.Equal("a=b", values["added"]);
            Assert.Empty(Settings.GetSettings(_ini, "Missing"));
        }

        [Fact]
        public void CopySectionClearsTheTargetOnlyWhenAsked()
        {
            var target = _folder.File("target.ini");
            Settings.SaveSetting(_ini, "From", "x", "1");
            Settings.SaveSetting(target, "To", "y", "2");

            // With false the target keeps its own keys and x is appended after them. The default
            // call clears the target first.
            Settings.CopySection(_ini, "From", target, "To", false);
            Assert.Equal(new[] { "y", "x" }, Settings.GetSetting(target, "To"));

            Settings.CopySection(_ini, "From", target, "To");
            Assert.Equal(new[] { "x" }, Settings.GetSetting(target, "To"));
            Assert.Equal("1", Settings.GetSetting(target, "To", "x"));
        }

        [Fact]
        public void BooleanSettingsReadOneAndTrue()
        {
            Settings.SaveBooleanSetting(_ini, "B", "on", true);
            Settings.SaveSetting(_ini, "B", "word", "TRUE");
            Settings.SaveSetting(_ini, "B", "other", "yes");

            // The value written by SaveBooleanSetting, and "TRUE" in upper case, both read as
            // true. Other text such as "yes" reads as false even when the default is true, and
            // only a missing key yields the default.
            Assert.True(Settings.GetBooleanSetting(_ini, "B", "on", false));
            Assert.True(Settings.GetBooleanSetting(_ini, "B", "word", false));
            Assert.False(Settings.GetBooleanSetting(_ini, "B", "other", true));
            Assert.True(Settings.GetBooleanSetting(_ini, "B", "missing", true));
        }

        [Fact]
        public void SaveSettingsSetWritesOnlyOnCommit()
        {
            ISaveSettingsSet set = new SaveSettingsSet(_ini);
            set.SaveSetting("Set", "key", "value");
            Assert.True(set.RequestCommit);
            // Nothing reaches disk until Commit, which also clears RequestCommit.
            Assert.False(File.Exists(_ini));

            set.Commit();
            Assert.False(set.RequestCommit);
            Assert.Equal("value", Settings.GetSetting(_ini, "Set", "key"));
        }

        [Fact]
        public void SettingsClassIsWrittenAndReadBack()
        {
            var written = new ExampleSettingClass
            {
                StringValue = "text",
                IntValue = 42,
                FloatValue = 1.5f,
                DoubleValue = 2.25,
                DateValue = new DateTime(2020, 2, 29, 13, 14, 15),
                StringDictionary = new Dictionary<string, string> { { "k1", "v1" }, { "k2", "v2" } },
                PublicPrivateProperty = "private"
            };
            // The static property is set before writing and cleared before reading, so the later
            // assertion proves that ReadSettings restores it from the file.
            ExampleSettingClass.StaticProperty = "static";
            SettingsHandler.SettingsHandler.WriteSettings(_ini, written);
            ExampleSettingClass.StaticProperty = null;
            // Deleting these two keys makes ReadSettings fall back to the class's defaults for
            // them.
            Settings.SaveSetting(_ini, "Test", "DateValueWithDefault", null);
            Settings.SaveSetting(_ini, "Test", "IntValueWithDefault", null);

            var read = SettingsHandler.SettingsHandler.ReadSettings<ExampleSettingClass>(_ini);
            Assert.Equal("text", read.StringValue);
            Assert.Equal(42, read.IntValue);
            Assert.Equal(1.5f, read.FloatValue);
            Assert.Equal(2.25, read.DoubleValue);
            Assert.Equal(written.DateValue, read.DateValue);
            Assert.Equal(written.StringDictionary, read.StringDictionary);
            Assert.Equal("private", read.PublicPrivateProperty);
            Assert.Equal("static", ExampleSettingClass.StaticProperty);
            Assert.Equal(12345, read.IntValueWithDefault);
            Assert.Equal(new DateTime(2015, 11, 23, 17, 6, 1), read.DateValueWithDefault);
            // Reading from a file that does not exist throws ArgumentException.
            Assert.Throws<ArgumentException>(() => SettingsHandler.SettingsHandler.ReadSettings<ExampleSettingClass>(_folder.File("none.ini")));
        }

        [Fact]
        public void FormPositionIsSavedAndRestored()
        {
            using (var form = new Form { Name = "Main", FormBorderStyle = FormBorderStyle.Sizable, StartPosition = FormStartPosition.Manual })
            {
                form.Show();
                // SetBounds takes left, top, width and height, so the restored form is compared
                // below as top 50, left 40, height 240 and width 320. The section used is named
                // after the form's Name.
                form.SetBounds(40, 50, 320, 240);
                FormPos.Save(form, _ini);
            }
            Assert.Equal("Normal", Settings.GetSetting(_ini, "Main", "WindowState"));

            Form restored = new Form { Name = "Main", StartPosition = FormStartPosition.Manual };
            FormPos.Load(ref restored, _ini);
            Assert.Equal(new[] { 50, 40, 240, 320 }, new[] { restored.Top, restored.Left, restored.Height, restored.Width });
            restored.Dispose();

            // Editing only the stored state is enough for Load to maximize a fresh form.
            Settings.SaveSetting(_ini, "Main", "WindowState", "Maximized");
            Form maximized = new Form { Name = "Main" };
            FormPos.Load(ref maximized, _ini);
            Assert.Equal(FormWindowState.Maximized, maximized.WindowState);
            maximized.Dispose();
        }

        [Fact]
        public void DomainNameIsFound()
        {
            // This only checks that some domain name is returned on this machine.
            Assert.False(string.IsNullOrEmpty(WinGroupsUsers.GetMyDomainName()));
        }
    }
}
