namespace SerialPortHelper
{
    /// <summary>
    /// 波特率: 值即波特率本身, MainForm 直接把解析出的数字转换成它
    /// </summary>
    public enum SerialPortBaudRates
    {
        BaudRate_9600 = 9600,
    }

    /// <summary>
    /// 数据位: 值即位数本身
    /// </summary>
    public enum SerialPortDatabits
    {
        EightBits = 8,
    }
}
