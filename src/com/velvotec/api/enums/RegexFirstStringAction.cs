/*
 * Four match kinds; NONE is zero and so the default.
 */
namespace com.velvotec.api.enums
{
    public enum RegexFirstStringAction
    {
        NONE,
        EQUAL,
        STARTWITH,
        ENDSWITH       
    }
}
