namespace com.velvotec.api.enums.gui
{
    /// <summary>
    /// specifies the interface OutputFormatListener
    /// </summary>
    public enum OutputFormat
    {
        /// <summary>
        /// STRING means the SQLToken[] output was converted into a single string. The other values
        /// name the target for the output.
        /// </summary>
        STRING, // SQLToken[] were converted into a string
        JAVA_BLACKDOCUMENT,
        JAVA_COLOREDDOCUMENT,
        NPP_TOKENLIST
    }
}
