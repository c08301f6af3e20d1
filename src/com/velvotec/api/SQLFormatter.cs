/*
 * Tokenises T-SQL, then gives every token its line breaks, indent and leading blank in one forward
 * pass, and finally sets the case of keywords and functions. tokenize splits the text and marks
 * the tokens that sit on a GO batch line. formatSQL walks the tokens with a Context for the
 * current statement or subquery, a stack of outer contexts, and flags such as afterClause and
 * keywordRest that carry into the next token. The layout is written into the token objects with
 * setLayout and setText, so the returned list holds the same objects that tokenize created.
 */
using System;
using System.Collections.Generic;
using com.velvotec.api.enums;
using com.velvotec.api.tokens.token;
using VelvoTec.Utilities;

namespace com.velvotec.api
{
    /// <summary>
    /// Splits SQL into tokens and lays them out by the options of a profile. Tokens keep their
    /// order and text; only the blanks and line breaks between them and the case of keywords and
    /// functions change.
    /// </summary>
    public class SQLFormatter
    {
        /// <summary>
        /// CLAUSE_NAMES must keep the same length and order as CLAUSES, because the index of the
        /// matched phrase picks the clause name. UNION ALL comes before UNION so that the longer
        /// phrase is tried first.
        /// </summary>
        private static readonly string[][] CLAUSES = words("SELECT", "FROM", "WHERE", "GROUP BY", "HAVING", "ORDER BY",
            "UNION ALL", "UNION", "INSERT INTO", "VALUES", "UPDATE", "SET", "DELETE FROM");
        private static readonly KN[] CLAUSE_NAMES = { KN.SELECT, KN.FROM, KN.WHERE, KN.GROUP_BY, KN.HAVING, KN.ORDER_BY,
            KN.UNION, KN.UNION, KN.INSERT_INTO, KN.INSERT_VALUES, KN.UPDATE, KN.SET_IN_UPDATE, KN.DELETE };
        private static readonly string[][] JOINS = words("JOIN", "INNER JOIN", "CROSS JOIN", "LEFT JOIN", "LEFT OUTER JOIN",
            "RIGHT JOIN", "RIGHT OUTER JOIN", "FULL JOIN", "FULL OUTER JOIN");
        /// <summary>
        /// A comparison on either side of a token drops its blank when isSpaceAroundOperators is
        /// off.
        /// </summary>
        private static readonly string[] COMPARISONS = { "=", "<>", "!=", "<", ">", "<=", ">=", "!<", "!>" };
        /// <summary>
        /// Each of these becomes one token; any other punctuation becomes a one-character token.
        /// </summary>
        private static readonly string[] TWO_CHAR_OPERATORS = { "<=", ">=", "<>", ">>", "!=", "!<", "!>", "::",
            "+=", "-=", "*=", "/=", "%=", "&=", "|=", "^=" };

        private readonly OptionsApi options;

        public SQLFormatter(OptionsApi gui)
        {
            options = gui;
        }

        /// <summary>
        /// The statement or parenthesised subquery being laid out.
        /// </summary>
        private class Context
        {
            /// <summary>
            /// Level of this context's clause keywords; the items of a clause go one level deeper.
            /// </summary>
            public int baseLevel;
            /// <summary>
            /// Level of the line on which the subquery's "(" stood, which its closing ")" returns
            /// to.
            /// </summary>
            public int closeLevel;
            public KN clause = KN.NONE;
            /// <summary>
            /// Depth of ordinary parentheses inside this context. While it is above 0, clauses,
            /// joins, AND / OR and commas add no line breaks.
            /// </summary>
            public int parenDepth;
            /// <summary>
            /// Set by ON until the next JOIN or clause, so the AND / OR of a join condition indent
            /// one level further.
            /// </summary>
            public bool inOn;
            /// <summary>
            /// Set by BETWEEN so that the AND belonging to it stays on the line.
            /// </summary>
            public bool inBetween;
        }

