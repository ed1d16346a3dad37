using System;
using System.IO;
using System.Text;

using Zenlebex.Framework.Logging;

namespace OBDATEC.Common
{
    /// <summary>
    /// Reads a tab-separated text table: skipLines header lines, then one row a line, each row
    /// split into cells and handed to unitParser. Blank lines are skipped.
    /// </summary>
    public static class TxtFileParser
    {
        public static void Parse(Stream stream, int skipLines, Action<string[]> unitParser, int columns)
        {
            Parse(stream, skipLines, unitParser, columns, true);
        }

        /// <summary>
        /// With checkColumns, a row with fewer than columns cells is logged and skipped; without,
        /// every row goes to unitParser as it is, and the parser checks its length itself.
        /// </summary>
        public static void Parse(Stream stream, int skipLines, Action<string[]> unitParser, int columns, bool checkColumns)
        {
            if (stream == null)
            {
                return;
            }

            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
            {
                int lineNo = 0;
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    lineNo++;
                    if (lineNo <= skipLines || line.Trim().Length == 0)
                    {
                        continue;
                    }

                    string[] cells = line.Split('\t');
                    if (checkColumns && cells.Length < columns)
                    {
                        CommonLogger.Error("[TxtFileParser.Parse] line " + lineNo + " has " + cells.Length + " columns, " + columns + " expected");
                        continue;
                    }

                    unitParser(cells);
                }
            }
        }
    }
}
