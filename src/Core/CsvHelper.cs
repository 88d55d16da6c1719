/*
 * Writes CsvRow values as comma-separated lines: a field containing a quote, comma, CR or LF is
 * wrapped in quotes with inner quotes doubled, and the finished line is stored on the row before
 * being written.
 */
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace MelveVo.Plugin.Feed.ImportManager.Core;

public class CsvFileWriter : StreamWriter
{
    public CsvFileWriter(Stream stream) : base(stream, Encoding.UTF8) { }
    public CsvFileWriter(string filename) : base(filename) { }
    public async Task WriteRowAsync(CsvRow row)
    {
        StringBuilder line = new StringBuilder();
        bool first = true;
        foreach (string value in row)
        {
            if (!first)
            {
                line.Append(',');
            }

            try
            {
                // For example, a"b becomes "a""b", while a null or empty value goes through
                // unquoted and adds nothing between its commas.
                if (!string.IsNullOrEmpty(value) && value.IndexOfAny(new char[] { '"', ',', '\r', '\n' }) != -1)
                {
                    line.AppendFormat("\"{0}\"", value.Replace("\"", "\"\""));
                }
                else
                {
                    line.Append(value);
                }
            }
            catch
            {
                line.Append(value);
            }

            first = false;
        }

        // The row keeps the exact text that was written for it.
        row.LineText = line.ToString();
        await WriteLineAsync(row.LineText);
    }
}