        public TokenList formatSQL(string unformattedStatement, bool debug)
        {
            var batches = new HashSet<Token>();
            List<Token> tokens = tokenize(unformattedStatement, batches);
            var result = new TokenList();
            var outer = new Stack<Context>();
            var ctx = new Context();
            // Level of the current output line. Tokens without a break of their own inherit it,
            // and a subquery opened mid-line builds on it.
            int lineLevel = 0;
            // How many of the next tokens belong to a multiword keyword that has just been
            // matched.
            int keywordRest = 0;
            // Set by a clause keyword or a trailing comma, so that the next token starts a new
            // line one level in.
            bool afterClause = false;
            bool afterComma = false;
            Token prev = null;

            for (int i = 0; i < tokens.Count; i++)
            {
                Token t = tokens[i];
                string text = t.getText();
                // Empty for non-keywords, so an identifier spelled like a keyword, such as one
                // after ".", never matches ON, AND, GO and the like.
                string word = t.getKeywordGroup() == KG.NONE ? "" : text.ToUpperInvariant();
                bool separator = batches.Contains(t);
                int breaks = 0;
                int level = lineLevel;
                int n;

                // a GO line (with its count) stands alone, and a statement starts afresh after it or after ";"
                if (prev != null && (prev.getText() == ";" || (separator && word == "GO") || (batches.Contains(prev) && !separator)))
                {
                    // Three cases reset the state: the token after ";", the GO itself, and the
                    // first token after the GO line. The count after GO is also a batch token, so
                    // it stays on the GO line. GO gets one break, and a statement after ";" or
                    // after the GO line gets two, which leaves a blank line.
                    outer.Clear();
                    ctx = new Context();
                    afterClause = afterComma = false;
                    keywordRest = 0;
                    breaks = separator ? 1 : 2;
                    level = 0;
                }
                else if (prev != null && prev.getText().StartsWith("--"))
                {
                    // a line comment always ends its line
                    breaks = 1;
                }

                // The further words skip every check below, so they stay on the line of the first
                // word and cannot open a clause of their own.
                if (keywordRest > 0)
                {
                    // the further words of GROUP BY, LEFT OUTER JOIN ...
                    keywordRest--;
                }
                else
                {
                    // The checks below may still change this level. In "SELECT FROM", for example,
                    // FROM takes the clause level instead of base + 1.
                    if (afterClause || afterComma)
                    {
                        breaks = Math.Max(breaks, 1);
                        // With isCommaBefore off and an indent size of 4, "SELECT a, b FROM t"
                        // puts a and b each on a new line at level 1, indented 4, while SELECT and
                        // FROM stay at level 0.
                        level = ctx.baseLevel + 1;
                        afterClause = afterComma = false;
                    }

                    // Clause keywords count only outside ordinary parentheses. GROUP BY sets
                    // keywordRest to 1 so that BY stays on the same line. A new clause also ends
                    // any ON or BETWEEN state.
                    if (ctx.parenDepth == 0 && (n = match(tokens, i, CLAUSES, out int which)) > 0)
                    {
                        breaks = Math.Max(breaks, 1);
                        level = ctx.baseLevel;
                        ctx.clause = CLAUSE_NAMES[which];
                        ctx.inOn = ctx.inBetween = false;
                        keywordRest = n - 1;
                        afterClause = true;
                    }
                    else if (ctx.parenDepth == 0 && (n = match(tokens, i, JOINS, out _)) > 0)
                    {
                        // A join starts its own line one level in, like the items of a clause, and
                        // ends any earlier ON condition.
                        breaks = Math.Max(breaks, 1);
                        level = ctx.baseLevel + 1;
                        ctx.inOn = false;
                        keywordRest = n - 1;
                    }
                    else if (ctx.parenDepth == 0 && word == "ON")
                    {
                        ctx.inOn = true;
                    }
                    else if (ctx.parenDepth == 0 && word == "BETWEEN")
                    {
                        ctx.inBetween = true;
                    }
                    else if (ctx.parenDepth == 0 && (word == "AND" || word == "OR"))
                    {
                        // In x BETWEEN 1 AND 5, that AND only clears inBetween and stays on the
                        // line.
                        if (word == "AND" && ctx.inBetween)
                        {
                            ctx.inBetween = false;
                        }
                        else if (options.isBreakBeforeAndOr()
                            && (ctx.inOn || ctx.clause == KN.WHERE || ctx.clause == KN.HAVING))
                        {
                            breaks = Math.Max(breaks, 1);
                            // With WHERE at level 0, AND goes to level 1. Under a JOIN at level 1,
                            // the AND of its ON goes to level 2.
                            level = ctx.baseLevel + (ctx.inOn ? 2 : 1);
                        }
                    }
                    else if (text == "," && ctx.parenDepth == 0 && ctx.clause != KN.NONE)
                    {
                        // In comma-first style the comma itself starts the line at the item level;
                        // otherwise the item after the comma does.
                        if (options.isCommaBefore())
                        {
                            breaks = Math.Max(breaks, 1);
                            level = ctx.baseLevel + 1;
                        }
                        else
                        {
                            afterComma = true;
                        }
                    }
                    else if (text == "(")
                    {
                        // In "FROM (SELECT ...", FROM is at level 0 and the "(" starts a line at
                        // level 1. The subquery's SELECT then sits at level 2, and its ")" returns
                        // to level 1.
                        if (startsSubquery(tokens, i))
                        {
                            outer.Push(ctx);
                            ctx = new Context { baseLevel = level + 1, closeLevel = level };
                        }
                        else
                        {
                            ctx.parenDepth++;
                        }
                    }
                    else if (text == ")")
                    {
                        // An unmatched ")" at the outermost level changes nothing.
                        if (ctx.parenDepth > 0)
                        {
                            ctx.parenDepth--;
                        }
                        else if (outer.Count > 0)
                        {
                            // the ")" of a subquery stands on its own line
                            breaks = Math.Max(breaks, 1);
                            level = ctx.closeLevel;
                            ctx = outer.Pop();
                        }
                    }
                }

                if (prev == null)
                {
                    // The first token never gets a break, so the output never starts with a
                    // newline.
                    breaks = 0;
                }
                else if (breaks > 0)
                {
                    // Only a token that starts a line moves lineLevel; the rest of that line keeps
                    // it.
                    lineLevel = level;
                }
                // The indent is in spaces: level 2 with an indent size of 4 gives 8. A token
                // without a break gets no indent, and the first token gets no blank.
                t.setLayout(breaks, breaks > 0 ? level * options.getIndentSize() : 0, prev != null && needsBlank(prev, t));
                applyKeywordCase(t);
                result.Add(t);
                prev = t;
            }

            if (debug)
            {
                foreach (Token t in result)
                {
                    DebugLogger.Log($"SQLFormatter: {t.color.getColorGroup()} {t.getKeywordGroup()} '{t.getText()}'");
                }
            }
            return result;
        }

