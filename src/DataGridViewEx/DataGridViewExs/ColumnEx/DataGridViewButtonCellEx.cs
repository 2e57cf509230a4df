/*
 * Draws the cell itself as background, border and a push button sized by the owning column's
 * ButtonSize, with its placement computed by RectangleCommon.GetSmallRectOfRectangle. On a left
 * click in a data row, it recomputes a button rectangle in cell-local coordinates. If the click
 * point falls inside it, the cell calls the grid's OnCellButtonClicked, which raises
 * CellButtonClicked. Both painting and hit testing read the same column properties, so changing
 * ButtonSize affects the drawn button and the clickable area together.
 */
using System.Drawing;
using System.Windows.Forms;
using DataGridViewEx.DataGridViewExs.CommonEx;
using DataGridViewEx.DataGridViewExs.EventArgsEx;

namespace DataGridViewEx.DataGridViewExs.ColumnEx
{
    /// <summary>
    /// 单元格中央画一个列模板大小的按钮, 点中按钮时由表格发出 CellButtonClicked
    /// </summary>
    public class DataGridViewButtonCellEx : DataGridViewButtonCell
    {
        internal DataGridViewButtonColumnEx OwningColumnEx
        {
            get { return OwningColumn as DataGridViewButtonColumnEx; }
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
            DataGridViewElementStates elementState, object value, object formattedValue, string errorText,
            DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            DataGridViewButtonColumnEx column = OwningColumnEx;
            // Outside a DataGridViewButtonColumnEx there is no ButtonSize or ButtonText to use, so
            // standard button-cell painting applies.
            if (column == null)
            {
                base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value, formattedValue,
                    errorText, cellStyle, advancedBorderStyle, paintParts);
                return;
            }
            //背景与边框
            using (Brush brush = new SolidBrush(cellStyle.BackColor))
            {
                // base.Paint is not called on this path, so the whole cell background must be
                // filled here or stale pixels would remain.
                graphics.FillRectangle(brush, cellBounds);
            }
            PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);

            Rectangle absRectangle;
            Rectangle button = RectangleCommon.GetSmallRectOfRectangle(cellBounds, column.ButtonSize, out absRectangle);
            // The button is always drawn in the Normal state with the column's text; the cell's
            // value and formatted value are not drawn.
            ButtonRenderer.DrawButton(graphics, button, column.ButtonText, cellStyle.Font, false,
                System.Windows.Forms.VisualStyles.PushButtonState.Normal);
        }

        /// <summary>
        /// e.X/e.Y 相对单元格; 只有落在按钮内的左键点击才发出事件
        /// </summary>
        protected override void OnMouseClick(DataGridViewCellMouseEventArgs e)
        {
            base.OnMouseClick(e);
            DataGridViewEx grid = DataGridView as DataGridViewEx;
            DataGridViewButtonColumnEx column = OwningColumnEx;
            // A negative RowIndex is the column header row, which must not raise the event.
            if (grid == null || column == null || e.Button != MouseButtons.Left || e.RowIndex < 0)
                return;

            Rectangle cellBounds = grid.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
            Rectangle absRectangle;
            // Only the cell's size is used, rebased at the origin, so the rectangle is in the same
            // cell-relative coordinates as e.X and e.Y.
            RectangleCommon.GetSmallRectOfRectangle(new Rectangle(Point.Empty, cellBounds.Size), column.ButtonSize, out absRectangle);
            if (absRectangle.Contains(e.X, e.Y))
            {
                // The cell's current Value is passed along; in the example it is null.
                grid.OnCellButtonClicked(new DataGridViewButtonClickEventArgs(e.ColumnIndex, e.RowIndex, Value));
            }
        }
    }
}
