/*
 * Holds the colour group given to one formatted token; it is set at construction and only read
 * afterwards.
 */
using com.velvotec.api.enums;

namespace com.velvotec.api.tokens.token
{
    public class TokenColor
    {
        private readonly TokenColorGroup colorGroup;

        public TokenColor(TokenColorGroup colorGroup)
        {
            this.colorGroup = colorGroup;
        }

        public TokenColorGroup getColorGroup()
        {
            return colorGroup;
        }
    }
}
