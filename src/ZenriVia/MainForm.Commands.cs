/*
 * Drives the serial link to a device that reports battery voltages, temperatures, alarms and an
 * event log. One background loop sends every request, UI handlers queue work for it, exported
 * event records are decoded into a CSV file, and firmware lines are streamed during an upgrade.
 * Handlers first store their inputs in shared fields (g_startaddress, g_value, time, CurveValue,
 * LogFileCount) and only then set g_sendflag, which the loop reads to build the next frame.
 * g_receive_flag and autoResetEvent pace the exchange: a request resets the event and waits on it,
 * and a signal ends the wait early. The upgrade path runs from txButton11_Click through
 * Answer_Upgrade_Request, SendUpgradeData and ReSendUpgradeData, guarded by timer2, timer3 and
 * whether txButton11 is enabled.
 */
using System;
using System.IO;
using System.Net.NetworkInformation;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using TX.Framework.WindowUI.Forms;

namespace ZenriVia
{
    public partial class MainForm : TX.Framework.WindowUI.Forms.MainForm
    {
        /// <summary>
        ///  通信
        /// </summary>
        private void WriteProtocolTaskMethod(CancellationToken token)
        {
            // Single loop that drives the serial link. It first repeats a version request every
            // 500 ms until autoResetEvent is set. After that it serves one action per pass, chosen
            // by g_sendflag: 1 read threshold, 2 write threshold, 3 set clock, 4 read clock, 5
            // send curve, 6 export log, 7 start upgrade, 8 idle during upgrade, and anything else
            // runs the status poll. Cancellation is checked once per pass.
            ushort retError = 0;
            // The handshake leaves this do-while only when a wait of up to 500 ms returns true,
            // that is, when something signals autoResetEvent. Each pass also clears g_sendflag and
            // g_receive_flag, so commands queued by buttons before the device answered are dropped
            // rather than sent later.
            do
            {
                token.ThrowIfCancellationRequested();
                byte[] RequestedMessage = protocol.RequestBMSVersion();

                // While txButton11 is disabled, as txButton11_Click leaves it when an upgrade
                // starts, no version request is sent, but the pass still waits and clears both
                // flags. Reset after the write discards a signal left over from before this
                // request, so a stale signal cannot end the handshake.
                if (this.txButton11.Enabled == true)
                {
                    retError = this.serialPort.WriteData(RequestedMessage);
                    if (retError != 0)
                    {
                        WriteDataWrong();
                    }
                    SerialportSendPrintLog(RequestedMessage);
                    autoResetEvent.Reset();
                }

                g_sendflag = 0;
                g_receive_flag = 0;
            } while (autoResetEvent.WaitOne(500) != true);

            // This loop has no exit condition; the method leaves it only through the exception
            // thrown by ThrowIfCancellationRequested once token is cancelled.
            while (true)
            {
                token.ThrowIfCancellationRequested();
                byte[] RequestedMessage;
                // The branches below run only while txButton11 is enabled. When it is disabled,
                // only flag 7 is served by the branch at the end, and a pass with any other flag
                // does nothing.
                if (this.txButton11.Enabled == true)
                {
                    // Flag 1 reads the parameter at g_startaddress, which one of the tree views
                    // set; txButton2_Click queues it.
                    if (g_sendflag == 1)
                    {
                        RequestedMessage = protocol.CheckThresholdValueOrReThresholdValue(g_startaddress);
                        retError = this.serialPort.WriteData(RequestedMessage);
                        if (retError != 0)
                        {
                            WriteDataWrong();
                        }
                        SerialportSendPrintLog(RequestedMessage);
                        autoResetEvent.Reset();
                        // One-shot commands wait up to 500 ms for a reply. They then drop back to
                        // flag 0, so polling resumes whether or not the reply came, unless another
                        // command was queued meanwhile.
                        autoResetEvent.WaitOne(500);
                        if (g_sendflag == 1) g_sendflag = 0;
                    }
                    else if (g_sendflag == 8)
                    {
                        // Flag 8 is set by Receive_Upgrade_Command; it sends nothing and only paces
                        // the loop at up to 500 ms per pass.
                        autoResetEvent.Reset();
                        autoResetEvent.WaitOne(500);
                    }
                    else if (g_sendflag == 2)
                    {
                        // g_value was already scaled to the raw register value by txButton1_Click,
                        // so it is sent as is.
                        RequestedMessage = protocol.ConfigThresholdValueOrReThresholdValue(g_startaddress, g_value);
                        retError = this.serialPort.WriteData(RequestedMessage);
                        if (retError != 0)
                        {
                            WriteDataWrong();
                        }
                        SerialportSendPrintLog(RequestedMessage);
                        autoResetEvent.Reset();
                        autoResetEvent.WaitOne(500);
                        if (g_sendflag == 2) g_sendflag = 0;
                    }
                    else if (g_sendflag == 3)
                    {
                        // time holds year, month, day, hour, minute and second in that order, as
                        // filled and range-checked by txButton4_Click.
                        RequestedMessage = protocol.BmsTimeSet(time);
                        retError = this.serialPort.WriteData(RequestedMessage);
                        if (retError != 0)
                        {
                            WriteDataWrong();
                        }
                        SerialportSendPrintLog(RequestedMessage);
                        autoResetEvent.Reset();
                        autoResetEvent.WaitOne(500);
                        if (g_sendflag == 3) g_sendflag = 0;
                    }
                    else if (g_sendflag == 4)
                    {
                        RequestedMessage = protocol.BmsTimeCheck();
                        retError = this.serialPort.WriteData(RequestedMessage);
                        if (retError != 0)
                        {
                            WriteDataWrong();
                        }
                        SerialportSendPrintLog(RequestedMessage);
                        autoResetEvent.Reset();
                        autoResetEvent.WaitOne(500);
                        if (g_sendflag == 4) g_sendflag = 0;
                    }
                    else if (g_sendflag == 5)
                    {
                        // CurveValue carries the 100 values parsed by txButton8_Click, which also
                        // set g_startaddress to the curve start.
                        RequestedMessage = protocol.CurveConfig(g_startaddress, CurveValue);
                        retError = this.serialPort.WriteData(RequestedMessage);
                        if (retError != 0)
                        {
                            WriteDataWrong();
                        }
                        SerialportSendPrintLog(RequestedMessage);
                        autoResetEvent.Reset();
                        autoResetEvent.WaitOne(500);
                        if (g_sendflag == 5) g_sendflag = 0;
                    }
                    else if (g_sendflag == 6)
                    {
                        // Log export alternates on g_receive_flag. A request is sent when the flag
                        // is 0 and sets it to 1, and a pass that finds it at 1 clears it.
                        if (g_receive_flag == 0)
                        {
                            try
                            {
                                // The export ends when the bar, which FileLogReceive sets to the
                                // number of records received, reaches LogFileCount, or when
                                // ten-record requests already cover it. Example with LogFileCount
                                // 25: requests go out at logsendcount 0, 10 and 20, leaving it at
                                // 30, so the next pass that finds g_receive_flag at 0 ends the
                                // export even if no reply came.
                                if (this.progressBar1.Value >= LogFileCount || logsendcount > LogFileCount)
                                {
                                    logreceivecount = 0;
                                    g_sendflag = 0;
                                    g_receive_flag = 0;
                                    logsendcount = 0;
                                    // The label and bar are changed through Invoke so the update
                                    // runs on the thread that owns the controls.
                                    this.Invoke(new MethodInvoker(() =>
                                    {
                                        label44.Text = tranlate_str("导出完成!");
                                        progressBar1.Value = 0;
                                    }));
                                    // g_sendflag is now 0, so the next pass goes to the status
                                    // poll.
                                    continue;
                                }

                                // The request index follows the records received, not those
                                // requested: after 20 records arrived the index is 120. If a reply
                                // is lost, logreceivecount does not move, so the same index is
                                // asked for again while logsendcount still advances by 10.
                                ushort number = (ushort)(6 * logreceivecount);
                                RequestedMessage = protocol.FileLogSend(number);
                                retError = this.serialPort.WriteData(RequestedMessage);
                                if (retError != 0)
                                {
                                    WriteDataWrong();
                                }
                                // Ten records are counted per request, matching the ten that
                                // FileLogReceive decodes per frame.
                                logsendcount += 10;
                                g_receive_flag = 1;
                                SerialportSendPrintLog(RequestedMessage);
                                autoResetEvent.Reset();
                                autoResetEvent.WaitOne(500);
                            }
                            catch
                            {
                                // An exception here, such as from Invoke or WriteData, is shown
                                // and leaves g_sendflag at 6, so the next pass tries again.
                                MessageBox.Show(tranlate_str("执行超时"));
                            }
                        }
                        else
                        {
                            g_receive_flag = 0;
                        }
                    }
                    else if (g_sendflag == 7)
                    {
                        // Both flag 7 branches send the same start-upgrade request, so it goes out
                        // whether the loop sees the flag before or after txButton11_Click disables
                        // txButton11. The 10 s wait gives the device time to answer, and the flag
                        // is cleared whether or not a reply came.
                        RequestedMessage = protocol.One_Click_Upgrade();
                        retError = this.serialPort.WriteData(RequestedMessage);
                        if (retError != 0)
                        {
                            WriteDataWrong();
                        }
                        SerialportSendPrintLog(RequestedMessage);
                        autoResetEvent.Reset();
                        autoResetEvent.WaitOne(10000);
                        g_sendflag = 0;
                    }
                    else
                    {
                        // The arguments for the voltage and temperature requests are read from two
                        // text boxes on each polling pass. Text above 255 shows a message and
                        // falls back to 8 and 6; e.g. 300 gives a message and 8, and the message
                        // repeats every pass until the box is corrected. Text that is not a number
                        // from 0 to 65535 makes Convert.ToUInt16 throw.
                        ushort val1 = Convert.ToUInt16(this.txTextBox11.Text);
                        ushort val2 = Convert.ToUInt16(this.txTextBox12.Text);
                        if ((val1< 0) || (val1 > 255))
                        {
                            MessageBox.Show(tranlate_str("参数设置超出范围"));
                            val1 = 8;
                        }
                        if ((val2 < 0) || (val2 > 255))
                        {
                            MessageBox.Show(tranlate_str("参数设置超出范围"));
                            val2 = 6;
                        }
                        // The poll steps count through 1 to 6, one request per pass: 1 ambient
                        // temperature, 2 overview, 3 alarms and faults, 4 battery temperature, 5
                        // battery voltage, 6 board temperature. A count of 0 sends nothing and
                        // only moves on to 1. Every request sent here except the board temperature
                        // sets g_receive_flag to 1, which the else branch below treats as still
                        // unanswered.
                        if (g_receive_flag == 0)
                        {
                            // Voltage is sent only on every third visit to count 5: s_num counts
                            // visits and the request goes out once it exceeds 2, after which it
                            // restarts at 1. From s_num 1 the visits see 1, 2 and 3, and only the
                            // third sends. Visits that skip it still advance count.
                            if (count == 5)
                            {
                                if (s_num > 2)
                                {
                                    RequestedMessage = protocol.RequestBatteryVoltage(val1);
                                    retError = this.serialPort.WriteData(RequestedMessage);

                                    if (retError != 0)
                                    {
                                        WriteDataWrong();
                                    }
                                    g_receive_flag = 1;
                                    SerialportSendPrintLog(RequestedMessage);
                                    autoResetEvent.Reset();
                                    autoResetEvent.WaitOne(500);
                                    s_num = 0;
                                }
                                s_num++;
                            }
                            else if (count == 4)
                            {
                                RequestedMessage = protocol.RequestBatteryTemperature(val2);
                                retError = this.serialPort.WriteData(RequestedMessage);
                                if (retError != 0)
                                {
                                    WriteDataWrong();
                                }
                                g_receive_flag = 1;
                                SerialportSendPrintLog(RequestedMessage);
                                autoResetEvent.Reset();
                                autoResetEvent.WaitOne(500);
                            }
                            else if (count == 3)
                            {
                                RequestedMessage = protocol.RequestBMSAlarmAndFault();
                                retError = this.serialPort.WriteData(RequestedMessage);
                                if (retError != 0)
                                {
                                    WriteDataWrong();
                                }
                                g_receive_flag = 1;
                                SerialportSendPrintLog(RequestedMessage);
                                autoResetEvent.Reset();
                                // The alarm and fault request waits up to 1000 ms, twice as long
                                // as the other poll requests.
                                autoResetEvent.WaitOne(1000);
                            }
                            else if (count == 2)
                            {
                                RequestedMessage = protocol.RequestBMSOverview(versiontype);
                                retError = this.serialPort.WriteData(RequestedMessage);
                                if (retError != 0)
                                {
                                    WriteDataWrong();
                                }
                                g_receive_flag = 1;
                                SerialportSendPrintLog(RequestedMessage);
                                autoResetEvent.Reset();
                                autoResetEvent.WaitOne(500);
                            }
                            else if (count == 1)
                            {
                                // Without radioButton2 checked or versiontype "77", this step
                                // sends nothing and only advances count.
                                if (radioButton2.Checked == true || versiontype == "77")
                                {
                                    RequestedMessage = protocol.RequestAmbientTemperature();
                                    retError = this.serialPort.WriteData(RequestedMessage);
                                    if (retError != 0)
                                    {
                                        WriteDataWrong();
                                    }
                                    g_receive_flag = 1;
                                    SerialportSendPrintLog(RequestedMessage);
                                    autoResetEvent.Reset();
                                    autoResetEvent.WaitOne(500);
                                }
                            }
                            else if (count == 6)
                            {
                                // This request leaves g_receive_flag at 0. count = 0 followed by
                                // count++ restarts the cycle at 1.
                                RequestedMessage = protocol.RequestBoardTemperature();
                                retError = this.serialPort.WriteData(RequestedMessage);
                                if (retError != 0)
                                {
                                    WriteDataWrong();
                                }
                                SerialportSendPrintLog(RequestedMessage);
                                autoResetEvent.Reset();
                                autoResetEvent.WaitOne(500);
                                count = 0;
                            }
                            count++;
                        }
                        else
                        {
                            // Reached when a pass finds g_receive_flag still 1, that is, nothing
                            // cleared it during the previous request's wait. The loop waits up to
                            // 5 s more without checking whether it was signalled, then, unless an
                            // upgrade has disabled txButton11, repeats the version handshake until
                            // a signal arrives; that handshake also clears both flags and any
                            // queued command.
                            autoResetEvent.WaitOne(5000);
                            if (txButton11.Enabled == true)
                            {
                                do
                                {
                                    token.ThrowIfCancellationRequested();
                                    if (this.txButton11.Enabled == true)
                                    {
                                        RequestedMessage = protocol.RequestBMSVersion();
                                        retError = this.serialPort.WriteData(RequestedMessage);
                                        if (retError != 0)
                                        {
                                            WriteDataWrong();
                                        }
                                        SerialportSendPrintLog(RequestedMessage);
                                        autoResetEvent.Reset();

                                        g_sendflag = 0;
                                        g_receive_flag = 0;
                                    }

                                } while (autoResetEvent.WaitOne(500) != true);
                            }
                        }
                    }
                }
                else if (g_sendflag == 7)
                {
                    // Reached while txButton11 is disabled, the state txButton11_Click leaves it
                    // in; it matches the flag 7 branch above.
                    RequestedMessage = protocol.One_Click_Upgrade();
                    retError = this.serialPort.WriteData(RequestedMessage);
                    if (retError != 0)
                    {
                        WriteDataWrong();
                    }
                    SerialportSendPrintLog(RequestedMessage);
                    autoResetEvent.Reset();
                    autoResetEvent.WaitOne(10000);
                    g_sendflag = 0;
                }
            }
        }

