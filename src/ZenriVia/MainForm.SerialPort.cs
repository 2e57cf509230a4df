/*
 * Runs the serial link to a BMS. It opens and closes the port from the form's settings, starts and
 * stops a cancellable polling task, and turns each received chunk into either an upgrade step or a
 * parsed Modbus reply. SerialPort_DataReceived runs off the UI thread and tests, in order, the
 * one-character upgrade markers, the frame length, a 0x14 log frame, and finally an unpacked reply
 * routed by protocol.Request.RegAddress to the Show methods. Those methods fill the shared bMSData
 * object and update grids and text boxes through Invoke. The handlers clear g_receive_flag once a
 * reply is consumed, and many of them also signal autoResetEvent.
 */
using System;
using System.IO.Ports;
using System.Windows.Forms;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DataGridViewEx.DataGridViewExs;
using TX.Framework.WindowUI.Forms;
using static TX.Framework.WindowUI.Forms.TXMessageBoxExtensions;
using System.Threading;

using SerialPortHelper;

namespace ZenriVia
{
    public partial class MainForm : TX.Framework.WindowUI.Forms.MainForm
    {
        #region 电池电压、电池温度
        /// <summary>
        /// 显示电池电压
        /// </summary>
        /// <param name="data"></param>
        private void BatteryVoltageShow(ushort[] data)
        {
            // Runs on the serial receive thread. Any exception is swallowed, including a
            // FormatException from a non-numeric cell count, and g_receive_flag is still cleared
            // after the try block.
            try
            {
                if ((data == null) || (data.Length == 0))
                {
                    return;
                }

                // The cell count is read from the form on every reply.
                // txButtonStartCommunication_Click disables this box while polling, so the count
                // stays fixed between replies. Text above 65535 throws OverflowException, which
                // lands in the empty catch.
                VoltageCount = System.Convert.ToUInt16(this.txTextBox11.Text);
                // A count above 255 shows a message and falls back to 8. For example, "300"
                // becomes 8 cells.
                if (VoltageCount < 0 || VoltageCount > 255)
                {
                    MessageBox.Show(tranlate_str("参数设置超出范围"));
                    VoltageCount = 8;
                }
                // The array is replaced on each reply, so SetBatteryVoltageControl gets a freshly
                // filled set sized to the current count.
                bMSData.BatteryVoltage = new BatteryData[VoltageCount];
                int pointMaxVoltage = 0;

                // Max and min are seeded from the first register. The loop replaces them only on a
                // strict comparison, so ties keep the lowest index.
                float maxVoltage = (data[0]) * 0.0001f;//计算最大值
                int pointMinVoltage = 0;
                float minVoltage = (data[0]) * 0.0001f;//计算最小值

                for (int i = 0; i < VoltageCount; i++)
                {
                    bMSData.BatteryVoltage[i] = new BatteryData();
                    bMSData.BatteryVoltage[i].CSCNum = 0;
                    // Cell numbers are 1-based and CSCNum is fixed at 0.
                    bMSData.BatteryVoltage[i].Number = i + 1;
                    // Raw registers are scaled by 0.0001, so 33000 becomes 3.3. Example: {33000,
                    // 33500, 32800} gives a maximum of 3.35 at Number 2 and a minimum of 3.28 at
                    // Number 3.
                    bMSData.BatteryVoltage[i].FValue = (data[i]) * 0.0001f;

                    if (maxVoltage < bMSData.BatteryVoltage[i].FValue)
                    {
                        maxVoltage = bMSData.BatteryVoltage[i].FValue;
                        pointMaxVoltage = i;
                    }

                    if (minVoltage > bMSData.BatteryVoltage[i].FValue)
                    {
                        minVoltage = bMSData.BatteryVoltage[i].FValue;
                        pointMinVoltage = i;
                    }


                }

                bMSData.MaxBatteryVoltage = new BatteryData();
                bMSData.MaxBatteryVoltage.CSCNum = 0;
                // The stored index is turned into the same 1-based numbering as the cell rows.
                bMSData.MaxBatteryVoltage.Number = pointMaxVoltage + 1;
                bMSData.MaxBatteryVoltage.FValue = maxVoltage;

            

                bMSData.MinBatteryVoltage = new BatteryData();
                bMSData.MinBatteryVoltage.CSCNum = 0;
                bMSData.MinBatteryVoltage.Number = pointMinVoltage + 1;
                bMSData.MinBatteryVoltage.FValue = minVoltage;




                // Grid updates must run on the UI thread. Invoke blocks this thread until
                // SetBatteryVoltageControl returns.
                this.Invoke(new MethodInvoker(() =>
                {
                    SetBatteryVoltageControl(bMSData);
                }));
            }
            catch
            {

            }

            g_receive_flag = 0;
        }

