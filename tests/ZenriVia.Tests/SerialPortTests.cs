/*
 * Runs SerialPortUtil against a pseudo-terminal pair. The port opens the slave side by its name,
 * and the test reads and writes the master side directly through libc. Each test gets a fresh pair
 * and port from the constructor, and Dispose closes the port and both descriptors. Incoming frames
 * are collected in frames under a lock, because DataReceived runs on the port's own thread.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using SerialPortHelper;
using Xunit;

namespace ZenriVia.Tests
{
    /// <summary>
    /// SerialPortUtil on a pseudo-terminal pair of the test's own: the test holds the far end.
    /// </summary>
    public class SerialPortTests : IDisposable
    {
        /// <summary>
        /// Laid out like C's struct pollfd: an int descriptor followed by two shorts.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct PollFd
        {
            public int fd;
            public short events;
            public short revents;
        }

        [DllImport("libc")] private static extern int openpty(out int master, out int slave, byte[] name, IntPtr termp, IntPtr winp);
        [DllImport("libc")] private static extern IntPtr write(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc")] private static extern IntPtr read(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc")] private static extern int poll([In, Out] PollFd[] fds, uint count, int timeout);
        [DllImport("libc")] private static extern int close(int fd);

        private readonly int master;
        private readonly int slave;
        private readonly string name;
        private readonly SerialPortUtil port;
        private readonly List<byte[]> frames = new List<byte[]>();

        public SerialPortTests()
        {
            byte[] buffer = new byte[64];
            // openpty returns 0 on success and writes the slave's device name, NUL-terminated,
            // into buffer.
            Assert.Equal(0, openpty(out master, out slave, buffer, IntPtr.Zero, IntPtr.Zero));
            // The name ends at the first NUL byte, so a buffer without one would make IndexOf
            // return −1 and GetString throw.
            name = Encoding.ASCII.GetString(buffer, 0, Array.IndexOf(buffer, (byte)0));
            port = new SerialPortUtil(name, SerialPortBaudRates.BaudRate_9600, Parity.None, SerialPortDatabits.EightBits, StopBits.One);
            // The receive time is the quiet gap after which buffered bytes are handed out as one
            // frame.
            port.SetReceiveTime(45);
            port.DataReceived += (sender, e) => { lock (frames) frames.Add(e.Data); };
        }

        public void Dispose()
        {
            if (port.IsOpen)
                port.ClosePort();
            // Both pty descriptors are closed even when the port was never opened.
            close(master);
            close(slave);
        }

        private void WriteFarEnd(string text)
        {
            byte[] data = Encoding.ASCII.GetBytes(text);
            // Bytes written to the master come out on the slave, where the port reads them.
            write(master, data, (IntPtr)data.Length);
        }

        private string ReadFarEnd(int count)
        {
            StringBuilder text = new StringBuilder();
            byte[] buffer = new byte[256];
            // events = 1 is POLLIN. The loop ends once count characters have arrived or after 2000
            // ms with nothing to read.
            PollFd[] fds = { new PollFd { fd = master, events = 1 } };
            while (text.Length < count && poll(fds, 1, 2000) > 0)
            {
                int n = (int)read(master, buffer, (IntPtr)buffer.Length);
                text.Append(Encoding.ASCII.GetString(buffer, 0, n));
            }
            return text.ToString();
        }

        [Fact]
        public void FrameFromTheFarEndArrivesWholeInOneEvent()
        {
            // A gap far below the frame gap, so that a busy machine cannot split the frame.
            port.SetReceiveTime(200);
            // The two halves are 10 ms apart, inside the 200 ms gap, and the 1000 ms wait lets the
            // gap expire. So frames must hold exactly one joined frame.
            port.OpenPort();
            WriteFarEnd("0123456789");
            Thread.Sleep(10);
            WriteFarEnd("abcdefghij");
            Thread.Sleep(1000);
            lock (frames)
            {
                Assert.Single(frames);
                Assert.Equal("0123456789abcdefghij", Encoding.ASCII.GetString(frames[0]));
            }
        }

        [Fact]
        public void WrittenBytesReachTheFarEnd()
        {
            port.OpenPort();
            // WriteData returns 0 on success, for byte arrays and for strings alike. Both writes
            // reach the far end in order.
            Assert.Equal(0, port.WriteData(new byte[] { 0x41, 0x42 }));
            Assert.Equal(0, port.WriteData("S9030000FC"));
            Assert.Equal("ABS9030000FC", ReadFarEnd(12));
        }

        [Fact]
        public void ClosedPortRefusesWrites_AndRaisesNoMoreFrames()
        {
            // A port that was never opened refuses the write with a non-zero result.
            Assert.NotEqual(0, port.WriteData(new byte[] { 1 }));
            bool closed = false;
            // Closed must be raised by ClosePort itself, and after that, data arriving from the
            // far end must raise no frame.
            port.Closed += (sender, e) => closed = true;
            port.OpenPort();
            port.ClosePort();
            Assert.True(closed);
            Assert.False(port.IsOpen);
            Assert.NotEqual(0, port.WriteData("x"));
            WriteFarEnd("late");
            Thread.Sleep(300);
            lock (frames)
                Assert.Empty(frames);
        }

        [Fact]
        public void DeviceGoneWhileOpenRaisesExceptionOccurred()
        {
            ManualResetEvent failed = new ManualResetEvent(false);
            BmsStandIn bms = new BmsStandIn();
            SerialPortUtil device = new SerialPortUtil(bms.Path, SerialPortBaudRates.BaudRate_9600, Parity.None, SerialPortDatabits.EightBits, StopBits.One);
            device.ExceptionOccurred += (sender, e) => failed.Set();
            device.OpenPort();
            bms.Dispose();
            Assert.True(failed.WaitOne(3000));
            device.ClosePort();
        }

        [Fact]
        public void OpeningAMissingPortThrowsAndStaysClosed()
        {
            // The device path does not exist. OpenPort throws, and IsOpen must stay false
            // afterwards.
            SerialPortUtil missing = new SerialPortUtil("/dev/ttyNoSuchPort", SerialPortBaudRates.BaudRate_9600, Parity.None, SerialPortDatabits.EightBits, StopBits.One);
            Assert.ThrowsAny<Exception>(() => missing.OpenPort());
            Assert.False(missing.IsOpen);
        }
    }
}
