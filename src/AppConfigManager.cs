using Newtonsoft.Json;
using System.IO;

namespace TouchKeyBoard
{
    /// <summary>
    /// Reads the AppConfig from its JSON file. A missing file is created with the defaults,
    /// indented so that a user can edit it.
    /// </summary>
    public class AppConfigManager
    {
        private string _fileName;

        public AppConfigManager(string fileName)
        {
            _fileName = fileName;
        }

        public void LoadConfig(out AppConfig appConfig)
        {
            if (File.Exists(_fileName))
            {
                appConfig = JsonConvert.DeserializeObject<AppConfig>(File.ReadAllText(_fileName));
                return;
            }

            appConfig = new AppConfig();
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_fileName)));
            File.WriteAllText(_fileName, JsonConvert.SerializeObject(appConfig, Formatting.Indented));
        }
    }
}