        /// <summary>
        /// 显示电池单体参数
        /// </summary>
        /// <param name="bms"></param>
        private void SetBatteryTemperatureControl(BMSData bms)
        {
            try
            {
                // Runs on the UI thread through BatteryTemperatureShow. If there are no battery
                // temperatures there is nothing to key the rows on, so the grid is left as it was.
                if ((bms.BatteryTemperature == null) || (bms.BatteryTemperature.Length == 0))
                {
                    return;
                }

                // Rows are rebuilt from scratch on each call.
                this.dataGridViewExBattTemp.Rows.Clear();
                
                // The row count comes from TemperatureCount, not from the array lengths. The
                // battery, ambient, board and feedback arrays are each bounds-checked on their
                // own, so a shorter array shows "-" in its column.
                for (int i = 0; i < TemperatureCount; i++)
                {
                    string temp = "-";
                    string BoardTemp = "-";
                    string AmbientTemp = "-";
                    string feedbackTemp = "-";
                    // Each column starts as "-". It is replaced only when its array exists,
                    // reaches index i, and holds a value that is neither 255 nor 65485. The
                    // ambient and board arrays hold two entries, so from the third row on those
                    // columns stay "-".
                    if (bms.AmbientTemperature != null && (i < bms.AmbientTemperature.Length) && bms.AmbientTemperature[i].IValue != 255 && bms.AmbientTemperature[i].IValue != 65485)
                        AmbientTemp = string.Format("{0}", bms.AmbientTemperature[i].IValue);
                    if (bms.BoardTemperature != null && (i < bms.BoardTemperature.Length) && bms.BoardTemperature[i].IValue != 255 && bms.BoardTemperature[i].IValue != 65485)
                        BoardTemp = string.Format("{0}", bms.BoardTemperature[i].IValue);
                    if (bms.feedbackTemperature != null && (i < bms.feedbackTemperature.Length) && bms.feedbackTemperature[i].IValue != 255 && bms.feedbackTemperature[i].IValue != 65485)
                        feedbackTemp = string.Format("{0}", bms.feedbackTemperature[i].IValue);
                    if (bms.BatteryTemperature != null && (i < bms.BatteryTemperature.Length) && bms.BatteryTemperature[i].IValue != 255 && bms.BatteryTemperature[i].IValue != 65485)
                        temp = string.Format("{0}", bms.BatteryTemperature[i].IValue);
                    this.dataGridViewExBattTemp.Rows.Add(new object[] {
                        bms.BatteryTemperature[i].CSCNum,
                        bms.BatteryTemperature[i].Number,
                        temp,
                        AmbientTemp,
                        BoardTemp,
                        feedbackTemp
                    });
                }

                // The extreme boxes show the summary entries built by BatteryTemperatureShow,
                // using their 1-based Number.
                this.txTextBoxMaxBattTempCSC.Text =  string.Format("{0}", bms.MaxBatteryTemperature.CSCNum);
                this.txTextBoxMaxBattTempNO.Text = string.Format("{0}", bms.MaxBatteryTemperature.Number);
                this.txTextBoxMaxBattTempValue.Text = string.Format("{0}", bms.MaxBatteryTemperature.IValue);

                this.txTextBoxMinBattTempCSC.Text =  string.Format("{0}", bms.MinBatteryTemperature.CSCNum);
                this.txTextBoxMinBattTempNO.Text = string.Format("{0}", bms.MinBatteryTemperature.Number);
                this.txTextBoxMinBattTempValue.Text = string.Format("{0}", bms.MinBatteryTemperature.IValue);
            }
            catch
            {

            }
        }

