/*
 * Runs each job of the BMS tool end to end. A BmsStandIn object answers on a serial port path and
 * records what it heard, queried through Said. A FormDriver hosts the main window in its own
 * working folder. Each test fills boxes and clicks buttons by control name, then checks labels,
 * grids, the list box, files or the device record. Replies arrive asynchronously, so results are
 * awaited with WaitFor and a timeout, and writes are known to be sent once g_sendflag reads 0.
 */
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
        /// <summary>
        /// The node is found by its Name key, which is the address in decimal (0x7001 is looked up
        /// as "28673") at any depth. The tab is shown and messages are pumped so the selection
        /// handlers run; a missing node makes [0] throw and fails the test.
        /// </summary>
        internal static void SelectNode(FormDriver ui, string tree, ushort address)
        {
            TreeView view = ui.Get<TreeView>(tree);
            ui.ShowTabOf(view);
            view.SelectedNode = view.Nodes.Find(address.ToString(), true)[0];
            ui.Pump(20);
        }

        /// <summary>
        /// An S-record with a 4-byte (S3) or 2-byte address and its ones'-complement checksum.
        /// </summary>
        private static string SRecord(int type, int address, byte[] data)
        {
            // Type 3 records carry a 4-byte address; every other type built here carries a 2-byte
            // one.
            int addressBytes = type == 3 ? 4 : 2;
            byte[] body = new byte[1 + addressBytes + data.Length];
            // The count byte covers the address, the data and the checksum byte, but not itself.
            body[0] = (byte)(addressBytes + data.Length + 1);
            for (int i = 0; i < addressBytes; i++)
                body[addressBytes - i] = (byte)(address >> (8 * i));
            data.CopyTo(body, 1 + addressBytes);
            // The checksum is the complemented low byte of the sum of count, address and data. For
            // type 3, address 0x1000 and data 0 to 7 the sum is 13 + 16 + 28 = 57, giving C6 and
            // the line S30D000010000001020304050607C6.
            byte sum = (byte)~body.Aggregate(0, (a, b) => a + b);
            return "S" + type + BitConverter.ToString(body).Replace("-", "") + sum.ToString("X2");
        }

        private static ListBox List(FormDriver ui)
        {
            return ui.Get<ListBox>("listBox1");
        }

        [Fact]
        public void Start_TitlePortListSavedSettingsDataFolderAndRunTime()
        {
            // The callback writes Configuration.json into the driver's folder, and the port path
            // in it matches the device's. The combo boxes are then expected to show the saved
            // port, baud rate and parity.
            using (BmsStandIn bms = new BmsStandIn("77", "/dev/ttyUSB97"))
            using (FormDriver ui = new FormDriver("zh-CN", folder => File.WriteAllText(Path.Combine(folder, "Configuration.json"),
                "{\"PortName\":\"/dev/ttyUSB97\",\"BaudRate\":\"19200\",\"Databits\":\"7\",\"StopBits\":\"2\",\"Parity\":\"Even\"}")))
            {
                Assert.Equal("XB BMS Tool V0.2049.24209", ui.Form.Text);
                Assert.Contains("/dev/ttyUSB97", ui.Get<ComboBox>("tcBoxComName").Items.Cast<string>());
                Assert.Equal("/dev/ttyUSB97", ui.Text("tcBoxComName"));
                Assert.Equal("19200", ui.Text("tcBoxComBaudRate"));
                Assert.Equal("Even", ui.Text("tcBoxComParity"));
                Assert.True(Directory.Exists(Path.Combine(ui.Folder, "Data", "BmsInfo")));
                // The run-time label must reach one second within three seconds of start.
                Assert.True(ui.WaitFor(() => ui.Get<ToolStripStatusLabel>("toolStripStatusLabelTime").Text == "0天0时0分1秒", 3000));
            }
        }

        [Fact]
        public void SerialPort_OpenSavesSettingsCountsBytesAndCloseResets()
        {
            using (BmsStandIn bms = new BmsStandIn())
            using (FormDriver ui = new FormDriver())
            {
                ui.SetText("tcBoxComBaudRate", "115200");
                ui.SetText("tcBoxComParity", "Odd");
                ui.SetText("tcReceiveTime", "60");
                ui.Connect(bms);
                // The status text joins port, baud rate, data bits, stop bits and parity. 8 and 1
                // are what those two boxes hold, since only baud rate and parity were changed.
                Assert.Equal("串口已打开：" + bms.Path + " (115200,8,1,Odd)", ui.Get<ToolStripStatusLabel>("toolStripStatusLabelport").Text);
                Assert.False(ui.Get<Control>("tcBoxComName").Enabled);
                SerialPortRecord saved = SerialPortConfiguration.LoadConfiguration(Path.Combine(ui.Folder, "Configuration.json"));
                Assert.Equal(bms.Path, saved.PortName);
                Assert.Equal("115200", saved.BaudRate);
                Assert.NotEqual("0", ui.Get<ToolStripStatusLabel>("toolStripStatusLabelTX").Text);
                Assert.NotEqual("0", ui.Get<ToolStripStatusLabel>("toolStripStatusLabelRX").Text);

                // Communication is stopped and allowed to settle before the port button closes the
                // port. Closing resets both byte counters to 0, unlocks the port box and restores
                // the button text.
                ui.Click("txButtonStartCommunication");
                ui.Pump(600);
                ui.Click("tButtonOpenCom");
                Assert.True(ui.WaitFor(() => ui.Get<ToolStripStatusLabel>("toolStripStatusLabelRX").Text == "0"));
                Assert.Equal("0", ui.Get<ToolStripStatusLabel>("toolStripStatusLabelTX").Text);
                Assert.True(ui.Get<Control>("tcBoxComName").Enabled);
                Assert.Equal("打开串口", ui.Text("tButtonOpenCom"));
            }
        }

        [Fact]
        public void Communication_ShowsVersionOverviewCellsTemperaturesAndFaults()
        {
            using (BmsStandIn bms = new BmsStandIn("77"))
            using (FormDriver ui = new FormDriver())
            {
                ui.Connect(bms);
                Assert.Equal("2.77.7", ui.Text("txTextBoxVersion"));
                // Overview figures, cell voltages, temperatures and faults fill over successive
                // polls, hence a wait before each group.
                Assert.True(ui.WaitFor(() => ui.Text("txTextBoxTotalVoltage") == "523.4"));
                Assert.Equal("15.0", ui.Text("txTextBoxTotalCurrent"));
                Assert.Equal("87", ui.Text("txTextBoxSOC"));
                DataGridView cells = ui.Get<DataGridView>("dataGridViewBatt");
                Assert.True(ui.WaitFor(() => cells.Rows.Count == 8));
                Assert.Equal("3.200", cells.Rows[0].Cells[2].Value);
                Assert.Equal("3.252", ui.Text("txTextBoxMaxBattVolValue"));
                Assert.Equal("3", ui.Text("txTextBoxMaxBattVolNO"));
                Assert.Equal("3.200", ui.Text("txTextBoxMinBattVolValue"));
                DataGridView temps = ui.Get<DataGridView>("dataGridViewExBattTemp");
                Assert.True(ui.WaitFor(() => temps.Rows.Count == 6 && (string)temps.Rows[0].Cells[4].Value != "-"));
                // Temperature rows hold two int cells followed by strings. The wait above also
                // makes sure column 4 no longer shows "-".
                Assert.Equal(new object[] { 0, 1, "20", "22", "30", "25" }, temps.Rows[0].Cells.Cast<DataGridViewCell>().Select(c => c.Value));
                Assert.Equal("27", ui.Text("txTextBoxMaxBattTempValue"));
                Assert.Equal("20", ui.Text("txTextBoxMinBattTempValue"));
                DataGridView faults = ui.Get<DataGridView>("dataGridViewEx2");
                Assert.True(ui.WaitFor(() => faults.Rows.Count == 3));
                Assert.Equal(new object[] { "单体过压", "警告", "0", 0, "1", "3.65" }, faults.Rows[0].Cells.Cast<DataGridViewCell>().Select(c => c.Value));
                Assert.Equal("RTC模块", faults.Rows[2].Cells[2].Value);

                // Stopping communication restores the start button's text and unlocks the address
                // box.
                ui.Click("txButtonStartCommunication");
                Assert.Equal("启动通信", ui.Text("txButtonStartCommunication"));
                Assert.True(ui.Get<Control>("txTextBoxAddress").Enabled);
            }
        }

        [Fact]
        public void History_EachOverviewAppendsARowUnderOneHeader()
        {
            using (BmsStandIn bms = new BmsStandIn("77"))
            using (FormDriver ui = new FormDriver())
            {
                ui.Connect(bms);
                // The name joins today's date as yyyyMMdd, V, the version 2.77.7 read from the
                // device, and BmsInfo.CSV.
                string csv = Path.Combine(ui.Folder, "Data", "BmsInfo", DateTime.Now.ToString("yyyyMMdd") + "V2.77.7BmsInfo.CSV");
                // Three lines mean one header and at least two overview rows. After polling stops,
                // only one line may start with the header text.
                Assert.True(ui.WaitFor(() => File.Exists(csv) && File.ReadAllLines(csv).Length >= 3));
                ui.Click("txButtonStartCommunication");
                ui.Pump(600);
                string[] lines = File.ReadAllLines(csv);
                Assert.StartsWith("时间,电池状态,总电压(V),总电流(A),SOC(%),充电电压(V),最大充电电流(A),最大放电电流(A),告警数量,从机个数,继电器状态, ,单体电压(V)编号1,编号2", lines[0]);
                Assert.Single(lines, l => l.StartsWith("时间"));
                Assert.Contains(",静置状态,523.4,15.0,87,576.0,100.0,150.0,2,0,", lines[1]);
                // The relay-state field contains commas, so it is written quoted.
                Assert.Contains("\"主 ON,加热 ON,回馈 ON,\"", lines[1]);
            }
        }

        [Fact]
        public void Log_ShowsEveryFrameInHexAndDoubleClickClears()
        {
            using (BmsStandIn bms = new BmsStandIn("77"))
            using (FormDriver ui = new FormDriver())
            {
                ui.Connect(bms);
                TextBox log = ui.Get<TextBox>("txTextBoxLog");
                // Each frame is logged in hex after a timestamp, with a two-digit byte count: the
                // sent frame 01 03 01 00 00 02 C5 F7 has 8 bytes, shown as 08.
                Assert.Contains("[发送, 08] ：01 03 01 00 00 02 C5 F7", log.Text);
                Assert.Contains("[接收, 09] ：01 03 04 02 4D 00 07", log.Text);
                Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d , \[", log.Text);
                ui.Click("txButtonStartCommunication");
                ui.Pump(600);
                // The double click is raised by invoking the protected handler on the log box, as
                // the grid tests do for mouse input.
                typeof(Control).GetMethod("OnDoubleClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(log, new object[] { EventArgs.Empty });
                Assert.Equal("", log.Text);

                // A one-byte frame fed straight to the receive handler is still logged, and the
                // log then ends with the receive-error message.
                ui.Call("SerialPort_DataReceived", null, new SerialPortHelper.SerialPortDataReceivedEventArgs<byte[]>(new byte[] { 0x01 }));
                Assert.Contains("[接收, 01] ：01", log.Text);
                Assert.EndsWith("数据接收出错！", log.Text);
            }
        }

        [Fact]
        public void ParameterRead_ScalesByRegisterClassAndListsCurves()
        {
            using (BmsStandIn bms = new BmsStandIn("77"))
            using (FormDriver ui = new FormDriver())
            {
                ui.Connect(bms);
                // Reading 0x7001 gives one scaled line. 0x7264 adds 21 lines, its address line
                // plus lines of five comma-terminated values, and 0x7390 adds three more.
                SelectNode(ui, "treeView1", 0x7001);
                Assert.Equal("0x7001：", ui.Text("txTextBox1"));
                ui.Click("txButton2");
                Assert.True(ui.WaitFor(() => List(ui).Items.Contains("0x7001：10.1")));

                SelectNode(ui, "treeView1", 0x7264);
                ui.Click("txButton2");
                Assert.True(ui.WaitFor(() => List(ui).Items.Count == 1 + 21));
                Assert.Equal("0,1,2,3,4,", List(ui).Items[2]);

                SelectNode(ui, "treeView1", 0x7390);
                ui.Click("txButton2");
                Assert.True(ui.WaitFor(() => List(ui).Items.Count == 1 + 21 + 3));
                Assert.Equal("0x7390：", List(ui).Items[22]);
                Assert.Equal("5,6,7,8,9,", List(ui).Items[24]);

                // txButton3 empties the list.
                ui.Click("txButton3");
                Assert.Empty(List(ui).Items);
            }
        }

        [Fact]
        public void ParameterWrite_StoresTheScaledValueAndRefusesCurvesAndEmpty()
        {
            using (BmsStandIn bms = new BmsStandIn("77"))
            using (FormDriver ui = new FormDriver())
            {
                ui.Connect(bms);
                SelectNode(ui, "treeView1", 0x7013);
                // Entering -20 for 0x7013 stores 30 in g_value, and reading the register back
                // shows -20, so the write and read scalings undo each other here.
                ui.SetText("txTextBox2", "-20");
                ui.Click("txButton1");
                Assert.Equal((ushort)30, ui.Get<ushort>("g_value"));
                Assert.True(ui.WaitFor(() => ui.Get<ushort>("g_sendflag") == 0));
                ui.Click("txButton3");
                SelectNode(ui, "treeView1", 0x7013);
                ui.Click("txButton2");
                Assert.True(ui.WaitFor(() => List(ui).Items.Contains("0x7013：-20")));

                // 0x7200 is refused as query-only. Writing 0x7001 right after selecting it is
                // refused for want of a value, and both messages arrive in that order.
                SelectNode(ui, "treeView1", 0x7200);
                ui.SetText("txTextBox2", "5");
                ui.Click("txButton1");
                SelectNode(ui, "treeView1", 0x7001);
                ui.Click("txButton1");
                Assert.True(ui.WaitFor(() => ui.Messages.Count == 2));
                Assert.Equal(new[] { "此参数只能查询", "请设置参数" }, ui.Messages);
            }
        }

        [Fact]
        public void Clock_SetFromThePcAndReadBack()
        {
            using (BmsStandIn bms = new BmsStandIn("77"))
            using (FormDriver ui = new FormDriver())
            {
                ui.Connect(bms);
                string[] boxes = { "txTextBox5", "txTextBox6", "txTextBox7", "txTextBox8", "txTextBox9", "txTextBox10" };
                // txButton6 fills the six boxes from the PC clock, and the year is then changed to
                // 2031. The read-back must show the written values, not the PC's year.
                ui.Click("txButton6");
                ui.SetText("txTextBox5", "2031");
                int[] set = boxes.Select(b => int.Parse(ui.Text(b))).ToArray();
                ui.Click("txButton4");
                Assert.True(ui.WaitFor(() => ui.Get<ushort>("g_sendflag") == 0));
                foreach (string box in boxes)
                    ui.SetText(box, "");
                // The boxes are cleared first, so the wait on txTextBox10 sees only the read-back.
                ui.Click("txButton5");
                Assert.True(ui.WaitFor(() => ui.Text("txTextBox10") != ""));
                Assert.Equal(set, boxes.Select(b => int.Parse(ui.Text(b))).ToArray());
            }
        }

        [Fact]
        public void SocCurve_FromAnIniFileEchoedAndWrittenAt0x7200()
        {
            using (BmsStandIn bms = new BmsStandIn("77"))
            using (FormDriver ui = new FormDriver())
            {
                string file = Path.Combine(ui.Folder, "curve.ini");
                // The file holds 100 points from 1000 to 1990 in steps of 10. Listed five per line
                // they make 20 lines, from 1000..1040 to 1950..1990.
                File.WriteAllText(file, "SOC:" + string.Join(",", Enumerable.Range(0, 100).Select(i => (1000 + 10 * i).ToString())));
                ui.Connect(bms);
                // The dialog answer is registered before the button that opens the dialog is
                // clicked.
                ui.AnswerDialog("openFileDialog1", file);
                ui.Click("txButton7");
                Assert.Equal(file, ui.Text("txTextBox3"));
                ui.Click("txButton8");
                Assert.Equal(20, List(ui).Items.Count);
                Assert.Equal("1000,1010,1020,1030,1040,", List(ui).Items[0]);
                Assert.True(ui.WaitFor(() => ui.Get<ushort>("g_sendflag") == 0));

                ui.Click("txButton3");
                SelectNode(ui, "treeView1", 0x7200);
                ui.Click("txButton2");
                // Reading 0x7200 back gives the address line plus the same 20 lines, so the last
                // item matches the end of the file.
                Assert.True(ui.WaitFor(() => List(ui).Items.Count == 21));
                Assert.Equal("1950,1960,1970,1980,1990,", List(ui).Items[20]);
            }
        }

        [Fact]
        public void EventLogExport_FetchesTenAtATimeUntilTheEndMarker()
        {
            using (BmsStandIn bms = new BmsStandIn("77"))
            using (FormDriver ui = new FormDriver())
            {
                string file = Path.Combine(ui.Folder, "events.csv");
                ui.Connect(bms);
                // 40 is entered as the count, yet the file gets 25 event rows followed by a row of
                // dashes, because the test expects fetching to stop at that marker.
                ui.SetText("txTextBox4", "40");
                ui.AnswerDialog("saveFileDialog1", file);
                ui.Click("txButton9");
                Assert.True(ui.WaitFor(() => ui.Text("label44") == "导出完成!", 15000));
                // The file is read as GB2312 so that the Chinese header and field texts compare
                // equal.
                string[] lines = File.ReadAllLines(file, System.Text.Encoding.GetEncoding("gb2312"));
                Assert.Equal("故障时间,故障名称,故障等级,从机编号,设备编号,单体编号,故障值", lines[0]);
                Assert.Equal(1 + 25 + 1, lines.Length);
                Assert.Equal("2024/1/1-0:0:0,单体过压,故障解除,1,-,1,0.365", lines[1]);
                Assert.Equal("2024/4/4-3:3:21,BMS故障,警告,-,总电流检测模块,4,3650", lines[4]);
                Assert.Equal("-,-,-,-,-,-,-", lines[26]);
            }
        }

        [Fact]
        public void FirmwareUpgrade_SendsEveryRecordResendsARejectedOneAndResets()
        {
            using (BmsStandIn bms = new BmsStandIn("77", null, "--garble 2"))
            using (FormDriver ui = new FormDriver())
            {
                string file = Path.Combine(ui.Folder, "fw.77.S19");
                // Records of 8 data bytes make lines shorter than the 76 characters the progress
                // estimate assumes.
                string[] records = Enumerable.Range(0, 60).Select(i => SRecord(3, 0x1000 + 8 * i, Enumerable.Range(i, 8).Select(b => (byte)b).ToArray()))
                    .Prepend(SRecord(0, 0, new byte[] { 0x68, 0x64, 0x72 })).Append("S9030000FC").ToArray();
                // Records are joined with CRLF, and the file ends with one.
                File.WriteAllText(file, string.Join("\r\n", records) + "\r\n");
                ui.Connect(bms);
                ui.AnswerDialog("openFileDialog2", file);
                ui.Click("txButton10");
                Assert.Equal(file, ui.Text("txTextBox13"));
                ui.Click("txButton11");
                // The upgrade button is disabled while the upgrade runs and is enabled again after
                // it finishes.
                Assert.False(ui.Get<Control>("txButton11").Enabled);
                Assert.True(ui.WaitFor(() => ui.Text("label45") == "升级完成", 30000));
                Assert.True(ui.WaitFor(() => ui.Get<Control>("txButton11").Enabled, 15000));
                Assert.True(bms.Said("upgrade mode"));
                // The first data record is expected once with the E suffix. Every record,
                // including the header and end records, is expected with the * suffix.
                Assert.True(bms.Said("upgrade " + records[1] + " E"));
                foreach (string record in records)
                    Assert.True(bms.Said("upgrade " + record + " *"), record);

                // txButton12 sets the status text at once; the device is later expected to report
                // the end record after noise.
                ui.Click("txButton12");
                Assert.Equal("复位升级", ui.Text("label45"));
                Assert.True(ui.WaitFor(() => bms.Said("noise S9030000FC")));
            }
        }

        [Fact]
        public void Layout_HeaterFilmFollowsRadioButton2AndType81PicksTreeView3()
        {
            using (BmsStandIn bms = new BmsStandIn("60"))
            using (FormDriver ui = new FormDriver())
            {
                // radioButton2 is set before connecting, and with type 60 the labels switch to
                // heater-film and heater-relay texts.
                ui.Get<RadioButton>("radioButton2").Checked = true;
                ui.Connect(bms);
                Assert.Equal("加热膜温度1：", ui.Text("label29"));
                Assert.Equal("加热继电器状态：", ui.Text("label30"));
                ui.ShowTabOf(ui.Get<TreeView>("treeView2"));
                Assert.True(ui.Get<TreeView>("treeView2").Visible);
                // Type 60 shows treeView2 and type 81 shows treeView3, each hiding treeView1.
                Assert.False(ui.Get<TreeView>("treeView1").Visible);
                DataGridView temps = ui.Get<DataGridView>("dataGridViewExBattTemp");
                Assert.True(ui.WaitFor(() => temps.Rows.Count == 6 && (string)temps.Rows[0].Cells[3].Value == "22"));
                // Column 4 stays "-" for type 60, and columns 3 onward are "-" for type 81.
                Assert.Equal("-", temps.Rows[0].Cells[4].Value);
                string csv = Path.Combine(ui.Folder, "Data", "BmsInfo", DateTime.Now.ToString("yyyyMMdd") + "V2.60.7BmsInfo.CSV");
                Assert.True(ui.WaitFor(() => File.Exists(csv)));
                // For type 60 the history header names two heater-film temperature columns.
                Assert.Contains(",加热膜温度1(℃),加热膜温度2(℃),", File.ReadAllLines(csv)[0]);
            }
            using (BmsStandIn bms = new BmsStandIn("81"))
            using (FormDriver ui = new FormDriver())
            {
                ui.Connect(bms);
                Assert.Equal("充电继电器状态:", ui.Text("label30"));
                ui.ShowTabOf(ui.Get<TreeView>("treeView3"));
                Assert.True(ui.Get<TreeView>("treeView3").Visible);
                Assert.False(ui.Get<TreeView>("treeView1").Visible);
                DataGridView temps = ui.Get<DataGridView>("dataGridViewExBattTemp");
                Assert.True(ui.WaitFor(() => temps.Rows.Count == 6));
                Assert.Equal(new object[] { "-", "-", "-" }, temps.Rows[0].Cells.Cast<DataGridViewCell>().Skip(3).Select(c => c.Value));
            }
        }
    }
}
