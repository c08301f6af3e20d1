/*
 * Lists thirteen categories as an enum; NONE, the last member, marks a value that has not been
 * assigned.
 */
namespace com.velvotec.api.enums
{
    public enum KG
    {
        SQL_MASTER,
        SQL_STRUCTURE,
        DDL_MASTER,
        DDL_STRUCTURE,
        SP_HEADER,
        SP_HEADER_STRUCTURE,
        SP_STMT_STARTER,
        SQL_FUNCTION,
        MY_SQL_FUNCTION,
        VAR_TYPE,
        RESERVED_WORD,
        STRUCTURE_TEMP,
        NONE // not assigned
    }
}