        private void txTextBoxLog_DoubleClick(object sender, EventArgs e)
        {
            // Double-clicking the log box empties it.
            this.txTextBoxLog.Clear();
        }

        private void txTextBoxLog_TextChanged(object sender, EventArgs e)
        {
            // Moving the caret to the end before ScrollToCaret keeps the newest log line in view
            // after every change, including Clear.
            this.txTextBoxLog.SelectionStart = this.txTextBoxLog.Text.Length;//滚动条自动到底部
            this.txTextBoxLog.ScrollToCaret();
        }

        private void tcBoxComName_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void dataGridViewBatt_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {

        }

        private void txTextBoxBatteryStatus_Load(object sender, EventArgs e)
        {

        }

        private void textBox1_TextChanged(object sender, EventArgs e)
        {

        }

        private void tcBoxComBaudRate_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void button3_Click(object sender, EventArgs e)
        {

        }

        private void txComboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Only nodes whose text contains a full-width colon select a parameter; other nodes
            // leave txTextBox1 and g_startaddress as they were. The node Name must be the address
            // in decimal digits, e.g. "28672" for 0x7000, or ushort.Parse throws.
            string txt = e.Node.Text;
            int Indexnum = txt.IndexOf("：");
            // The value box is cleared on every selection, so a value typed for the previous
            // parameter cannot be written to the new one; txButton1_Click refuses an empty box.
            this.txTextBox2.Text = "";
            if (Indexnum > -1)
            {
                this.txTextBox1.Text = e.Node.Text;
                g_startaddress = ushort.Parse(e.Node.Name);
            }
        }

