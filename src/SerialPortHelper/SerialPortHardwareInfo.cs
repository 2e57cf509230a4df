/*
 * Returns the serial port names reported by SerialPort.GetPortNames; the array can be empty.
 */
using System.IO.Ports;

namespace SerialPortHelper
{
    public class SerialPortHardwareInfo
    {
        /// <summary>
        /// 本机串口列表
        /// </summary>
        public static string[] GetSerialPortNames()
        {
            return SerialPort.GetPortNames();
        }
    }
}
