/*
 * Declares the special-key status-change handler and names the modifier and lock keys, with None
 * as the default value.
 */
namespace TouchKeyBoard
{
    public delegate void SpecialKeyStatusChangedEventDele(object sender, SpecialKeyStatusChangedEventArgs args);

    public enum SpecialKeysDefine
    {
        None,
        LControlKey,
        RControlKey,
        LShiftKey,
        RShiftKey,
        CapsLock,
        LMenu,
        RMenu,
        FnKey
    }
}
