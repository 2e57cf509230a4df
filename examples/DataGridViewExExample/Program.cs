/*
 * Builds a demo form around DataGridViewEx with a check-box column, two text columns and a button
 * column. It fills five rows of cell voltages and appends a summary row holding their running
 * total. A per-column formatter shows voltages with three decimals. A handler on CellButtonClicked
 * reports which row's button was pressed. The form is then run on the UI thread.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DataGridViewEx.DataGridViewExs.ColumnEx;
using DataGridViewEx.DataGridViewExs.RowEx;

namespace DataGridViewExExample
{
    /// <summary>
    /// 示例: 全选复选框列, 按钮列, 行号, 合计行, 按列格式化
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Form form = new Form { Text = "DataGridViewEx 示例", ClientSize = new Size(520, 300) };
            DataGridViewEx.DataGridViewExs.DataGridViewEx grid = new DataGridViewEx.DataGridViewExs.DataGridViewEx();
            grid.Dock = DockStyle.Fill;
            grid.AllowUserToAddRows = false;
            grid.RowHeadersWidth = 50;
            grid.Columns.Add(new DataGridViewCheckBoxColumnEx { Name = "Select", HeaderText = "" });
            grid.Columns.Add("Cell", "单体");
            grid.Columns.Add("Voltage", "电压(V)");
            grid.Columns.Add(new DataGridViewButtonColumnEx { Name = "Action", HeaderText = "操作", ButtonText = "查看", ButtonSize = new Size(60, 20) });
            grid.FlagRowColumnName = "Select";

            // 电压列保留三位小数
            grid.CellFormatter.RegisterFormatter("Voltage", (column, e) =>
            {
                // The formatter is keyed by column name, so it runs for every row in the Voltage
                // column, including the summary row; its float total is also shown with three
                // decimals.
                if (e.Value is float)
                {
                    e.Value = ((float)e.Value).ToString("F3");
                    e.FormattingApplied = true;
                }
            });
            float total = 0;
            for (int i = 0; i < 5; i++)
            {
                // Voltages step by 0.013: 3.200, 3.213, 3.226, 3.239 and 3.252, so the total is
                // about 16.13.
                float voltage = 3.2f + 0.013f * i;
                total += voltage;
                // Values follow column order: unchecked flag, name, voltage, and null for the
                // button column, whose cell paints the column's ButtonText rather than its value.
                int row = grid.Rows.Add(false, "Cell " + (i + 1), voltage, null);
                grid.Rows[row].HeaderCell = new DataGridViewRowHeaderCellEx();
            }

            DataGridSummaryRowEx summary = new DataGridSummaryRowEx();
            // One summary cell per column keeps cell indices aligned with columns, so Cells[1]
            // falls under "Cell" and Cells[2] under "Voltage".
            foreach (DataGridViewColumn column in grid.Columns)
            {
                summary.Cells.Add(new DataGridSummaryCellEx());
            }
            summary.Cells[1].Value = "合计";
            summary.Cells[2].Value = total;
            grid.Rows.Add(summary);

            grid.CellButtonClicked += (sender, e) =>
                MessageBox.Show(string.Format("第 {0} 行: {1}", e.RowIndex + 1, grid.Rows[e.RowIndex].Cells["Cell"].Value));
            form.Controls.Add(grid);
            Application.Run(form);
        }
    }
}
