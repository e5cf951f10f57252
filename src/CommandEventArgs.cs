/*
 * Declares the handler signatures for the external command events: a Get handler for each setting
 * that can be queried and a Change handler for each that can be set. Each handler pairs a sender
 * with an args type of its own, so subscribers receive typed data for that one setting rather than
 * a shared EventArgs.
 */
namespace TouchKeyBoard
{
    /// <summary>
    /// Every Get handler has this shape, and nine settings are declared this way.
    /// </summary>
    public delegate void GetLayoutEventHandler(object sender, GetLayoutEventArgs args);

    public delegate void GetDisplayModeEventHandler(object sender, GetDisplayModeEventArgs args);

    public delegate void GetVisibilityEventHandler(object sender, GetVisibilityEventArgs args);

    public delegate void GetThemeEventHandler(object sender, GetThemeEventArgs args);

    public delegate void GetLanguageEventHandler(object sender, GetLanguageEventArgs args);

    public delegate void GetConfigEventHandler(object sender, GetConfigEventArgs args);

    public delegate void GetTestModeEventHandler(object sender, GetTestModeEventArgs args);

    public delegate void GetIMELangEditableEventHandler(object sender, GetIMELangEditableEventArgs args);

    public delegate void GetClearSpecialKeyWhenHiddenEventHandler(object sender, GetClearSpecialKeyWhenHiddenEventArgs args);

    /// <summary>
    /// Change handlers pair with the Change events; the args carry the parsed request body.
    /// </summary>
    public delegate void ChangeLayoutEventHandler(object sender, ChangeLayoutEventArgs args);

    /// <summary>
    /// Position is the only Change handler without a matching Get handler, so it can be set but not
    /// queried through these delegates.
    /// </summary>
    public delegate void ChangePositionEventHandler(object sender, ChangePositionEventArgs args);

    public delegate void ChangeDisplayModeEventHandler(object sender, ChangeDisplayModeEventArgs args);

    public delegate void ChangeVisibilityEventHandler(object sender, ChangeVisibilityEventArgs args);

    public delegate void ChangeThemeEventHandler(object sender, ChangeThemeEventArgs args);

    public delegate void ChangeLanguageEventHandler(object sender, ChangeLanguageEventArgs args);

    public delegate void ChangeConfigEventHandler(object sender, ChangeConfigEventArgs args);

    public delegate void ChangeTestModeEventHandler(object sender, ChangeTestModeEventArgs args);

    public delegate void ChangeIMELangEditableEventHandler(object sender, ChangeIMELangEditableEventArgs args);

    public delegate void ChangeClearSpecialKeyWhenHiddenEventHandler(object sender, ChangeClearSpecialKeyWhenHiddenEventArgs args);
}