        /// <summary>
        /// 显示电池箱体温度
        /// </summary>
        /// <param name="data"></param>
        private void BatteryTemperatureShow(ushort[] data)
        {
            // Same flow as BatteryVoltageShow, but for integer temperatures. Exceptions are
            // swallowed and g_receive_flag is cleared afterwards.
            try
            {
                if ((data == null) || (data.Length == 0))
                {
                    return;
                }

                // Read from txTextBox12 on every reply. A value above 255 shows a message and
                // falls back to 6.
                TemperatureCount = System.Convert.ToUInt16(this.txTextBox12.Text);
                if (TemperatureCount < 0 || TemperatureCount > 255)
                {
                    MessageBox.Show(tranlate_str("参数设置超出范围"));
                    TemperatureCount = 6;
                }
                bMSData.BatteryTemperature = new BatteryData[TemperatureCount];
                int pointMaxTemp = 0;

                // Each raw register is offset by 50, so 75 becomes 25 and 30 becomes -20. Max and
                // min start from the first register.
                int maxTemp = data[0] - 50;//计算最大值
                int pointMinTemp = 0;
                int minTemp = data[0] - 50;//计算最小值

                for (int i = 0; i < TemperatureCount; i++)
                {
                    bMSData.BatteryTemperature[i] = new BatteryData();
                    bMSData.BatteryTemperature[i].CSCNum = 0;
                    bMSData.BatteryTemperature[i].Number = i + 1;
                    // data is ushort, so the subtraction is done in int. Values below 50 become
                    // negative instead of wrapping.
                    bMSData.BatteryTemperature[i].IValue = data[i] - 50;


                    // Example: {75, 80, 70} gives a maximum of 30 at Number 2 and a minimum of 20
                    // at Number 3.
                    if (maxTemp < bMSData.BatteryTemperature[i].IValue)
                    {
                        maxTemp = bMSData.BatteryTemperature[i].IValue;
                        pointMaxTemp = i;
                    }

                    if (minTemp > bMSData.BatteryTemperature[i].IValue)
                    {
                        minTemp = bMSData.BatteryTemperature[i].IValue;
                        pointMinTemp = i;
                    }
                }
                bMSData.MaxBatteryTemperature = new BatteryData();
                bMSData.MaxBatteryTemperature.CSCNum = 0;
                bMSData.MaxBatteryTemperature.Number = pointMaxTemp + 1;
                bMSData.MaxBatteryTemperature.IValue = maxTemp;

                bMSData.MinBatteryTemperature = new BatteryData();
                bMSData.MinBatteryTemperature.CSCNum = 0;
                bMSData.MinBatteryTemperature.Number = pointMinTemp + 1;
                bMSData.MinBatteryTemperature.IValue = minTemp;



                // The temperature grid also reads AmbientTemperature, BoardTemperature and
                // feedbackTemperature from bMSData. It therefore shows whatever those handlers
                // stored on earlier replies.
                this.Invoke(new MethodInvoker(() =>
                {
                    SetBatteryTemperatureControl(bMSData);
                }));





            }
            catch
            {

            }
            g_receive_flag = 0;
        }
        /// <summary>
        /// 显示电池箱体温度  环境温度   
        /// </summary>
        /// <param name="data"></param>
        private void AmbientTemperatureShow(ushort[] data)
        {
            try
            {
                if ((data == null) || (data.Length == 0))
                {
                    return;
                }
                // Only the first two registers are used, whatever the reply length. The values are
                // stored for the next SetBatteryTemperatureControl call and are not drawn here.
                bMSData.AmbientTemperature = new BatteryData[2];

                for (int i = 0; i < 2; i++)
                {
                    bMSData.AmbientTemperature[i] = new BatteryData();
                    bMSData.AmbientTemperature[i].CSCNum = 0;
                    bMSData.AmbientTemperature[i].Number = i + 1;
                    // Uses the same 50 offset as battery temperatures, so 75 becomes 25.
                    bMSData.AmbientTemperature[i].IValue = data[i] - 50;

                }
            }
            catch
            {

            }

            g_receive_flag = 0;
        }

        //添加板温并排序
        private void BoardTemperatureShow(ushort[] data)
        {
            if ((data == null) || (data.Length == 0))
            {
                return;
            }
            // Like AmbientTemperatureShow, this keeps two entries with the 50 offset in bMSData
            // and draws nothing. SerialPort_DataReceived dispatches it only when versiontype is
            // "77".
            bMSData.BoardTemperature = new BatteryData[2];

            for (int i = 0; i < 2; i++)
            {
                bMSData.BoardTemperature[i] = new BatteryData();
                bMSData.BoardTemperature[i].CSCNum = 0;
                bMSData.BoardTemperature[i].Number = i + 1;
                bMSData.BoardTemperature[i].IValue = data[i] - 50;
            }
            g_receive_flag = 0;
        }
        #endregion

       

