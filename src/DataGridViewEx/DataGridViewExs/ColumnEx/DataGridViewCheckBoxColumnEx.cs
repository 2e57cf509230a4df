/*
 * Pairs a check-box column that installs an extended header cell and cell template with a cell
 * that reports each left-button toggle to the owning extended grid. IsCheckedAll reads the header
 * cell's check-all state, so it requires the header cell to still be the extended type.
 */
using System;
using System.Windows.Forms;

namespace DataGridViewEx.DataGridViewExs.ColumnEx
{
    public class DataGridViewCheckBoxColumnEx : DataGridViewCheckBoxColumn
    {
        public DataGridViewCheckBoxColumnHeaderCellEx HeaderCellEx
        {
            get { return HeaderCell as DataGridViewCheckBoxColumnHeaderCellEx; }
        }

        public bool IsCheckedAll
        {
            get { return (HeaderCellEx.CheckedAllState == CheckState.Checked); }
        }

        public DataGridViewCheckBoxColumnEx()
        {
            this.HeaderCell = new DataGridViewCheckBoxColumnHeaderCellEx();
            this.CellTemplate = new DataGridViewCheckBoxCellEx();
        }
    }

    public class DataGridViewCheckBoxCellEx : DataGridViewCheckBoxCell
    {
        internal DataGridViewEx DataGridViewEx
        {
            get
            {
                return DataGridView as DataGridViewEx;
            }
        }

        internal DataGridViewCheckBoxColumnEx OwningColumnEx
        {
            get { return OwningColumn as DataGridViewCheckBoxColumnEx; }
        }

        public bool Checked
        {
            // A null or database-null Value, as in a new row of a bound grid, reads as unchecked.
            get { return Value != DBNull.Value && Convert.ToBoolean(Value); }
            set { Value = value; }
        }

        protected override void OnMouseClick(DataGridViewCellMouseEventArgs e)
        {
            // Only the left button toggles; other buttons also skip the base click handling.
            if (e.Button != MouseButtons.Left)
                return;

            // The value is flipped before the grid is notified, so the grid receives the new
            // state; the cell must sit in a DataGridViewEx for the call to succeed.
            Checked = !Checked;
            DataGridViewEx.OnCheckBoxCellCheckedChange(e.ColumnIndex, e.RowIndex, Checked);
            base.OnMouseClick(e);
        }
    }

}
