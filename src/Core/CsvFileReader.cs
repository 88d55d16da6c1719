using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace MelveVo.Plugin.Feed.ImportManager.Core
{
    /// <summary>
    /// Represents one record (row) of a CSV file
    /// </summary>
    public partial class CsvRow : List<string>
    {
        /// <summary>
        /// Gets or sets the text of the record as it was read or written
        /// </summary>
        public string LineText { get; set; }
    }

    /// <summary>
    /// Represents a reader of CSV files (delimiter and field enclosure taken from the import template)
    /// </summary>
    public partial class CsvFileReader : StreamReader
    {
        #region Fields

        protected readonly string _delimiter;
        protected readonly char _enclosure;

        #endregion

        #region Ctor

        /// <param name="stream">Stream to read</param>
        /// <param name="columnDelimiter">Column delimiter; null or empty means ",", "\t" or "tab" mean a tab</param>
        /// <param name="fieldEnclosure">Field enclosure; null or empty means '"'</param>
        public CsvFileReader(Stream stream, string columnDelimiter, string fieldEnclosure) : base(stream)
        {
            _delimiter = string.IsNullOrEmpty(columnDelimiter) ? ","
                : columnDelimiter == "\\t" || columnDelimiter.Equals("tab", StringComparison.InvariantCultureIgnoreCase) ? "\t"
                : columnDelimiter;
            _enclosure = string.IsNullOrEmpty(fieldEnclosure) ? '"' : fieldEnclosure[0];
        }

        #endregion

        #region Methods

        /// <summary>
        /// Read the next record (blank lines are skipped; an enclosed field may span lines)
        /// </summary>
        /// <param name="row">Row to fill (it is cleared first)</param>
        /// <returns>A task that represents the asynchronous operation; the task result is false at the end of the stream</returns>
        public virtual async Task<bool> ReadRowAsync(CsvRow row)
        {
            row.Clear();
            row.LineText = null;

            string line;
            do
            {
                line = await ReadLineAsync();
                if (line == null)
                    return false;
            } while (line.Length == 0);

            var text = new StringBuilder(line);
            var pos = 0;
            while (true)
            {
                var value = new StringBuilder();
                if (pos < line.Length && line[pos] == _enclosure)
                {
                    //enclosed field: doubled enclosures are literal, a line break inside it continues on the next line
                    pos++;
                    while (true)
                    {
                        if (pos >= line.Length)
                        {
                            var next = await ReadLineAsync();
                            if (next == null)
                                break;
                            value.Append('\n');
                            text.Append('\n').Append(next);
                            line = next;
                            pos = 0;
                            continue;
                        }

                        if (line[pos] == _enclosure)
                        {
                            if (pos + 1 < line.Length && line[pos + 1] == _enclosure)
                            {
                                value.Append(_enclosure);
                                pos += 2;
                                continue;
                            }

                            pos++;
                            break;
                        }

                        value.Append(line[pos++]);
                    }
                }

                //plain field (or text after a closing enclosure) up to the delimiter
                var end = pos < line.Length ? line.IndexOf(_delimiter, pos, StringComparison.Ordinal) : -1;
                if (end < 0)
                    end = line.Length;
                if (end > pos)
                    value.Append(line, pos, end - pos);
                row.Add(value.ToString());

                if (end >= line.Length)
                    break;
                pos = end + _delimiter.Length;
            }

            row.LineText = text.ToString();
            return true;
        }

        #endregion
    }
}
