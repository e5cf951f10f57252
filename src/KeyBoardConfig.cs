namespace TouchKeyBoard
{
    /// <summary>
    /// The settings that GET and POST /keyboard/config carry at once.
    /// </summary>
    public class KeyBoardConfig
    {
        public KeyboardDisplayMode DisplayMode { set; get; }
        public LanguageType Language { set; get; }
        public ThemeType Theme { set; get; }
        public bool CanChangeIMELanguage { set; get; }
        public bool IsClearSpecialKeyWhenHidden { set; get; }
    }
}
