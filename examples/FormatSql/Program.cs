using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using com.velvotec.api;
using TellaLin;
using VelvoTec.Utilities;

namespace FormatSql
{
    /// <summary>
    /// Formats a SQL file through SQLFormatterNpp with the options of a shared profile file (the
    /// defaults without one), then lists the tokens with their colour group, character and byte
    /// positions and lengths.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: FormatSql.exe query.sql [profile.json]");
                return 2;
            }
            Console.OutputEncoding = new UTF8Encoding(false);
            var settings = args.Length > 1 ? SharedProfileStorage.ReadProfile(args[1]) : new Dictionary<string, string>();
            NppTokenList tokens = new SQLFormatterNpp(new OptionsApi(settings)).formatSQLNpp(File.ReadAllText(args[0]), false);

            foreach (NppToken token in tokens.getTokenList())
            {
                Console.Write(token.getText());
            }
            Console.WriteLine();
            Console.WriteLine();
            Console.WriteLine($"{"text",-32} {"group",-14} {"char pos",8} {"len",4} {"byte pos",8} {"len",4}");
            foreach (NppToken token in tokens.getTokenList())
            {
                string text = "\"" + token.getText().Replace("\r", "\\r").Replace("\n", "\\n") + "\"";
                Console.WriteLine($"{text,-32} {token.getColorGroup(),-14} {token.getPositionANSI(),8} {token.getLengthANSI(),4} "
                    + $"{token.getPositionUTF8(),8} {token.getLengthUTF8(),4}");
            }
            return 0;
        }
    }
}
