using com.velvotec.api.enums;

namespace com.velvotec.api.tokens.token
{
    /// <summary>
    /// One piece of SQL with its colour, its keyword group and the layout the formatter gave it.
    /// </summary>
    public class Token
    {
        private string text;
        public TokenColor color;
        private readonly KG keywordGroup;
        private int lineBreaks;
        private int indent;
        private bool blankBefore;

        public Token(string text, TokenColorGroup colorGroup, KG keywordGroup)
        {
            this.text = text;
            color = new TokenColor(colorGroup);
            this.keywordGroup = keywordGroup;
        }

        public string getText()
        {
            return text;
        }

        public void setText(string text)
        {
            this.text = text;
        }

        public KG getKeywordGroup()
        {
            return keywordGroup;
        }

        /// <summary>
        /// indent counts blanks and applies only when the token starts a line (lineBreaks &gt; 0).
        /// </summary>
        public void setLayout(int lineBreaks, int indent, bool blankBefore)
        {
            this.lineBreaks = lineBreaks;
            this.indent = indent;
            this.blankBefore = blankBefore;
        }

        public int getLineBreaks()
        {
            return lineBreaks;
        }

        public int getIndent()
        {
            return indent;
        }

        public bool hasBlankBefore()
        {
            return blankBefore;
        }
    }
}
