/*
 * Drives MainForm's private handlers and parsers through FormDriver and checks the numbers and
 * messages they produce. Tests set the fields a handler reads, call the handler or click its
 * button, and then read the result back from controls, fields, the grid or the written log file.
 * Message boxes are never shown to a user. The driver's timer closes each one and records its text
 * in Messages, in the order the clicks raised them, and the tests wait on that count.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ZenriVia.Tests
{
    /// <summary>
    /// The rules the jobs rest on, through MainForm's own handlers and parsers.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Displays one raw register value the way the threshold tree does for the register at
        /// address, and returns the text the form puts in txTextBox2.
        /// </summary>
        private static string Show(FormDriver ui, ushort address, ushort raw)
        {
            ui.Set("g_startaddress", address);
            ui.Call("ThresholdValueOrReThresholdValueShow", new ushort[] { raw });
            return ui.Text("txTextBox2");
        }

        /// <summary>
        /// Enters value for the register at address and clicks the write button. It returns the raw
        /// word queued for sending, or 0xFFFF when the handler refused the value and did not set
        /// g_sendflag to 2.
        /// </summary>
        private static ushort Write(FormDriver ui, ushort address, string value)
        {
            ui.Set("g_startaddress", address);
            // g_value and g_sendflag are cleared first, so an earlier accepted write cannot be
            // mistaken for this one.
            ui.Set("g_value", (ushort)0);
            ui.Set("g_sendflag", (ushort)0);
            ui.SetText("txTextBox2", value);
            ui.Click("txButton1");
            return ui.Get<ushort>("g_sendflag") == 2 ? ui.Get<ushort>("g_value") : (ushort)0xFFFF;
        }

        [Fact]
        public void ParameterClassesScaleOnReadAndWrite()
        {
            using (FormDriver ui = new FormDriver())
            {
                // The five addresses stand for different parameter classes. 0x7013 shows raw 75 as
                // 25, and 0x7001 divides by ten, so 123 gives 12.3. 0x706D shows (9877 − 10000) /
                // 10 = −12.3. 0x7003 and 0x70D5 show the raw value as it is.
                Assert.Equal("25", Show(ui, 0x7013, 75));
                Assert.Equal("12.3", Show(ui, 0x7001, 123));
                Assert.Equal("-12.3", Show(ui, 0x706D, 9877));
                Assert.Equal("7", Show(ui, 0x7003, 7));
                Assert.Equal("75", Show(ui, 0x70D5, 75));

                // Writes reverse the read scaling. −20 becomes 30 at 0x7013, 3.65 becomes 36 at
                // 0x7001, and −12.5 becomes 9875 at 0x706D. The fraction of 7.9 is dropped at
                // 0x7003.
                Assert.Equal(30, Write(ui, 0x7013, "-20"));
                Assert.Equal(36, Write(ui, 0x7001, "3.65"));
                Assert.Equal(9875, Write(ui, 0x706D, "-12.5"));
                Assert.Equal(7, Write(ui, 0x7003, "7.9"));
                Assert.Equal(230, Write(ui, 0x70D5, "230"));
                // The last two entries are out of range. Each one leaves g_sendflag unset and
                // shows the same message, so exactly two boxes are expected.
                Assert.Equal(0xFFFF, Write(ui, 0x7013, "206"));
                Assert.Equal(0xFFFF, Write(ui, 0x7001, "-1"));
                Assert.True(ui.WaitFor(() => ui.Messages.Count == 2));
                Assert.All(ui.Messages, m => Assert.Equal("参数设置超出范围", m));
            }
        }

        [Fact]
        public void OverviewReadsRelayBitsCurrentOffsetAndFeedbackTemperature()
        {
            using (FormDriver ui = new FormDriver())
            {
                // 39 words reach index 37. The second call below passes only 20 words, enough for
                // the relay word at index 19.
                ushort[] data = new ushort[39];
                data[0] = 2;
                // The current word is offset by 10000 in tenths of an ampere, so 9850 gives (9850
                // − 10000) / 10 = −15.0 A.
                data[2] = 9850;
                // 0x1021 gives relays 1 to 3 ON and 4 and 5 OFF. 0x000C below gives the reverse.
                data[19] = 0x1021;
                // The feedback temperature word is offset by 50, so 75 reads as 25.
                data[37] = 75;
                ui.Call("BMSOverviewShow", data);
                BMSData bms = ui.Get<BMSData>("bMSData");
                Assert.Equal(-15.0f, bms.TotalCurrent, 3);
                Assert.Equal("充电状态", bms.BatteryStatus);
                Assert.Equal(new[] { "ON", "ON", "ON", "OFF", "OFF" }, new[] { bms.Relay1State, bms.Relay2State, bms.Relay3State, bms.Relay4State, bms.Relay5State });
                Assert.Equal(25, bms.feedbackTemperature[0].IValue);

                ushort[] shorter = new ushort[20];
                shorter[19] = 0x000C;
                ui.Call("BMSOverviewShow", shorter);
                Assert.Equal(new[] { "OFF", "OFF", "OFF", "ON", "ON" }, new[] { bms.Relay1State, bms.Relay2State, bms.Relay3State, bms.Relay4State, bms.Relay5State });
                // The short array has no index 37, so the feedback temperature keeps the 25 set by
                // the first call rather than being cleared.
                Assert.Equal(25, bms.feedbackTemperature[0].IValue);
            }
        }

        [Fact]
        public void RealtimeFaultsScaleByCodeAndStopAtTheEndOfList()
        {
            using (FormDriver ui = new FormDriver())
            {
                ushort[] data = new ushort[60];
                // Each record is three words: a code, a second word and a value. The 0xFF00 record
                // ends the list, so the 0x0501 record after it must never reach the grid.
                ushort[][] records = { new ushort[] { 0x0301, 0x0002, 10123 }, new ushort[] { 0x0102, 0x0003, 1234 }, new ushort[] { 0x0900, 0x0001, 75 },
                    new ushort[] { 0x0B03, 0x0001, 123 }, new ushort[] { 0x2801, 0x0501, 99 }, new ushort[] { 0xFF00, 0, 0 }, new ushort[] { 0x0501, 0, 33000 } };
                for (int i = 0; i < records.Length; i++)
                    records[i].CopyTo(data, 3 * i);
                ui.Call("BmsRealtimeFaultShow", data);
                DataGridView grid = ui.Get<DataGridView>("dataGridViewEx2");
                Assert.Equal(5, grid.Rows.Count);
                // The value's scale follows the code. 10123 under 0x0301 gives (10123 − 10000) /
                // 10 = 12.3, and 1234 under 0x0102 gives 12.34. 75 under 0x0900 gives 25, and 99
                // under 0x2801 stays 99.
                Assert.Equal(new[] { "12.3", "12.34", "25", "12.3", "99" }, grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[5].Value));
                Assert.Equal(new object[] { "充电过流", "严重故障", "0", 0, "2" }, grid.Rows[0].Cells.Cast<DataGridViewCell>().Take(5).Select(c => c.Value));
                // Code 0x2801 has no name in the form's table, so its first cell shows 40, the
                // decimal value of its high byte 0x28. The high byte 0x05 of its second word
                // 0x0501 shows up as 5 in cell 3.
                Assert.Equal("40", grid.Rows[4].Cells[0].Value);
                Assert.Equal(5, grid.Rows[4].Cells[3].Value);
            }
        }

        /// <summary>
        /// Builds a reply to the log request: a 5-byte header with address 1 and function 0x14, ten
        /// 12-byte records and 2 trailing bytes. Bytes no record fills stay 0xFF, which is what the
        /// end of the list looks like.
        /// </summary>
        private static byte[] LogFrame(params byte[][] records)
        {
            byte[] frame = Enumerable.Repeat((byte)0xFF, 5 + 120 + 2).ToArray();
            frame[0] = 1;
            frame[1] = 0x14;
            for (int i = 0; i < records.Length; i++)
                records[i].CopyTo(frame, 5 + 12 * i);
            return frame;
        }

        [Fact]
        public void EventRecordsStopAtTheRequestedCountOrTheEndMarker()
        {
            using (FormDriver ui = new FormDriver())
            {
                string file = Path.Combine(ui.Folder, "log.csv");
                ui.Set("LogFilePath", file);
                // Ten records arrive but only two are asked for, so the file must stop after two
                // lines.
                ui.Set("LogFileCount", 2);
                // g_sendflag 6 marks a log transfer in progress. The handler resets it to 0 once
                // the export is done.
                ui.Set("g_sendflag", (ushort)6);
                // Bytes 0 to 5 give the time 2025/12/31-23:59:58. Byte 11 is 100, which the line
                // shows as 50.
                byte[] fault = { 25, 12, 31, 23, 59, 58, 33, 2, 0, 7, 0, 100 };
                byte[] system = { 25, 1, 2, 3, 4, 5, 0x20, 1, 2, 0, 0, 0 };
                ui.Call("FileLogReceive", LogFrame(fault, system, fault, fault, fault, fault, fault, fault, fault, fault));
                // The form writes the CSV in GB2312, so the file is read back with that encoding.
                Assert.Equal(new[] { "2025/12/31-23:59:58,回馈过温,一般故障,0,-,7,50", "2025/1/2-3:4:5,系统事件,-,-,充电机开机唤醒,0,0" }, File.ReadAllLines(file, System.Text.Encoding.GetEncoding("gb2312")));
                Assert.Equal(0, ui.Get<int>("logreceivecount"));
                Assert.Equal((ushort)0, ui.Get<ushort>("g_sendflag"));
                Assert.Equal("导出完成!", ui.Text("label44"));

                File.Delete(file);
                // Ten records are now requested but only two are real. The first 0xFF record is
                // written as a line of dashes, the export ends there, and g_sendflag is still
                // reset.
                ui.Set("LogFileCount", 10);
                ui.Set("g_sendflag", (ushort)6);
                // Event number 11 has no name in the form's table, so the line shows the number
                // itself.
                byte[] unnamedEvent = { 25, 1, 2, 3, 4, 5, 0x20, 1, 11, 0, 0, 0 };
                ui.Call("FileLogReceive", LogFrame(fault, unnamedEvent));
                Assert.Equal(new[] { "2025/12/31-23:59:58,回馈过温,一般故障,0,-,7,50", "2025/1/2-3:4:5,系统事件,-,-,11,0,0", "-,-,-,-,-,-,-" }, File.ReadAllLines(file, System.Text.Encoding.GetEncoding("gb2312")));
                Assert.Equal((ushort)0, ui.Get<ushort>("g_sendflag"));
            }
        }

        [Fact]
        public void ClockCurveExportAndUpgradeInputsAreChecked()
        {
            using (FormDriver ui = new FormDriver())
            {
                string[] boxes = { "txTextBox5", "txTextBox6", "txTextBox7", "txTextBox8", "txTextBox9", "txTextBox10" };
                // Month 13 is refused first. Then the month is fixed but the year is set to 999,
                // which is also refused. Only year 2024 is sent, setting g_sendflag to 3.
                string[] clock = { "2024", "13", "1", "0", "0", "0" };
                for (int i = 0; i < 6; i++)
                    ui.SetText(boxes[i], clock[i]);
                ui.Click("txButton4");
                ui.SetText("txTextBox6", "12");
                ui.SetText("txTextBox5", "999");
                ui.Click("txButton4");
                Assert.Equal((ushort)0, ui.Get<ushort>("g_sendflag"));
                ui.SetText("txTextBox5", "2024");
                ui.Click("txButton4");
                Assert.Equal((ushort)3, ui.Get<ushort>("g_sendflag"));
                ui.Set("g_sendflag", (ushort)0);

                string curve = Path.Combine(ui.Folder, "curve.ini");
                File.WriteAllText(curve, "SOC:1,2,3");
                ui.SetText("txTextBox3", curve);
                ui.Click("txButton8");
                // Neither curve file gets anything sent, and an empty path leaves listBox1 empty.
                // These clicks account for the third to fifth messages below.
                File.WriteAllText(curve, "ABC:" + string.Join(",", Enumerable.Range(0, 100)));
                ui.Click("txButton8");
                Assert.Equal((ushort)0, ui.Get<ushort>("g_sendflag"));
                ui.SetText("txTextBox3", "");
                ui.Click("txButton8");
                Assert.Empty(ui.Get<ListBox>("listBox1").Items);

                // 113 is one past the upgrade range 1 to 112 given in the message.
                ui.SetText("txTextBox4", "113");
                ui.Click("txButton9");
                ui.SetText("txTextBox13", "");
                ui.Click("txButton11");
                // versiontype 77 is the project the upgrade files are checked against. A file
                // naming 81 is refused for the wrong project, and both 77 files get as far as the
                // port check, which fails because no port is open.
                ui.Set("versiontype", "77");
                ui.SetText("txTextBox13", Path.Combine(ui.Folder, "fw.81.S19"));
                ui.Click("txButton11");
                ui.SetText("txTextBox13", Path.Combine(ui.Folder, "fw.77.S19"));
                ui.Click("txButton11");
                ui.SetText("txTextBox13", Path.Combine(ui.Folder, "v1.2", "fw.77.S19"));
                ui.Click("txButton11");
                Assert.True(ui.WaitFor(() => ui.Messages.Count == 9));
                Assert.Equal(new[] { "参数设置超出范围", "参数设置超出范围", "Index was outside the bounds of the array.", "文件不存在", "参数设置范围为 1-112",
                    "文件不存在", "文件项目不对，请确认升级文件！", "请打开串口", "请打开串口" }, ui.Messages);
                // The upgrade button must come back enabled after every refused attempt.
                Assert.True(ui.Get<Control>("txButton11").Enabled);
            }
        }

        [Fact]
        public void StartCommunicationNeedsAnOpenPortAndAByteAddress()
        {
            using (BmsStandIn bms = new BmsStandIn())
            using (FormDriver ui = new FormDriver())
            {
                ui.Click("txButtonStartCommunication");
                ui.SetText("tcBoxComName", bms.Path);
                ui.Click("tButtonOpenCom");
                ui.SetText("txTextBoxAddress", "300");
                ui.Click("txButtonStartCommunication");
                Assert.True(ui.WaitFor(() => ui.Messages.Count == 2));
                Assert.Equal(new[] { "串口未打开，请先打开串口！", "BMS地址设置不正确，请重新设置BMS地址！" }, ui.Messages);
                Assert.False(ui.Get<bool>("StartCommunicationSign"));
            }
        }

        [Fact]
        public void TextsFollowTheUiCulture()
        {
            // The UI culture must be set before the form is built, which FormDriver's constructor
            // does. en-US texts come from the English resources, and zh-CN texts come back in
            // Chinese.
            using (FormDriver ui = new FormDriver("en-US"))
            {
                Assert.Equal("Open port", ui.Text("tButtonOpenCom"));
                Assert.Equal("Real-time data", ui.Text("tabPage1"));
                Assert.Equal("Threshold parameters", ui.Get<TreeView>("treeView1").Nodes[0].Text);
                Assert.Equal("0x7001：", ui.Get<TreeView>("treeView1").Nodes[0].Nodes[0].Text);
                Assert.Equal("Voltage(V)", ui.Get<DataGridView>("dataGridViewBatt").Columns[2].HeaderText);
                Assert.Equal("Port closed: ", ui.Get<ToolStripStatusLabel>("toolStripStatusLabelport").Text);
                // tranlate_str hands back, unchanged, a string it has no translation for.
                Assert.Equal("不在表里", ui.Call("tranlate_str", "不在表里"));
                ui.Click("txButtonStartCommunication");
                Assert.True(ui.WaitFor(() => ui.Messages.Count == 1));
                Assert.Equal("The serial port is not open, please open it first!", ui.Messages[0]);
            }
            using (FormDriver ui = new FormDriver("zh-CN"))
            {
                Assert.Equal("打开串口", ui.Text("tButtonOpenCom"));
                Assert.Equal("阈值参数", ui.Get<TreeView>("treeView1").Nodes[0].Text);
                Assert.Equal("串口未打开：", ui.Get<ToolStripStatusLabel>("toolStripStatusLabelport").Text);
            }
        }
    }
}
