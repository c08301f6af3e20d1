namespace com.velvotec.api.enums
{
    /// <summary>
    /// The colour group of an exported piece of text; DEFAULT_04 is plain text such as blanks and
    /// line breaks.
    /// </summary>
    public enum TokenColorGroup
    {
        KEYWORD_01,
        FUNCTION_02,
        IDENTIFIER_03,
        DEFAULT_04,
        STRING_05,
        NUMBER_06,
        COMMENT_07,
        OPERATOR_08
    }
}
