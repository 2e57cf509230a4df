/*
 * Row header cell that paints the normal header and then draws the one-based row number over it,
 * using the grid's font in black across the whole cell bounds.
 */
using System.Windows.Forms;
using System.Drawing;

namespace DataGridViewEx.DataGridViewExs.ColumnEx
{
    public class DataGridViewRowHeaderCellEx : DataGridViewRowHeaderCell
    {
        public DataGridViewRowHeaderCellEx()
        {

        }

        /// <summary>
        /// rowIndex is zero-based, so the first row shows 1 and row 9 shows 10.
        /// </summary>
        protected override void Paint(Graphics graphics,
                           Rectangle clipBounds,
                           Rectangle cellBounds,
                           int rowIndex,
                           DataGridViewElementStates cellState,
                           object value,
                           object formattedValue,
                           string errorText,
                           DataGridViewCellStyle cellStyle,
                           DataGridViewAdvancedBorderStyle advancedBorderStyle,
                           DataGridViewPaintParts paintParts)
        {
            // Base painting runs first so the number lands on top of the background and borders
            // instead of being covered by them.
            base.Paint(graphics,
                        clipBounds,
                        cellBounds,
                        rowIndex,
                        cellState,
                        value,
                        formattedValue,
                        errorText,
                        cellStyle,
                        advancedBorderStyle,
                        paintParts);
            //显示行号
            TextRenderer.DrawText(graphics, (rowIndex + 1).ToString(),
                                this.DataGridView.Font, cellBounds, Color.Black);
        }
    }
}