        private static string[][] words(params string[] phrases)
        {
            return Array.ConvertAll(phrases, phrase => phrase.Split(' '));
        }

        /// <summary>
        /// The number of words of the first phrase that the tokens from i on spell, else 0.
        /// </summary>
        private static int match(List<Token> tokens, int i, string[][] phrases, out int which)
        {
            // Phrases are tried in array order, and the first full match wins. Each word must be a
            // keyword token, compared in upper case, so [SELECT] never matches.
            for (which = 0; which < phrases.Length; which++)
            {
                string[] words = phrases[which];
                int k = 0;
                while (k < words.Length && i + k < tokens.Count && tokens[i + k].getKeywordGroup() != KG.NONE
                    && tokens[i + k].getText().ToUpperInvariant() == words[k])
                {
                    k++;
                }
                if (k == words.Length)
                {
                    return k;
                }
            }
            return 0;
        }

        private static bool startsSubquery(List<Token> tokens, int open)
        {
            for (int k = open + 1; k < tokens.Count; k++)
            {
                if (tokens[k].color.getColorGroup() != TokenColorGroup.COMMENT_07)
                {
                    return tokens[k].getText().ToUpperInvariant() == "SELECT";
                }
            }
            return false;
        }

        private bool needsBlank(Token prev, Token t)
        {
            string before = prev.getText();
            string text = t.getText();
            // No blank before , ) ; . :: and none after ( . ::, giving dbo.t, f(x) and a::int.
            if (text == "," || text == ")" || text == ";" || text == "." || text == "::" || before == "(" || before == "." || before == "::")
            {
                return false;
            }
            if (text == "(")
            {
                TokenColorGroup group = prev.color.getColorGroup();
                // A "(" right after a function or an identifier sticks to it. After a keyword or
                // an operator it gets a blank, e.g. IN (1, 2).
                return group != TokenColorGroup.FUNCTION_02 && group != TokenColorGroup.IDENTIFIER_03;
            }
            // With the option off, a = 1 becomes a=1, while other operators such as + keep their
            // blanks.
            return options.isSpaceAroundOperators()
                || (Array.IndexOf(COMPARISONS, before) < 0 && Array.IndexOf(COMPARISONS, text) < 0);
        }

