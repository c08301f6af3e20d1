/*
 * Checks the formatter end to end. Each test builds options from "key=value" strings, formats a
 * SQL text and compares the result with CRLF turned into LF; the SQLFormatterNpp test checks the
 * token list instead. Together they pin the default layout (upper-case keywords, four-space
 * indent, trailing commas, AND/OR on new lines) and show how each option and each T-SQL form
 * changes it.
 */
using System.Collections.Generic;
using System.Linq;
using com.velvotec.api;
using com.velvotec.api.enums;
using TellaLin;
using Xunit;

namespace VelvoTec.Tests
{
    public class FormatterTests
    {
        /// <summary>
        /// Splits each setting at '=' into a key and a value. A setting without '=' throws, text
        /// after a second '=' is dropped, and a repeated key makes ToDictionary throw.
        /// </summary>
        private static OptionsApi Options(params string[] settings)
        {
            return new OptionsApi(settings.Select(s => s.Split('=')).ToDictionary(s => s[0], s => s[1]));
        }

        private static string Format(string sql, params string[] settings)
        {
            var tokens = new SQLFormatter(Options(settings)).formatSQL(sql, false);
            // The Replace lets the expected strings be written with \n, whatever line break
            // OutputSQL emits.
            return new OutputSQL(tokens).getFormattedSQL().Replace("\r\n", "\n");
        }

        [Fact]
        public void FormatSQLNpp_GivesCharacterAndByteLengthsAndPositions()
        {
            // 'ä' is three characters but four UTF-8 bytes, because ä takes two bytes. The ANSI
            // length therefore stays 3.
            List<NppToken> tokens = new SQLFormatterNpp(Options()).formatSQLNpp("select 'ä', b from t", false).getTokenList();

            Assert.Equal("SELECT\n    'ä',\n    b\nFROM\n    t", string.Concat(tokens.Select(t => t.getText())).Replace("\r\n", "\n"));
            NppToken umlaut = tokens.Single(t => t.getText() == "'ä'");
            Assert.Equal(TokenColorGroup.STRING_05, umlaut.getColorGroup());
            Assert.Equal(3, umlaut.getLengthANSI());
            Assert.Equal(4, umlaut.getLengthUTF8());
            // Tokens must tile the text with no gap or overlap: each one starts where the previous
            // one ended, in both measures. After the umlaut, the UTF-8 offsets run one ahead of
            // the ANSI ones.
            for (int i = 1; i < tokens.Count; i++)
            {
                Assert.Equal(tokens[i - 1].getPositionANSI() + tokens[i - 1].getLengthANSI(), tokens[i].getPositionANSI());
                Assert.Equal(tokens[i - 1].getPositionUTF8() + tokens[i - 1].getLengthUTF8(), tokens[i].getPositionUTF8());
            }
            Assert.Equal(TokenColorGroup.DEFAULT_04, tokens[1].getColorGroup());

            // The 40000 characters plus two quotes must be measured in full. The result is 40002
            // in both measures, because the text is all ASCII.
            NppToken longString = new SQLFormatterNpp(Options()).formatSQLNpp("select '" + new string('x', 40000) + "'", false).getTokenList().Last();
            Assert.Equal(40002, longString.getLengthANSI());
            Assert.Equal(40002, longString.getLengthUTF8());
        }

        [Fact]
        public void KeywordCase_AppliesToKeywordsAndFunctionsOnly()
        {
            const string sql = "Select Count(Name) From Users";
            Assert.Equal("SELECT\n    COUNT(Name)\nFROM\n    Users", Format(sql));
            Assert.Equal("select\n    count(Name)\nfrom\n    Users", Format(sql, "keywordCase=lower"));
            Assert.Equal("Select\n    Count(Name)\nFrom\n    Users", Format(sql, "keywordCase=unchanged"));
        }

        [Fact]
        public void IndentSize_SetsSpacesPerLevel()
        {
            Assert.Equal("SELECT\n  a\nFROM\n  t", Format("select a from t", "indentSize=2"));
            Assert.Equal("SELECT\na\nFROM\nt", Format("select a from t", "indentSize=0"));
        }

        [Fact]
        public void CommaPosition_BreaksListCommasButNotThoseInParentheses()
        {
            const string sql = "select a, coalesce(b, c) from t";
            Assert.Equal("SELECT\n    a,\n    COALESCE(b, c)\nFROM\n    t", Format(sql));
            // With "before", the comma and one blank open the next item's line. The comma inside
            // COALESCE stays inline in both cases.
            Assert.Equal("SELECT\n    a\n    , COALESCE(b, c)\nFROM\n    t", Format(sql, "commaPosition=before"));
        }

