/*
 * Covers the data helpers. Crypto must round-trip text with its key and give standard MD5 hashes.
 * Serializer must turn an object into a string with no '+' or '/' and back. SheetObjects must save
 * to XML and load again. The number, string, enum and time-span helpers are checked under a
 * culture whose decimal separator is a comma. Each test gets a fresh instance, and Dispose
 * restores the thread culture and removes the test files.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Threading;
using Common.Extensions;
using Xunit;

namespace Common.Tests
{
    /// <summary>
    /// Crypto, Serializer, SheetObjects, DoubleHelper and the string, enum and time-span helpers.
    /// </summary>
    public class DataTests : IDisposable
    {
        /// <summary>
        /// Supplies file paths for the test, which are removed when it is disposed.
        /// </summary>
        private readonly TestFolder _folder = new TestFolder();
        /// <summary>
        /// Captured per instance so that Dispose can undo the switch to de-DE in
        /// HelpersUseTheInvariantCultureWhereTheySaySo.
        /// </summary>
        private readonly CultureInfo _culture = Thread.CurrentThread.CurrentCulture;

        public void Dispose()
        {
            Thread.CurrentThread.CurrentCulture = _culture;
            _folder.Dispose();
        }

        [Fact]
        public void EncryptedTextDecryptsOnlyWithItsKey()
        {
            var encrypted = Crypto.Encrypt("licence data", "key one");
            Assert.NotEqual("licence data", encrypted);
            Assert.Equal("licence data", Crypto.Decrypt(encrypted, "key one"));

            string wrong;
            // A wrong key may throw on decryption or return other text; the test counts both as
            // not recovering the original, and null differs from it.
            try { wrong = Crypto.Decrypt(encrypted, "key two"); }
            catch (System.Security.Cryptography.CryptographicException) { wrong = null; }
            Assert.NotEqual("licence data", wrong);
            // Non-ASCII characters must survive the round trip.
            Assert.Equal("Grüße, Ærø", Crypto.Decrypt(Crypto.Encrypt("Grüße, Ærø", "key one"), "key one"));
        }

        [Fact]
        public void Md5OfTextAndFile()
        {
            // MD5Hash returns raw bytes, so they are turned into lowercase hex to compare with the
            // well-known hash of "abc".
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", BitConverter.ToString(Crypto.MD5Hash("abc")).Replace("-", "").ToLowerInvariant());
            Assert.Equal("8419b71c87a225a2c70b50486fbee545", BitConverter.ToString(Crypto.MD5HashUnicode("ä")).Replace("-", "").ToLowerInvariant());
            var file = _folder.File("abc.txt");
            File.WriteAllText(file, "abc");
            // CalculateFileMD5 already returns lowercase hex without dashes, matching the hash of
            // the same text above.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Crypto.CalculateFileMD5(file));
        }

        [Fact]
        public void ObjectGoesThroughAUrlSafeString()
        {
            var value = new Dictionary<string, int> { { "one", 1 }, { "two", 2 } };
            var text = Serializer.Object2String(value);
            // Neither '+' nor '/' may appear, so the string can go into a URL unescaped.
            Assert.DoesNotContain("+", text);
            Assert.DoesNotContain("/", text);
            Assert.Equal(value, (Dictionary<string, int>)Serializer.String2Object(text));
        }

        [Fact]
        public void SheetObjectsAreSavedAndLoaded()
        {
            var file = _folder.File("sheet.xml");
            var sheet = new SheetObjects(file) { Units = "mm" };
            sheet.SheetSize.Width = 297;
            var attributes = new NameValueCollection { { "colour", "red" }, { "layer", "2" } };
            // AddObject returns the new object, so its bounding rectangle can be set straight
            // away.
            sheet.AddObject("o1", "Line", attributes).BoundingRectangle.Right = 10.5;
            sheet.Save();

            var loaded = SheetObjects.Load(file);
            Assert.Equal("mm", loaded.Units);
            Assert.Equal(297, loaded.SheetSize.Width);
            var loadedObject = Assert.Single(loaded.ObjectList);
            Assert.Equal(new[] { "o1", "Line" }, new[] { loadedObject.Id, loadedObject.ObjectType });
            Assert.Equal(10.5, loadedObject.BoundingRectangle.Right);
            // Attributes are expected back in the order they were added.
            Assert.Equal(new[] { "colour=red", "layer=2" }, loadedObject.Attributes.ConvertAll(a => a.Name + "=" + a.Value));

            loaded.Units = "cm";
            // Saving a loaded sheet writes back to the file it came from.
            loaded.Save();
            Assert.Equal("cm", SheetObjects.Load(file).Units);
        }

        private enum Described
        {
            [Description("With a description")] Yes,
            No
        }

        [Fact]
        public void HelpersUseTheInvariantCultureWhereTheySaySo()
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            // Under de-DE, "1.5" still parses as 1.5, and 1234.5 prints with a point and no group
            // separator. F formats invariantly as "1.5", FC with the current culture as "1,5", and
            // a whitespace format gives an empty string.
            Assert.Equal(1.5, DoubleHelper.CICDbl("1.5"));
            Assert.Equal("1234.5", DoubleHelper.CICDbl2Str(1234.5));
            Assert.Equal("1.5", "{0}".F(1.5));
            Assert.Equal("1,5", "{0}".FC(1.5));
            Assert.Equal(string.Empty, " ".F(1));
        }

        [Fact]
        public void StringEnumAndTimeSpanHelpers()
        {
            // ToInt returns object, hence the object array. " 12 " parses to 12, while "12a" and
            // null fall back to the default 7.
            Assert.Equal(new object[] { 12, 7, 7 }, new[] { " 12 ".ToInt(7), "12a".ToInt(7), ((string)null).ToInt(7) });
            Assert.Equal("'O''Neil'", "O'Neil".InSingleQuotes());
            Assert.Equal("\"say \"\"hi\"\"\"", "say \"hi\"".InDoubleQuotes());
            Assert.Equal("[x]", "x".InBrackets());
            Assert.Equal("With a description", Described.Yes.GetDescription());
            // A member without a Description attribute gives an empty string.
            Assert.Equal(string.Empty, Described.No.GetDescription());
            // 1 day, 2 h, 3 min, 4 s and 900 ms become "26:03:04". The day is folded into the
            // hours (24 + 2), and the milliseconds are dropped, not rounded up to 05.
            Assert.Equal("26:03:04", new TimeSpan(1, 2, 3, 4, 900).ToElapsedTimeFormat());
        }
    }
}
