// Stand-in for the CsvHandler library: reads rows of CSV text (quoted cells with commas, doubled quotes and line ends; CRLF or LF).
using System.Collections.Generic;
using System.Text;

namespace CsvHandler
{
    /// <summary>The cells of one row.</summary>
    public class CsvRow : List<string>
    {
    }

    public class CsvAssetReader
    {
        readonly string text;
        int position;

        public CsvAssetReader(string text)
        {
            this.text = text ?? "";
        }

        /// <summary>Refills row with the next row's cells; false at the end of the text.</summary>
        public bool ReadRow(CsvRow row)
        {
            row.Clear();
            if (position >= text.Length)
            {
                return false;
            }
            var cell = new StringBuilder();
            bool quoted = false;
            while (position < text.Length)
            {
                char c = text[position++];
                if (quoted)
                {
                    if (c != '"')
                    {
                        cell.Append(c);
                    }
                    else if (position < text.Length && text[position] == '"')
                    {
                        cell.Append('"');
                        position++;
                    }
                    else
                    {
                        quoted = false;
                    }
                }
                else if (c == '"')
                {
                    quoted = true;
                }
                else if (c == ',')
                {
                    row.Add(cell.ToString());
                    cell.Clear();
                }
                else if (c == '\r' || c == '\n')
                {
                    if (c == '\r' && position < text.Length && text[position] == '\n')
                    {
                        position++;
                    }
                    break;
                }
                else
                {
                    cell.Append(c);
                }
            }
            row.Add(cell.ToString());
            return true;
        }
    }
}