        private void applyKeywordCase(Token t)
        {
            TokenColorGroup group = t.color.getColorGroup();
            // Only keywords and functions change case; identifiers, strings and comments keep
            // theirs. Any case option other than upper or lower leaves the text as typed.
            if (group != TokenColorGroup.KEYWORD_01 && group != TokenColorGroup.FUNCTION_02)
            {
                return;
            }
            if (options.getKeywordCase() == "upper")
            {
                t.setText(t.getText().ToUpperInvariant());
            }
            else if (options.getKeywordCase() == "lower")
            {
                t.setText(t.getText().ToLowerInvariant());
            }
        }

        private static List<Token> tokenize(string sql, HashSet<Token> batches)
        {
            var tokens = new List<Token>();
            // End of the current GO line once a standalone GO is found; every token that starts
            // before it is a batch token.
            int batchLineEnd = -1;
            int i = 0;
            while (i < sql.Length)
            {
                char c = sql[i];
                char next = i + 1 < sql.Length ? sql[i + 1] : '\0';
                Token last = tokens.Count > 0 ? tokens[tokens.Count - 1] : null;
                int start = i;
                TokenColorGroup group = TokenColorGroup.OPERATOR_08;
                KG keywordGroup = KG.NONE;

                if (char.IsWhiteSpace(c))
                {
                    i++;
                    continue;
                }
                if (c == '-' && next == '-')
                {
                    // The comment runs up to the newline without including it; a trailing \r is
                    // trimmed when the token is built.
                    i = sql.IndexOf('\n', i);
                    i = i < 0 ? sql.Length : i;
                    group = TokenColorGroup.COMMENT_07;
                }
                else if (c == '/' && next == '*')
                {
                    i = endOfComment(sql, i);
                    group = TokenColorGroup.COMMENT_07;
                }
                else if (c == '\'' || ((c == 'N' || c == 'n') && next == '\''))
                {
                    // For N'...' the scan starts at the quote, but start stays on the N, so the
                    // prefix is part of the string token.
                    i = endOfQuoted(sql, c == '\'' ? i : i + 1, '\'');
                    group = TokenColorGroup.STRING_05;
                }
                else if (c == '"' || c == '[')
                {
                    // Quoted identifiers never go through the keyword lookup, so [SELECT] stays an
                    // identifier.
                    i = endOfQuoted(sql, i, c == '[' ? ']' : '"');
                    group = TokenColorGroup.IDENTIFIER_03;
                }
                else if (char.IsDigit(c) || ((c == '-' || c == '+') && char.IsDigit(next) && !endsValue(last)))
                {
                    // a sign right after an operator, a keyword or nothing belongs to the number, as does the sign of an exponent
                    for (i++; i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '.'
                        || ((sql[i] == '+' || sql[i] == '-') && (sql[i - 1] == 'e' || sql[i - 1] == 'E'))); i++) { }
                    // "= -5" gives the number -5, while "a-5" gives a, - and 5 because a ends a
                    // value. 1e-5 and 0x1F each stay one token.
                    group = TokenColorGroup.NUMBER_06;
                }
                else if (char.IsLetter(sql, i) || c == '_' || c == '@' || c == '#' || c == '$')
                {
                    // The low-surrogate test keeps a letter outside the basic plane together with
                    // the rest of the word.
                    for (i++; i < sql.Length && (char.IsLetterOrDigit(sql, i) || char.IsLowSurrogate(sql[i]) || "_@#$".IndexOf(sql[i]) >= 0); i++) { }
                    string name = sql.Substring(start, i - start);
                    // a word after "." names a column, table or method
                    keywordGroup = last != null && last.getText() == "." ? KG.NONE : SQLKeywords.getGroup(name);
                    if (keywordGroup != KG.NONE && name.ToUpperInvariant() == "GO")
                    {
                        batchLineEnd = endOfBatchSeparator(sql, start, i);
                    }
                    group = keywordGroup == KG.NONE ? TokenColorGroup.IDENTIFIER_03
                        : keywordGroup == KG.SQL_FUNCTION ? TokenColorGroup.FUNCTION_02 : TokenColorGroup.KEYWORD_01;
                }
                else
                {
                    // A listed two-character operator and a surrogate pair each take two
                    // characters; anything else takes one.
                    i += Array.IndexOf(TWO_CHAR_OPERATORS, new string(new[] { c, next })) >= 0 || char.IsSurrogatePair(c, next) ? 2 : 1;
                }
                // TrimEnd('\r') strips the carriage return left at the end of a line comment on a
                // CRLF line.
                var token = new Token(sql.Substring(start, i - start).TrimEnd('\r'), group, keywordGroup);
                tokens.Add(token);
                // A token belongs to the batch line when it starts before that line's end, so GO,
                // its count and a trailing comment are all marked.
                if (start < batchLineEnd)
                {
                    batches.Add(token);
                }
            }
            return tokens;
        }

