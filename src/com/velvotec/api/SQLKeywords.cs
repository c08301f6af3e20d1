/*
 * Maps each known SQL word to its keyword group in one static dictionary that the static
 * constructor fills once. Lookups ignore case and give KG.NONE for any word not listed.
 */
using System.Collections.Generic;
using com.velvotec.api.enums;

namespace com.velvotec.api
{
    /// <summary>
    /// The SQL words the formatter knows, each with its keyword group.
    /// </summary>
    public static class SQLKeywords
    {
        /// <summary>
        /// Keys are stored in upper case, exactly as written in the lists below, because getGroup
        /// upper-cases its argument before the lookup.
        /// </summary>
        private static readonly Dictionary<string, KG> groups = new Dictionary<string, KG>();

        static SQLKeywords()
        {
            add(KG.SQL_MASTER, "SELECT FROM WHERE GROUP HAVING ORDER UNION INSERT INTO VALUES UPDATE SET DELETE");
            add(KG.SQL_STRUCTURE, "BY ALL JOIN INNER LEFT RIGHT FULL OUTER CROSS APPLY ON AND OR AS DISTINCT TOP WITH");
            add(KG.RESERVED_WORD, "NOT NULL IS IN LIKE BETWEEN EXISTS ANY SOME CASE WHEN THEN ELSE END ASC DESC OVER "
                + "PARTITION DECLARE BEGIN IF WHILE RETURN EXEC EXECUTE PRINT USE GO TRUNCATE MERGE USING MATCHED "
                + "OUTPUT COMMIT ROLLBACK TRANSACTION TRAN NOCOUNT OFFSET FETCH NEXT ROWS ONLY");
            add(KG.DDL_MASTER, "CREATE ALTER DROP TABLE VIEW PROCEDURE PROC FUNCTION INDEX TRIGGER PRIMARY KEY "
                + "FOREIGN REFERENCES CONSTRAINT UNIQUE CHECK DEFAULT IDENTITY");
            add(KG.VAR_TYPE, "INT BIGINT SMALLINT TINYINT BIT DECIMAL NUMERIC FLOAT REAL MONEY CHAR VARCHAR NCHAR "
                + "NVARCHAR DATETIME DATETIME2 UNIQUEIDENTIFIER VARBINARY");
            add(KG.SQL_FUNCTION, "COUNT SUM AVG MIN MAX ISNULL COALESCE NULLIF CAST CONVERT GETDATE DATEADD DATEDIFF "
                + "DATEPART UPPER LOWER LEN LTRIM RTRIM TRIM SUBSTRING REPLACE CHARINDEX ROUND ABS ROW_NUMBER RANK "
                + "DENSE_RANK CONCAT IIF");
        }

        /// <summary>
        /// Splits the list on single blanks and files each word under the group. A word listed
        /// again, here or in a later call, keeps the group of the last call.
        /// </summary>
        private static void add(KG group, string words)
        {
            foreach (string word in words.Split(' '))
            {
                groups[word] = group;
            }
        }

        /// <summary>
        /// KG.NONE for a word that is no keyword.
        /// </summary>
        public static KG getGroup(string word)
        {
            // ToUpperInvariant makes the lookup ignore case and culture: "select" becomes "SELECT"
            // and gives SQL_MASTER, while "foo" is not found and gives KG.NONE. A null word
            // throws.
            return groups.TryGetValue(word.ToUpperInvariant(), out KG group) ? group : KG.NONE;
        }
    }
}
