/*
 * Six actions; NONE comes first, so it is the zero default.
 */
namespace com.velvotec.api.enums
{
    public enum RegexAction
    {
        NONE,
        COMPLETE_STATEMENT,
        GUI,
        NEXT_BR_IN_SAME_STMT_HAS_TOKEN_LIST,
        NEXT_BR_IN_SAME_STMT_HAS_SP_PARMLIST,
        PRIMARY_INDENT_NULL
    }
}