        /// <summary>
        /// The end of the line of a GO that stands alone on it, with an optional count and then
        /// only a comment, else -1.
        /// </summary>
        private static int endOfBatchSeparator(string sql, int start, int end)
        {
            // For "GO 5 -- end" standing alone on its line, this returns the position of the
            // newline after the comment. For "SELECT 1 GO" the text before GO is not blank, so the
            // result is -1.
            int lineStart = start == 0 ? 0 : sql.LastIndexOf('\n', start - 1) + 1;
            bool alone = sql.Substring(lineStart, start - lineStart).Trim().Length == 0;
            int i = skipBlanks(sql, end);
            while (i < sql.Length && char.IsDigit(sql[i]))
            {
                i++;
            }
            i = skipBlanks(sql, i);
            if (string.CompareOrdinal(sql, i, "/*", 0, 2) == 0)
            {
                i = skipBlanks(sql, endOfComment(sql, i));
            }
            if (string.CompareOrdinal(sql, i, "--", 0, 2) == 0)
            {
                i = sql.IndexOf('\n', i);
                i = i < 0 ? sql.Length : i;
            }
            return alone && (i == sql.Length || sql[i] == '\n') ? i : -1;
        }

        /// <summary>
        /// The first position from i on that is not a blank of the same line.
        /// </summary>
        private static int skipBlanks(string sql, int i)
        {
            // Stops at \n but skips \r, so a CRLF line ends at its \n.
            while (i < sql.Length && sql[i] != '\n' && char.IsWhiteSpace(sql[i]))
            {
                i++;
            }
            return i;
        }

        /// <summary>
        /// The end of a block comment, where comments nest; an unterminated one runs to the end.
        /// </summary>
        private static int endOfComment(string sql, int open)
        {
            int depth = 0;
            for (int i = open; i + 1 < sql.Length; i++)
            {
                bool opens = sql[i] == '/' && sql[i + 1] == '*';
                if (opens || (sql[i] == '*' && sql[i + 1] == '/'))
                {
                    depth += opens ? 1 : -1;
                    if (depth == 0)
                    {
                        return i + 2;
                    }
                    i++;
                }
            }
            return sql.Length;
        }

        private static bool endsValue(Token last)
        {
            if (last == null)
            {
                return false;
            }
            TokenColorGroup group = last.color.getColorGroup();
            // A sign belongs to a number after nothing, after a keyword, or after an operator
            // other than ")". After an identifier, number, string, function, comment or ")" it is
            // an operator.
            return group == TokenColorGroup.OPERATOR_08 ? last.getText() == ")" : group != TokenColorGroup.KEYWORD_01;
        }

        /// <summary>
        /// The end of a quoted string or identifier, where a doubled quote stays inside; an
        /// unterminated one runs to the end.
        /// </summary>
        private static int endOfQuoted(string sql, int open, char close)
        {
            for (int i = open + 1; i < sql.Length; i++)
            {
                if (sql[i] != close)
                {
                    continue;
                }
                // 'it''s' is one string: the doubled quote is skipped as a pair.
                if (i + 1 < sql.Length && sql[i + 1] == close)
                {
                    i++;
                }
                else
                {
                    return i + 1;
                }
            }
            return sql.Length;
        }
    }
}