        private void treeView2_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Same selection rule as treeView1_AfterSelect.
            string txt = e.Node.Text;
            int Indexnum = txt.IndexOf("：");
            this.txTextBox2.Text = "";
            if (Indexnum > -1)
            {
                this.txTextBox1.Text = e.Node.Text;
                g_startaddress = ushort.Parse(e.Node.Name);
            }
        }

        private void treeView3_AfterSelect(object sender, TreeViewEventArgs e)
        {
            string txt = e.Node.Text;
            int Indexnum = txt.IndexOf("：");
            this.txTextBox2.Text = "";
            if (Indexnum > -1)
            {
                this.txTextBox1.Text = e.Node.Text;
                g_startaddress = ushort.Parse(e.Node.Name);
            }
        }

        private void txButton3_Click(object sender, EventArgs e)
        {
            // Clears the written values and curve rows listed in listBox1.
            this.listBox1.Items.Clear();
        }

        private void txButton2_Click(object sender, EventArgs e)
        {
            // The loop sends the read for g_startaddress on its next pass.
            g_sendflag = 1; //读取指令
        }

        private void txButton1_Click(object sender, EventArgs e)
        {
            // These addresses can only be read here; 0x7200 is also the curve start set by
            // txButton8_Click, so curve values are written only through flag 5.
            if (g_startaddress== 0x7200 || g_startaddress == 0x7264|| g_startaddress == 0x72C8 || g_startaddress == 0x732C || g_startaddress == 0x7390 || g_startaddress == 0x739A)
            {
                MessageBox.Show(tranlate_str("此参数只能查询"));
            }
            else if (this.txTextBox2.Text == "")
            {
                MessageBox.Show(tranlate_str("请设置参数"));
            }
            else
            {
                // The typed value becomes the unsigned register value by the address's scaling:
                // offset 50, factor 10, factor 10 with offset 1000, or unscaled. Each range steps
                // in threes and skips the address at offset 2 of every step; e.g. 0x7013 and
                // 0x7014 use offset 50, while 0x7015 matches none of the scaled rules and is sent
                // unscaled. Text that is not a number makes Convert.ToDecimal throw.
                decimal val = Convert.ToDecimal(this.txTextBox2.Text);
                //计数 1 偏移 50
                if ((g_startaddress >= 0x7013 && g_startaddress <= 0x7059 && (g_startaddress - 0x7013) % 3 != 2)
                    || (g_startaddress >= 0x7088 && g_startaddress <= 0x70A1 && (g_startaddress - 0x7088) % 3 != 2)
                    || (g_startaddress >= 0x70C4 && g_startaddress <= 0x70C8 && (g_startaddress - 0x70C4) % 3 != 2)
                    || (g_startaddress == 0x7988)
                    || (g_startaddress >= 0x70D3 && g_startaddress <= 0x70DA && (g_startaddress - 0x70D3) % 3 != 2))
                {
                    if (val<-50 || val>205)
                    {
                        MessageBox.Show(tranlate_str("参数设置超出范围"));
                        return;
                    }
                    // E.g. -20 gives 30 and 205 gives 255; the cast to ushort drops any fraction,
                    // so 12.7 gives 62.
                    g_value = (ushort)(val + 50);
                }
                //计数 0.1
                else if ((g_startaddress >= 0x7001 && g_startaddress <= 0x7011 && (g_startaddress - 0x7001) % 3 != 2)
                    || (g_startaddress >= 0x705B && g_startaddress <= 0x706B && (g_startaddress - 0x705B) % 3 != 2)
                    || (g_startaddress >= 0x707F && g_startaddress <= 0x7086 && (g_startaddress - 0x707F) % 3 != 2)
                    || (g_startaddress >= 0x70BE && g_startaddress <= 0x70C2 && (g_startaddress - 0x70BE) % 3 != 2)
                    || (g_startaddress == 0x7807) || (g_startaddress == 0x7809) || (g_startaddress == 0x780B) || (g_startaddress == 0x7985) || (g_startaddress == 0x7987)
                    || (g_startaddress == 7) || (g_startaddress == 8) || (g_startaddress == 0x7810) || (g_startaddress == 0x7811))
                {
                    if (val<0 || val > 5000)
                    {
                        MessageBox.Show(tranlate_str("参数设置超出范围"));
                        return;
                    }
                    // E.g. 12.34 gives 123; the 0..5000 range keeps the result at most 50000,
                    // within ushort.
                    g_value =(ushort)( val * 10);
                }
                //计数 0.1 偏移 -1000
                else if ((g_startaddress >= 0x706D && g_startaddress <= 0x707D && (g_startaddress - 0x706D) % 3 != 2)
                    || (g_startaddress == 0x7808) || (g_startaddress == 0x780A) || (g_startaddress == 0x780C) || (g_startaddress == 0x7907)
                    || (g_startaddress == 0x70CA) || (g_startaddress == 0x70CB) || (g_startaddress == 0x7101))
                {
                    if (val < -1000 || val > 1000)
                    {
                        MessageBox.Show(tranlate_str("参数设置超出范围"));
                        return;
                    }
                    // E.g. -12.5 gives 9875, -1000 gives 0 and 1000 gives 20000.
                    g_value = (ushort)((val + 1000) * 10);
                }
                //计数 1
                else 
                {
                    if (val < 0 || val > 65535)
                    {
                        MessageBox.Show(tranlate_str("参数设置超出范围"));
                        return;
                    }
                    // E.g. 12.9 gives 12, while 65535.5 is refused by the range check.
                    g_value = (ushort)val;
                }
                // The address label and raw text are logged before the write is queued; the loop
                // sends it on its next pass.
                this.listBox1.Items.Add(this.txTextBox1.Text + this.txTextBox2.Text);
                g_sendflag = 2;
            }
        }

        private void txButton4_Click(object sender, EventArgs e)
        {
            // The six boxes are year, month, day, hour, minute and second; an empty or non-numeric
            // box makes Convert.ToUInt16 throw before any check. The year must be 1000..3000 and
            // every other field within its upper bound, or nothing is queued.
            time[0] = Convert.ToUInt16(this.txTextBox5.Text);
            time[1] = Convert.ToUInt16(this.txTextBox6.Text);
            time[2] = Convert.ToUInt16(this.txTextBox7.Text);
            time[3] = Convert.ToUInt16(this.txTextBox8.Text);
            time[4] = Convert.ToUInt16(this.txTextBox9.Text);
            time[5] = Convert.ToUInt16(this.txTextBox10.Text);
            if ((time[0]<1000 || time[0] > 3000) || (time[1]<0 || time[1] > 12) || (time[2]<0 || time[2] > 31) || (time[3] < 0 || time[3] > 23) ||
                (time[4] < 0 || time[4] > 59)|| (time[5] < 0 || time[5] > 59))
            {
                MessageBox.Show(tranlate_str("参数设置超出范围"));
            }
            else
                g_sendflag = 3;
        }

        private void txButton5_Click(object sender, EventArgs e)
        {
            g_sendflag = 4;
        }

        private void txButton6_Click(object sender, EventArgs e)
        {
            // Copies the PC clock into the six boxes, four digits for the year and two for the
            // others; it sends nothing, so txButton4 must still be clicked.
            DateTime dt = DateTime.Now;
            this.txTextBox5.Text = dt.Year.ToString("d4");
            this.txTextBox6.Text = dt.Month.ToString("d2");
            this.txTextBox7.Text = dt.Day.ToString("d2");
            this.txTextBox8.Text = dt.Hour.ToString("d2");
            this.txTextBox9.Text = dt.Minute.ToString("d2");
            this.txTextBox10.Text = dt.Second.ToString("d2");
        }

        private void txTextBox2_KeyPress(object sender, KeyPressEventArgs e)
        {
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
        }

        private void txButton7_Click(object sender, EventArgs e)
        {
            // EndsWith here is case-sensitive, so a name ending in ".INI" is rejected even though
            // the dialog filter may list it.
            this.openFileDialog1.Filter = tranlate_str("文本文件") + "（*.ini）|*.ini";
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                this.txTextBox3.Text = openFileDialog1.FileName;
                if (!openFileDialog1.FileName.EndsWith(".ini"))
                {
                    MessageBox.Show(tranlate_str("文件类型错误"));
                    this.txTextBox3.Text = null;
                }
            }
        }

        private void txButton8_Click(object sender, EventArgs e)
        {
            // The curve file must be "SOC:" followed by at least 100 comma-separated numbers, e.g.
            // "SOC:100,98,...". Splitting on both ':' and ',' puts the tag in strTemp[0] and the
            // values from strTemp[1] on.
            string file = this.txTextBox3.Text;
            if (file == "") { MessageBox.Show(tranlate_str("文件不存在")); return; }
            string str = System.IO.File.ReadAllText(file);
            // An empty file only shows a message; execution goes on, and the split yields one
            // empty string, which fails the tag check and returns.
            if (str=="")
            {
                MessageBox.Show(tranlate_str("文件没有数据"));
            }
            string[] strTemp = str.Split(new char[] { ':', ',' });
            if (strTemp[0] == "SOC")
            {
                g_startaddress = 0x7200; //设置第一个曲线地址
            }
            else
                return;
            //获取前100个数据
            try
            {
                for(int i=0; i < 100; i++) 
                {
                    // Fewer than 100 values, or one that is not a 0..65535 number, throws here.
                    // The catch shows it and leaves g_sendflag unchanged; CurveValue keeps what
                    // was copied before the failure.
                    CurveValue[i] = Convert.ToUInt16(strTemp[i + 1]);
                }
                // The 100 values are echoed five to a line, giving 20 lines in listBox1.
                for(int i = 0; i < 100; i+= 5)
                {
                    this.listBox1.Items.Add(CurveValue[i]+","+ CurveValue[i + 1] + "," + CurveValue[i + 2] + "," + CurveValue[i + 3] + ","+CurveValue[i + 4]+",");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }
            // Reached only when all 100 values parsed; the loop then sends CurveValue on its next
            // pass.
            g_sendflag = 5;
        }
        //事件记录导出
        private void txButton9_Click(object sender, EventArgs e)
        {
            // LogFileCount is the number of records to export, 1 to 112; non-numeric text makes
            // Convert.ToInt32 throw.
            this.LogFileCount = Convert.ToInt32(this.txTextBox4.Text);
            if (this.LogFileCount > 112 || this.LogFileCount < 1)
            {
                MessageBox.Show(tranlate_str("参数设置范围为") + " 1-112");
                return;
            }
            // logreceivecount is non-zero while an export runs, so a second export is refused until
            // the first ends.
            if (logreceivecount != 0)
            {
                MessageBox.Show(tranlate_str("文件没有数据")); return;
            }
            this.saveFileDialog1.Filter = tranlate_str("文本文件") + "（*.csv）|*.csv";
            if (saveFileDialog1.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            label44.Text = tranlate_str("加载中") + "...";
            // LogFilePath is kept for FileLogReceive, which appends each decoded record to it.
            LogFilePath = saveFileDialog1.FileName;
            string row = tranlate_str("故障时间") + "," + tranlate_str("故障名称") + "," + tranlate_str("故障等级") + "," + tranlate_str("从机编号") +","+ tranlate_str("设备编号") +","+ tranlate_str("单体编号") +","+ tranlate_str("故障值");
            // Opened with append set, so picking an existing file adds the header after its
            // content. It is written as GB2312, like the rows in FileLogReceive. A file that cannot
            // be written, e.g. one held open elsewhere, is reported and no export starts.
            try
            {
                using (StreamWriter writetext = new StreamWriter(LogFilePath, true, Encoding.GetEncoding("gb2312")))
                {
                    writetext.WriteLine(row);
                }
            }
            catch (Exception ex)
            {
                label44.Text = ex.Message;
                MessageBox.Show(ex.Message);
                return;
            }
            // The bar counts records, the same unit as logreceivecount.
            this.progressBar1.Maximum = LogFileCount;
            g_sendflag = 6;
        }

        /// <summary>
        /// Decodes one log reply of ten 12-byte records, the first starting at byte 5, and appends
        /// one CSV row per record to LogFilePath. Within a record, byte 0 is the year minus 2000 or
        /// 0xFF for no more records, bytes 1 to 5 month, day, hour, minute and second, 6 the fault
        /// code, 7 the level, 8 a slave, device or event number, 9 the cell number, and 10 and 11
        /// the value, high byte first. A frame shorter than 125 bytes throws at the first record
        /// that runs past its end, which ends the export.
        /// </summary>
        private void FileLogReceive(byte[] data)
        {
            string row;
            for (int i = 0; i < 10; i++)
            {
                // logreceivecount advances before the check, so it is the 1-based number of this
                // record. Example with LogFileCount 25: the third frame writes records 21 to 25,
                // and at i = 5 the count reaches 26, so the export ends and the rest of that frame
                // is dropped.
                logreceivecount++;
                
                try
                {
                    if (logreceivecount > LogFileCount)
                    {
                        logreceivecount = 0;
                        g_sendflag = 0;
                        logsendcount = 0;
                        g_receive_flag = 0;
                        label44.Text = tranlate_str("导出完成!");
                        progressBar1.Value = 0;
                        break;
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    return;
                }
                // The value stays within the bar's range: once logreceivecount passes
                // LogFileCount, which txButton9_Click set as Maximum, the check above has already
                // ended the export.
                this.progressBar1.Value = logreceivecount;//显示进度条
                // An exception while decoding or writing a record ends the export, and its message
                // is shown in place of the completion text.
                try
                {
                    // A year byte of 0xFF means the device has no more records: a placeholder row
                    // is written and the export ends early, the bar shown full before being reset.
                    if (data[5 + 12 * i] == 0xFF)
                    {
                        row = "-,-,-,-,-,-,-";
                        using (StreamWriter writetext = new StreamWriter(LogFilePath, true, Encoding.GetEncoding("gb2312")))
                        {
                            writetext.WriteLine(row);
                        }
                        this.progressBar1.Value = this.LogFileCount;//显示进度条
                        logreceivecount = 0;
                        g_sendflag = 0;
                        logsendcount = 0;
                        g_receive_flag = 0;
                        label44.Text = tranlate_str("导出完成!");
                        progressBar1.Value = 0;
                        return;
                    }
                    // The time fields are not zero-padded, so a minute byte of 5 prints as 5, not
                    // 05.
                    int year = data[5 + 12 * i] + 2000;
                    string eventtime = year.ToString() + "/" + data[6 + 12 * i].ToString() + "/" + data[7 + 12 * i].ToString() + "-" + data[8 + 12 * i].ToString() + ":" + data[9 + 12 * i].ToString() + ":" + data[10 + 12 * i].ToString();
                    string faultname;
                    // Codes past the end of protocol.FaultName, and levels above 3, are written as
                    // their raw number; levels 0..3 index protocol.FaultLevel directly.
                    if (data[11 + 12 * i] < protocol.FaultName.Length)
                        faultname = protocol.FaultName[data[11 + 12 * i]];
                    else
                        faultname = data[11 + 12 * i].ToString();
                    string faultlevel;
                    if (data[12 + 12 * i]>3)
                        faultlevel = data[12 + 12 * i].ToString();
                    else
                        faultlevel = protocol.FaultLevel[data[12 + 12 * i]];
                    string cellnumber = data[14 + 12 * i].ToString();
                    // The value is big-endian: bytes 0x01 and 0xF4 give 500, written as 450 for
                    // code 9, -950 for code 3, 5 for code 1, 0.05 for code 5, 50 for code 11 and
                    // 500 for unlisted codes.
                    int val = (data[15 + 12 * i] << 8) | data[16 + 12 * i];
                    decimal value;
                    int faultcode = data[11 + 12 * i];
                    //log86 温度，计数 1 偏移50
                    if( faultcode==9 || faultcode == 10|| faultcode == 18|| faultcode == 19|| (faultcode>23 && faultcode < 29) || faultcode == 33)
                    {
                        value = val - 50;
                    }
                    //计数 0.1 偏移 -1000
                    else if(faultcode == 3|| faultcode == 4)
                    {
                        value = (decimal)val / 10 - 1000;
                    }
                    //计数0.01
                    else if (faultcode == 1 || faultcode == 2)
                    {
                        value = (decimal)val / 100;
                    }
                    //计数0.0001
                    else if (faultcode == 5 || faultcode == 6)
                    {
                        value = (decimal)val / 10000;
                    }
                    //计数0.1
                    else if (faultcode == 11)
                    {
                        value = (decimal)val / 10;
                    }
                    //计数1
                    else
                    {
                        value = val;
                    }
                    string faultvalue = value.ToString();
                    string devCode,slavenumber;
                    // Code 0x11 reads byte 13 as a device type (names for 0..27). Code 0x20 reads
                    // it as a system event (names for 1..10, 0xFE for abnormal run) and blanks the
                    // level. Any other code reads byte 13 as the slave number.
                    if (data[11 + 12 * i] == 0x11)
                    {
                        if (data[13 + 12 * i] > 27)
                            devCode = data[13 + 12 * i].ToString();
                        else
                            devCode = protocol.DeviceType[data[13 + 12 * i]];
                        slavenumber = "-";
                    }
                    else if (data[11 + 12 * i] == 0x20)
                    {
                        if (data[13 + 12 * i] == 0xFE)
                        {
                            devCode = tranlate_str("进入异常运行");
                        }
                        else if ((data[13 + 12 * i] > 10) || data[13 + 12 * i] <= 0)
                            devCode = data[13 + 12 * i].ToString();
                        else
                            devCode = protocol.SystemEvent[data[13 + 12 * i]];
                        slavenumber = "-";
                        faultlevel="-";
                    }
                    else
                    {
                        devCode = "-";
                        slavenumber = data[13 + 12 * i].ToString();
                    }
           
                    // The column order matches the header written by txButton9_Click.
                    row = eventtime + "," + faultname + "," + faultlevel + "," + slavenumber + "," + devCode + "," + cellnumber + "," + faultvalue;
                    // Each row opens, appends and closes the file, so rows already written stay on
                    // disk if a later record fails.
                    using (StreamWriter writetext = new StreamWriter(LogFilePath, true, Encoding.GetEncoding("gb2312")))
                    {
                        writetext.WriteLine(row);
                    }
                }
                catch (Exception ex)
                {
                    // Resetting the counters and flags returns the loop to polling and lets
                    // txButton9_Click start a new export.
                    logreceivecount = 0;
                    g_sendflag = 0;
                    logsendcount = 0;
                    g_receive_flag = 0;
                    label44.Text = ex.Message;
                    progressBar1.Value = 0;
                    MessageBox.Show(ex.Message);
                    return;
                }
            }
        }
        private void label43_Click(object sender, EventArgs e)
        {

        }


        private void txTextBox4_Load(object sender, EventArgs e)
        {

        }

        private void tabPage3_Click(object sender, EventArgs e)
        {

        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            // Shows the time elapsed since DateTimeStart, refreshed on each tick.
            toolStripStatusLabelTime.Text = DateDiff(DateTimeStart, DateTime.Now);
        }
        /// <summary>
        /// Subtracts the tick counts and takes Duration, so the order of the two times does not
        /// matter. The result lists whole days, hours, minutes and seconds, each followed by its
        /// translated unit; e.g. 90061 s gives 1, 1, 1 and 1. Any exception leaves the result null.
        /// </summary>
        private string DateDiff(DateTime DateTime1, DateTime DateTime2)
        {
            string dateDiff = null;
            try
            {
                TimeSpan ts1 = new TimeSpan(DateTime1.Ticks);
                TimeSpan ts2 = new TimeSpan(DateTime2.Ticks);
                TimeSpan ts = ts1.Subtract(ts2).Duration();
                dateDiff = ts.Days.ToString() + tranlate_str("天") + ts.Hours.ToString() + tranlate_str("时") + ts.Minutes.ToString() + tranlate_str("分") + ts.Seconds.ToString()+tranlate_str("秒");
            }
            catch
            {
            }
            return dateDiff;
        }

        private void txButton10_Click(object sender, EventArgs e)
        {
            // The upgrade bar is cleared when a new file is picked; as with .ini, EndsWith is
            // case-sensitive, so ".s19" is rejected.
            this.progressBar2.Value = 0;
            this.openFileDialog2.Filter = tranlate_str("文本文件") + "（*.S19）|*.S19";
            if (openFileDialog2.ShowDialog() == DialogResult.OK)
            {
                this.txTextBox13.Text = openFileDialog2.FileName;
                if (!openFileDialog2.FileName.EndsWith(".S19"))
                {
                    MessageBox.Show(tranlate_str("文件类型错误"));
                    this.txTextBox13.Text = null;
                }

            }
        }

        private void txButton11_Click(object sender, EventArgs e)
        {
            string file = this.txTextBox13.Text;
            
            if (file == "") { MessageBox.Show(tranlate_str("文件不存在")); return; }
            // The project tag is the segment after the first dot in the file name; e.g.
            // "fw.77.S19" gives "77". It must equal versiontype unless versiontype is a single
            // space.
            string[] strTemp = Path.GetFileName(file).Split(new char[] { '.'});
            if (strTemp[1] != versiontype&& versiontype!=" ")
            {
                MessageBox.Show(tranlate_str("文件项目不对，请确认升级文件！")); return;
            }
            this.progressBar2.Value = 0;
            // The upgrade needs the link running, detected by the start/stop button showing its
            // stop text.
            if (txButtonStartCommunication.Text != tranlate_str("停止通信"))    { 
                MessageBox.Show(tranlate_str("请打开串口")); return;
            }
            // timer2 bounds the wait for the device to accept the upgrade: Receive_Upgrade_Command
            // stops it, otherwise timer2_Tick reports a timeout. timer3 watches each sent line
            // through timer3flag. Disabling txButton11 is what lets Answer_Upgrade_Request,
            // SendUpgradeData and ReSendUpgradeData act, and routes the loop to its upgrade
            // branch.
            g_sendflag = 7;
            timer2.Enabled = true;
            timer3.Enabled = true;
            txButton11.Enabled = false;
            txButton10.Enabled = false;
            txButton12.Enabled = true;
            label45.Text = tranlate_str("准备升级");
            // Clearing the stop flag keeps an earlier txButton12 click from cancelling the first
            // line of this upgrade.
            g_upgrade_reset_flag = 0;
            // The reader stays open across calls. SendUpgradeData reads one line per call, and the
            // reader is closed after the S9 record, when resends run out, or here when an upgrade
            // that ended another way left it open.
            if (reader != null) reader.Close();
            reader = new StreamReader(file, System.Text.Encoding.GetEncoding("gb2312"));
            m_update_step = 0;//升级标志
        }

        private void Receive_Upgrade_Command()
        {
            // Stopping timer2 cancels the timeout armed by txButton11_Click, and g_sendflag 8 is a
            // state the loop answers only by waiting, so it sends no request of its own until the
            // flag changes.
            timer2.Enabled = false;
            g_sendflag = 8;
        }

        private void Answer_Upgrade_Request()
        {
            string file = this.txTextBox13.Text; 
            // Acts only during an upgrade, while txButton11 is disabled.
            if (txButton11.Enabled != true)
            {
                try
                {
                    string str = System.IO.File.ReadAllText(file);
                    if (str == "")
                    {
                        MessageBox.Show(tranlate_str("无效文件"));
                    }
                    // Assumes about 76 characters per S-record line; e.g. a 7600-character file
                    // gives 100 steps. This runs on the serial thread, so the controls are set
                    // through Invoke.
                    this.Invoke(new MethodInvoker(() => progressBar2.Maximum = str.Length / 76));   //设置进度条最大值
                    // Waits up to 1 s before the first line, less if autoResetEvent is already
                    // signalled.
                    autoResetEvent.WaitOne(1000);
                    SendUpgradeData();
                    timer2.Enabled = false;
                    this.Invoke(new MethodInvoker(() => label45.Text = tranlate_str("正在升级")));
                }
                catch
                {
                    MessageBox.Show(tranlate_str("升级错误"));
                }
            }
        }

        private void timer2_Tick(object sender, EventArgs e)
        {
            // timer2 fires once per start because it disables itself; reaching here means
            // Receive_Upgrade_Command had not stopped it, so the buttons are restored and the loop
            // returns to polling.
            timer2.Enabled = false;
            this.txButton11.Enabled = true;
            this.txButton10.Enabled = true;
            label45.Text = tranlate_str("升级超时");
            g_sendflag = 0;
            MessageBox.Show(tranlate_str("升级超时1！"));
        }

        private void txButton12_Click(object sender, EventArgs e)
        {
            // Stopping timers and enabling txButton11 again also makes SendUpgradeData and
            // ReSendUpgradeData return without acting. The final WaitOne blocks the UI thread for
            // up to 500 ms.
            ushort retError = 0;
            // The S9 record is sent directly. g_upgrade_reset_flag = 1 makes the next
            // SendUpgradeData or ReSendUpgradeData call stop without sending.
            string reset_str = "S9030000FC"; //位升级指令
            g_upgrade_reset_flag = 1;
            timer2.Enabled = false;
            timer3.Enabled = false;
            this.txButton11.Enabled = true;
            this.txButton10.Enabled = true;
            label45.Text = tranlate_str("复位升级");
            progressBar2.Value = 0;
            retError = this.serialPort.WriteData(reset_str);
            if (retError != 0)
            {
                WriteDataWrong();
            }
            autoResetEvent.Reset();
            autoResetEvent.WaitOne(500);
            return;
        }

        
        
        private void SendUpgradeData()
        {
            // Does nothing unless an upgrade is running, that is, txButton11 is disabled.
            ushort retError = 0;
            //发送数据
            if (txButton11.Enabled != true)
            {
                try
                {
                    // Sends one S-record line per call and keeps it in ReSendstr for
                    // ReSendUpgradeData. At end of file nothing is sent.
                    sendstr =  reader.ReadLine();
                    if (sendstr != null)
                    {
                        ReSendstr = sendstr;
                        // The stop check comes after the line is read and stored in ReSendstr, so
                        // a stopped transfer has consumed that line; the flag is cleared, so only
                        // this one call is skipped.
                        if (g_upgrade_reset_flag == 1) //停止发送标志，停止向下位机发送数据
                        {
                            timer3flag = 0;
                            timeout = 0;
                            g_upgrade_reset_flag = 0;
                            return;
                        }
                        retError = this.serialPort.WriteData(sendstr);
                        if (retError != 0)
                        {
                            WriteDataWrong();
                        }
                        autoResetEvent.Reset();
                        autoResetEvent.WaitOne(10);
                        // The maximum is only an estimate, so the bar stops there on short lines.
                        this.Invoke(new MethodInvoker(() => progressBar2.Value = Math.Min(progressBar2.Value + 1, progressBar2.Maximum)));
                        // timer3flag 1 makes timer3_Tick count ticks until a reply for this line
                        // clears it.
                        timer3flag = 1;
                        // The S9 record ends the transfer: the reader is closed and the loop waits
                        // up to 10 s. It then sets g_receive_flag and signals autoResetEvent so a
                        // waiting loop pass wakes.
                        if (sendstr == "S9030000FC")
                        {
                            this.Invoke(new MethodInvoker(() =>
                            {
                                progressBar2.Value = progressBar2.Maximum;

                                label45.Text = tranlate_str("升级完成");
                            }));
                            timer2.Enabled = false;
                            timer3flag = 0;
                            timeout = 0;
                            reader.Close();
                            g_sendflag = 0;
                            autoResetEvent.WaitOne(10000);
                            g_receive_flag = 1;
                            autoResetEvent.Set();
                            this.Invoke(new MethodInvoker(() =>
                            {
                                this.txButton11.Enabled = true;
                                this.txButton10.Enabled = true;
                            }));
                            ReSendstr = null;
                        }
                        return;
                    }
                }
                catch
                {
                    // Any exception, such as reading after the reader was closed, ends the upgrade
                    // and restores the buttons through Invoke.
                    timer3flag = 0;
                    this.Invoke(new MethodInvoker(() =>
                    {
                        this.txButton11.Enabled = true;
                        this.txButton10.Enabled = true;
                        label45.Text = tranlate_str("升级错误");
                        progressBar2.Value = 0;
                    }));
                    MessageBox.Show(tranlate_str("升级有问题"));
                    g_sendflag = 0;
                    ReSendstr = null;
                    return;
                }
            }
        }

        private void ReSendUpgradeData()
        {
            ushort retError = 0;
            if (txButton11.Enabled != true)
            {
                try
                {
                    // g_recount counts resends of ReSendstr; counting from 0, eleven resends go
                    // out and the next call aborts. The abort mirrors the S9 path in
                    // SendUpgradeData: close the reader, wait, set g_receive_flag and signal the
                    // loop.
                    if (g_recount>10)
                    {
                        MessageBox.Show(tranlate_str("通信异常！"));
                        timer2.Enabled = false;
                        timer3flag = 0;
                        timeout = 0;
                        reader.Close();
                        g_sendflag = 0;
                        autoResetEvent.WaitOne(1000);
                        g_receive_flag = 1;
                        autoResetEvent.Set();
                        this.Invoke(new MethodInvoker(() =>
                        {
                            this.txButton11.Enabled = true;
                            this.txButton10.Enabled = true;
                        }));
                        g_recount = 0;
                        return;
                    }
                    // SendUpgradeData sets ReSendstr to null when the transfer ends or fails, and
                    // nothing is resent then.
                    if (ReSendstr != null)
                    {
                        if (g_upgrade_reset_flag == 1) //停止发送标志，停止向下位机发送数据
                        {
                            timer3flag = 0;
                            timeout = 0;
                            g_upgrade_reset_flag = 0;
                            return;
                        }
                        retError = this.serialPort.WriteData(ReSendstr);
                        if (retError != 0)
                        {
                            WriteDataWrong();
                        }
                        autoResetEvent.Reset();
                        autoResetEvent.WaitOne(10);
                        timer3flag = 1;
                        g_recount += 1;
                        return;
                    }
                }
                catch
                {
                    timer3flag = 0;
                    this.Invoke(new MethodInvoker(() =>
                    {
                        this.txButton11.Enabled = true;
                        this.txButton10.Enabled = true;
                        label45.Text = tranlate_str("升级错误");
                        progressBar2.Value = 0;
                    }));
                    MessageBox.Show(tranlate_str("升级有问题"));
                    g_sendflag = 0;
                    return;
                }
            }
        }

        private void m_update_error()
        {
            // Restores the buttons, clears timer3flag so timer3 stops counting, and returns the
            // loop to polling.
            this.txButton11.Enabled = true;
            this.txButton10.Enabled = true;
            timer3flag = 0;
            label45.Text = tranlate_str("升级错误");
            progressBar2.Value = 0;
            MessageBox.Show(tranlate_str("设备接收到异常数据，需要重新复位升级"));
            g_sendflag = 0;
        }

        private void timer3_Tick(object sender, EventArgs e)
        {
            if (timer3flag == 1)
            {
                // Counts ticks while a line awaits its reply, and any tick with timer3flag clear
                // resets the count. Five ticks in a row (timeout > 4) abort the upgrade.
                timeout++;
            }
            else
            {
                timeout = 0;
            }
            
            // At a timer3 interval T, a line left without a reply for about five intervals aborts;
            // clearing timeout lets a later upgrade count from zero.
            if (timeout>4)
            {
                this.txButton11.Enabled = true;
                this.txButton10.Enabled = true;
                label45.Text = tranlate_str("升级超时")+"2";
                timer3flag = 0;
                g_sendflag = 0;
                timeout = 0;
                MessageBox.Show(tranlate_str("升级超时")+"2");
            }
        }
    }
}
