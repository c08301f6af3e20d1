/*
 * Converts a formatted TokenList into an NppTokenList. It relies on the base OutputSQL, whose
 * exportLineList walks the lines and calls back into exportString and exportToken. Each override
 * appends one non-empty piece with its color group: plain strings always get DEFAULT_04, and
 * tokens keep the group of their own color.
 */
using com.velvotec.api;
using com.velvotec.api.tokens.token;

namespace TellaLin {
    public class OutputSQLNpp : OutputSQL {
        internal NppTokenList nppTokenList;

        public OutputSQLNpp(TokenList tl) : base(tl) {
        }

        public NppTokenList getFormattedSQLinNppTokenList() {
            // A fresh list is made on each call so that results from earlier calls don't pile up.
            // It must exist before exportLineList runs, because the export overrides append to
            // this field.
            nppTokenList = new NppTokenList();
            exportLineList();
            return nppTokenList;
        }

        public override void exportString(string text) {
            if (text.Equals("")) {
                return;
            }

            nppTokenList.addToken(text, com.velvotec.api.enums.TokenColorGroup.DEFAULT_04);
        }

        public override void exportToken(Token t) {
            if (t.getText().Equals("")) {
                return; //do not export empty text token
            }

            nppTokenList.addToken(t.getText(), t.color.getColorGroup());
        }
    }
}
