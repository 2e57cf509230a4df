using System.Drawing;
using System.Windows.Forms;

namespace ZenriVia
{
    partial class MainForm
    {
        /// <summary>
        /// 参数树的分组和地址: 节点 Text 为 "0xHHHH：", Name 为十进制地址
        /// </summary>
        private static readonly string[] ParameterGroups = { "阈值参数", "系统参数", "曲线参数" };
        private static readonly ushort[][] ParameterAddresses =
        {
            new ushort[] { 0x7001, 0x7002, 0x7003, 0x7013, 0x705B, 0x706D, 0x707F, 0x7088, 0x70BE, 0x70C4, 0x70CA, 0x70CB, 0x70D3, 0x7101 },
            new ushort[] { 0x0007, 0x0008, 0x7807, 0x7808, 0x7809, 0x780A, 0x780B, 0x780C, 0x7810, 0x7811, 0x7907, 0x7985, 0x7987, 0x7988 },
            new ushort[] { 0x7200, 0x7264, 0x72C8, 0x732C, 0x7390, 0x739A },
        };

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.txStatusStrip1 = new TX.Framework.WindowUI.Controls.TXStatusStrip();
            this.toolStripStatusLabelport = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabelTX = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel3 = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabelRX = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel4 = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabelTime = new System.Windows.Forms.ToolStripStatusLabel();
            this.txTableLayoutPanel1 = new TX.Framework.WindowUI.Controls.TXTableLayoutPanel();
            this.txPanel1 = new TX.Framework.WindowUI.Controls.TXPanel();
            this.txTableLayoutPanel3 = new TX.Framework.WindowUI.Controls.TXTableLayoutPanel();
            this.label1 = new System.Windows.Forms.Label();
            this.tcBoxComName = new TX.Framework.WindowUI.Controls.TXComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.tcBoxComBaudRate = new TX.Framework.WindowUI.Controls.TXComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.tcBoxComDataBits = new TX.Framework.WindowUI.Controls.TXComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.tcBoxStopBits = new TX.Framework.WindowUI.Controls.TXComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.tcBoxComParity = new TX.Framework.WindowUI.Controls.TXComboBox();
            this.ReceiveTime = new System.Windows.Forms.Label();
            this.tcReceiveTime = new TX.Framework.WindowUI.Controls.TXComboBox();
            this.tButtonOpenCom = new TX.Framework.WindowUI.Controls.TXButton();
            this.tButtonRefreshCom = new TX.Framework.WindowUI.Controls.TXButton();
            this.tRadioComOpenStatus = new TX.Framework.WindowUI.Controls.TXRadioButton();
            this.txPanel2 = new TX.Framework.WindowUI.Controls.TXPanel();
            this.label6 = new System.Windows.Forms.Label();
            this.txTextBoxAddress = new TX.Framework.WindowUI.Controls.TXTextBox();
            this.txButtonStartCommunication = new TX.Framework.WindowUI.Controls.TXButton();
            this.txPanel4 = new TX.Framework.WindowUI.Controls.TXPanel();
            this.label7 = new System.Windows.Forms.Label();
            this.txTextBoxVersion = new TX.Framework.WindowUI.Controls.TXTextBox();
            this.txPanel3 = new TX.Framework.WindowUI.Controls.TXPanel();
            this.radioButton1 = new System.Windows.Forms.RadioButton();
            this.radioButton2 = new System.Windows.Forms.RadioButton();
            this.label16 = new System.Windows.Forms.Label();
            this.txTextBox11 = new TX.Framework.WindowUI.Controls.TXTextBox();
            this.label17 = new System.Windows.Forms.Label();
            this.txTextBox12 = new TX.Framework.WindowUI.Controls.TXTextBox();
            this.txTabControl1 = new TX.Framework.WindowUI.Controls.TXTabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.tabPage5 = new System.Windows.Forms.TabPage();
            this.txTableLayoutPanel2 = new TX.Framework.WindowUI.Controls.TXTableLayoutPanel();
            this.txGroupBox8 = new TX.Framework.WindowUI.Controls.TXGroupBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.label19 = new System.Windows.Forms.Label();
            this.txTextBoxBatteryStatus = new TX.Framework.WindowUI.Controls.TXTextBox();
            this.panel4 = new System.Windows.Forms.Panel();
            this.label20 = new System.Windows.Forms.Label();
            this.txTextBoxAlarmNumber = new TX.Framework.WindowUI.Controls.TXTextBox();
            this.panel5 = new System.Windows.Forms.Panel();
            this.label21 = new System.Windows.Forms.Label();
            this.txTextBoxCSCQty = new TX.Framework.WindowUI.Controls.TXTextBox();
            this.panel6 = new System.Windows.Forms.Panel();
            this.label22 = new System.Windows.Forms.Label();
            this.txTextBoxMaxDischargingCurrent = new TX.Framework.WindowUI.Controls.TXTextBox();
            this.panel7 = new System.Windows.Forms.Panel();
            this.label23 = new System.Windows.Forms.Label();
            this.txTextBoxTotalCurrent = new TX.Framework.WindowUI.Controls.TXTextBox();
            this.panel8 = new System.Windows.Forms.Panel();
            this.label24 = new System.Windows.Forms.Label();
            this.txTextBoxSOC = new TX.Framework.WindowUI.Controls.TXTextBox();
            this.panel9 = new System.Windows.Forms.Panel();
            this.label25 = new System.Windows.Forms.Label();
            this.txTextBoxChargingVoltage = new TX.Framework.WindowUI.Controls.TXTextBox();
            this.panel10 = new System.Windows.Forms.Panel();
            this.label26 = new System.Windows.Forms.Label();
            this.txTextBoxRelay1State = new TX.Framework.WindowUI.Controls.TXTextBox();
            this.panel11 = new System.Windows.Forms.Panel();
            this.label27 = new System.Windows.Forms.Label();
            this.txTextBoxAlarmLevel = new TX.Framework.WindowUI.Controls.TXTextBox();
            this.panel12 = new System.Windows.Forms.Panel();
            this.label28 = new System.Windows.Forms.Label();
            this.txTextBoxTotalVoltage = new TX.Framework.WindowUI.Controls.TXTextBox();
            this.panel13 = new System.Windows.Forms.Panel();
            this.label29 = new System.Windows.Forms.Label();
            this.txTextBoxMaxChargingCurrent = new TX.Framework.WindowUI.Controls.TXTextBox();
            this.panel14 = new System.Windows.Forms.Panel();
            this.label30 = new System.Windows.Forms.Label();
            this.txTextBoxRelay2State = new TX.Framework.WindowUI.Controls.TXTextBox();
            this.txTableLayoutPanel6 = new TX.Framework.WindowUI.Controls.TXTableLayoutPanel();
            this.txGroupBox6 = new TX.Framework.WindowUI.Controls.TXGroupBox();
            this.label36 = new System.Windows.Forms.Label();
            this.txTextBoxMaxBattVolCSC = new TX.Framework.WindowUI.Controls.TXTextBox();
            this.label35 = new System.Windows.Forms.Label();
            this.txTextBoxMaxBattVolNO = new TX.Framework.WindowUI.Controls.TXTextBox();
            this.label31 = new System.Windows.Forms.Label();
            this.txTextBoxMaxBattVolValue = new TX.Framework.WindowUI.Controls.TXTextBox();
            this.txGroupBox5 = new TX.Framework.WindowUI.Controls.TXGroupBox();
            this.label32 = new System.Windows.Forms.Label();
            this.txTextBoxMinBattVolCSC = new TX.Framework.WindowUI.Controls.TXTextBox();
            this.label33 = new System.Windows.Forms.Label();
            this.txTextBoxMinBattVolNO = new TX.Framework.WindowUI.Controls.TXTextBox();
            this.label34 = new System.Windows.Forms.Label();
            this.txTextBoxMinBattVolValue = new TX.Framework.WindowUI.Controls.TXTextBox();
            this.txGroupBox3 = new TX.Framework.WindowUI.Controls.TXGroupBox();
            this.label42 = new System.Windows.Forms.Label();
            this.txTextBoxMaxBattTempCSC = new TX.Framework.WindowUI.Controls.TXTextBox();
            this.label41 = new System.Windows.Forms.Label();
            this.txTextBoxMaxBattTempNO = new TX.Framework.WindowUI.Controls.TXTextBox();
            this.label40 = new System.Windows.Forms.Label();
            this.txTextBoxMaxBattTempValue = new TX.Framework.WindowUI.Controls.TXTextBox();
            this.txGroupBox7 = new TX.Framework.WindowUI.Controls.TXGroupBox();
            this.label39 = new System.Windows.Forms.Label();
            this.txTextBoxMinBattTempCSC = new TX.Framework.WindowUI.Controls.TXTextBox();
            this.label38 = new System.Windows.Forms.Label();
            this.txTextBoxMinBattTempNO = new TX.Framework.WindowUI.Controls.TXTextBox();
            this.label37 = new System.Windows.Forms.Label();
            this.txTextBoxMinBattTempValue = new TX.Framework.WindowUI.Controls.TXTextBox();
            this.txTableLayoutPanel5 = new TX.Framework.WindowUI.Controls.TXTableLayoutPanel();
            this.txGroupBox1 = new TX.Framework.WindowUI.Controls.TXGroupBox();
            this.dataGridViewBatt = new DataGridViewEx.DataGridViewExs.DataGridViewEx();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.txGroupBox2 = new TX.Framework.WindowUI.Controls.TXGroupBox();
            this.dataGridViewExBattTemp = new DataGridViewEx.DataGridViewExs.DataGridViewEx();
            this.dataGridViewTextBoxColumn6 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn7 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn8 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column5 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column6 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.dataGridViewEx2 = new DataGridViewEx.DataGridViewExs.DataGridViewEx();
            this.dataGridViewTextBoxColumn4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn5 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn9 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.txTableLayoutPanel4 = new TX.Framework.WindowUI.Controls.TXTableLayoutPanel();
            this.txGroupBox9 = new TX.Framework.WindowUI.Controls.TXGroupBox();
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.treeView2 = new System.Windows.Forms.TreeView();
            this.treeView3 = new System.Windows.Forms.TreeView();
            this.txGroupBox4 = new TX.Framework.WindowUI.Controls.TXGroupBox();
            this.label8 = new System.Windows.Forms.Label();
            this.txTextBox1 = new TX.Framework.WindowUI.Controls.TXTextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.txTextBox2 = new TX.Framework.WindowUI.Controls.TXTextBox();
            this.txButton2 = new TX.Framework.WindowUI.Controls.TXButton();
            this.txButton1 = new TX.Framework.WindowUI.Controls.TXButton();
            this.txButton3 = new TX.Framework.WindowUI.Controls.TXButton();
            this.listBox1 = new System.Windows.Forms.ListBox();
            this.panel2 = new TX.Framework.WindowUI.Controls.Panel();
            this.txGroupBox10 = new TX.Framework.WindowUI.Controls.TXGroupBox();
            this.label10 = new System.Windows.Forms.Label();
            this.txTextBox5 = new TX.Framework.WindowUI.Controls.TXTextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.txTextBox6 = new TX.Framework.WindowUI.Controls.TXTextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.txTextBox7 = new TX.Framework.WindowUI.Controls.TXTextBox();
            this.label13 = new System.Windows.Forms.Label();
            this.txTextBox8 = new TX.Framework.WindowUI.Controls.TXTextBox();
            this.label14 = new System.Windows.Forms.Label();
            this.txTextBox9 = new TX.Framework.WindowUI.Controls.TXTextBox();
            this.label15 = new System.Windows.Forms.Label();
            this.txTextBox10 = new TX.Framework.WindowUI.Controls.TXTextBox();
            this.txButton6 = new TX.Framework.WindowUI.Controls.TXButton();
            this.txButton4 = new TX.Framework.WindowUI.Controls.TXButton();
            this.txButton5 = new TX.Framework.WindowUI.Controls.TXButton();
            this.txGroupBox11 = new TX.Framework.WindowUI.Controls.TXGroupBox();
            this.label18 = new System.Windows.Forms.Label();
            this.txTextBox3 = new TX.Framework.WindowUI.Controls.TXTextBox();
            this.txButton7 = new TX.Framework.WindowUI.Controls.TXButton();
            this.txButton8 = new TX.Framework.WindowUI.Controls.TXButton();
            this.txGroupBox12 = new TX.Framework.WindowUI.Controls.TXGroupBox();
            this.label43 = new System.Windows.Forms.Label();
            this.txTextBox4 = new TX.Framework.WindowUI.Controls.TXTextBox();
            this.txButton9 = new TX.Framework.WindowUI.Controls.TXButton();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.label44 = new System.Windows.Forms.Label();
            this.txGroupBox13 = new TX.Framework.WindowUI.Controls.TXGroupBox();
            this.label46 = new System.Windows.Forms.Label();
            this.txTextBox13 = new TX.Framework.WindowUI.Controls.TXTextBox();
            this.txButton10 = new TX.Framework.WindowUI.Controls.TXButton();
            this.txButton11 = new TX.Framework.WindowUI.Controls.TXButton();
            this.txButton12 = new TX.Framework.WindowUI.Controls.TXButton();
            this.progressBar2 = new System.Windows.Forms.ProgressBar();
            this.label45 = new System.Windows.Forms.Label();
            this.txTextBoxLog = new System.Windows.Forms.TextBox();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.timer2 = new System.Windows.Forms.Timer(this.components);
            this.timer3 = new System.Windows.Forms.Timer(this.components);
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.openFileDialog2 = new System.Windows.Forms.OpenFileDialog();
            this.SuspendLayout();
            // 
            // txStatusStrip1
            // 
            this.toolStripStatusLabelport.Text = "串口未打开：";
            this.toolStripStatusLabel1.Text = "发送：";
            this.toolStripStatusLabelTX.Text = "0";
            this.toolStripStatusLabel3.Text = "接收：";
            this.toolStripStatusLabelRX.Text = "0";
            this.toolStripStatusLabel4.Text = "运行时间：";
            this.txStatusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.toolStripStatusLabelport, this.toolStripStatusLabel1, this.toolStripStatusLabelTX,
                this.toolStripStatusLabel3, this.toolStripStatusLabelRX, this.toolStripStatusLabel4, this.toolStripStatusLabelTime });
            this.txStatusStrip1.Dock = System.Windows.Forms.DockStyle.Bottom;
            // 
            // txTableLayoutPanel1: 左侧串口设置, 右侧页签
            // 
            this.txTableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txTableLayoutPanel1.ColumnCount = 2;
            this.txTableLayoutPanel1.RowCount = 1;
            this.txTableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 240F));
            this.txTableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.txTableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.txTableLayoutPanel1.Controls.Add(this.txPanel1, 0, 0);
            this.txTableLayoutPanel1.Controls.Add(this.txTabControl1, 1, 0);
            // 
            // txPanel1
            // 
            this.txPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txPanel1.AutoScroll = true;
            this.txPanel1.Controls.Add(this.txTableLayoutPanel3);
            this.txTableLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Top;
            this.txTableLayoutPanel3.Height = 14 * 32;
            this.txTableLayoutPanel3.ColumnCount = 2;
            this.txTableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.txTableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.txTableLayoutPanel3.RowCount = 14;
            for (int i = 0; i < 14; i++)
            {
                this.txTableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 32F));
            }
            this.label1.Text = "串口名称：";
            this.label2.Text = "波特率：";
            this.label3.Text = "数据位：";
            this.label4.Text = "停止位：";
            this.label5.Text = "校验位：";
            this.ReceiveTime.Text = "接收时间(ms)：";
            this.label16.Text = "电池节数：";
            this.label17.Text = "温度个数：";
            this.tcBoxComBaudRate.Items.AddRange(new object[] { "9600", "19200", "38400", "57600", "115200" });
            this.tcBoxComBaudRate.Text = "9600";
            this.tcBoxComDataBits.Items.AddRange(new object[] { "8", "7" });
            this.tcBoxComDataBits.Text = "8";
            this.tcBoxStopBits.Items.AddRange(new object[] { "1", "2" });
            this.tcBoxStopBits.Text = "1";
            this.tcBoxComParity.Items.AddRange(new object[] { "None", "Odd", "Even" });
            this.tcBoxComParity.Text = "None";
            this.tcReceiveTime.Items.AddRange(new object[] { "20", "45", "100", "200" });
            this.tcReceiveTime.Text = "45";
            this.tButtonOpenCom.Text = "打开串口";
            this.tButtonOpenCom.Click += new System.EventHandler(this.tButtonOpenCom_Click);
            this.tButtonRefreshCom.Text = "刷新串口";
            this.tButtonRefreshCom.Click += new System.EventHandler(this.tButtonRefreshCom_Click);
            this.tRadioComOpenStatus.Text = "串口状态";
            this.tRadioComOpenStatus.AutoCheck = false;
            this.txTextBox11.Text = "8";
            this.txTextBox12.Text = "6";
            this.txTableLayoutPanel3.Controls.Add(this.label1, 0, 0);
            this.txTableLayoutPanel3.Controls.Add(this.tcBoxComName, 1, 0);
            this.txTableLayoutPanel3.Controls.Add(this.label2, 0, 1);
            this.txTableLayoutPanel3.Controls.Add(this.tcBoxComBaudRate, 1, 1);
            this.txTableLayoutPanel3.Controls.Add(this.label3, 0, 2);
            this.txTableLayoutPanel3.Controls.Add(this.tcBoxComDataBits, 1, 2);
            this.txTableLayoutPanel3.Controls.Add(this.label4, 0, 3);
            this.txTableLayoutPanel3.Controls.Add(this.tcBoxStopBits, 1, 3);
            this.txTableLayoutPanel3.Controls.Add(this.label5, 0, 4);
            this.txTableLayoutPanel3.Controls.Add(this.tcBoxComParity, 1, 4);
            this.txTableLayoutPanel3.Controls.Add(this.ReceiveTime, 0, 5);
            this.txTableLayoutPanel3.Controls.Add(this.tcReceiveTime, 1, 5);
            this.txTableLayoutPanel3.Controls.Add(this.tButtonOpenCom, 0, 6);
            this.txTableLayoutPanel3.Controls.Add(this.tButtonRefreshCom, 1, 6);
            this.txTableLayoutPanel3.Controls.Add(this.tRadioComOpenStatus, 0, 7);
            this.txTableLayoutPanel3.Controls.Add(this.txPanel2, 0, 8);
            this.txTableLayoutPanel3.Controls.Add(this.txButtonStartCommunication, 0, 9);
            this.txTableLayoutPanel3.Controls.Add(this.txPanel4, 0, 10);
            this.txTableLayoutPanel3.Controls.Add(this.txPanel3, 0, 11);
            this.txTableLayoutPanel3.Controls.Add(this.label16, 0, 12);
            this.txTableLayoutPanel3.Controls.Add(this.txTextBox11, 1, 12);
            this.txTableLayoutPanel3.Controls.Add(this.label17, 0, 13);
            this.txTableLayoutPanel3.Controls.Add(this.txTextBox12, 1, 13);
            foreach (System.Windows.Forms.Control c in this.txTableLayoutPanel3.Controls)
            {
                c.Dock = System.Windows.Forms.DockStyle.Fill;
                if (c is System.Windows.Forms.Label)
                    ((System.Windows.Forms.Label)c).TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            }
            foreach (System.Windows.Forms.Control c in new System.Windows.Forms.Control[] { this.tRadioComOpenStatus, this.txPanel2, this.txButtonStartCommunication, this.txPanel4, this.txPanel3 })
            {
                this.txTableLayoutPanel3.SetColumnSpan(c, 2);
            }
            // BMS地址
            this.label6.Text = "BMS地址：";
            this.label6.Location = new System.Drawing.Point(0, 6);
            this.label6.Size = new System.Drawing.Size(100, 20);
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.txTextBoxAddress.Text = "1";
            this.txTextBoxAddress.Location = new System.Drawing.Point(103, 4);
            this.txTextBoxAddress.Size = new System.Drawing.Size(120, 23);
            this.txPanel2.Controls.Add(this.label6);
            this.txPanel2.Controls.Add(this.txTextBoxAddress);
            this.txButtonStartCommunication.Text = "启动通信";
            this.txButtonStartCommunication.Click += new System.EventHandler(this.txButtonStartCommunication_Click);
            // 版本号
            this.label7.Text = "版本号：";
            this.label7.Location = new System.Drawing.Point(0, 6);
            this.label7.Size = new System.Drawing.Size(100, 20);
            this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.txTextBoxVersion.ReadOnly = true;
            this.txTextBoxVersion.Location = new System.Drawing.Point(103, 4);
            this.txTextBoxVersion.Size = new System.Drawing.Size(120, 23);
            this.txPanel4.Controls.Add(this.label7);
            this.txPanel4.Controls.Add(this.txTextBoxVersion);
            // 布局选择
            this.radioButton1.Text = "标准";
            this.radioButton1.Checked = true;
            this.radioButton1.Location = new System.Drawing.Point(10, 4);
            this.radioButton1.Size = new System.Drawing.Size(100, 24);
            this.radioButton2.Text = "加热膜";
            this.radioButton2.Location = new System.Drawing.Point(115, 4);
            this.radioButton2.Size = new System.Drawing.Size(100, 24);
            this.txPanel3.Controls.Add(this.radioButton1);
            this.txPanel3.Controls.Add(this.radioButton2);
            // 
            // txTabControl1
            // 
            this.txTabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txTabControl1.Controls.Add(this.tabPage1);
            this.txTabControl1.Controls.Add(this.tabPage3);
            this.txTabControl1.Controls.Add(this.tabPage2);
            this.txTabControl1.Controls.Add(this.tabPage5);
            this.tabPage1.Text = "实时数据";
            this.tabPage3.Text = "参数设置";
            this.tabPage2.Text = "系统设置";
            this.tabPage5.Text = "通信日志";
            // 
            // tabPage1: 概览, 最值, 三个表格
            // 
            this.tabPage1.Controls.Add(this.txTableLayoutPanel2);
            this.txTableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txTableLayoutPanel2.ColumnCount = 1;
            this.txTableLayoutPanel2.RowCount = 3;
            this.txTableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 130F));
            this.txTableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 112F));
            this.txTableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.txTableLayoutPanel2.Controls.Add(this.txGroupBox8, 0, 0);
            this.txTableLayoutPanel2.Controls.Add(this.txTableLayoutPanel6, 0, 1);
            this.txTableLayoutPanel2.Controls.Add(this.txTableLayoutPanel5, 0, 2);
            this.txGroupBox8.Text = "BMS概览";
            this.txGroupBox8.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txGroupBox8.Controls.Add(this.tableLayoutPanel1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.ColumnCount = 4;
            this.tableLayoutPanel1.RowCount = 3;
            for (int i = 0; i < 4; i++)
            {
                this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            }
            for (int i = 0; i < 3; i++)
            {
                this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33F));
            }
            this.label19.Text = "电池状态：";
            this.label28.Text = "总电压(V)：";
            this.label23.Text = "总电流(A)：";
            this.label24.Text = "SOC(%)：";
            this.label25.Text = "充电电压(V)：";
            this.label29.Text = "最大充电电流(A)：";
            this.label22.Text = "最大放电电流(A)：";
            this.label27.Text = "告警等级：";
            this.label20.Text = "告警个数：";
            this.label21.Text = "从机个数：";
            this.label26.Text = "主继电器状态：";
            this.label30.Text = "回馈继电器状态：";
            System.Windows.Forms.Panel[] overviewPanels = { this.panel3, this.panel12, this.panel7, this.panel8, this.panel9, this.panel13, this.panel6, this.panel11, this.panel4, this.panel5, this.panel10, this.panel14 };
            System.Windows.Forms.Label[] overviewLabels = { this.label19, this.label28, this.label23, this.label24, this.label25, this.label29, this.label22, this.label27, this.label20, this.label21, this.label26, this.label30 };
            System.Windows.Forms.TextBox[] overviewBoxes = { this.txTextBoxBatteryStatus, this.txTextBoxTotalVoltage, this.txTextBoxTotalCurrent, this.txTextBoxSOC, this.txTextBoxChargingVoltage, this.txTextBoxMaxChargingCurrent,
                this.txTextBoxMaxDischargingCurrent, this.txTextBoxAlarmLevel, this.txTextBoxAlarmNumber, this.txTextBoxCSCQty, this.txTextBoxRelay1State, this.txTextBoxRelay2State };
            for (int i = 0; i < overviewPanels.Length; i++)
            {
                overviewPanels[i].Dock = System.Windows.Forms.DockStyle.Fill;
                overviewLabels[i].Location = new System.Drawing.Point(0, 6);
                overviewLabels[i].Size = new System.Drawing.Size(125, 20);
                overviewLabels[i].TextAlign = System.Drawing.ContentAlignment.MiddleRight;
                overviewBoxes[i].Location = new System.Drawing.Point(128, 4);
                overviewBoxes[i].Size = new System.Drawing.Size(90, 23);
                overviewBoxes[i].ReadOnly = true;
                overviewPanels[i].Controls.Add(overviewLabels[i]);
                overviewPanels[i].Controls.Add(overviewBoxes[i]);
                this.tableLayoutPanel1.Controls.Add(overviewPanels[i], i % 4, i / 4);
            }
            // 最值
            this.txTableLayoutPanel6.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txTableLayoutPanel6.ColumnCount = 4;
            this.txTableLayoutPanel6.RowCount = 1;
            for (int i = 0; i < 4; i++)
            {
                this.txTableLayoutPanel6.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            }
            this.txGroupBox6.Text = "最高单体电压";
            this.txGroupBox5.Text = "最低单体电压";
            this.txGroupBox3.Text = "最高温度";
            this.txGroupBox7.Text = "最低温度";
            this.label36.Text = "从机号：";
            this.label35.Text = "编号：";
            this.label31.Text = "电压(V)：";
            this.label32.Text = "从机号：";
            this.label33.Text = "编号：";
            this.label34.Text = "电压(V)：";
            this.label42.Text = "从机号：";
            this.label41.Text = "编号：";
            this.label40.Text = "温度(℃)：";
            this.label39.Text = "从机号：";
            this.label38.Text = "编号：";
            this.label37.Text = "温度(℃)：";
            System.Windows.Forms.GroupBox[] extremeGroups = { this.txGroupBox6, this.txGroupBox5, this.txGroupBox3, this.txGroupBox7 };
            System.Windows.Forms.Control[][] extremeControls =
            {
                new System.Windows.Forms.Control[] { this.label36, this.txTextBoxMaxBattVolCSC, this.label35, this.txTextBoxMaxBattVolNO, this.label31, this.txTextBoxMaxBattVolValue },
                new System.Windows.Forms.Control[] { this.label32, this.txTextBoxMinBattVolCSC, this.label33, this.txTextBoxMinBattVolNO, this.label34, this.txTextBoxMinBattVolValue },
                new System.Windows.Forms.Control[] { this.label42, this.txTextBoxMaxBattTempCSC, this.label41, this.txTextBoxMaxBattTempNO, this.label40, this.txTextBoxMaxBattTempValue },
                new System.Windows.Forms.Control[] { this.label39, this.txTextBoxMinBattTempCSC, this.label38, this.txTextBoxMinBattTempNO, this.label37, this.txTextBoxMinBattTempValue },
            };
            for (int g = 0; g < extremeGroups.Length; g++)
            {
                extremeGroups[g].Dock = System.Windows.Forms.DockStyle.Fill;
                for (int i = 0; i < 3; i++)
                {
                    System.Windows.Forms.Label label = (System.Windows.Forms.Label)extremeControls[g][2 * i];
                    System.Windows.Forms.TextBox box = (System.Windows.Forms.TextBox)extremeControls[g][2 * i + 1];
                    label.Location = new System.Drawing.Point(6, 22 + 28 * i);
                    label.Size = new System.Drawing.Size(80, 20);
                    label.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
                    box.Location = new System.Drawing.Point(90, 20 + 28 * i);
                    box.Size = new System.Drawing.Size(90, 23);
                    box.ReadOnly = true;
                    extremeGroups[g].Controls.Add(label);
                    extremeGroups[g].Controls.Add(box);
                }
                this.txTableLayoutPanel6.Controls.Add(extremeGroups[g], g, 0);
            }
            // 表格
            this.txTableLayoutPanel5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txTableLayoutPanel5.ColumnCount = 3;
            this.txTableLayoutPanel5.RowCount = 1;
            this.txTableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.txTableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 37F));
            this.txTableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 38F));
            this.txTableLayoutPanel5.Controls.Add(this.txGroupBox1, 0, 0);
            this.txTableLayoutPanel5.Controls.Add(this.txGroupBox2, 1, 0);
            this.txTableLayoutPanel5.Controls.Add(this.tableLayoutPanel2, 2, 0);
            this.txGroupBox1.Text = "单体电压";
            this.txGroupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txGroupBox1.Controls.Add(this.dataGridViewBatt);
            this.txGroupBox2.Text = "单体温度";
            this.txGroupBox2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txGroupBox2.Controls.Add(this.dataGridViewExBattTemp);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.ColumnCount = 1;
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.Controls.Add(this.dataGridViewEx2, 0, 0);
            this.dataGridViewTextBoxColumn1.HeaderText = "从机号";
            this.dataGridViewTextBoxColumn2.HeaderText = "编号";
            this.dataGridViewTextBoxColumn3.HeaderText = "电压(V)";
            this.dataGridViewBatt.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
                this.dataGridViewTextBoxColumn1, this.dataGridViewTextBoxColumn2, this.dataGridViewTextBoxColumn3 });
            this.dataGridViewTextBoxColumn6.HeaderText = "从机号";
            this.dataGridViewTextBoxColumn7.HeaderText = "编号";
            this.dataGridViewTextBoxColumn8.HeaderText = "单体温度(℃)";
            this.Column5.HeaderText = "环境温度(℃)";
            this.Column2.HeaderText = "板温度(℃)";
            this.Column6.HeaderText = "回馈温度(℃)";
            this.dataGridViewExBattTemp.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
                this.dataGridViewTextBoxColumn6, this.dataGridViewTextBoxColumn7, this.dataGridViewTextBoxColumn8, this.Column5, this.Column2, this.Column6 });
            this.dataGridViewTextBoxColumn4.HeaderText = "故障名称";
            this.dataGridViewTextBoxColumn5.HeaderText = "故障等级";
            this.Column1.HeaderText = "设备类型";
            this.Column3.HeaderText = "从机编号";
            this.Column4.HeaderText = "单元编号";
            this.dataGridViewTextBoxColumn9.HeaderText = "故障值";
            this.dataGridViewEx2.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
                this.dataGridViewTextBoxColumn4, this.dataGridViewTextBoxColumn5, this.Column1, this.Column3, this.Column4, this.dataGridViewTextBoxColumn9 });
            foreach (System.Windows.Forms.DataGridView grid in new System.Windows.Forms.DataGridView[] { this.dataGridViewBatt, this.dataGridViewExBattTemp, this.dataGridViewEx2 })
            {
                grid.Dock = System.Windows.Forms.DockStyle.Fill;
                grid.AllowUserToAddRows = false;
                grid.AllowUserToDeleteRows = false;
                grid.ReadOnly = true;
                grid.RowHeadersVisible = false;
                grid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            }
            // 
            // tabPage3: 参数树与读写
            // 
            this.tabPage3.Controls.Add(this.txTableLayoutPanel4);
            this.txTableLayoutPanel4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txTableLayoutPanel4.ColumnCount = 2;
            this.txTableLayoutPanel4.RowCount = 1;
            this.txTableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 40F));
            this.txTableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 60F));
            this.txTableLayoutPanel4.Controls.Add(this.txGroupBox9, 0, 0);
            this.txTableLayoutPanel4.Controls.Add(this.txGroupBox4, 1, 0);
            this.txGroupBox9.Text = "参数列表";
            this.txGroupBox9.Dock = System.Windows.Forms.DockStyle.Fill;
            foreach (System.Windows.Forms.TreeView tree in new System.Windows.Forms.TreeView[] { this.treeView1, this.treeView2, this.treeView3 })
            {
                tree.Dock = System.Windows.Forms.DockStyle.Fill;
                tree.HideSelection = false;
                for (int g = 0; g < ParameterGroups.Length; g++)
                {
                    System.Windows.Forms.TreeNode group = tree.Nodes.Add(ParameterGroups[g]);
                    foreach (ushort address in ParameterAddresses[g])
                    {
                        group.Nodes.Add(address.ToString(), string.Format("0x{0:X4}：", address));
                    }
                }
                tree.ExpandAll();
                this.txGroupBox9.Controls.Add(tree);
            }
            this.treeView2.Visible = false;
            this.treeView3.Visible = false;
            this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
            this.treeView2.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView2_AfterSelect);
            this.treeView3.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView3_AfterSelect);
            this.txGroupBox4.Text = "参数读写";
            this.txGroupBox4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label8.Text = "参数：";
            this.label8.Location = new System.Drawing.Point(10, 28);
            this.label8.Size = new System.Drawing.Size(60, 20);
            this.txTextBox1.ReadOnly = true;
            this.txTextBox1.Location = new System.Drawing.Point(75, 25);
            this.txTextBox1.Size = new System.Drawing.Size(180, 23);
            this.label9.Text = "数值：";
            this.label9.Location = new System.Drawing.Point(10, 60);
            this.label9.Size = new System.Drawing.Size(60, 20);
            this.txTextBox2.Location = new System.Drawing.Point(75, 57);
            this.txTextBox2.Size = new System.Drawing.Size(180, 23);
            this.txButton2.Text = "读取";
            this.txButton2.Location = new System.Drawing.Point(265, 23);
            this.txButton2.Size = new System.Drawing.Size(80, 27);
            this.txButton2.Click += new System.EventHandler(this.txButton2_Click);
            this.txButton1.Text = "写入";
            this.txButton1.Location = new System.Drawing.Point(265, 55);
            this.txButton1.Size = new System.Drawing.Size(80, 27);
            this.txButton1.Click += new System.EventHandler(this.txButton1_Click);
            this.txButton3.Text = "清除";
            this.txButton3.Location = new System.Drawing.Point(355, 55);
            this.txButton3.Size = new System.Drawing.Size(80, 27);
            this.txButton3.Click += new System.EventHandler(this.txButton3_Click);
            this.listBox1.Location = new System.Drawing.Point(10, 92);
            this.listBox1.Size = new System.Drawing.Size(520, 420);
            this.listBox1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.txGroupBox4.Controls.AddRange(new System.Windows.Forms.Control[] { this.label8, this.txTextBox1, this.label9, this.txTextBox2, this.txButton2, this.txButton1, this.txButton3, this.listBox1 });
            // 
            // tabPage2: 时间, SOC曲线, 事件导出, 升级
            // 
            this.tabPage2.Controls.Add(this.panel2);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.AutoScroll = true;
            this.panel2.Controls.AddRange(new System.Windows.Forms.Control[] { this.txGroupBox10, this.txGroupBox11, this.txGroupBox12, this.txGroupBox13 });
            this.txGroupBox10.Text = "BMS时间";
            this.txGroupBox10.Location = new System.Drawing.Point(10, 10);
            this.txGroupBox10.Size = new System.Drawing.Size(600, 100);
            this.label10.Text = "年";
            this.label11.Text = "月";
            this.label12.Text = "日";
            this.label13.Text = "时";
            this.label14.Text = "分";
            this.label15.Text = "秒";
            System.Windows.Forms.Label[] clockLabels = { this.label10, this.label11, this.label12, this.label13, this.label14, this.label15 };
            System.Windows.Forms.TextBox[] clockBoxes = { this.txTextBox5, this.txTextBox6, this.txTextBox7, this.txTextBox8, this.txTextBox9, this.txTextBox10 };
            for (int i = 0; i < clockBoxes.Length; i++)
            {
                clockBoxes[i].Location = new System.Drawing.Point(10 + 95 * i, 25);
                clockBoxes[i].Size = new System.Drawing.Size(60, 23);
                clockLabels[i].Location = new System.Drawing.Point(72 + 95 * i, 28);
                clockLabels[i].Size = new System.Drawing.Size(22, 20);
                this.txGroupBox10.Controls.Add(clockBoxes[i]);
                this.txGroupBox10.Controls.Add(clockLabels[i]);
            }
            this.txButton6.Text = "获取电脑时间";
            this.txButton6.Location = new System.Drawing.Point(10, 60);
            this.txButton6.Size = new System.Drawing.Size(120, 27);
            this.txButton6.Click += new System.EventHandler(this.txButton6_Click);
            this.txButton4.Text = "设置时间";
            this.txButton4.Location = new System.Drawing.Point(140, 60);
            this.txButton4.Size = new System.Drawing.Size(100, 27);
            this.txButton4.Click += new System.EventHandler(this.txButton4_Click);
            this.txButton5.Text = "读取时间";
            this.txButton5.Location = new System.Drawing.Point(250, 60);
            this.txButton5.Size = new System.Drawing.Size(100, 27);
            this.txButton5.Click += new System.EventHandler(this.txButton5_Click);
            this.txGroupBox10.Controls.AddRange(new System.Windows.Forms.Control[] { this.txButton6, this.txButton4, this.txButton5 });
            this.txGroupBox11.Text = "SOC曲线";
            this.txGroupBox11.Location = new System.Drawing.Point(10, 120);
            this.txGroupBox11.Size = new System.Drawing.Size(600, 65);
            this.label18.Text = "曲线文件：";
            this.label18.Location = new System.Drawing.Point(10, 28);
            this.label18.Size = new System.Drawing.Size(80, 20);
            this.txTextBox3.Location = new System.Drawing.Point(95, 25);
            this.txTextBox3.Size = new System.Drawing.Size(300, 23);
            this.txButton7.Text = "选择文件";
            this.txButton7.Location = new System.Drawing.Point(405, 23);
            this.txButton7.Size = new System.Drawing.Size(85, 27);
            this.txButton7.Click += new System.EventHandler(this.txButton7_Click);
            this.txButton8.Text = "发送曲线";
            this.txButton8.Location = new System.Drawing.Point(500, 23);
            this.txButton8.Size = new System.Drawing.Size(85, 27);
            this.txButton8.Click += new System.EventHandler(this.txButton8_Click);
            this.txGroupBox11.Controls.AddRange(new System.Windows.Forms.Control[] { this.label18, this.txTextBox3, this.txButton7, this.txButton8 });
            this.txGroupBox12.Text = "事件记录导出";
            this.txGroupBox12.Location = new System.Drawing.Point(10, 195);
            this.txGroupBox12.Size = new System.Drawing.Size(600, 90);
            this.label43.Text = "导出条数：";
            this.label43.Location = new System.Drawing.Point(10, 28);
            this.label43.Size = new System.Drawing.Size(80, 20);
            this.txTextBox4.Text = "112";
            this.txTextBox4.Location = new System.Drawing.Point(95, 25);
            this.txTextBox4.Size = new System.Drawing.Size(80, 23);
            this.txButton9.Text = "导出";
            this.txButton9.Location = new System.Drawing.Point(185, 23);
            this.txButton9.Size = new System.Drawing.Size(85, 27);
            this.txButton9.Click += new System.EventHandler(this.txButton9_Click);
            this.progressBar1.Location = new System.Drawing.Point(10, 58);
            this.progressBar1.Size = new System.Drawing.Size(450, 20);
            this.label44.Location = new System.Drawing.Point(470, 58);
            this.label44.Size = new System.Drawing.Size(120, 20);
            this.txGroupBox12.Controls.AddRange(new System.Windows.Forms.Control[] { this.label43, this.txTextBox4, this.txButton9, this.progressBar1, this.label44 });
            this.txGroupBox13.Text = "固件升级";
            this.txGroupBox13.Location = new System.Drawing.Point(10, 295);
            this.txGroupBox13.Size = new System.Drawing.Size(600, 95);
            this.label46.Text = "升级文件：";
            this.label46.Location = new System.Drawing.Point(10, 28);
            this.label46.Size = new System.Drawing.Size(80, 20);
            this.txTextBox13.Location = new System.Drawing.Point(95, 25);
            this.txTextBox13.Size = new System.Drawing.Size(300, 23);
            this.txButton10.Text = "选择文件";
            this.txButton10.Location = new System.Drawing.Point(405, 23);
            this.txButton10.Size = new System.Drawing.Size(85, 27);
            this.txButton10.Click += new System.EventHandler(this.txButton10_Click);
            this.txButton11.Text = "开始升级";
            this.txButton11.Location = new System.Drawing.Point(10, 58);
            this.txButton11.Size = new System.Drawing.Size(85, 27);
            this.txButton11.Click += new System.EventHandler(this.txButton11_Click);
            this.txButton12.Text = "复位升级";
            this.txButton12.Enabled = false;
            this.txButton12.Location = new System.Drawing.Point(105, 58);
            this.txButton12.Size = new System.Drawing.Size(85, 27);
            this.txButton12.Click += new System.EventHandler(this.txButton12_Click);
            this.progressBar2.Location = new System.Drawing.Point(200, 62);
            this.progressBar2.Size = new System.Drawing.Size(260, 20);
            this.label45.Location = new System.Drawing.Point(470, 62);
            this.label45.Size = new System.Drawing.Size(120, 20);
            this.txGroupBox13.Controls.AddRange(new System.Windows.Forms.Control[] { this.label46, this.txTextBox13, this.txButton10, this.txButton11, this.txButton12, this.progressBar2, this.label45 });
            // 
            // tabPage5: 通信日志
            // 
            this.tabPage5.Controls.Add(this.txTextBoxLog);
            this.txTextBoxLog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txTextBoxLog.Multiline = true;
            this.txTextBoxLog.ReadOnly = true;
            this.txTextBoxLog.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txTextBoxLog.DoubleClick += new System.EventHandler(this.txTextBoxLog_DoubleClick);
            this.txTextBoxLog.TextChanged += new System.EventHandler(this.txTextBoxLog_TextChanged);
            // 
            // timers
            // 
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            this.timer2.Interval = 10000;
            this.timer2.Tick += new System.EventHandler(this.timer2_Tick);
            this.timer3.Interval = 1000;
            this.timer3.Tick += new System.EventHandler(this.timer3_Tick);
            // 
            // MainForm
            // 
            this.ClientSize = new System.Drawing.Size(1280, 800);
            this.Controls.Add(this.txTableLayoutPanel1);
            this.Controls.Add(this.txStatusStrip1);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "XB BMS Tool";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
