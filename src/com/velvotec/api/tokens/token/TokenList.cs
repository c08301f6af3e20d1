using System.Collections.Generic;

namespace com.velvotec.api.tokens.token
{
    /// <summary>
    /// The formatted statement: its tokens in their original order, each carrying its layout.
    /// </summary>
    public class TokenList : List<Token>
    {
    }
}
