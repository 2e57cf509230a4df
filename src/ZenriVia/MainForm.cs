/*
 * Reads battery management data over a serial port and shows it in a tabbed window. It fills the
 * port settings from the machine and from a saved configuration, then creates a serial-port helper
 * and subscribes to its events. Register arrays from the device are decoded by BMSOverviewShow
 * into the shared bMSData object and passed through Invoke to SetBMSOverviewControl, which fills
 * the overview boxes and writes one historical CSV row. BMSVersionShow sets versiontype, which
 * both BMSUpdateGraphicalInterface and SetBMSOverviewControl read to pick relay labels and fields.
 * VoltageCount is read from a text box during the overview update and then reused by
 * SetBatteryVoltageControl, so the voltage grid stays empty until an overview has been shown. The
 * decode and display methods swallow their exceptions, so a bad frame can leave earlier values on
 * screen.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Ports;
using System.Management;
using System.Threading.Tasks;
using System.Windows.Forms;

using DataGridViewEx.DataGridViewExs;
using TX.Framework.WindowUI.Forms;
using System.Threading;

namespace ZenriVia
{
    public partial class MainForm : TX.Framework.WindowUI.Forms.MainForm
    {
        /// <summary>
        /// Created once by SerialPortInit with fixed COM1, 9600 baud, 8 data bits, no parity and
        /// one stop bit. The constructor calls SerialPortInit before SetReceiveTime, because that
        /// call needs this instance to exist.
        /// </summary>
        private SerialPortHelper.SerialPortUtil serialPort;
        /// <summary>
        /// The constructor appends Substring(11, 5) of this text to the title. That is the five
        /// digits after "$Revision: ", so the text must keep this exact layout and stay at least 16
        /// characters long.
        /// </summary>
        private string g_ver= "$Revision: 24209 $";
        private int SerialPortTX = 0;
        private int SerialPortRX = 0;
        /// <summary>
        /// Reset to 0 by BMSOverviewShow after a frame, including one whose decoding threw. It is
        /// not reset when the data array is null or empty.
        /// </summary>
        private int g_receive_flag=0;
        /// <summary>
        /// A single shared record that BMSOverviewShow overwrites on each frame.
        /// SetBMSOverviewControl and SetBatteryVoltageControl read it, and the overview reads the
        /// voltage and temperature arrays from this field directly rather than from its parameter.
        /// </summary>
        private BMSData bMSData = new BMSData();
        /// <summary>
        /// Relative path given to SerialPortConfiguration.LoadConfiguration, so it resolves against
        /// the process working directory.
        /// </summary>
        private string ConfigurationFile = "Configuration.json";
        private BMSProtocol protocol = new BMSProtocol(1);
        /// <summary>
        /// Created by the constructor. CreateDirectory also creates any missing parent folders,
        /// such as ./Data.
        /// </summary>
        private string HistoricalDataDir = "./Data/BmsInfo/";
        private string HistoricalVolDir = "./Data/Voltage/";
        private string HistoricalTempDir = "./Data/Temp/";
        private DateTime DateTimeStart= new DateTime();
        /// <summary>
        /// Decimal text of the low byte of the first version register, set by BMSVersionShow. The
        /// initial single space matches none of the version strings compared against, so the
        /// default labels and relay columns apply until a version arrives.
        /// </summary>
        private string versiontype = " " ;
        private int FaultWriteFinishFlag = 0;
        private int fault_update_count=0;

        private bool SerialPortIsOpen = false;
        private bool StartCommunicationSign = false;
        private System.Threading.AutoResetEvent autoResetEvent = new System.Threading.AutoResetEvent(false);
        CancellationTokenSource WriteProtocolTaskMethodCTS;
        Task WriteProtocolTaskMethodTask;
        private int count = 1; 
        private int logreceivecount = 0;
        private int logsendcount = 0;

        private int s_num = 3;
        private ushort g_startaddress;
        private ushort g_value;
        private ushort g_sendflag = 0;
        private ushort[] time = new ushort[6];
        private ushort[] CurveValue = new ushort[100];
        /// <summary>
        /// Cell-voltage count parsed from txTextBox11 on each overview update.
        /// SetBatteryVoltageControl loops over it, so it stays 0 and that grid gets no rows until
        /// an overview has been shown.
        /// </summary>
        private ushort VoltageCount;
        /// <summary>
        /// Parsed from txTextBox12 on each overview update. It sets how many temperatures
        /// SetBMSOverviewControl appends to the CSV row.
        /// </summary>
        private ushort TemperatureCount;
        string LogFilePath;
        int LogFileCount = 0;
        private ushort timer3flag = 0;
        private ushort m_update_step = 0;
        private ushort g_upgrade_reset_flag = 0;
        private ushort g_recount = 0;
        private string ReSendstr = null;
        StreamReader reader;
        string sendstr;
        private ushort timeout = 0;
        List<List<string>> cache = new List<List<string>>();
        bool showMsg = false;

        List<List<string>> cacheVoltage = new List<List<string>>();
        bool showMsgVoltage = false;

        List<List<string>> cacheTemp = new List<List<string>>();
        bool showMsgTemp = false;

        private string language_state;

        private System.ComponentModel.IContainer components = null;
        private TX.Framework.WindowUI.Controls.TXStatusStrip txStatusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelport;
        private TX.Framework.WindowUI.Controls.TXTabControl txTabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private TX.Framework.WindowUI.Controls.Panel panel2;
        private System.Windows.Forms.TabPage tabPage5;
        private TX.Framework.WindowUI.Controls.TXButton tButtonOpenCom;
        private TX.Framework.WindowUI.Controls.TXButton tButtonRefreshCom;
        private TX.Framework.WindowUI.Controls.TXComboBox tcBoxComParity;
        private System.Windows.Forms.Label label5;
        private TX.Framework.WindowUI.Controls.TXComboBox tcBoxStopBits;
        private System.Windows.Forms.Label label4;
        private TX.Framework.WindowUI.Controls.TXComboBox tcBoxComDataBits;
        private System.Windows.Forms.Label label3;
        private TX.Framework.WindowUI.Controls.TXComboBox tcBoxComBaudRate;
        private System.Windows.Forms.Label label2;
        private TX.Framework.WindowUI.Controls.TXComboBox tcBoxComName;
        private System.Windows.Forms.Label label1;
        private TX.Framework.WindowUI.Controls.TXPanel txPanel1;
        private TX.Framework.WindowUI.Controls.TXRadioButton tRadioComOpenStatus;
        private TX.Framework.WindowUI.Controls.TXTableLayoutPanel txTableLayoutPanel1;
        private TX.Framework.WindowUI.Controls.TXTableLayoutPanel txTableLayoutPanel3;
        private TX.Framework.WindowUI.Controls.TXTableLayoutPanel txTableLayoutPanel4;
        private TX.Framework.WindowUI.Controls.TXPanel txPanel2;
        private TX.Framework.WindowUI.Controls.TXPanel txPanel3;
        private TX.Framework.WindowUI.Controls.TXTextBox txTextBoxAddress;
        private System.Windows.Forms.Label label6;
        private TX.Framework.WindowUI.Controls.TXButton txButtonStartCommunication;
        private TX.Framework.WindowUI.Controls.TXPanel txPanel4;
        private TX.Framework.WindowUI.Controls.TXTextBox txTextBoxVersion;
        private System.Windows.Forms.Label label7;
        private TX.Framework.WindowUI.Controls.TXTableLayoutPanel txTableLayoutPanel2;
        private TX.Framework.WindowUI.Controls.TXTableLayoutPanel txTableLayoutPanel5;
        private TX.Framework.WindowUI.Controls.TXGroupBox txGroupBox2;
        private TX.Framework.WindowUI.Controls.TXGroupBox txGroupBox1;
        private DataGridViewEx.DataGridViewExs.DataGridViewEx dataGridViewBatt;
        private TX.Framework.WindowUI.Controls.TXTableLayoutPanel txTableLayoutPanel6;
        private TX.Framework.WindowUI.Controls.TXGroupBox txGroupBox8;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Panel panel7;
        private TX.Framework.WindowUI.Controls.TXTextBox txTextBoxTotalCurrent;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.Panel panel6;
        private TX.Framework.WindowUI.Controls.TXTextBox txTextBoxMaxDischargingCurrent;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.Panel panel5;
        private TX.Framework.WindowUI.Controls.TXTextBox txTextBoxCSCQty;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.Panel panel4;
        private TX.Framework.WindowUI.Controls.TXTextBox txTextBoxAlarmNumber;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.Panel panel3;
        private TX.Framework.WindowUI.Controls.TXTextBox txTextBoxBatteryStatus;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.Panel panel14;
        private TX.Framework.WindowUI.Controls.TXTextBox txTextBoxRelay2State;
        private System.Windows.Forms.Panel panel13;
        private TX.Framework.WindowUI.Controls.TXTextBox txTextBoxMaxChargingCurrent;
        private System.Windows.Forms.Label label29;
        private System.Windows.Forms.Panel panel12;
        private TX.Framework.WindowUI.Controls.TXTextBox txTextBoxTotalVoltage;
        private System.Windows.Forms.Label label28;
        private System.Windows.Forms.Panel panel11;
        private TX.Framework.WindowUI.Controls.TXTextBox txTextBoxAlarmLevel;
        private System.Windows.Forms.Label label27;
        private System.Windows.Forms.Panel panel10;
        private TX.Framework.WindowUI.Controls.TXTextBox txTextBoxRelay1State;
        private System.Windows.Forms.Label label26;
        private System.Windows.Forms.Panel panel9;
        private TX.Framework.WindowUI.Controls.TXTextBox txTextBoxChargingVoltage;
        private System.Windows.Forms.Label label25;
        private System.Windows.Forms.Panel panel8;
        private TX.Framework.WindowUI.Controls.TXTextBox txTextBoxSOC;
        private System.Windows.Forms.Label label24;
        private TX.Framework.WindowUI.Controls.TXTextBox txTextBoxMinBattVolValue;
        private System.Windows.Forms.Label label34;
        private TX.Framework.WindowUI.Controls.TXTextBox txTextBoxMinBattVolNO;
        private System.Windows.Forms.Label label33;
        private TX.Framework.WindowUI.Controls.TXTextBox txTextBoxMinBattVolCSC;
        private System.Windows.Forms.Label label32;
        private TX.Framework.WindowUI.Controls.TXGroupBox txGroupBox5;
        private TX.Framework.WindowUI.Controls.TXTextBox txTextBoxMaxBattVolValue;
        private System.Windows.Forms.Label label31;
        private TX.Framework.WindowUI.Controls.TXTextBox txTextBoxMaxBattVolNO;
        private System.Windows.Forms.Label label35;
        private TX.Framework.WindowUI.Controls.TXTextBox txTextBoxMaxBattVolCSC;
        private System.Windows.Forms.Label label36;
        private TX.Framework.WindowUI.Controls.TXGroupBox txGroupBox6;
        private TX.Framework.WindowUI.Controls.TXTextBox txTextBoxMinBattTempValue;
        private System.Windows.Forms.Label label37;
        private TX.Framework.WindowUI.Controls.TXTextBox txTextBoxMinBattTempNO;
        private System.Windows.Forms.Label label38;
        private TX.Framework.WindowUI.Controls.TXTextBox txTextBoxMinBattTempCSC;
        private System.Windows.Forms.Label label39;
        private TX.Framework.WindowUI.Controls.TXGroupBox txGroupBox7;
        private TX.Framework.WindowUI.Controls.TXTextBox txTextBoxMaxBattTempValue;
        private System.Windows.Forms.Label label40;
        private TX.Framework.WindowUI.Controls.TXTextBox txTextBoxMaxBattTempNO;
        private System.Windows.Forms.Label label41;
        private TX.Framework.WindowUI.Controls.TXTextBox txTextBoxMaxBattTempCSC;
        private System.Windows.Forms.Label label42;
        private TX.Framework.WindowUI.Controls.TXGroupBox txGroupBox3;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private DataGridViewEx.DataGridViewExs.DataGridViewEx dataGridViewExBattTemp;
        private System.Windows.Forms.TextBox txTextBoxLog;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelTX;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel3;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelRX;
        private DataGridViewEx.DataGridViewExs.DataGridViewEx dataGridViewEx2;
        private System.Windows.Forms.TabPage tabPage3;
        private TX.Framework.WindowUI.Controls.TXGroupBox txGroupBox9;
        private System.Windows.Forms.TreeView treeView1;
        private TX.Framework.WindowUI.Controls.TXTextBox txTextBox1;
        private TX.Framework.WindowUI.Controls.TXTextBox txTextBox2;
        private TX.Framework.WindowUI.Controls.TXGroupBox txGroupBox4;
        private TX.Framework.WindowUI.Controls.TXButton txButton2;
        private TX.Framework.WindowUI.Controls.TXButton txButton1;
        private System.Windows.Forms.ListBox listBox1;
        private TX.Framework.WindowUI.Controls.TXButton txButton3;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label8;
        private TX.Framework.WindowUI.Controls.TXGroupBox txGroupBox10;
        private TX.Framework.WindowUI.Controls.TXButton txButton5;
        private TX.Framework.WindowUI.Controls.TXButton txButton4;
        private TX.Framework.WindowUI.Controls.TXTextBox txTextBox10;
        private System.Windows.Forms.Label label15;
        private TX.Framework.WindowUI.Controls.TXTextBox txTextBox9;
        private System.Windows.Forms.Label label14;
        private TX.Framework.WindowUI.Controls.TXTextBox txTextBox8;
        private System.Windows.Forms.Label label13;
        private TX.Framework.WindowUI.Controls.TXTextBox txTextBox7;
        private System.Windows.Forms.Label label12;
        private TX.Framework.WindowUI.Controls.TXTextBox txTextBox6;
        private System.Windows.Forms.Label label11;
        private TX.Framework.WindowUI.Controls.TXTextBox txTextBox5;
        private System.Windows.Forms.Label label10;
        private TX.Framework.WindowUI.Controls.TXButton txButton6;
        private TX.Framework.WindowUI.Controls.TXTextBox txTextBox12;
        private TX.Framework.WindowUI.Controls.TXTextBox txTextBox11;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn4;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn5;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column3;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column4;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn9;
        private TX.Framework.WindowUI.Controls.TXGroupBox txGroupBox11;
        private TX.Framework.WindowUI.Controls.TXButton txButton8;
        private System.Windows.Forms.Label label18;
        private TX.Framework.WindowUI.Controls.TXButton txButton7;
        private TX.Framework.WindowUI.Controls.TXTextBox txTextBox3;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private TX.Framework.WindowUI.Controls.TXGroupBox txGroupBox12;
        private TX.Framework.WindowUI.Controls.TXButton txButton9;
        private TX.Framework.WindowUI.Controls.TXTextBox txTextBox4;
        private System.Windows.Forms.Label label43;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Label label44;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelTime;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel4;
        private System.Windows.Forms.Timer timer1;
        private TX.Framework.WindowUI.Controls.TXGroupBox txGroupBox13;
        private TX.Framework.WindowUI.Controls.TXButton txButton11;
        private System.Windows.Forms.Label label46;
        private System.Windows.Forms.ProgressBar progressBar2;
        private TX.Framework.WindowUI.Controls.TXButton txButton10;
        private System.Windows.Forms.Label label45;
        private TX.Framework.WindowUI.Controls.TXTextBox txTextBox13;
        private System.Windows.Forms.Timer timer2;
        private System.Windows.Forms.OpenFileDialog openFileDialog2;
        private System.Windows.Forms.RadioButton radioButton2;
        /// <summary>
        /// When checked, the overview uses the version-dependent layout and relay mapping. When
        /// unchecked, treeView2 is shown and the relay text box shows Relay2State instead of
        /// Relay3State.
        /// </summary>
        private System.Windows.Forms.RadioButton radioButton1;
        private System.Windows.Forms.Label label30;
        private System.Windows.Forms.TreeView treeView2;
        private TX.Framework.WindowUI.Controls.TXButton txButton12;
        private System.Windows.Forms.Timer timer3;
        private TX.Framework.WindowUI.Controls.TXComboBox tcReceiveTime;
        private System.Windows.Forms.Label ReceiveTime;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn6;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn7;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn8;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column5;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column6;
        private System.Windows.Forms.TreeView treeView3;


        public MainForm()
        {
            InitializeComponent();
            // The port combo boxes are filled first. SerialPortInit then creates the helper with
            // its own fixed defaults, regardless of what the boxes show.
            UpdatePortNameToControl();
            SerialPortInit();
            serialPort.SetReceiveTime(45);
            if (!File.Exists(HistoricalDataDir))
            {
                System.IO.Directory.CreateDirectory(HistoricalDataDir);
            }
            // Right alignment places both labels at the far end of the status strip.
            toolStripStatusLabel4.Alignment = ToolStripItemAlignment.Right;
            toolStripStatusLabelTime.Alignment=ToolStripItemAlignment.Right;
            DateTimeStart = System.DateTime.Now;
            timer1.Enabled = true;
            this.Text = "XB BMS Tool V0.2049.";
            // With the current g_ver, Substring(11, 5) yields "24209", which follows the fixed
            // version text in the title.
            this.Text = this.Text + g_ver.Substring(11, 5);
            // Language setup runs last, after InitializeComponent has created the controls and the
            // title has been set.
            this.set_lanaguage();
            this.tranlate();

        }

        private void HistoricalData()
        {
        }

        /// <summary>
        /// Refreshes the port list. If the saved configuration names a port that is present now, it
        /// selects that port and restores each non-empty saved setting; if the saved port is
        /// absent, its settings are ignored and the first port stays selected.
        /// </summary>
        private void UpdatePortNameToControl()
        {
            //改变控件中的值

            string[] ports = SerialPortHelper.SerialPortHardwareInfo.GetSerialPortNames();
            // With no ports found, the previous items and selection are left as they were.
            if (ports != null && ports.Length > 0)
            {
                this.tcBoxComName.Items.Clear();
                this.tcBoxComName.Items.AddRange(ports);
                this.tcBoxComName.SelectedIndex = 0;
            }

            // Everything below is best effort. A missing or unreadable configuration ends in the
            // empty catch, and so does a null port list, because the foreach then throws; in each
            // case the current selections stay.
            try
            {
                var record = SerialPortConfiguration.LoadConfiguration(ConfigurationFile);
                if (record == null)
                {
                    return;
                }

                if (string.IsNullOrEmpty(record.PortName))
                {
                    return;
                }

                // port.Equals is an exact, case-sensitive match, so "com3" in the file would not
                // select "COM3".
                foreach (var port in ports)
                {
                    if (port.Equals(record.PortName))
                    {
                        // Each setting is overwritten only when the file supplies a value, so
                        // missing fields keep what the combo boxes already show.
                        this.tcBoxComName.Text = record.PortName;
                        if (!string.IsNullOrEmpty(record.BaudRate)) this.tcBoxComBaudRate.Text = record.BaudRate;
                        if (!string.IsNullOrEmpty(record.Databits)) this.tcBoxComDataBits.Text = record.Databits;
                        if (!string.IsNullOrEmpty(record.StopBits)) this.tcBoxStopBits.Text = record.StopBits;
                        if (!string.IsNullOrEmpty(record.Parity)) this.tcBoxComParity.Text = record.Parity;
                    }
                }
            }
            catch
            {
                // do nothing
            }
        }

        private void tButtonRefreshCom_Click(object sender, EventArgs e)
        {
            UpdatePortNameToControl();
            // Opening the drop-down shows the refreshed list at once.
            this.tcBoxComName.DroppedDown = true;
        }

        /// <summary>
        /// Called once from the constructor. It builds the helper with fixed defaults and attaches
        /// the opened, closed, exception and data-received handlers.
        /// </summary>
        private void SerialPortInit()
        {
            serialPort = new SerialPortHelper.SerialPortUtil("COM1", SerialPortHelper.SerialPortBaudRates.BaudRate_9600, Parity.None, SerialPortHelper.SerialPortDatabits.EightBits, StopBits.One);

            serialPort.Opened += SerialPort_Opened;
            serialPort.Closed += SerialPort_Closed;
            serialPort.ExceptionOccurred += SerialPort_ExceptionOccurred;
            serialPort.DataReceived += SerialPort_DataReceived;
        }

        /// <summary>
        /// Switches the settings panel between its two states. Closed enables every port setting,
        /// the refresh button and the receive-time box, while open disables them; the button
        /// caption passes through tranlate_str, so it follows the active language.
        /// </summary>
        private void SetSerialPortStatus(bool open)
        {
            if (!open)
            {
                this.tButtonOpenCom.Text = tranlate_str("打开串口");
                this.tcBoxComName.Enabled = true;
                this.tcBoxComBaudRate.Enabled = true;
                this.tcBoxComDataBits.Enabled = true;
                this.tcBoxComParity.Enabled = true;
                this.tcBoxStopBits.Enabled = true;
                this.tButtonRefreshCom.Enabled = true;
                this.tcReceiveTime.Enabled = true;
                this.tRadioComOpenStatus.Checked = false;
                // Only the status bar text is reset to "0" on close. The SerialPortTX and
                // SerialPortRX fields are not touched here.
                toolStripStatusLabelTX.Text = "0";
                toolStripStatusLabelRX.Text = "0";
            }
            else
            {
                this.tButtonOpenCom.Text = tranlate_str("关闭串口");
                this.tcBoxComName.Enabled = false;
                this.tcBoxComBaudRate.Enabled = false;
                this.tcBoxComDataBits.Enabled = false;
                this.tButtonRefreshCom.Enabled = false;
                this.tcBoxComParity.Enabled = false;
                this.tcBoxStopBits.Enabled = false;
                this.tcReceiveTime.Enabled = false;
                this.tRadioComOpenStatus.Checked = true;
            }
        }

        /// <summary>
        /// Appends one line: a timestamp, then head and the byte count padded to two digits in
        /// brackets, then the hex dump. For example, 8 bytes with head "TX" print "[TX, 08]" and
        /// 120 bytes print "[TX, 120]". It writes to txTextBoxLog directly, so call it on the UI
        /// thread.
        /// </summary>
        private void PrintLog(string head, byte[] byteArray)
        {
            string hex = SerialPortHelper.SerialPortUtil.ByteToHex(byteArray);

            string str = string.Format("{0} , [{1}, {2:D2}] ：{3}", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), head, byteArray.Length, hex);
            str += Environment.NewLine;
            txTextBoxLog.AppendText(str);
        }

        /// <summary>
        /// Runs on the UI thread through BMSOverviewShow's Invoke. It fills the overview boxes,
        /// then builds one CSV row and passes it to HisCSVFileWriter. Any exception stops the
        /// method before the row is written, for example non-numeric text in txTextBox11 or
        /// txTextBox12, or a count larger than the data arrays.
        /// </summary>
        private void SetBMSOverviewControl(BMSData bms)
        {
            try
            {
                txTextBoxBatteryStatus.Text = bms.BatteryStatus;
                txTextBoxTotalVoltage.Text = string.Format("{0:F1}", bms.TotalVoltage);
                txTextBoxTotalCurrent.Text = string.Format("{0:F1}", bms.TotalCurrent);
                txTextBoxSOC.Text = string.Format("{0}", bms.SOC);
                txTextBoxChargingVoltage.Text = string.Format("{0:F1}", bms.ChargingVoltage);

                txTextBoxAlarmLevel.Text = bms.AlarmLevel;
                txTextBoxAlarmNumber.Text = string.Format("{0}", bms.AlarmNumber);
                txTextBoxCSCQty.Text = string.Format("{0}", bms.CSCQty);
                // The relay text box shows Relay3State with radioButton1 and Relay2State
                // otherwise. For version "81" the block below overwrites it again with
                // Relay5State.
                if (radioButton1.Checked)
                {
                    txTextBoxRelay2State.Text = bms.Relay3State;

                }
                else
                {
                    txTextBoxRelay2State.Text = bms.Relay2State;
                }
                // Applies only with radioButton1. Versions "81" and "77" reuse the two
                // current-limit boxes for relay states, matching the labels
                // BMSUpdateGraphicalInterface sets; any other version writes the current limits
                // there with one decimal.
                if (radioButton1.Checked)
                {
                    if (versiontype == "81")
                    {
                        txTextBoxRelay2State.Text = bms.Relay5State;
                        txTextBoxMaxDischargingCurrent.Text = bms.Relay4State;
                    }
                    else if(versiontype == "77")
                    {
                        txTextBoxMaxChargingCurrent.Text = bms.Relay4State;
                        txTextBoxMaxDischargingCurrent.Text = bms.Relay2State;
                    }
                   else
                    {
                        txTextBoxMaxChargingCurrent.Text = string.Format("{0:F1}", bms.MaxChargingCurrent);
                        txTextBoxMaxDischargingCurrent.Text = string.Format("{0:F1}", bms.MaxDischargingCurrent);
                    }
                }
                
                txTextBoxRelay1State.Text = bms.Relay1State;
                

                

                // Row columns in order: time, status, total voltage, total current, SOC, charging
                // voltage, two current columns, alarm number, CSC count, relay summary and a blank
                // column. Then come VoltageCount cell voltages and TemperatureCount temperatures,
                // so the row length follows the two text boxes.
                List<string> list = new List<string>();
                list.Add("'" + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                list.Add(bms.BatteryStatus);
                list.Add(string.Format("{0:F1}", bms.TotalVoltage));
                list.Add(string.Format("{0:F1}", bms.TotalCurrent));
                list.Add(string.Format("{0}", bms.SOC));
                list.Add(string.Format("{0:F1}", bms.ChargingVoltage));

                // With radioButton1 the numeric limits are logged, even for "81" and "77", whose
                // boxes show relay states. Otherwise the row copies whatever text the two boxes
                // hold, and this method leaves them unchanged in that mode.
                if (radioButton1.Checked)
                {
                        list.Add(string.Format("{0:F1}", bms.MaxChargingCurrent));
                        list.Add(string.Format("{0:F1}", bms.MaxDischargingCurrent));
                  
                }
                else
                {
                    list.Add(txTextBoxMaxChargingCurrent.Text);
                    list.Add(txTextBoxMaxDischargingCurrent.Text);
                }
               
                list.Add(string.Format("{0}", bms.AlarmNumber));
                list.Add(string.Format("{0}", bms.CSCQty));

                
                // The summary starts with the main relay and adds one "label state," pair for each
                // relay the version has. For "77" it holds main, heating and feedback; for "81" it
                // holds main, precharge and charge; for " " it holds only main.
                string tranbuf = tranlate_str("主")+" " + bms.Relay1State + ",";
                
                if ((versiontype == "42") || (versiontype == "44") || (versiontype == "51") || (versiontype == "52") || (versiontype == "58")
                     || (versiontype == "59") || (versiontype == "77"))
                {
                    tranbuf = tranbuf + tranlate_str("加热") + " " + bms.Relay2State + ",";
                }

                if ((versiontype == "43") || (versiontype == "45") || (versiontype == "70") || (versiontype == "77"))
                {
                    tranbuf = tranbuf + tranlate_str("回馈") + " " + bms.Relay3State + ",";
                }
                if(versiontype == "81")
                {
                    tranbuf = tranbuf + tranlate_str("预充") + " " + bms.Relay4State + ",";
                 
                    tranbuf = tranbuf + tranlate_str("充电") + " " + bms.Relay5State+",";

                }
                list.Add(tranbuf);
                if (radioButton1.Checked)
                {
                    list.Add(" ");
                }
                else
                {
                    list.Add(" ");
                }
                // Convert.ToUInt16 throws on empty, non-numeric or out-of-range text (above
                // 65535), and the row is then never written. The parsed value is kept in the field
                // for SetBatteryVoltageControl.
                VoltageCount = Convert.ToUInt16(txTextBox11.Text);
                for (int i = 0; i < VoltageCount; i++)
                {
                    // Reads bMSData rather than bms. An index past the array length throws and
                    // drops the whole row.
                    list.Add(string.Format("{0:F3}", bMSData.BatteryVoltage[i].FValue));
                }
                TemperatureCount = Convert.ToUInt16(txTextBox12.Text);
                for (int i=0;i< TemperatureCount; i++)
                {
                    list.Add(bMSData.BatteryTemperature[i].IValue.ToString());
                }
                HisCSVFileWriter(list);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Shows the version as high byte, low byte, then data[1]. For example, data[0] = 0x0251
        /// and data[1] = 7 give "2.81.7". The low byte, as a decimal string ("81" here), becomes
        /// versiontype, which picks relay labels and layout everywhere else. Needs two registers. A
        /// one-element array throws inside Invoke, and the empty catch swallows it.
        /// </summary>
        private void BMSVersionShow(ushort[] data)
        {
            try
            {
                // Null or empty input returns without touching versiontype or the layout.
                if (data == null || data.Length == 0)
                {
                    return;
                }
                // Invoke runs the lambda on the UI thread and blocks the calling thread until it
                // has finished, so versiontype and the layout are updated before BMSVersionShow
                // returns.
                base.Invoke(new Action(() =>
                {
                    this.txTextBoxVersion.Text = string.Format("{0}.{1}.{2}", (data[0] >> 8) & 0xFF, data[0] & 0xFF, data[1]);

                    versiontype = (data[0] & 0xFF).ToString();
                    // This must run after versiontype is set, because the layout depends on it.
                    BMSUpdateGraphicalInterface();

                }));
            }
            catch
            {
            }
        }

        /// <summary>
        /// Chooses which tree and which optional fields are visible for the current radio button
        /// and versiontype. On versions 81 and 77 the two current-limit boxes are relabelled as
        /// relay-state boxes. SetBMSOverviewControl fills them to match these labels.
        /// </summary>
        private void BMSUpdateGraphicalInterface()
        {
            // The radioButton1 mode starts from treeView1 and adjusts by version. The other mode
            // only switches to treeView2 and leaves the labels and boxes as the last radioButton1
            // pass set them.
            if (radioButton1.Checked)
            {
                treeView1.Show();
                treeView2.Hide();
                treeView3.Hide();
                if (versiontype == "81")
                {
                    // For version "81", treeView3 replaces treeView1. The discharge-current label
                    // and box show the precharge relay, and the charge-current pair is hidden.
                    label30.Text = tranlate_str("充电继电器状态:");
                    label22.Text = tranlate_str("预充继电器状态:");
                    label22.Show();
                    txTextBoxMaxDischargingCurrent.Show();
                    label29.Hide();
                    txTextBoxMaxChargingCurrent.Hide();
                    treeView1.Hide();
                    treeView2.Hide();
                    treeView3.Show();
                }
                else if(versiontype == "77")
                {
                    // Version "77" shows both pairs, relabelled as precharge and heating relay
                    // states to match the Relay4State and Relay2State values SetBMSOverviewControl
                    // writes.
                    label29.Text = tranlate_str("预充继电器状态：");
                    label22.Text = tranlate_str("加热继电器状态：");
                    label29.Show();
                    label22.Show();
                    txTextBoxMaxChargingCurrent.Show();
                    txTextBoxMaxDischargingCurrent.Show();



                }
                else
                {
                    // Any other version restores the current-limit captions but hides both pairs.
                    // SetBMSOverviewControl still writes the limits into the hidden boxes.
                    label29.Text = tranlate_str("最大充电电流(A)：");
                    label22.Text = tranlate_str("最大放电电流(A)：");
                    label29.Hide();
                    label22.Hide();
                    txTextBoxMaxChargingCurrent.Hide();
                    txTextBoxMaxDischargingCurrent.Hide();
                }
            }
            else
            {
                treeView1.Hide();
                treeView2.Show();
                treeView3.Hide();
            }
        }
        /// <summary>
        /// Decodes one overview register block into bMSData, then has the UI thread show and log
        /// it. It needs at least 20 registers, up to data[19]; a shorter array throws, the catch
        /// swallows it, and nothing is shown.
        /// </summary>
        private void BMSOverviewShow(ushort[] data)
        {
            try
            {
                
                if (data == null || data.Length == 0)
                {
                    return;
                }
                bMSData.BatteryStatus = BMSData.BatteryStatusIndex[data[0]];
                // Scale 0.1: register value 5123 gives 512.3.
                bMSData.TotalVoltage = data[1] * 0.1f;
                // Offset by 1000 after scaling, so raw values below 10000 read as negative
                // current: 10250 gives 25.0 and 9800 gives -20.0.
                bMSData.TotalCurrent = data[2] * 0.1f - 1000f;
                bMSData.SOC = data[3];
                // data[4] is not read. The charging voltage and both current limits use the same
                // 0.1 scale.
                bMSData.ChargingVoltage = data[5] * 0.1f;
                bMSData.MaxChargingCurrent = data[6] * 0.1f;
                bMSData.MaxDischargingCurrent = data[7] * 0.1f;
                // Registers 8 to 15 are not read. data[16] is looked up as the alarm level, and
                // data[17] is taken as the alarm count.
                bMSData.AlarmLevel = BMSData.BatteryAlarmLevelIndex[data[16]];
                bMSData.AlarmNumber = data[17];
                // CSCQty is set to 0 on every frame rather than read from a register.
                bMSData.CSCQty = 0;
                // Each relay state is one bit of data[19]: bits 0, 5, 12, 2 and 3 give relays 1 to
                // 5. For 0x1021, bits 0, 5 and 12 are set, so relays 1 to 3 take
                // RelayStateIndex[1] and relays 4 and 5 take RelayStateIndex[0].
                bMSData.Relay1State = BMSData.RelayStateIndex[data[19] & 0x01];
                bMSData.Relay2State = BMSData.RelayStateIndex[(data[19] >> 5) & 0x01];
                bMSData.Relay3State = BMSData.RelayStateIndex[(data[19] >> 12) & 0x01];
                bMSData.Relay4State = BMSData.RelayStateIndex[(data[19] >> 2) & 0x01];
                bMSData.Relay5State = BMSData.RelayStateIndex[(data[19] >> 3) & 0x01];
                
                // Only blocks of 38 or more registers carry data[37], which is stored with an
                // offset of 50: 75 gives 25. Shorter blocks leave feedbackTemperature as it was.
                if (data.Length > 37)
                {
                    bMSData.feedbackTemperature = new BatteryData[1];
                    bMSData.feedbackTemperature[0] = new BatteryData();
                    bMSData.feedbackTemperature[0].IValue = data[37] - 50;
                    
                }
                    

                // Invoke waits for SetBMSOverviewControl to finish on the UI thread before this
                // method continues.
                base.Invoke(new Action(() =>
                {
                    SetBMSOverviewControl(bMSData);
                }));
            }
            catch
            {
            }
            // Reached after success or after a swallowed exception, but not after the early return
            // for null or empty data.
            g_receive_flag = 0;
        }

        /// <summary>
        /// Rebuilds the voltage grid with VoltageCount rows, then shows the maximum and minimum
        /// cells. If VoltageCount exceeds the array length, the loop throws after adding some rows,
        /// and the maximum and minimum boxes keep their old values.
        /// </summary>
        private void SetBatteryVoltageControl(BMSData bms)
        {
            try
            {
                // Null or empty voltages return before the grid is cleared, so the previous rows
                // stay visible.
                if (bms.BatteryVoltage == null || bms.BatteryVoltage.Length == 0)
                {
                    return;
                }
                this.dataGridViewBatt.Rows.Clear();
                for (int i = 0; i < VoltageCount; i++)
                {
                    dataGridViewBatt.Rows.Add(bms.BatteryVoltage[i].CSCNum, bms.BatteryVoltage[i].Number,
                        string.Format("{0:F3}", bms.BatteryVoltage[i].FValue));
                }

                txTextBoxMaxBattVolCSC.Text = string.Format("{0}", bms.MaxBatteryVoltage.CSCNum);
                txTextBoxMaxBattVolNO.Text = string.Format("{0}", bms.MaxBatteryVoltage.Number);
                txTextBoxMaxBattVolValue.Text = string.Format("{0:F3}", bms.MaxBatteryVoltage.FValue);

                txTextBoxMinBattVolCSC.Text = string.Format("{0}", bms.MinBatteryVoltage.CSCNum);
                txTextBoxMinBattVolNO.Text = string.Format("{0}", bms.MinBatteryVoltage.Number);
                txTextBoxMinBattVolValue.Text = string.Format("{0:F3}", bms.MinBatteryVoltage.FValue);
            }
            catch
            {

            }
        }
    }
}
