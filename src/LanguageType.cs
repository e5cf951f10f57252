/*
 * Lists the keyboard's two language values, en and zh_CN.
 */
namespace TouchKeyBoard
{
    public enum LanguageType
    {
        en,
        zh_CN
    }
}
