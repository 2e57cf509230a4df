/*
 * Row type for summary rows, adding nothing to DataGridViewRow.
 */
using System.Windows.Forms;

namespace DataGridViewEx.DataGridViewExs.RowEx
{
    public class DataGridSummaryRowEx : DataGridViewRow
    {
        public DataGridSummaryRowEx() { }
    }
}
