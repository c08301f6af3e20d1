using System.Collections.Generic;
using com.velvotec.api.enums;

namespace TellaLin {
    /// <summary>
    /// The formatted SQL as coloured pieces, in output order.
    /// </summary>
    public class NppTokenList {
        private readonly List<NppToken> tokenList = new List<NppToken>();

        public void addToken(string text, TokenColorGroup colorGroup) {
            tokenList.Add(new NppToken(text, colorGroup));
        }

        public List<NppToken> getTokenList() {
            return tokenList;
        }
    }
}
