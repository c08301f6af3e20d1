namespace com.velvotec.api.enums
{
    public enum Skip
    {
        /// <summary>
        /// The numbers are explicit, so members keep their values even if reordered. New members
        /// need an unused number.
        /// </summary>
        IS_IN_COMMENT = 0,  // is in comment
        IS_KEYWORD = 1,
        IS_NOT_KEYWORD = 2,  // is not keyword
        NIFZ = 3,  // is not in frozen zone
        NOT_1ST_IN_GROUP = 4,   // not 1st in a group of records
        IS_IN_TOKEN_GROUP = 5,
        IS_IN_FROZEN_ZONE = 6,
        IS_NOT_IN_SQL = 7,
        IS_IN_SQL_SEMICOLON = 8,
        IS_NOT_IN_SQL_SEMICOLON = 9,
        IS_IN_DDL = 10, 
        IS_NOT_IN_DDL = 11,
        IS_DDL = 12, 
        IS_SQL = 13,
        IS_SP = 14,
        IS_SP_HEADER = 15, 
        IS_DDL_MASTER_KEYWORD = 16,
        IS_DDL_STRUCT_KEYWORD = 17,
        IS_SQL_MASTER_KEYWORD = 18,
        IS_SQL_STRUCTURE_KEYWORD = 19,
        IS_IN_SQL = 20,
        IS_NOT_IN_SP = 21,
    }
}
