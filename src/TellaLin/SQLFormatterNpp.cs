/*
 * Formats a statement with the base SQLFormatter and turns the resulting TokenList into an
 * NppTokenList through OutputSQLNpp. It then stamps every token with its length and its running
 * start offset, counted two ways: UTF-16 characters (the "ANSI" values) and UTF-8 bytes. The last
 * list produced is kept in a field, so getNppTokenList returns whatever the latest formatSQLNpp
 * call built.
 */
using com.velvotec.api;
using com.velvotec.api.tokens.token;

namespace TellaLin {
    public class SQLFormatterNpp : SQLFormatter {
        private NppTokenList nppTokenList;

        public SQLFormatterNpp(OptionsApi gui) : base(gui) {
        }

        public NppTokenList formatSQLNpp(string unformattedStatement, bool debug) {
            TokenList tl = base.formatSQL(unformattedStatement, debug);
            nppTokenList = new OutputSQLNpp(tl).getFormattedSQLinNppTokenList();
            // This must run after the list is built. It reads nppTokenList, not a parameter.
            calcLengtAndPosition();

            return nppTokenList;
        }

        /// <summary>
        /// Each offset is the sum of all earlier lengths. For example, tokens "a" then "é" get ANSI
        /// positions 0 and 1 with lengths 1 and 1. Their UTF-8 positions are 0 and 1 with lengths 1
        /// and 2, so a third token would start at 2 (ANSI) but 3 (UTF-8).
        /// </summary>
        private void calcLengtAndPosition() {
            int positionANSI = 0;
            int positionUTF8 = 0;
            foreach (var t in nppTokenList.getTokenList()) {
                var text = t.getText();
                // string.Length counts UTF-16 code units, not encoded bytes.
                var lengthANSI = text.Length;
                var lengthUTF8 = System.Text.Encoding.UTF8.GetByteCount(text);
                t.setLengthANSI(lengthANSI);
                t.setLengthUTF8(lengthUTF8);
                t.setPositionANSI(positionANSI);
                t.setPositionUTF8(positionUTF8);

                positionANSI += lengthANSI;
                positionUTF8 += lengthUTF8;
            }
        }

        public virtual NppTokenList getNppTokenList() {
            return nppTokenList;
        }
    }
}
