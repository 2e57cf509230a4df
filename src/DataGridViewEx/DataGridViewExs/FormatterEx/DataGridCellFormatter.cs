/*
 * Keeps one formatting callback per column name and runs it on request with the grid's
 * cell-formatting arguments, which the callback can modify. Registering a name again replaces the
 * earlier callback; empty names and null callbacks are ignored.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System;

namespace DataGridViewEx.DataGridViewExs.FormatterEx
{
    public class DataGridCellFormatter : IDisposable
    {
        public delegate void CellFormatDelegate(string columnName, DataGridViewCellFormattingEventArgs value);
        private Dictionary<string, CellFormatDelegate> m_cellFormatters = new Dictionary<string, CellFormatDelegate>();

        public void RegisterFormatter(string columnName, CellFormatDelegate formatter)
        {
            if (!string.IsNullOrEmpty(columnName) && formatter != null)
                m_cellFormatters[columnName] = formatter;
        }

        public CellFormatDelegate GetRegisterFormatter(string columnName)
        {
            // A null columnName makes ContainsKey throw ArgumentNullException.
            if(m_cellFormatters.ContainsKey(columnName))
                return m_cellFormatters[columnName];

            return null;
        }

        public void RunFormatter(string columnName, DataGridViewCellFormattingEventArgs defaultValue)
        {
            CellFormatDelegate formatter = GetRegisterFormatter(columnName);
            // Columns with no registered callback are left with their default formatting.
            if(formatter == null)
                return;

            formatter(columnName, defaultValue);
        }

        public void Dispose()
        {
            // Dispose only empties the table, so the instance can still register callbacks
            // afterwards.
            if (m_cellFormatters.Count > 0) m_cellFormatters.Clear();
        }
    }
}