        /// <summary>
        /// 基础参数显示
        /// </summary>
        /// <param name="data"></param>
        private void ThresholdValueOrReThresholdValueShow(ushort[] data)
        {
            // Called inside Invoke from SerialPort_DataReceived when the request address equals
            // g_startaddress. The address alone decides how data[0] is decoded.
            if ((data == null) || (data.Length == 0))
            {
                return;
            }
            // Each range test keeps offsets 0 and 1 from the range start and skips offset 2,
            // through (address - start) % 3 != 2. Example: 28691 and 28692 match, 28693 does not,
            // and 28694 matches again. Matching addresses show data[0] minus 50, so 75 shows 25.
            if ((28691 <= g_startaddress && g_startaddress <= 28761 && (g_startaddress - 28691) % 3 != 2) || (28808 <= g_startaddress && g_startaddress <= 28833 && (g_startaddress - 28808) % 3 != 2) ||
                (28868 <= g_startaddress && g_startaddress <= 28872 && (g_startaddress - 28868) % 3 != 2) || g_startaddress == 31112 || (28883 <= g_startaddress && g_startaddress <= 28890 && (g_startaddress - 28883) % 3 != 2))
            {
                int temp = data[0] - 50;
                txTextBox2.Text = temp.ToString();
            }
            else if ((28673 <= g_startaddress && g_startaddress <= 28689 && (g_startaddress - 28673) % 3 != 2) ||
                (28763 <= g_startaddress && g_startaddress <= 28779 && (g_startaddress - 28763) % 3 != 2) ||
                (28799 <= g_startaddress && g_startaddress <= 28806 && (g_startaddress - 28799) % 3 != 2) ||
                (28862 <= g_startaddress && g_startaddress <= 28866 && (g_startaddress - 28862) % 3 != 2) ||
                g_startaddress == 30727 || g_startaddress == 30729 || g_startaddress == 30731 || g_startaddress == 31109 ||
                g_startaddress == 31111 || g_startaddress == 7 || g_startaddress == 8 || g_startaddress == 30736 || g_startaddress == 30737)
            {
                // This group shows data[0] divided by 10 as a decimal, so 123 shows 12.3.
                decimal temp = Convert.ToDecimal(data[0]) / 10;
                txTextBox2.Text = temp.ToString();
            }
            else if ((28781 <= g_startaddress && g_startaddress <= 28797 && (g_startaddress - 28781) % 3 != 2) ||
                g_startaddress == 30728 || g_startaddress == 30730 || g_startaddress == 30732 || g_startaddress == 30983 ||
                g_startaddress == 28874 || g_startaddress == 28875 || g_startaddress == 28929)
            {
                // This group divides by 10 and subtracts 1000, so 10250 shows 25 and 9950 shows
                // -5.
                decimal temp = Convert.ToDecimal(data[0]) / 10 - 1000;
                txTextBox2.Text = temp.ToString();
            }
            else
            {
                // Any other address shows the raw register.
                txTextBox2.Text = data[0].ToString();
            }

            // The list gets the text of txTextBox1 followed by the decoded value, with no
            // separator.
            listBox1.Items.Add(txTextBox1.Text + txTextBox2.Text);
        }
        /// <summary>
        /// 曲线参数显示
        /// </summary>
        /// <param name="data"></param>
        private void CurveValueShow(ushort[] data)
        {
            if ((data == null) || (data.Length == 0))
            {
                return;
            }

            // Writes the caption line, then 20 lines of five values each, so the reply must hold
            // at least 100 registers.
            listBox1.Items.Add(txTextBox1.Text);
            for (int cnt = 0; cnt < 100;)
            {
                // Each line ends with a comma, as in "1,2,3,4,5,".
                listBox1.Items.Add(data[cnt] + "," + data[cnt + 1] + "," + data[cnt + 2] + "," + data[cnt + 3] + "," + data[cnt + 4] + ",");
                cnt += 5;
            }
        }
        /// <summary>
        /// 显示充放电功率/电流效率曲线
        /// </summary>
        /// <param name="data"></param>
        private void ChargeDischargeEfficiencyCurveShow(ushort[] data)
        {
            if ((data == null) || (data.Length == 0))
            {
                return;
            }

            // Same layout as CurveValueShow, but only two lines covering registers 0 to 9.
            listBox1.Items.Add(txTextBox1.Text);
            for (int cnt = 0; cnt < 10;)
            {
                listBox1.Items.Add(data[cnt] + "," + data[cnt + 1] + "," + data[cnt + 2] + "," + data[cnt + 3] + "," + data[cnt + 4] + ",");
                cnt += 5;
            }
        }
        /// <summary>
        /// 显示BMS对时时间参数
        /// </summary>
        /// <param name="data"></param>
        private void BmsTimerShow(ushort[] data)
        {
            if ((data == null) || (data.Length == 0))
            {
                return;
            }

            // The six registers go in order to txTextBox5 through txTextBox10 as plain numbers, so
            // the reply needs at least six.
            txTextBox5.Text = data[0].ToString();
            txTextBox6.Text = data[1].ToString();
            txTextBox7.Text = data[2].ToString();
            txTextBox8.Text = data[3].ToString();
            txTextBox9.Text = data[4].ToString();
            txTextBox10.Text = data[5].ToString();

        }

