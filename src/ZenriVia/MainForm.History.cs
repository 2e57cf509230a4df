/*
 * Writes the form's periodic history rows into three daily CSV files: one for overall BMS
 * information, one for cell voltages and one for temperatures. Each writer builds a file name from
 * the current day. If that file does not exist yet, it creates it with a translated header row
 * whose column counts come from txTextBox11 and txTextBox12. It then opens the file for append and
 * writes any rows queued by earlier failed writes ahead of the new row; on failure it queues the
 * row and warns the user once. Each file has its own queue and warning flag, and only these
 * methods clear them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using TX.Framework.WindowUI.Controls;
using TX.Framework.WindowUI.Forms;
using System.Net.NetworkInformation;
using System.Management;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Timers;
using Mono.Csv;

namespace ZenriVia
{
    public partial class MainForm : TX.Framework.WindowUI.Forms.MainForm
    {
        #region Historical Data
        /// <summary>
        /// Appends one row to the day's BMS info file. This method writes only the strings it is
        /// given, so the caller's data must match the column layout. That layout is fixed by
        /// radioButton1, txTextBox11 and txTextBox12 at the moment the file is first created.
        /// </summary>
        void HisCSVFileWriter(List<string> data)
        {
            string csvPath;
            // With version text "1.2", the name is the data folder, the eight-digit year-month-day
            // stamp, then "V1.2BmsInfo.CSV". Empty version text drops the V part, so different
            // version text on the same day yields different files.
            if (!string.IsNullOrEmpty(txTextBoxVersion.Text))
            {
                csvPath = HistoricalDataDir + DateTime.Now.ToString("yyyyMMdd") + "V" + txTextBoxVersion.Text + "BmsInfo.CSV";
            }
            else
            {
                csvPath = HistoricalDataDir + DateTime.Now.ToString("yyyyMMdd") + "BmsInfo.CSV";
            }
            CsvFileWriter wr;
            // The header is built only when the day's file is missing, so a later change of
            // radioButton1 or of the count boxes does not alter the columns of an existing file.
            if (!System.IO.File.Exists(csvPath))
            {
                List<string> topRowData = new List<string>();
                topRowData.Add(this.tranlate_str("时间"));
                topRowData.Add(this.tranlate_str("电池状态"));
                topRowData.Add(this.tranlate_str("总电压(V)"));
                topRowData.Add(this.tranlate_str("总电流(A)"));
                topRowData.Add(this.tranlate_str("SOC(%)"));
                topRowData.Add(this.tranlate_str("充电电压(V)"));
                // radioButton1 picks the pair of columns that follows the charge voltage column:
                // two current-limit columns when checked, two heating film temperature columns
                // otherwise.
                if (radioButton1.Checked)
                {
                    topRowData.Add(this.tranlate_str("最大充电电流(A)"));
                    topRowData.Add(this.tranlate_str("最大放电电流(A)"));
                }
                else
                {
                    topRowData.Add(this.tranlate_str("加热膜温度1(℃)"));
                    topRowData.Add(this.tranlate_str("加热膜温度2(℃)"));
                }
                topRowData.Add(this.tranlate_str("告警数量"));
				topRowData.Add(this.tranlate_str("从机个数"));
                topRowData.Add(this.tranlate_str("继电器状态"));
                if (radioButton1.Checked)
                {
                    topRowData.Add(" ");
                }
                else
                {
                    topRowData.Add(" ");
                }
                // Convert.ToUInt16 throws if the box is empty, non-numeric or outside 0 to 65535.
                // This call sits outside any try, so such an exception leaves the method with the
                // row neither written nor queued.
                ushort totalCell = Convert.ToUInt16(txTextBox11.Text);
                topRowData.Add(this.tranlate_str("单体电压(V)编号1"));
                string id;
                // Only the first cell column carries the full label; later ones get the number
                // label plus an index. With 3 cells the loop adds entries for 2 and 3, and a count
                // of 0 or 1 still leaves the single first column.
                for (int i = 2; i <= totalCell; i++)
                {
                    id = this.tranlate_str("编号") + i.ToString();
                    topRowData.Add(id);
                }
                totalCell = Convert.ToUInt16(txTextBox12.Text);
                topRowData.Add(this.tranlate_str("极柱温度(℃)编号1"));
                for (int i = 2; i <= totalCell; i++)
                {
                    id = this.tranlate_str("编号") + i.ToString();
                    topRowData.Add(id);
                }
                try
                {
                    // Create with ReadWrite access writes the header into a new file. The using
                    // blocks dispose the writer and stream before the append step reopens the same
                    // path.
                    using (System.IO.FileStream fs = new System.IO.FileStream(csvPath, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite, System.IO.FileShare.Write))
                    using (System.IO.StreamWriter sw = new System.IO.StreamWriter(fs, Encoding.Default))
                    {
                        wr = new CsvFileWriter(sw);
                        wr.WriteRow(topRowData);
                    }
                    // A header queued by an earlier failed create is already in the file now.
                    this.cache.RemoveAll(row => row.SequenceEqual(topRowData));
                }
                catch (Exception e)
                {
                    // Shown and queued once per failure streak; showMsg is cleared by the next
                    // successful write.
                    if (this.showMsg == false)
                    {
                        MessageBox.Show(this.tranlate_str("历史数据文件夹（Data/BmsInfo）下数据文件被外部程序占用，请关闭该程序!") + "\r\n" +
                            this.tranlate_str("注意：") + "\r\n" +
                            this.tranlate_str("1.CSV文件可以用Notepad++同步打开，不影响程序；")+ "\r\n" +
                            this.tranlate_str("2.使用excel工具会导致文件锁定不能写入,请复制再打开。"));
                        // The queued header is written ahead of the data rows by the append step
                        // once the file can be opened, so the file still starts with its header.
                        this.cache.Add(topRowData);
                        this.showMsg = true;
                    }
                }
            }
            try
            {
                // FileMode.Append creates the file if it is still missing, which lets a queued
                // header land first.
                using (System.IO.FileStream fs = new System.IO.FileStream(csvPath, System.IO.FileMode.Append, System.IO.FileAccess.Write, System.IO.FileShare.Write))
                using (System.IO.StreamWriter sw = new System.IO.StreamWriter(fs, Encoding.Default))
                {
                    wr = new CsvFileWriter(sw);
                    // Queued rows go out before the new row, keeping them in the order they were
                    // produced.
                    foreach (List<string> d in this.cache)
                    {
                        wr.WriteRow(d);
                    }
                    wr.WriteRow(data);
                    // The queue and the warning flag are cleared only after every write in this
                    // block has returned, which ends the failure streak.
                    this.cache.Clear();
                    this.showMsg = false;
                }
            }
            catch (Exception ex)
            {
                this.cache.Add(data);
                // Count / 10 > 0 is integer division, so the warning waits until at least ten rows
                // are queued: at nine rows 9 / 10 is 0, at ten it is 1.
                if (this.showMsg == false && this.cache.Count / 10 > 0)
                {
                    // The message box runs on a started task, so this method returns without
                    // waiting for the user to close it, unlike the header failure path, which
                    // blocks.
                    Task msg = new Task(() => {
                        MessageBox.Show(this.tranlate_str("历史数据文件夹（Data/BmsInfo）下数据文件被外部程序占用，请关闭该程序!")+ "\r\n" +this.tranlate_str("注意：")+ "\r\n" + 
                            this.tranlate_str("1.CSV文件可以用Notepad++同步打开，不影响程序；")+ "\r\n" + 
                            this.tranlate_str("2.使用excel工具会导致文件锁定不能写入,请复制再打开。"));
                    });
                    msg.Start();
                    // The flag is set without waiting for the box, so later failures in the same
                    // streak queue rows silently.
                    this.showMsg = true;
                }
            }
        }
        /// <summary>
        /// Same scheme as HisCSVFileWriter for the daily cell-voltage file. It has its own cacheVoltage
        /// and showMsgVoltage, so a lock on one file does not hold back the others.
        /// </summary>
        void HisCSVFileWriterVoltage(List<string> data)
        {
            // The file name is the voltage folder, the eight-digit date stamp and "Voltage.CSV";
            // unlike the info file, it carries no version text.
            string csvPath = this.HistoricalVolDir + DateTime.Now.ToString("yyyyMMdd") + "Voltage.CSV";
            CsvFileWriter wr;
            if (!System.IO.File.Exists(csvPath))
            {
                // The column count comes from txTextBox11, the same box the info file uses for its
                // cell-voltage columns.
                ushort totalCell = Convert.ToUInt16(txTextBox11.Text);
                List<string> topRowData = new List<string>();
                topRowData.Add(this.tranlate_str("时间"));
                topRowData.Add(this.tranlate_str("单体电压(V)编号1"));
                string id;
                for (int i = 2; i <= totalCell; i++)
                {
                    id = this.tranlate_str("编号") + i.ToString();
                    topRowData.Add(id);
                }
                try
                {
                    using (System.IO.FileStream fs = new System.IO.FileStream(csvPath, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite, System.IO.FileShare.Write))
                    using (System.IO.StreamWriter sw = new System.IO.StreamWriter(fs, Encoding.Default))
                    {
                        wr = new CsvFileWriter(sw);
                        wr.WriteRow(topRowData);
                    }
                    // RemoveAll matches rows by content, so a queued header is dropped only if it
                    // is identical to the one just written; a header queued with a different count
                    // stays in the queue.
                    this.cacheVoltage.RemoveAll(row => row.SequenceEqual(topRowData));
                }
                catch (Exception e)
                {
                    if (this.showMsgVoltage == false)
                    {
                        MessageBox.Show(this.tranlate_str("历史数据文件夹（Data/BmsInfo）下数据文件被外部程序占用，请关闭该程序!") + "\r\n" +
                            this.tranlate_str("注意：") + "\r\n" +
                            this.tranlate_str("1.CSV文件可以用Notepad++同步打开，不影响程序；")+ "\r\n" +
                            this.tranlate_str("2.使用excel工具会导致文件锁定不能写入,请复制再打开。"));
                        this.cacheVoltage.Add(topRowData);
                        this.showMsgVoltage = true;
                    }
                }
            }
            try
            {
                using (System.IO.FileStream fs = new System.IO.FileStream(csvPath, System.IO.FileMode.Append, System.IO.FileAccess.Write, System.IO.FileShare.Write))
                using (System.IO.StreamWriter sw = new System.IO.StreamWriter(fs, Encoding.Default))
                {
                    wr = new CsvFileWriter(sw);
                    foreach (List<string> d in this.cacheVoltage)
                    {
                        wr.WriteRow(d);
                    }
                    wr.WriteRow(data);
                    this.cacheVoltage.Clear();
                    this.showMsgVoltage = false;
                }
            }
            catch (Exception ex)
            {
                this.cacheVoltage.Add(data);
                // The same ten-row threshold applies, counted on cacheVoltage alone, so rows
                // pending for the other files do not raise this warning.
                if (this.showMsgVoltage == false && this.cacheVoltage.Count / 10 > 0)
                {
                    Task msg = new Task(() => {
                        MessageBox.Show(this.tranlate_str("历史数据文件夹（Data/BmsInfo）下数据文件被外部程序占用，请关闭该程序!")+ "\r\n" +this.tranlate_str("注意：")+ "\r\n" + 
                            this.tranlate_str("1.CSV文件可以用Notepad++同步打开，不影响程序；")+ "\r\n" + 
                            this.tranlate_str("2.使用excel工具会导致文件锁定不能写入,请复制再打开。"));
                    });
                    msg.Start();
                    this.showMsgVoltage = true;
                }
            }
        }
        /// <summary>
        /// Same scheme for the daily temperature file, using cacheTemp and showMsgTemp. The column count
        /// is taken from txTextBox12.
        /// </summary>
        void HisCSVFileWriterTemp(List<string> data)
        {
            // The name follows the same pattern with "Temp.CSV", under HistoricalTempDir.
            string csvPath = this.HistoricalTempDir + DateTime.Now.ToString("yyyyMMdd") + "Temp.CSV";
            CsvFileWriter wr;
            if (!System.IO.File.Exists(csvPath))
            {
                // With txTextBox12 at 4, the header is the time column, the first temperature
                // label, then number labels for 2, 3 and 4: five columns in all.
                ushort totalCell = Convert.ToUInt16(txTextBox12.Text);
                List<string> topRowData = new List<string>();
                topRowData.Add(this.tranlate_str("时间"));
                topRowData.Add(this.tranlate_str("极柱温度(℃)编号1"));
                string id;
                for (int i = 2; i <= totalCell; i++)
                {
                    id = this.tranlate_str("编号") + i.ToString();
                    topRowData.Add(id);
                }
                try
                {
                    using (System.IO.FileStream fs = new System.IO.FileStream(csvPath, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite, System.IO.FileShare.Write))
                    using (System.IO.StreamWriter sw = new System.IO.StreamWriter(fs, Encoding.Default))
                    {
                        wr = new CsvFileWriter(sw);
                        wr.WriteRow(topRowData);
                    }
                    // This drops a matching header that an earlier failed create had queued, since
                    // it has just been written.
                    this.cacheTemp.RemoveAll(row => row.SequenceEqual(topRowData));
                }
                catch (Exception e)
                {
                    if (this.showMsgTemp == false)
                    {
                        MessageBox.Show(this.tranlate_str("历史数据文件夹（Data/BmsInfo）下数据文件被外部程序占用，请关闭该程序!") + "\r\n" +
                            this.tranlate_str("注意：") + "\r\n" +
                            this.tranlate_str("1.CSV文件可以用Notepad++同步打开，不影响程序；")+ "\r\n" +
                            this.tranlate_str("2.使用excel工具会导致文件锁定不能写入,请复制再打开。"));
                        this.cacheTemp.Add(topRowData);
                        this.showMsgTemp = true;
                    }
                }
            }
            try
            {
                using (System.IO.FileStream fs = new System.IO.FileStream(csvPath, System.IO.FileMode.Append, System.IO.FileAccess.Write, System.IO.FileShare.Write))
                using (System.IO.StreamWriter sw = new System.IO.StreamWriter(fs, Encoding.Default))
                {
                    wr = new CsvFileWriter(sw);
                    foreach (List<string> d in this.cacheTemp)
                    {
                        wr.WriteRow(d);
                    }
                    wr.WriteRow(data);
                    this.cacheTemp.Clear();
                    this.showMsgTemp = false;
                }
            }
            catch (Exception ex)
            {
                this.cacheTemp.Add(data);
                // If the create path already set showMsgTemp in this streak, this second warning
                // is skipped until a successful append clears the flag.
                if (this.showMsgTemp == false && this.cacheTemp.Count / 10 > 0)
                {
                    Task msg = new Task(() => {
                        MessageBox.Show(this.tranlate_str("历史数据文件夹（Data/BmsInfo）下数据文件被外部程序占用，请关闭该程序!")+ "\r\n" +this.tranlate_str("注意：")+ "\r\n" + 
                            this.tranlate_str("1.CSV文件可以用Notepad++同步打开，不影响程序；")+ "\r\n" + 
                            this.tranlate_str("2.使用excel工具会导致文件锁定不能写入,请复制再打开。"));
                    });
                    msg.Start();
                    this.showMsgTemp = true;
                }
            }
        }
        #endregion

        /// <summary>
        /// Disposes the designer's components container only when called with disposing true, then
        /// lets the base form release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
