/*
 * Defines the contract between a command source and the keyboard. IExternalCommandEvent exposes
 * the Get and Change events for each setting, and IExternalCommander holds one such listener and
 * is started and stopped around it.
 */
using log4net;
using System.Collections.Concurrent;

namespace TouchKeyBoard
{
    public interface IExternalCommandEvent
    {
        event ChangeLayoutEventHandler ChangeLayoutEvent;
        event GetLayoutEventHandler GetLayoutEvent;

        /// <summary>
        /// Position has a Change event only, unlike every other setting here, so no handler can be
        /// subscribed to query it.
        /// </summary>
        event ChangePositionEventHandler ChangePositionEvent;
        event ChangeDisplayModeEventHandler ChangeDisplayModeEvent;
        event GetDisplayModeEventHandler GetDisplayModeEvent;

        event ChangeVisibilityEventHandler ChangeVisibilityEvent;
        event GetVisibilityEventHandler GetVisibilityEvent;

        event ChangeThemeEventHandler ChangeThemeEvent;
        event GetThemeEventHandler GetThemeEvent;

        event ChangeLanguageEventHandler ChangeLanguageEvent;
        event GetLanguageEventHandler GetLanguageEvent;

        event ChangeConfigEventHandler ChangeConfigEvent;
        event GetConfigEventHandler GetConfigEvent;




        event ChangeIMELangEditableEventHandler ChangeIMELangEditableEvent;

        event GetIMELangEditableEventHandler GetIMELangEditableEvent;



        event ChangeTestModeEventHandler ChangeTestModeEvent;
        event GetTestModeEventHandler GetTestModeEvent;

        event ChangeClearSpecialKeyWhenHiddenEventHandler ChangeClearSpecialKeyWhenHiddenEvent;
        event GetClearSpecialKeyWhenHiddenEventHandler GetClearSpecialKeyWhenHiddenEvent;

    }

    public interface IExternalCommander
    {
        /// <summary>
        /// The interface ties neither Start nor Stop to this property, so implementations decide
        /// when the listener is read.
        /// </summary>
        IExternalCommandEvent CommandListener { get; set; }

        /// <summary>
        /// Returns whether starting worked, so callers can act on false. Stop reports nothing back.
        /// </summary>
        bool Start();
        void Stop();
    }
}
