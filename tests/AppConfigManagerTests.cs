/*
 * Checks that LoadConfig writes the defaults to a missing file, creating its missing folders, and
 * that values saved to that file afterwards are read back.
 */
using Newtonsoft.Json;
using System.IO;
using Xunit;

namespace TouchKeyBoard.Tests
{
    public class AppConfigManagerTests
    {
        [Fact]
        public void MissingFileGivesTheDefaultsAndIsWrittenThenReadBack()
        {
            // The random folder keeps runs apart; the extra NVirtualKeyboard level makes
            // LoadConfig create nested directories.
            string fileName = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "NVirtualKeyboard", "AppConfig.json");

            new AppConfigManager(fileName).LoadConfig(out AppConfig created);

            Assert.Equal(KeyboardDisplayMode.Auto, created.KBDisplayMode);
            Assert.Equal(18080, created.ConnectionPort);
            Assert.True(File.Exists(fileName));

            created.Theme = ThemeType.Dark;
            created.ConnectionPort = 18081;
            // Written without indentation, so the read does not depend on the formatting
            // LoadConfig uses.
            File.WriteAllText(fileName, JsonConvert.SerializeObject(created));
            new AppConfigManager(fileName).LoadConfig(out AppConfig read);

            Assert.Equal(ThemeType.Dark, read.Theme);
            Assert.Equal(18081, read.ConnectionPort);
            // Two GetDirectoryName steps reach the random folder, which is removed with everything
            // under it.
            Directory.Delete(Path.GetDirectoryName(Path.GetDirectoryName(fileName)), true);
        }
    }
}
