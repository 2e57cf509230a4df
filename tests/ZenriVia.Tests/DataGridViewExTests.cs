/*
 * Exercises the extended grid's check-box column, button column, summary row and per-column
 * formatter on a shown form, and then the design-time editor for its flag-row column name. Mouse
 * input is fed by calling the protected Control handlers directly, so the grid's own overrides run
 * as they would for a real click. xUnit builds a new instance for each test, so every test starts
 * from a fresh form with three data rows.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DataGridViewEx.DataGridViewExs.ColumnEx;
using DataGridViewEx.DataGridViewExs.EventArgsEx;
using DataGridViewEx.DataGridViewExs.RowEx;
using Xunit;
using Grid = DataGridViewEx.DataGridViewExs.DataGridViewEx;

namespace ZenriVia.Tests
{
    /// <summary>
    /// The grid library, driven through the grid's own mouse handling as a click reaches it.
    /// </summary>
    public class DataGridViewExTests : IDisposable
    {
        private readonly Form form = new Form();
        private readonly Grid grid = new Grid();

        public DataGridViewExTests()
        {
            grid.Dock = DockStyle.Fill;
            // Without the new-row placeholder the grid holds exactly the three rows added below,
            // which the loops over grid.Rows rely on.
            grid.AllowUserToAddRows = false;
            grid.Columns.Add(new DataGridViewCheckBoxColumnEx { Name = "Select" });
            grid.Columns.Add("Name", "Name");
            grid.Columns.Add(new DataGridViewButtonColumnEx { Name = "Action", ButtonSize = new Size(40, 16) });
            for (int i = 0; i < 3; i++)
                grid.Rows.Add(false, "row" + i, null);
            form.ClientSize = new Size(500, 300);
            form.Controls.Add(grid);
            // Showing the form and pumping messages creates the handles and lays out the grid;
            // display rectangles of cells that are not shown would be empty.
            form.Show();
            Application.DoEvents();
        }

        public void Dispose()
        {
            form.Dispose();
        }

        /// <summary>
        /// A left click at the point x, y inside the cell (row -1 is the column header).
        /// </summary>
        private void MouseClick(int column, int row, int x, int y)
        {
            // For a header click only the column rectangle's X is used, and Y counts from the
            // grid's top, so y 5 lands in the header band.
            Rectangle cell = row < 0 ? grid.GetColumnDisplayRectangle(column, false) : grid.GetCellDisplayRectangle(column, row, false);
            MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, cell.X + x, (row < 0 ? 0 : cell.Y) + y, 0);
            // Down, up and click are raised in the order a real click produces them. The methods
            // are found on Control but invoked virtually, so the grid's overrides handle them.
            foreach (string name in new[] { "OnMouseDown", "OnMouseUp", "OnMouseClick" })
                typeof(Control).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(grid, new object[] { e });
            Application.DoEvents();
        }

        private DataGridViewCheckBoxColumnEx SelectColumn
        {
            get { return (DataGridViewCheckBoxColumnEx)grid.Columns[0]; }
        }

        [Fact]
        public void HeaderChecksAndClearsEveryRow_CellClicksSetTheHeaderState()
        {
            // A header click checks every row. Unchecking row 1 then leaves the header
            // Indeterminate, and checking it again brings it back to Checked.
            MouseClick(0, -1, 5, 5);
            Assert.True(SelectColumn.IsCheckedAll);
            foreach (DataGridViewRow row in grid.Rows)
                Assert.True(((DataGridViewCheckBoxCellEx)row.Cells[0]).Checked);

            MouseClick(0, 1, 5, 5);
            Assert.False(((DataGridViewCheckBoxCellEx)grid.Rows[1].Cells[0]).Checked);
            Assert.Equal(CheckState.Indeterminate, SelectColumn.HeaderCellEx.CheckedAllState);

            MouseClick(0, 1, 5, 5);
            Assert.Equal(CheckState.Checked, SelectColumn.HeaderCellEx.CheckedAllState);

            // A further header click, from Checked, clears the header and every row.
            MouseClick(0, -1, 5, 5);
            Assert.Equal(CheckState.Unchecked, SelectColumn.HeaderCellEx.CheckedAllState);
            foreach (DataGridViewRow row in grid.Rows)
                Assert.False(((DataGridViewCheckBoxCellEx)row.Cells[0]).Checked);

            // A DBNull value counts as unchecked, so a single click checks the cell.
            grid.Rows[2].Cells[0].Value = DBNull.Value;
            MouseClick(0, 2, 5, 5);
            Assert.True(((DataGridViewCheckBoxCellEx)grid.Rows[2].Cells[0]).Checked);
        }

        [Fact]
        public void ButtonClickInsideTheButtonRaisesTheGridEvent_OutsideDoesNot()
        {
            DataGridViewButtonClickEventArgs raised = null;
            grid.CellButtonClicked += (sender, e) => raised = e;
            grid.Rows[2].Cells[2].Value = "payload";
            Rectangle cell = grid.GetCellDisplayRectangle(2, 2, false);

            // Point 1,1 is inside the cell but, for a 40 by 16 button, no event is expected there.
            // A click at the cell centre raises one carrying the column, row and cell value.
            MouseClick(2, 2, 1, 1);
            Assert.Null(raised);

            MouseClick(2, 2, cell.Width / 2, cell.Height / 2);
            Assert.NotNull(raised);
            Assert.Equal(2, raised.ColumnIndex);
            Assert.Equal(2, raised.RowIndex);
            Assert.Equal("payload", raised.Value);
        }

        [Fact]
        public void SummaryRowDoesNotEdit_OrdinaryCellStillEdits()
        {
            // The summary row gets one summary cell for each of the grid's three columns before it
            // is added.
            DataGridSummaryRowEx summary = new DataGridSummaryRowEx();
            for (int i = 0; i < grid.Columns.Count; i++)
                summary.Cells.Add(new DataGridSummaryCellEx());
            int index = grid.Rows.Add(summary);
            grid.Rows[index].Cells[1].Value = "16.130";

            grid.CurrentCell = grid.Rows[index].Cells[1];
            // BeginEdit on a summary cell leaves the grid out of edit mode and the value
            // untouched. The same call on an ordinary text cell returns true.
            grid.BeginEdit(true);
            Assert.False(grid.IsCurrentCellInEditMode);
            Assert.Equal("16.130", grid.Rows[index].Cells[1].Value);

            grid.CurrentCell = grid.Rows[0].Cells[1];
            Assert.True(grid.BeginEdit(true));
            Assert.True(grid.IsCurrentCellInEditMode);
            grid.CancelEdit();
        }

        [Fact]
        public void RegisteredFormatterRunsForItsColumnOnly()
        {
            // The formatter is keyed by column name and sets FormattingApplied, so the grid keeps
            // the bracketed value. The check-box column's formatted value stays plain false.
            grid.CellFormatter.RegisterFormatter("Name", (column, e) =>
            {
                e.Value = "[" + e.Value + "]";
                e.FormattingApplied = true;
            });
            Assert.Equal("[row0]", grid.Rows[0].Cells[1].FormattedValue);
            Assert.Equal(false, grid.Rows[0].Cells[0].FormattedValue);
        }
    }
}

namespace ZenriVia.Tests
{
    /// <summary>
    /// The design-time flag-row editor, found the way the designer finds it: through the grid's property.
    /// </summary>
    public class FlagRowEditorTests : System.ComponentModel.ITypeDescriptorContext, System.Windows.Forms.Design.IWindowsFormsEditorService
    {
        /// <summary>
        /// The test object is both the type-descriptor context and the service provider passed to
        /// EditValue. The container it exposes holds the columns the editor offers.
        /// </summary>
        private readonly System.ComponentModel.Container container = new System.ComponentModel.Container();
        private readonly Grid grid = new Grid();
        /// <summary>
        /// pick is the item the drop-down selects; offered records what the editor listed.
        /// </summary>
        private string pick;
        private System.Collections.Generic.List<string> offered;

        public System.ComponentModel.IContainer Container { get { return container; } }
        public object Instance { get { return grid; } }
        public System.ComponentModel.PropertyDescriptor PropertyDescriptor { get { return null; } }
        bool System.ComponentModel.ITypeDescriptorContext.OnComponentChanging() { return true; }
        void System.ComponentModel.ITypeDescriptorContext.OnComponentChanged() { }
        /// <summary>
        /// Only the editor service is provided, and it is this object, so the editor's drop-down
        /// call comes back to DropDownControl below.
        /// </summary>
        public object GetService(Type serviceType) { return serviceType == typeof(System.Windows.Forms.Design.IWindowsFormsEditorService) ? this : null; }
        void System.Windows.Forms.Design.IWindowsFormsEditorService.CloseDropDown() { }
        System.Windows.Forms.DialogResult System.Windows.Forms.Design.IWindowsFormsEditorService.ShowDialog(Form dialog) { return System.Windows.Forms.DialogResult.None; }

        /// <summary>
        /// Runs synchronously: it records the list's items as strings and selects pick, which the
        /// editor then returns.
        /// </summary>
        void System.Windows.Forms.Design.IWindowsFormsEditorService.DropDownControl(Control control)
        {
            ListBox list = (ListBox)control;
            offered = list.Items.Cast<string>().ToList();
            list.SelectedItem = pick;
        }

        [Fact]
        public void EditorOffersTheCheckBoxColumnsOfTheContainer()
        {
            // The plain text column is left out. The two check-box columns follow (None) in the
            // order they were added to the container.
            container.Add(new DataGridViewTextBoxColumn(), "Name");
            container.Add(new DataGridViewCheckBoxColumnEx { Name = "Select" }, "Select");
            container.Add(new DataGridViewCheckBoxColumnEx { Name = "Done" }, "Done");
            System.Drawing.Design.UITypeEditor editor = (System.Drawing.Design.UITypeEditor)System.ComponentModel.TypeDescriptor
                .GetProperties(grid)["FlagRowColumnName"].GetEditor(typeof(System.Drawing.Design.UITypeEditor));

            pick = "Done";
            Assert.Equal("Done", editor.EditValue(this, this, "Select"));
            Assert.Equal(new[] { "(None)", "Select", "Done" }, offered);
            // Picking (None) yields an empty string, not the text (None).
            pick = "(None)";
            Assert.Equal("", editor.EditValue(this, this, "Done"));
        }
    }
}
