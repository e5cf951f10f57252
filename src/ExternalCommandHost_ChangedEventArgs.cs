/*
 * Carries values between the HTTP routes and the keyboard's subscribers. Each Change class holds a
 * requested value parsed from a JSON request body. Each Get class starts at its defaults, and
 * subscribers fill it in before it is sent back as the reply's Data.
 */
using System;

namespace TouchKeyBoard
{
    /// <summary>
    /// All four values start at 0, so a POST body that leaves one of them out delivers 0 for it.
    /// </summary>
    public class ChangeLayoutEventArgs : EventArgs
    {
        public int X { set; get; }
        public int Y { set; get; }
        public int Width { set; get; }
        public int Height { set; get; }
    }
    public class ChangePositionEventArgs : EventArgs
    {
        public int X { set; get; }
        public int Y { set; get; }
    }
    /// <summary>
    /// All four values start at 0; unless a subscriber overwrites them, a layout query reports a
    /// zero-sized keyboard at 0,0.
    /// </summary>
    public class GetLayoutEventArgs : EventArgs
    {
        public int X { set; get; }
        public int Y { set; get; }
        public int Width { set; get; }
        public int Height { set; get; }
    }
    public class ChangeDisplayModeEventArgs : EventArgs
    {
        public TouchKeyBoard.KeyboardDisplayMode DisplayMode { set; get; }
    }
    public class GetDisplayModeEventArgs : EventArgs
    {
        public TouchKeyBoard.KeyboardDisplayMode DisplayMode { set; get; }
    }

    /// <summary>
    /// Visibility starts at the enum's zero value in both visibility classes, and that value is
    /// what an unanswered query returns.
    /// </summary>
    public class ChangeVisibilityEventArgs : EventArgs
    {
        public TouchKeyBoard.KeyboardVisiblity Visibility { set; get; }
    }
    public class GetVisibilityEventArgs : EventArgs
    {
        public TouchKeyBoard.KeyboardVisiblity Visibility { set; get; }
    }

    public class GetThemeEventArgs : EventArgs
    {
        public ThemeType Theme { set; get; }
    }
    public class ChangeThemeEventArgs : EventArgs
    {
        public ThemeType Theme { set; get; }
    }

    public class GetLanguageEventArgs : EventArgs
    {
        public LanguageType Language { set; get; }
    }
    public class ChangeLanguageEventArgs : EventArgs
    {
        public LanguageType Language { set; get; }
    }

    public class GetIMELangEditableEventArgs : EventArgs
    {
        public bool CanChangeIMELanguage { set; get; }
    }

    public class ChangeIMELangEditableEventArgs : EventArgs
    {
        public bool CanChangeIMELanguage { set; get; }
    }
    /// <summary>
    /// Config starts null in both config classes, and a request body without a Config field still
    /// produces a non-null args object whose Config is null.
    /// </summary>
    public class GetConfigEventArgs : EventArgs
    {
        public KeyBoardConfig Config { set; get; }
    }
    public class ChangeConfigEventArgs : EventArgs
    {
        public KeyBoardConfig Config { set; get; }
    }
    public class GetTestModeEventArgs : EventArgs
    {
        public bool IsTestMode { set; get; }
    }
    public class ChangeTestModeEventArgs : EventArgs
    {
        public bool IsTestMode { set; get; }
    }
    public class GetClearSpecialKeyWhenHiddenEventArgs : EventArgs
    {
        /// <summary>
        /// Starts true, unlike every other boolean in these args, so an unanswered query and a body
        /// that omits the field both mean true.
        /// </summary>
        private bool _isClearSpecialKeyWhenHidden = true;
        public bool IsClearSpecialKeyWhenHidden 
        {
            set{ _isClearSpecialKeyWhenHidden = value;}
            get { return _isClearSpecialKeyWhenHidden; }
        }
    }
    public class ChangeClearSpecialKeyWhenHiddenEventArgs : EventArgs
    {
        private bool _isClearSpecialKeyWhenHidden = true;
        public bool IsClearSpecialKeyWhenHidden 
        {
            set{ _isClearSpecialKeyWhenHidden = value;}
            get { return _isClearSpecialKeyWhenHidden; }
        }
    }
}
