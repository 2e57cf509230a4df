// Stand-in for the Mono.Csv CSV writer (outside code that no registry serves): a small working
// replacement with only what the tool calls.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Mono.Csv
{
    /// <summary>
    /// Writes CSV rows to the StreamWriter it is given; the caller owns and closes the writer.
    /// </summary>
    public class CsvFileWriter
    {
        private readonly StreamWriter writer;

        public CsvFileWriter(StreamWriter writer)
        {
            this.writer = writer;
        }

        /// <summary>
        /// One line; a field holding a comma, quote or line break is quoted, with quotes doubled.
        /// </summary>
        public void WriteRow(List<string> row)
        {
            writer.WriteLine(string.Join(",", row.Select(Quote)));
        }

        private static string Quote(string field)
        {
            if (field == null)
                return string.Empty;
            if (field.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0)
                return field;
            return "\"" + field.Replace("\"", "\"\"") + "\"";
        }
    }
}