        [Fact]
        public void BreakBeforeAndOr_BreaksConditionsButNotBetween()
        {
            const string sql = "select a from t join u on t.id = u.id and u.x = 1 where a between 1 and 5 or b = 2";
            // The AND of an ON condition sits one level deeper than JOIN, and OR in WHERE stays at
            // item level. The AND of BETWEEN is never broken.
            Assert.Equal("SELECT\n    a\nFROM\n    t\n    JOIN u ON t.id = u.id\n        AND u.x = 1\n"
                + "WHERE\n    a BETWEEN 1 AND 5\n    OR b = 2", Format(sql));
            Assert.Equal("SELECT\n    a\nFROM\n    t\n    JOIN u ON t.id = u.id AND u.x = 1\n"
                + "WHERE\n    a BETWEEN 1 AND 5 OR b = 2", Format(sql, "breakBeforeAndOr=false"));
        }

        [Fact]
        public void SpaceAroundOperators_SetsBlanksAroundComparisons()
        {
            Assert.Equal("WHERE\n    a >= 1 AND b <> 2", Format("where a>=1 and b<>2", "breakBeforeAndOr=false"));
            // With spacing off, blanks around comparisons are removed even where the input had
            // them, while the unary minus stays against its number.
            Assert.Equal("WHERE\n    a>=1 AND b<>-2", Format("where a >= 1 and b <> -2", "breakBeforeAndOr=false", "spaceAroundOperators=false"));
        }

        [Fact]
        public void InvalidOrMissingValues_TakeTheDefaults()
        {
            // None of these values is accepted, so the output matches the one with no settings.
            Assert.Equal("SELECT\n    a", Format("select a", "indentSize=17", "keywordCase=title", "breakBeforeAndOr=maybe"));
        }

        [Fact]
        public void SubqueryIsIndentedAndItsParenthesisStandsAlone()
        {
            // The subquery's body is one level deeper than the IN that opens it. Its closing
            // parenthesis stands alone at the outer level, and the AND after it continues the
            // outer WHERE.
            Assert.Equal("SELECT\n    a\nFROM\n    t\nWHERE\n    id IN (\n        SELECT\n            id\n        FROM\n            u\n    )\n    AND b = 1",
                Format("select a from t where id in (select id from u) and b = 1"));
        }

        [Fact]
        public void CommentsAndStringsKeepTheirText_AndStatementsAreSeparated()
        {
            // Comments keep their text and case, and doubled quotes and double blanks survive in
            // strings and brackets. The semicolon ends a statement and is followed by a blank
            // line, and DELETE FROM stays on one line.
            Assert.Equal("-- keep  THIS\nSELECT\n    'a  ''b''' /* x  y */;\n\nDELETE FROM\n    [My  Table]",
                Format("-- keep  THIS\nselect 'a  ''b''' /* x  y */ ; delete from [My  Table]"));
        }

        [Fact]
        public void TSqlTokensSurviveFormatting()
        {
            // Compound assignment, exponents, nested block comments, $action, :: (with its blanks
            // dropped), characters needing surrogate pairs and !< must each stay whole.
            Assert.Equal("SET\n    @x += 1;\n\nSELECT\n    1.5e-3 /* a /* b */ c */,\n    $action,\n    geography::Point(1, 2),\n    \U0001D400b \U0001F600\n"
                + "WHERE\n    a !< 2E+5",
                Format("set @x+=1; select 1.5e-3 /* a /* b */ c */, $action, geography :: Point(1, 2), \U0001D400b \U0001F600 where a!<2E+5"));
        }

        [Fact]
        public void GoAloneOnItsLineSeparatesBatches()
        {
            // GO ends a batch when it stands alone on its line, even indented or in lower case,
            // and it may be followed by a count or a comment. A GO with code after it on the same
            // line is treated as an ordinary word.
            Assert.Equal("SELECT\n    a\nGO\n\nSELECT\n    b\nGO 2\n\nSELECT\n    c\nGO -- next\n\nSELECT\n    d\nGO 2 /* twice */\n\nSELECT\n    e GO /* x */\nSELECT\n    f",
                Format("select a\n  go\nselect b\nGO 2\nselect c\nGO -- next\nselect d\nGO 2 /* twice */\nselect e\nGO /* x */ select f"));
        }

        [Fact]
        public void KeywordAfterDotIsAName()
        {
            // A keyword right after a dot is a name, so Rank, Left and from keep their case and
            // start no clause.
            Assert.Equal("SELECT\n    t.Rank,\n    p.Left\nFROM\n    t\nWHERE\n    t.from = 1", Format("select t.Rank, p.Left from t where t.from = 1"));
        }

        [Fact]
        public void UnterminatedStringOrCommentRunsToTheEnd()
        {
            // An unclosed quote or block comment swallows the rest of the input, so "from t" is
            // not laid out as a clause.
            Assert.Equal("SELECT\n    'abc from t", Format("select 'abc from t"));
            Assert.Equal("SELECT\n    a /* open from t", Format("select a /* open from t"));
        }
    }
}