        /// <summary>
        /// 显示实时故障
        /// </summary>
        /// <param name="data"></param>
        private void BmsRealtimeFaultShow(ushort[] data)
        {
            // The flag stays set while the grid is rebuilt, and the fault case in
            // SerialPort_DataReceived drops replies while it is set. It is cleared after the try
            // block, even when an exception reaches the outer catch.
            FaultWriteFinishFlag = 1;
            this.dataGridViewEx2.Rows.Clear();
            try
            {
                // Reads up to 20 records of three registers each from the first 60. The loop stops
                // early at a record whose fault code is 0 or 0xFF.
                for (int i = 0; i < 60;)
                {
                    // In the first register, the high byte is the fault code and the low byte is
                    // the level. Example: 0x0902 gives code 9, level 2.
                    int faultcode = data[i] >> 8 & 0xff;
                    if (faultcode == 0xff || faultcode == 0)
                    {
                        g_receive_flag = 0;
                        break;
                    }
                    int level = data[i] & 0xff;
                    // In the second register, the high byte is the device type and the low byte is
                    // the CSC number, shown as text.
                    int devtype = data[i + 1] >> 8 & 0xff;
                    string devcsc = (data[i + 1] & 0xff).ToString();
                    string val;
                    // The third register is scaled according to the fault code. These codes
                    // subtract 50, so 75 shows 25.
                    if (faultcode == 9 || faultcode == 10 || faultcode == 18 || faultcode == 19 || (24 <= faultcode && faultcode <= 28) || faultcode == 33)
                    {
                        val = Convert.ToDecimal(data[i + 2] - 50).ToString();
                    }
                    else if (faultcode == 3 || faultcode == 4 || faultcode == 31)
                    {
                        // Codes 3, 4 and 31 divide by 10 and subtract 1000, so 10250 shows 25.
                        val = (Convert.ToDecimal(data[i + 2]) / 10 - 1000).ToString();
                    }
                    else if (faultcode == 1 || faultcode == 2)
                    {
                        // Codes 1 and 2 divide by 100, so 3300 shows 33.
                        val = (Convert.ToDecimal(data[i + 2]) / 100).ToString();
                    }
                    else if (faultcode == 5 || faultcode == 6)
                    {
                        // Codes 5 and 6 divide by 10000, so 33000 shows 3.3. Code 11 divides by
                        // 10, and all other codes show the raw value.
                        val = (Convert.ToDecimal(data[i + 2]) / 10000).ToString();
                    }
                    else if (faultcode == 11)
                    {
                        val = (Convert.ToDecimal(data[i + 2]) / 10).ToString();
                    }
                    else
                    {
                        val = (data[i + 2]).ToString();
                    }
                    // Codes past the end of protocol.FaultName fall back to the number itself.
                    string name = faultcode.ToString();
                    if (faultcode < protocol.FaultName.Length)
                    {
                        name = (protocol.FaultName[faultcode]);
                    }
                    // Only code 0x11 looks up the device type name: it goes in the third column
                    // with "0" in the fourth. Other codes put "0" in the third column and the raw
                    // device type number in the fourth.
                    if (faultcode == 0x11)
                    {
                        // An exception while building or adding a row, such as from the FaultLevel
                        // or DeviceType lookup, skips only that row. The loop then moves on to the
                        // next record.
                        try
                        {
                            this.dataGridViewEx2.Rows.Add(new object[] {
                            name,
                            protocol.FaultLevel[level],
                            protocol.DeviceType[devtype],
                            "0",
                            devcsc,
                            val
                         });
                        }
                        catch
                        {

                        }
                    }
                    else
                    {
                        try
                        {
                            this.dataGridViewEx2.Rows.Add(new object[] {
                            name,
                            protocol.FaultLevel[level],
                            "0",
                            devtype,
                            devcsc,
                            val
                         });
                        }
                        catch
                        {

                        }
                    }
                    // Advances to the next three-register record.
                    i = i + 3;
                }

                g_receive_flag = 0;
            }
            catch
            {

            }

            FaultWriteFinishFlag = 0;

        }


