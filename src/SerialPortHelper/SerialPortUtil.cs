/*
 * Wraps a SerialPort. OpenPort builds the port from the stored settings, opens it, starts a
 * background reader thread and raises Opened. The reader adds incoming bytes to a buffer. When a
 * Read times out after receiveTime ms of silence, it hands the buffered bytes to DataReceived as
 * one frame, on the reader thread. The comPort field is shared between the caller and the reader:
 * ClosePort or a new OpenPort replaces it, which ends the old reader loop and silences its events.
 * The settings properties and receiveTime take effect only at the next OpenPort.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Threading;

namespace SerialPortHelper
{
    /// <summary>
    /// 串口收发: 后台线程收集字节, 静默 receiveTime 毫秒后把收到的字节作为一帧交给 DataReceived
    /// </summary>
    public class SerialPortUtil
    {
        public event EventHandler<SerialPortOpenedEventArgs> Opened;
        public event EventHandler<SerialPortClosedEventArgs> Closed;
        public event EventHandler<SerialPortExceptionOccurredEventArgs> ExceptionOccurred;
        public event EventHandler<SerialPortDataReceivedEventArgs<byte[]>> DataReceived;

        private SerialPort comPort;
        /// <summary>
        /// Copied into ReadTimeout at open, so changing it while open has no effect until the port
        /// is reopened.
        /// </summary>
        private int receiveTime = 45;

        public string PortName { get; set; }
        public SerialPortBaudRates BaudRate { get; set; }
        public Parity Parity { get; set; }
        public SerialPortDatabits DataBits { get; set; }
        public StopBits StopBits { get; set; }

        public SerialPortUtil(string portName, SerialPortBaudRates baudRate, Parity parity, SerialPortDatabits dataBits, StopBits stopBits)
        {
            PortName = portName;
            BaudRate = baudRate;
            Parity = parity;
            DataBits = dataBits;
            StopBits = stopBits;
        }

        public bool IsOpen
        {
            get { return comPort != null && comPort.IsOpen; }
        }

        /// <summary>
        /// 设置帧间隔(毫秒): 这么久没有新字节即认为一帧结束
        /// </summary>
        public void SetReceiveTime(int ms)
        {
            receiveTime = ms;
        }

        /// <summary>
        /// 打开串口, 失败时抛出异常
        /// </summary>
        public void OpenPort()
        {
            // The enum values cast straight to numbers, e.g. BaudRate_9600 to 9600 and EightBits
            // to 8. If Open throws, comPort is not assigned and no reader starts.
            SerialPort port = new SerialPort(PortName, (int)BaudRate, Parity, (int)DataBits, StopBits);
            port.ReadTimeout = receiveTime;
            port.Open();
            comPort = port;
            // The thread captures this port instance and keeps reading only while comPort still
            // refers to it.
            Thread reader = new Thread(() => ReadLoop(port));
            // A background thread does not keep the process alive after the UI exits.
            reader.IsBackground = true;
            reader.Start();
            Opened?.Invoke(this, new SerialPortOpenedEventArgs());
        }

        /// <summary>
        /// 关闭串口; 不等待接收线程, 它可能正在等待界面线程
        /// </summary>
        public void ClosePort()
        {
            SerialPort port = comPort;
            // comPort is cleared before Close, so the reader stops and OnReadFailed drops the
            // exception that closing causes in a pending Read.
            comPort = null;
            if (port != null)
            {
                port.Close();
            }
            // Closed is raised even when no port was open.
            Closed?.Invoke(this, new SerialPortClosedEventArgs());
        }

        /// <summary>
        /// 发送数据, 返回 0 表示成功
        /// </summary>
        public ushort WriteData(byte[] data)
        {
            SerialPort port = comPort;
            if (port == null || !port.IsOpen)
            {
                // Return codes: 0 written, 1 no open port, 2 the write threw.
                return 1;
            }
            try
            {
                port.Write(data, 0, data.Length);
                return 0;
            }
            catch
            {
                return 2;
            }
        }

        public ushort WriteData(string data)
        {
            // Encoding.ASCII turns non-ASCII characters into '?'.
            return WriteData(Encoding.ASCII.GetBytes(data));
        }

        /// <summary>
        /// 日志用十六进制文本, 如 "01 03 00 01"
        /// </summary>
        public static string ByteToHex(byte[] data)
        {
            // BitConverter gives "01-03"; replacing dashes yields "01 03", and an empty array
            // yields "".
            return BitConverter.ToString(data).Replace("-", " ");
        }

        private void ReadLoop(SerialPort port)
        {
            List<byte> frame = new List<byte>();
            byte[] buffer = new byte[1024];
            while (comPort == port)
            {
                try
                {
                    // Read blocks for up to ReadTimeout and returns whatever bytes have arrived.
                    int n = port.Read(buffer, 0, buffer.Length);
                    if (n == 0)
                    {
                        // Read 只在设备断开(挂断)时返回 0
                        OnReadFailed(port, new IOException(port.PortName + " hung up"));
                        return;
                    }
                    for (int i = 0; i < n; i++)
                    {
                        frame.Add(buffer[i]);
                    }
                    // Skips delivery, so a frame ends only on a silence. At 9600 baud with 8N1, a
                    // byte takes about 1 ms, so one burst of bytes stays within the default 45 ms
                    // gap.
                    continue;
                }
                catch (TimeoutException)
                {
                    // 帧间隔到: 下面交出一帧
                }
                catch (Exception ex)
                {
                    // Any other read failure, including one caused by closing the port, ends this
                    // thread.
                    OnReadFailed(port, ex);
                    return;
                }
                // Re-checking comPort stops a buffered frame from being delivered after the port
                // was closed or replaced.
                if (frame.Count > 0 && comPort == port)
                {
                    byte[] data = frame.ToArray();
                    // The handler gets its own array, so clearing the buffer for the next frame
                    // does not touch it.
                    frame.Clear();
                    try
                    {
                        // Handlers run on the reader thread, so UI updates must be marshalled; no
                        // reading happens while a handler runs.
                        DataReceived?.Invoke(this, new SerialPortDataReceivedEventArgs<byte[]>(data));
                    }
                    catch
                    {
                        // 处理程序出错只丢弃这一帧, 接收线程继续
                    }
                }
            }
        }

        private void OnReadFailed(SerialPort port, Exception ex)
        {
            // Errors from a port that is no longer current are dropped.
            if (comPort == port)
            {
                ExceptionOccurred?.Invoke(this, new SerialPortExceptionOccurredEventArgs(ex));
            }
        }
    }
}
