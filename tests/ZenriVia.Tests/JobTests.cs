using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ZenriVia.Tests
{
    /// <summary>
    /// One test a job of the tool, driven from the window against the BMS stand-in.
    /// </summary>
    public class JobTests
    {
        [Fact]
        public void Communication_ShowsVersionOverviewCellsTemperaturesAndFaults()
        {
            using (BmsStandIn bms = new BmsStandIn("77"))
            using (FormDriver ui = new FormDriver())
            {
                ui.Connect(bms);
                Assert.Equal("2.77.7", ui.Text("txTextBoxVersion"));
                Assert.True(ui.WaitFor(() => ui.Text("txTextBoxTotalVoltage") == "523.4"));
                Assert.Equal("15.0", ui.Text("txTextBoxTotalCurrent"));
                DataGridView cells = ui.Get<DataGridView>("dataGridViewBatt");
                Assert.True(ui.WaitFor(() => cells.Rows.Count == 8));
                Assert.True(ui.WaitFor(() => ui.Get<DataGridView>("dataGridViewEx2").Rows.Count == 3));
                Assert.Equal("单体过压", ui.Get<DataGridView>("dataGridViewEx2").Rows[0].Cells[0].Value);
                Assert.Equal(6, ui.Get<DataGridView>("dataGridViewExBattTemp").Rows.Count);
            }
        }
    }
}
