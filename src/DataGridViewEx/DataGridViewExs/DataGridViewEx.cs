/*
 * Extends DataGridView in three ways, each run through its overrides. Column header clicks go to
 * check-box header cells, and OnCheckBoxCellCheckedChange recomputes that header's tri-state from
 * the column's check-box cells. Button cells report clicks through OnCellButtonClicked, which
 * raises CellButtonClicked. Check-box columns are forced read-only, and edits of read-only cells
 * are cancelled. Every cell formatting pass runs the per-column-name formatters held in a
 * DataGridCellFormatter that the grid creates and disposes.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using DataGridViewEx.DataGridViewExs.ColumnEx;
using DataGridViewEx.DataGridViewExs.EditorEx;
using DataGridViewEx.DataGridViewExs.EventArgsEx;
using DataGridViewEx.DataGridViewExs.EventsEx;
using DataGridViewEx.DataGridViewExs.FormatterEx;

namespace DataGridViewEx.DataGridViewExs
{
    /// <summary>
    /// 扩展 DataGridView: 全选表头, 单元格按钮事件, 按列格式化
    /// </summary>
    public class DataGridViewEx : DataGridView
    {
        /// <summary>
        /// 单元格按钮点击
        /// </summary>
        public event DataGridViewButtonClickEventHandler CellButtonClicked;

        /// <summary>
        /// 按列名注册的单元格格式化
        /// </summary>
        [Browsable(false)]
        public DataGridCellFormatter CellFormatter
        {
            // No setter: one formatter instance lives as long as the grid and is disposed in
            // Dispose.
            get { return m_CellFormatter; }
        }

        /// <summary>
        /// 标记行所用的复选框列名
        /// </summary>
        [Category("Ralvabex Design"), Browsable(true), Description("标记行所用的复选框列。")]
        [Editor(typeof(DataGridViewFlagRowEditor), typeof(UITypeEditor))]
        public string FlagRowColumnName
        {
            // This class only stores the name.
            get { return m_FlagRowColumnName; }
            set { m_FlagRowColumnName = value; }
        }

        /// <summary>
        /// 复选框单元格状态改变后, 按整列状态更新全选表头: 全选/全不选/部分选中
        /// </summary>
        internal void OnCheckBoxCellCheckedChange(int columnIndex, int rowIndex, bool value)
        {
            // Returns early for any column that is not a DataGridViewCheckBoxColumnEx or has no
            // HeaderCellEx.
            DataGridViewCheckBoxColumnEx column = Columns[columnIndex] as DataGridViewCheckBoxColumnEx;
            if (column == null || column.HeaderCellEx == null)
                return;

            int checkedCount = 0;
            int total = 0;
            foreach (DataGridViewRow row in Rows)
            {
                // Only DataGridViewCheckBoxCellEx cells count, and the new row is skipped, so rows
                // such as a summary row do not affect the totals.
                DataGridViewCheckBoxCellEx cell = row.Cells[columnIndex] as DataGridViewCheckBoxCellEx;
                if (row.IsNewRow || cell == null)
                    continue;
                total++;
                if (cell.Checked)
                    checkedCount++;
            }

            // With five counted rows: zero checked gives Unchecked, five gives Checked, and two
            // gives Indeterminate. A column with no counted cells has checkedCount 0 and so ends
            // Unchecked, never Checked.
            if (checkedCount == 0)
                column.HeaderCellEx.CheckedAllState = CheckState.Unchecked;
            else if (checkedCount == total)
                column.HeaderCellEx.CheckedAllState = CheckState.Checked;
            else
                column.HeaderCellEx.CheckedAllState = CheckState.Indeterminate;
            // Only the header cell is repainted; the data cells are unchanged here.
            InvalidateCell(column.HeaderCell);
        }

        /// <summary>
        /// 由按钮单元格调用
        /// </summary>
        internal void OnCellButtonClicked(DataGridViewButtonClickEventArgs e)
        {
            if (CellButtonClicked != null)
                CellButtonClicked(this, e);
        }

        /// <summary>
        /// 复选框列只由 DataGridViewCheckBoxCellEx 的点击切换, 不再进入编辑状态再切换一次
        /// </summary>
        protected override void OnColumnAdded(DataGridViewColumnEventArgs e)
        {
            // ReadOnly is set before base.OnColumnAdded, so ColumnAdded subscribers already see
            // the column as read-only.
            if (e.Column is DataGridViewCheckBoxColumnEx)
                e.Column.ReadOnly = true;
            base.OnColumnAdded(e);
        }

        protected override void OnColumnHeaderMouseClick(DataGridViewCellMouseEventArgs e)
        {
            // The header toggles the cells before base runs, so ColumnHeaderMouseClick subscribers
            // see the updated values.
            DataGridViewCheckBoxColumnHeaderCellEx header = Columns[e.ColumnIndex].HeaderCell as DataGridViewCheckBoxColumnHeaderCellEx;
            if (header != null)
                header.OnHeaderClick(e);
            base.OnColumnHeaderMouseClick(e);
        }

        /// <summary>
        /// ReadOnly 为 true 的单元格 (如合计行) 不进入编辑状态
        /// </summary>
        protected override void OnCellBeginEdit(DataGridViewCellCancelEventArgs e)
        {
            // The index checks keep Rows and Cells lookups in range. Cancel is set before base, so
            // CellBeginEdit subscribers receive it already cancelled.
            if (e.RowIndex >= 0 && e.ColumnIndex >= 0 && Rows[e.RowIndex].Cells[e.ColumnIndex].ReadOnly)
                e.Cancel = true;
            base.OnCellBeginEdit(e);
        }

        protected override void OnCellFormatting(DataGridViewCellFormattingEventArgs e)
        {
            // A negative ColumnIndex is the row header, which has no column name. Formatters run
            // before base, so CellFormatting subscribers see their result and can still change it.
            if (e.ColumnIndex >= 0)
                m_CellFormatter.RunFormatter(Columns[e.ColumnIndex].Name, e);
            base.OnCellFormatting(e);
        }

        protected override void Dispose(bool disposing)
        {
            // The formatter is disposed only on explicit disposal, not from a finalizer path.
            if (disposing)
                m_CellFormatter.Dispose();
            base.Dispose(disposing);
        }

        #region 数据成员
        private DataGridCellFormatter m_CellFormatter = new DataGridCellFormatter();
        private string m_FlagRowColumnName = string.Empty;
        #endregion
    }
}
