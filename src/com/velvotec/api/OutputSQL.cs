/*
 * Writes a laid-out token list back as text, one token at a time in list order. Before each
 * token's text come its line breaks and indent, or else a single blank, so the layout that
 * SQLFormatter stored in the tokens decides all spacing. A subclass can override exportString and
 * exportToken to send both somewhere else.
 */
using System;
using System.Text;
using com.velvotec.api.tokens.token;

namespace com.velvotec.api
{
    /// <summary>
    /// Turns a formatted TokenList into text: line breaks, indentation and blanks go through
    /// exportString, each token through exportToken.
    /// </summary>
    public class OutputSQL
    {
        private readonly TokenList tokenList;
        private StringBuilder output;

        public OutputSQL(TokenList tl)
        {
            tokenList = tl;
        }

        /// <summary>
        /// The formatted SQL as one string (OutputFormat.STRING).
        /// </summary>
        public string getFormattedSQL()
        {
            // A new builder on every call, so calling getFormattedSQL again gives the same text
            // instead of appending to it. exportLineList writes into this builder and so runs
            // inside this call.
            output = new StringBuilder();
            exportLineList();
            return output.ToString();
        }

        public void exportLineList()
        {
            foreach (Token t in tokenList)
            {
                // Line breaks take precedence over the blank: a token with 2 breaks and an indent
                // of 4 is preceded by two newlines and four spaces, and its blank flag is ignored.
                if (t.getLineBreaks() > 0)
                {
                    var lineStart = new StringBuilder();
                    for (int i = 0; i < t.getLineBreaks(); i++)
                    {
                        lineStart.Append(Environment.NewLine);
                    }
                    exportString(lineStart.Append(' ', t.getIndent()).ToString());
                }
                else if (t.hasBlankBefore())
                {
                    exportString(" ");
                }
                exportToken(t);
            }
        }

        public virtual void exportString(string text)
        {
            output.Append(text);
        }

        public virtual void exportToken(Token t)
        {
            output.Append(t.getText());
        }
    }
}
