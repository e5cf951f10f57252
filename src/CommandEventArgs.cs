using TouchKeyBoard.Models;

namespace TouchKeyBoard
{
    /// <summary>
    /// Query handlers pair with the Get events on IExternalCommandEvent; the handler answers by
    /// filling the passed args object, so the raiser reads the reply from args after invoking.
    /// </summary>
    public delegate void GetLayoutEventHandler(object sender, GetLayoutEventArgs args);

    public delegate void GetDisplayModeEventHandler(object sender, GetDisplayModeEventArgs args);

    public delegate void GetVisibilityEventHandler(object sender, GetVisibilityEventArgs args);

    public delegate void GetThemeEventHandler(object sender, GetThemeEventArgs args);

    public delegate void GetLanguageEventHandler(object sender, GetLanguageEventArgs args);

    public delegate void GetConfigEventHandler(object sender, GetConfigEventArgs args);

    public delegate void GetTestModeEventHandler(object sender, GetTestModeEventArgs args);

    public delegate void GetIMELangEditableEventHandler(object sender, GetIMELangEditableEventArgs args);
}
