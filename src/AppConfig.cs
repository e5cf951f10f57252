namespace TouchKeyBoard
{
    /// <summary>
    /// The program's settings, stored as JSON in AppConfig.json. A field missing from the file
    /// keeps its default.
    /// </summary>
    public class AppConfig
    {
        public KeyboardDisplayMode KBDisplayMode { set; get; } = KeyboardDisplayMode.Auto;
        public LanguageType DisplayLanguage { set; get; } = LanguageType.en;
        public ThemeType Theme { set; get; } = ThemeType.Light;
        public bool CanChangeIMELanguage { set; get; } = true;
        public bool IsClearSpecialKeyWhenHidden { set; get; } = true;
        public bool IsTestMode { set; get; } = false;
        public int ConnectionPort { set; get; } = 18080;
    }
}
