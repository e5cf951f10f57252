/*
 * Lists the two themes, Light and Dark, with Light as default.
 */
namespace TouchKeyBoard
{
    public enum ThemeType
    {
        Light,
        Dark
    }
}
