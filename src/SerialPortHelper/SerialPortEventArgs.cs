/*
 * Event argument types raised by SerialPortUtil. The opened and closed arguments carry nothing.
 * The exception argument carries the failure met while reading. The data argument carries one
 * received frame as T, which SerialPortUtil uses as byte[]. Each value is set once by its
 * constructor.
 */
using System;

namespace SerialPortHelper
{
    /// <summary>
    /// 串口已打开
    /// </summary>
    public class SerialPortOpenedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// 串口已关闭
    /// </summary>
    public class SerialPortClosedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// 串口读写异常
    /// </summary>
    public class SerialPortExceptionOccurredEventArgs : EventArgs
    {
        public SerialPortExceptionOccurredEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; private set; }
    }

    /// <summary>
    /// 收到一帧数据
    /// </summary>
    public class SerialPortDataReceivedEventArgs<T> : EventArgs
    {
        public SerialPortDataReceivedEventArgs(T data)
        {
            Data = data;
        }

        public T Data { get; private set; }
    }
}
