/*
 * Column header that paints the normal header and then a tri-state check box on top of it. A left
 * click toggles every check-box cell in its column. The header state is held in m_CheckedAllState.
 * OnHeaderClick sets it here. DataGridViewEx.OnCheckBoxCellCheckedChange also sets it after
 * individual cells change, so the header reflects all checked, none checked, or a mix.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using DataGridViewEx.DataGridViewExs.CommonEx;

namespace DataGridViewEx.DataGridViewExs.ColumnEx
{
    /// <summary>
    /// 带全选复选框的列头
    /// </summary>
    public class DataGridViewCheckBoxColumnHeaderCellEx : DataGridViewColumnHeaderCell
    {
        /// <summary>
        /// 全选状态
        /// </summary>
        public CheckState CheckedAllState
        {
            get { return m_CheckedAllState; }
            set { m_CheckedAllState = value; }
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
            DataGridViewElementStates dataGridViewElementState, object value, object formattedValue, string errorText,
            DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, dataGridViewElementState, value, formattedValue,
                errorText, cellStyle, advancedBorderStyle, paintParts);
            //复选框画在列头中央
            Rectangle absRectangle;
            // The rectangle is computed from the fixed 13 by 13 size, but only its Location is
            // used, since the renderer draws its own glyph there.
            Rectangle box = RectangleCommon.GetSmallRectOfRectangle(cellBounds, CheckBoxSize, out absRectangle);
            CheckBoxState state = CheckBoxState.UncheckedNormal;
            if (m_CheckedAllState == CheckState.Checked)
                state = CheckBoxState.CheckedNormal;
            else if (m_CheckedAllState == CheckState.Indeterminate)
                state = CheckBoxState.MixedNormal;
            CheckBoxRenderer.DrawCheckBox(graphics, box.Location, state);
        }

        /// <summary>
        /// 点击列头: 全选或全不选整列; 由表格的 OnColumnHeaderMouseClick 调用
        /// </summary>
        internal void OnHeaderClick(DataGridViewCellMouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left || DataGridView == null)
                return;

            // Only a fully Checked header unchecks all. Unchecked or Indeterminate headers check
            // all, so clicking a mixed column checks every row.
            bool check = m_CheckedAllState != CheckState.Checked;
            foreach (DataGridViewRow row in DataGridView.Rows)
            {
                // The uncommitted new row and any cell in this column that is not a check-box cell
                // are left untouched.
                if (!row.IsNewRow && row.Cells[e.ColumnIndex] is DataGridViewCheckBoxCell)
                    row.Cells[e.ColumnIndex].Value = check;
            }
            m_CheckedAllState = check ? CheckState.Checked : CheckState.Unchecked;
            // Invalidating the whole column repaints both the changed cells and this header.
            DataGridView.InvalidateColumn(e.ColumnIndex);
        }

        #region 数据成员
        private CheckState m_CheckedAllState = CheckState.Unchecked;
        /// <summary>
        /// Static, so every header of this type shares one box size.
        /// </summary>
        private static Size CheckBoxSize = new Size(13, 13);
        #endregion
    }
}
