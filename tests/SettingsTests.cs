/*
 * Checks IniFile.ReadString: section and key names match in any case, spaces around keys and
 * values are dropped, and a missing section or missing file gives the default.
 */
using System.IO;
using Xunit;

namespace PrideNex.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void IniFileMatchesNamesWithoutCaseAndFallsBackToDefault()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "[IP]\n Value = 127.0.0.1 \n[Port]\nvalue=9100\n");
            IniFile ini = new IniFile(file);
            Assert.Equal("127.0.0.1", ini.ReadString("ip", "value", ""));
            Assert.Equal("9100", ini.ReadString("Port", "value", ""));
            Assert.Equal("d", ini.ReadString("opencheck", "value", "d"));
            Assert.Equal("d", new IniFile(file + ".missing").ReadString("IP", "value", "d"));
            File.Delete(file);
        }
    }
}
