/*
 * Defines how the keyboard may be shown and its visibility state.
 */
using log4net;

namespace TouchKeyBoard
{
    public enum KeyboardDisplayMode
    {
        AlwaysShow = 0,
        AlwaysHide = 1,
        Auto = 2,
    }


    public enum KeyboardVisiblity
    {
        Hidden,
        Visible
    }
}