        /// <summary>
        /// 串口获取数据方法
        /// </summary>
        /// <param name="sender">发送源</param>
        /// <param name="e">收到的数据</param>
        private void SerialPort_DataReceived(object sender, SerialPortDataReceivedEventArgs<byte[]> e)
        {
            // Every chunk is counted and logged first, including chunks that are dropped later.
            SerialportRecvPrintLog(e.Data);

            // The upgrade markers are tested before the Modbus length check. A chunk carrying one
            // in its first bytes therefore never reaches the frame parser.
            if (e.Data[0] == 'E' || (e.Data.Length > 1 && e.Data[1] == 'E')) //上一帧数据接收错误，再次发送
            {
                timer3flag = 0;      //收到错误帧 计数器清零
                timeout = 0;
                ReSendUpgradeData();

                Array.Clear(e.Data, 0, e.Data.Length);
                return;
            }
            // A 'u' in any of the first three bytes counts only while txButton11 is disabled.
            // Otherwise the chunk falls through to the later checks.
            if ((e.Data[0] == 'u' || (e.Data.Length > 1 && e.Data[1] == 'u') || (e.Data.Length > 2 && e.Data[2] == 'u')) && this.txButton11.Enabled == false)  //下位机检测上位机软件在升级中
            {

                Receive_Upgrade_Command();
                Answer_Upgrade_Request();    //发升级请求回复帧

                if (m_update_step == 2)  //出现升级后，第一帧数据未发出，消息错乱，进行软件重启
                {
                    this.Invoke(new MethodInvoker(() => m_update_error()));
                }
                // Step 1 marks that the request was answered. The '*' branch sets step 2 once data
                // is being sent, and that is the value the check above tests.
                m_update_step = 1;
                return;
            }
            //升级数据进行判断
            if (e.Data[0] == '*' || (e.Data.Length > 1 && e.Data[1] == '*') || (e.Data.Length > 2 && e.Data[2] == '*'))
            {
                timer3flag = 0;     //收到正确帧 计数器清零
                timeout = 0;

                // A '*' in any of the first three bytes acknowledges the previous block, so the
                // next block is sent and the step becomes 2.
                SendUpgradeData();

                Array.Clear(e.Data, 0, e.Data.Length);
                m_update_step = 2;

                return;
            }
            // Byte 2 is the Modbus byte count. A full frame is that count plus address, function,
            // count and two CRC bytes. For example, two registers give 4 data bytes, a 9-byte
            // frame and e.Data[2] == 4. Any other length, or a chunk too short to hold the count,
            // is logged and dropped.
            if (e.Data.Length < 3 || e.Data.Length - 5 != e.Data[2])
            {
                this.Invoke(new MethodInvoker(() => this.txTextBoxLog.AppendText(tranlate_str("数据接收出错！"))));

                Array.Clear(e.Data, 0, e.Data.Length);
                g_receive_flag = 0;
                return;
            }
            // Frames with function code 0x14 go to FileLogReceive on the UI thread and never reach
            // UnPacket.
            if (e.Data[1] == 0x14)
            {
                this.Invoke(new MethodInvoker(() => FileLogReceive(e.Data)));
                g_receive_flag = 0;
                return;
            }
            //解析数据
            ModbusResponse response = uModbus.UnPacket(protocol.Request.Address, e.Data);
            // A null result from UnPacket returns without clearing g_receive_flag or signalling
            // autoResetEvent.
            if (response == null)
            {
                return;
            }
            // A reply whose function code differs from the pending request is ignored without
            // resetting g_receive_flag.
            if (protocol.Request.Code != response.Code)
            {
                return;
            }
            // This check is separate from the switch below. If g_startaddress equals one of the
            // case addresses, both the parameter display and the case handler run.
            if (protocol.Request.RegAddress == g_startaddress)
            {
                // These four addresses return 100-register curves. 29584 and 29594 return
                // 10-register efficiency curves. The boxes and the list are filled on the UI thread.
                this.Invoke(new MethodInvoker(() =>
                {
                    if (g_startaddress == 29184 || g_startaddress == 29284 || g_startaddress == 29384 || g_startaddress == 29484)
                    {


                        CurveValueShow(response.Data);

                    }
                    else if (g_startaddress == 29584 || g_startaddress == 29594)
                    {
                        ChargeDischargeEfficiencyCurveShow(response.Data);
                    }
                    else
                    {
                        ThresholdValueOrReThresholdValueShow(response.Data);
                    }
                }));
                // Releases one thread waiting on autoResetEvent. Invoke is synchronous, so the
                // value has already been shown by this point.
                autoResetEvent.Set();
            }
            // Routes the reply by the requested start register. Most cases signal autoResetEvent
            // after their handler. The board temperature case never signals, and the ambient
            // temperature case signals only when it runs its handler.
            switch (protocol.Request.RegAddress)
            {
                // The version and overview handlers are called directly on the receive thread.
                case BMSProtocol.BMSVersionRegisterStartAddress:
                    BMSVersionShow(response.Data);
                    autoResetEvent.Set();
                    break;
                case BMSProtocol.BMSOverviewRegisterStartAddress:
                    BMSOverviewShow(response.Data);
                    autoResetEvent.Set();
                    break;
                case BMSProtocol.BatteryVoltageRegisterStartAddress:
                    BatteryVoltageShow(response.Data);
                    autoResetEvent.Set();
                    break;
                case BMSProtocol.BatteryTemperatureRegisterStartAddress:
                    BatteryTemperatureShow(response.Data);
                    autoResetEvent.Set();
                    break;
                // BmsTimerShow writes to text boxes directly, so it is wrapped in Invoke here.
                case BMSProtocol.BMSTimeStartAddress:
                    this.Invoke(new MethodInvoker(() => BmsTimerShow(response.Data)));
                    autoResetEvent.Set();
                    break;
                case BMSProtocol.BoardTemperatureRegisterStartAddress:
                    // Board temperatures are stored only when versiontype is "77".
                    if (versiontype == "77")
                    {
                        BoardTemperatureShow(response.Data);
                    }
                    break;
                case BMSProtocol.AmbientTemperatureRegisterStartAddress:
                    // Ambient temperatures are stored when radioButton2 is checked or versiontype
                    // is "77". Otherwise the reply is ignored.
                    if (this.radioButton2.Checked || this.versiontype == "77")
                    {
                        AmbientTemperatureShow(response.Data);
                        autoResetEvent.Set();
                    }
                    break;
                case BMSProtocol.BMSAlarmAndFaultRegisterStartAddress:
                    {
                        try
                        {
                            // While BmsRealtimeFaultShow is rebuilding the grid, replies are
                            // dropped without being counted or clearing g_receive_flag. This break
                            // leaves the switch.
                            if (FaultWriteFinishFlag != 0)
                            {
                                break;
                            }
                            // The counter is checked before it is incremented. At 3 the reply is
                            // shown, the counter is reset to 0 and then incremented to 1. After
                            // the first display, replies are therefore shown every third time:
                            // counts 1, 2, 3, then show.
                            if (fault_update_count == 3)   //实时故障三帧一读
                            {
                                // The grid is rebuilt on the UI thread, like the other grids.
                                this.Invoke(new MethodInvoker(() => BmsRealtimeFaultShow(response.Data)));
                                autoResetEvent.Set();
                                fault_update_count = 0;
                            }
                            fault_update_count++;
                            g_receive_flag = 0;
                        }
                        catch
                        {

                        }
                    }
                    break;
                default:
                    break;
            }

            
            
        }

