namespace com.velvotec.api.enums
{
    /// <summary>
    /// Used for concatenating AHighToken to a ALowToken
    /// </summary>
    public enum ConcatMode
    {
        /// <summary>
        /// These modes control how many tokens are joined and how the blanks between them are
        /// treated.
        /// </summary>
        FIX_TOKENNBR_WITHOUT_BLANKS,
        FIX_TOKENNBR_WITH_ONE_BLANK,
        FIX_TOKENNBR_WITH_THEIRBLANKS,
        ALL_ADJACENT_TOKENS
    }
}
