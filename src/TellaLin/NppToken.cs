/*
 * Carries one coloured token of formatted SQL. The text and the colour group are fixed at
 * construction. The four length and position values start at 0 and hold nothing until a caller
 * fills them in through the setters.
 */
using com.velvotec.api.enums;

namespace TellaLin {
    /// <summary>
    /// One coloured piece of the formatted SQL with its length and start, in characters and in
    /// UTF-8 bytes.
    /// </summary>
    public class NppToken {
        private readonly string text;
        private readonly TokenColorGroup colorGroup;
        /// <summary>
        /// The ANSI values count characters and the UTF-8 values count encoded bytes, so they part
        /// ways after any non-ASCII character: a token "é" has an ANSI length of 1 and a UTF-8
        /// length of 2.
        /// </summary>
        private int lengthANSI;
        private int lengthUTF8;
        private int positionANSI;
        private int positionUTF8;

        public NppToken(string text, TokenColorGroup colorGroup) {
            this.text = text;
            this.colorGroup = colorGroup;
        }

        public string getText() {
            return text;
        }

        public TokenColorGroup getColorGroup() {
            return colorGroup;
        }

        public int getLengthANSI() {
            return lengthANSI;
        }

        public void setLengthANSI(int lengthANSI) {
            this.lengthANSI = lengthANSI;
        }

        public int getLengthUTF8() {
            return lengthUTF8;
        }

        public void setLengthUTF8(int lengthUTF8) {
            this.lengthUTF8 = lengthUTF8;
        }

        public int getPositionANSI() {
            return positionANSI;
        }

        public void setPositionANSI(int positionANSI) {
            this.positionANSI = positionANSI;
        }

        public int getPositionUTF8() {
            return positionUTF8;
        }

        public void setPositionUTF8(int positionUTF8) {
            this.positionUTF8 = positionUTF8;
        }
    }
}