        /// <summary>
        /// Any exception reported by the port wrapper closes the port if it is still open, then
        /// resets the status and port list on the UI thread. SerialPortIsOpen is not changed here.
        /// </summary>
        private void SerialPort_ExceptionOccurred(object sender, SerialPortExceptionOccurredEventArgs e)
        {
            this.Invoke(new MethodInvoker(() =>
            {
                if (serialPort.IsOpen)
                    serialPort.ClosePort();

                UpdatePortNameToControl();
                SetSerialPortStatus(false);
            }));
        }
        /// <summary>
        /// Closing also zeroes the TX and RX byte counters.
        /// </summary>
        private void SerialPort_Closed(object sender, SerialPortClosedEventArgs e)
        {
            this.Invoke(new MethodInvoker(() =>
            {
                SetSerialPortStatus(false);
                UpdatePortNameToControl();
                SerialPortTX = 0;
                SerialPortRX = 0;
            }));
        }
        /// <summary>
        /// Only the status is updated; the byte counters are not reset here.
        /// </summary>
        private void SerialPort_Opened(object sender, SerialPortOpenedEventArgs e)
        {
            this.Invoke(new MethodInvoker(() =>
            {
                SetSerialPortStatus(true);
            }));
        }

        /// <summary>
        /// 打开关闭串口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tButtonOpenCom_Click(object sender, EventArgs e)
        {
            // The toggle follows SerialPortIsOpen, the form's own flag. It can still be true after
            // SerialPort_ExceptionOccurred has closed the port.
            if (SerialPortIsOpen)
            {
                if (serialPort.IsOpen)
                {
                    try
                    {
                        serialPort.ClosePort();
                    }
                    catch
                    { 
                    }
                }
                else
                {
                    // If the port is already closed underneath, the status, port list and counters
                    // are reset here directly.
                    SetSerialPortStatus(false);
                    UpdatePortNameToControl();
                    SerialPortTX = 0;
                    SerialPortRX = 0;
                }
                // Closing also cancels polling and re-enables the settings locked by
                // txButtonStartCommunication_Click, whether or not ClosePort threw.
                if (WriteProtocolTaskMethodCTS != null)
                    WriteProtocolTaskMethodCTS.Cancel();
                StartCommunicationSign = false;
                this.txTextBoxAddress.Enabled = true;
                this.txTextBox11.Enabled = true;
                this.txTextBox12.Enabled = true;
                this.txButtonStartCommunication.Text = tranlate_str("启动通信");
                this.radioButton1.Enabled = true;
                this.radioButton2.Enabled = true;
                toolStripStatusLabelport.Text = tranlate_str("串口未打开：");
                SerialPortIsOpen = false;
            }
            else
            {
                // The record captures the combo box text so it can be written to ConfigurationFile
                // after a successful open.
                SerialPortRecord record = new SerialPortRecord();
                record.PortName = this.tcBoxComName.Text;
                record.BaudRate = this.tcBoxComBaudRate.Text;
                record.Databits = this.tcBoxComDataBits.Text;
                record.StopBits = this.tcBoxStopBits.Text;
                record.Parity = this.tcBoxComParity.Text;
                serialPort.SetReceiveTime(Convert.ToInt32(this.tcReceiveTime.Text));
                    if (!string.IsNullOrEmpty(record.PortName))
                    {
                        serialPort.PortName =record.PortName;
                    }

                    int temp;
                    // A field that does not parse as an integer leaves the port's previous
                    // setting. Parsed numbers are cast straight to enums: stop bits "1" maps to
                    // StopBits.One, while "1.5" fails TryParse and changes nothing.
                    if (int.TryParse(record.BaudRate, out temp))
                    {
                        serialPort.BaudRate = (SerialPortHelper.SerialPortBaudRates)temp;
                    }
                    if (int.TryParse(record.Databits, out temp))
                    {
                        serialPort.DataBits =(SerialPortHelper.SerialPortDatabits)temp;
                    }
                    if (int.TryParse(record.StopBits, out temp))
                    {
                        serialPort.StopBits = (System.IO.Ports.StopBits)temp;
                    }
                    // Any parity text other than "Odd" or "Even", such as "Mark", selects None.
                    switch (record.Parity)
                    {
                        case "Odd":
                            serialPort.Parity = System.IO.Ports.Parity.Odd;
                            break;
                        case "Even":
                            serialPort.Parity = System.IO.Ports.Parity.Even;
                            break;
                        default:
                            serialPort.Parity = System.IO.Ports.Parity.None;
                            break;
                    }
                    try
                    {
                        // The status text, the saved configuration and SerialPortIsOpen change
                        // only if OpenPort does not throw. On failure the exception message is
                        // shown and the flag stays false.
                        serialPort.OpenPort();
                        toolStripStatusLabelport.Text = tranlate_str("串口已打开：") + string.Format("{0} ({1},{2},{3},{4})", record.PortName, record.BaudRate, record.Databits, record.StopBits, record.Parity);
                        SerialPortConfiguration.WriteSerialConfiguration(ConfigurationFile, record);

                        SerialPortIsOpen = true;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
            }
            
        }

        private void SerialportRecvPrintLog(Byte[] bytes)
        {
            // The byte counter is updated on the calling thread. The label and the log entry are
            // updated on the UI thread.
            SerialPortRX += bytes.Length;
            this.Invoke(new MethodInvoker(() =>
            {
                toolStripStatusLabelRX.Text = SerialPortRX.ToString();
                PrintLog(tranlate_str("接收"), bytes);
            }));
        }

        private void SerialportSendPrintLog(Byte[] bytes)
        {
            // Mirrors SerialportRecvPrintLog for sent bytes.
            SerialPortTX += bytes.Length;
            this.Invoke(new MethodInvoker(() =>
            {
                toolStripStatusLabelTX.Text = SerialPortTX.ToString();
                PrintLog(tranlate_str("发送"), bytes);
            }));
        }
        private void WriteDataWrong()
        {
            // Stops polling and returns the form to its idle state without closing the port.
            // SerialPortIsOpen is left unchanged.
            if (WriteProtocolTaskMethodCTS != null)
                WriteProtocolTaskMethodCTS.Cancel();
            StartCommunicationSign = false;
            // Called from the polling and serial threads too, so the controls are set through Invoke.
            this.Invoke(new MethodInvoker(() =>
            {
                this.txTextBoxAddress.Enabled = true;
                this.txTextBox11.Enabled = true;
                this.txTextBox12.Enabled = true;
                this.txButtonStartCommunication.Text = tranlate_str("启动通信");
                this.radioButton1.Enabled = true;
                this.radioButton2.Enabled = true;
                SetSerialPortStatus(false);
                UpdatePortNameToControl();
                SerialPortTX = 0;
                SerialPortRX = 0;
            }));
        }
        /// <summary>
        /// 启动通信
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txButtonStartCommunication_Click(object sender, EventArgs e)
        {
            // Stopping only cancels the token. The task is not waited on here, and the port stays
            // open.
            if (StartCommunicationSign)
            {
                if (WriteProtocolTaskMethodCTS != null)
                    WriteProtocolTaskMethodCTS.Cancel();
                StartCommunicationSign = false;
                this.txTextBoxAddress.Enabled = true;
                this.txTextBox11.Enabled = true;
                this.txTextBox12.Enabled = true;
                this.txButtonStartCommunication.Text = tranlate_str("启动通信");
                this.radioButton1.Enabled = true;
                this.radioButton2.Enabled = true;
            }
            else
            {
                if (!serialPort.IsOpen)
                {
                    TXMessageBoxExtensions.Info(tranlate_str("串口未打开，请先打开串口！"));
                    return;
                }
                byte BMSAddress;
                // The address must parse as a byte, so "300" or "-1" is rejected before anything
                // is started.
                if (!byte.TryParse(this.txTextBoxAddress.Text, out BMSAddress))
                {
                    TXMessageBoxExtensions.Info(tranlate_str("BMS地址设置不正确，请重新设置BMS地址！"));
                    return;
                }
                protocol.SetAddress(BMSAddress);
                // Any previous polling task is cancelled and waited for, so two polling loops
                // never run at the same time. The exception that Wait throws for a cancelled task
                // is swallowed.
                if (WriteProtocolTaskMethodCTS != null)
                    WriteProtocolTaskMethodCTS.Cancel();
                try
                {
                    if (WriteProtocolTaskMethodTask != null)
                        WriteProtocolTaskMethodTask.Wait();
                }
                catch
                {

                }
                // A fresh token source is created for each start. The same token is passed both to
                // WriteProtocolTaskMethod and to the Task.
                WriteProtocolTaskMethodCTS = new CancellationTokenSource();
                WriteProtocolTaskMethodTask = new Task(() => WriteProtocolTaskMethod(WriteProtocolTaskMethodCTS.Token), WriteProtocolTaskMethodCTS.Token);
                WriteProtocolTaskMethodTask.Start();

                StartCommunicationSign = true;
                // The address, cell counts and mode buttons are locked while polling.
                // BatteryVoltageShow and BatteryTemperatureShow read the counts from txTextBox11
                // and txTextBox12 on every reply.
                this.txTextBoxAddress.Enabled = false;
                this.txTextBox11.Enabled = false;
                this.txTextBox12.Enabled = false;
                this.txButtonStartCommunication.Text = tranlate_str("停止通信");
                this.radioButton1.Enabled = false;
                this.radioButton2.Enabled = false;
                // With radioButton2 checked, label29, label22 and the two current boxes are shown
                // with heating-related captions, and treeView2 replaces treeView1. Otherwise they
                // are hidden, label30 gets the relay caption, and treeView1 is shown.
                if (this.radioButton2.Checked)
                {
                    label29.Show();
                    label22.Show();
                    this.txTextBoxMaxChargingCurrent.Show();
                    this.txTextBoxMaxDischargingCurrent.Show();
                    label29.Text = tranlate_str("加热膜温度1：");
                    label22.Text = tranlate_str("加热膜温度2：");
                    label30.Text = tranlate_str("加热继电器状态：");
                    treeView1.Hide();
                    treeView2.Show();


                }
                else
                {

                    label29.Text = tranlate_str("最大充电电流：");
                    label22.Text = tranlate_str("最大放电电流：");
                    label29.Hide();
                    label22.Hide();
                    this.txTextBoxMaxChargingCurrent.Hide();
                    this.txTextBoxMaxDischargingCurrent.Hide();
                    label30.Text = tranlate_str("回馈继电器状态：");
                    treeView2.Hide();
                    treeView1.Show();
                }
            }
        }
    }
}
