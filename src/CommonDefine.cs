/*
 * Holds string message identifiers as public static fields, which are not constants and can be
 * reassigned at runtime, and an event-argument type carrying five modifier-key flags that each
 * start false.
 */
using System;

namespace TouchKeyBoard
{
    public class InnerMessageDefine
    {
        public static string MSG_SET_IMELanguageEditable = "MSG_SET_CanChangeIMELanguage";
        public static string MSG_ACTIVE_WINDOW = "MSG_ACTIVE_WINDOW";
        public static string MSG_CLEAR_SPERIALKEY_STATUS = "MSG_CLEAR_SPERIALKEY_STATUS";
    }

    

    public class SpecialKeyStatusChangedEventArgs : EventArgs
    {
        public bool IsShiftOn { set; get; }
        public bool IsCtrlOn { set; get; }
        public bool IsCapsLockOn { set; get; }
        public bool IsFnOn { set; get; }
        public bool IsAltOn { set; get; }
    }
}
