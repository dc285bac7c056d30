using System.IO;
using Common;
using Xunit;

namespace Common.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void ValueWrittenIsReadBack()
        {
            var file = Path.GetTempFileName();
            File.Delete(file);
            Settings.SaveSetting(file, "Main", "Name", "value");
            Assert.Equal("value", Settings.GetSetting(file, "Main", "name"));
        }
    }
}
