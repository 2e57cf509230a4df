/*
 * Holds decoded battery-management readings, builds Modbus RTU request frames to fetch or change
 * them, and loads and saves serial port settings as JSON. BMSProtocol owns one read request object
 * and one write request object. Every builder method overwrites their register address, register
 * count and function code, then passes those fields to uModbus, which returns a finished frame
 * with CRC. Each frame carries the device address those objects hold at that moment, so set it
 * through the constructor or SetAddress before building frames. SerialPortConfiguration
 * round-trips a SerialPortRecord through JsonHelper.
 */
using System.IO;

namespace ZenriVia
{
    /// <summary>
    /// Container for one snapshot of BMS readings; it does no parsing of its own, and its array
    /// properties stay null until something assigns them.
    /// </summary>
    public class BMSData
    {
        /// <summary>
        /// Lookup tables that turn a numeric state code into a display label by index, so 0 gives
        /// "OFF" and 1 gives "ON" for a relay; a code past the end of an array throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static string[] RelayStateIndex = { "OFF", "ON" };
        /// <summary>
        /// Index 0 is an empty string, so the status labels start at code 1.
        /// </summary>
        public static string[] BatteryStatusIndex = { "", "静置状态", "充电状态", "放电状态", "故障状态", "浮充状态", "加热状态" };
        public static string[] BatteryAlarmLevelIndex = { "无故障", "1级故障", "2级故障", "无故障", "3级故障" };

        public int CSCQty { get; set; }   //电池组个数
        public string BatteryStatus { get; set; }  //电池状态
        public int SOC { get; set; }   //SOC
        public BatteryData MaxBatteryVoltage { get; set; }   //最高电压
        public BatteryData MinBatteryVoltage { get; set; }  //最低电压
        public BatteryData MaxBatteryTemperature { get; set; }  //最高温度
        public BatteryData MinBatteryTemperature { get; set; }  //最低温度
        public float ChargingVoltage { get; set; }     //充电电压
        public float MaxChargingCurrent { get; set; }    //最大充电电流
        public float MaxDischargingCurrent { get; set; }   //最大放电电流
        public float TotalVoltage { get; set; }     //总电压
        public float TotalCurrent { get; set; }    //总电流
        public string AlarmLevel { get; set; }   //告警等级
        public int AlarmNumber { get; set; }    //告警个数
        public string Relay1State { get; set; }     //放电继电器状态
        public string Relay2State { get; set; }     //预充继电器状态
        public string Relay3State { get; set; }     //主正继电器状态
        public string Relay4State { get; set; }     //主负继电器状态
        public string Relay5State { get; set; }     //加热继电器状态
        /// <summary>
        /// Array lengths are whatever the filler assigns; this class does not tie them to CSCQty.
        /// </summary>
        public BatteryData[] BatteryVoltage { get; set; }      //电池单体电压
        public BatteryData[] AmbientTemperature { get; set; }    //环境温度
        public BatteryData[] BoardTemperature { get; set; }      //采集板温度
        public BatteryData[] BatteryTemperature { get; set; }      //电池单体温度
        public BatteryData[] feedbackTemperature { get; set; }    //feedback温度
    }

    public class BMSFault
    {
    }

    public class BMSParameter
    {
    }
    /// <summary>
    /// Turns each kind of BMS query or setting into a complete request frame and keeps the label
    /// tables used to show fault records.
    /// </summary>
    public class BMSProtocol
    {
        /// <summary>
        /// FaultName, DeviceType and SystemEvent are indexed by the code read from the device;
        /// index 0 of each is empty, so meaningful codes start at 1.
        /// </summary>
        public string[] FaultName = new string[] { "", "总电压过压", "总电压欠压", "充电过流", "放电过流", "单体过压", "单体欠压", "单体压差过大",
            "单箱压差过大", "电池过温", "电池欠温", "电池温差过大", "电池单箱温差过大", "单体内阻过大", "电池断开连接", "SOC过高", "SOC过低",
            "BMS故障", "加热膜过温", "加热膜欠温", "环境单体温差过大", "环境单箱温差过大", "绝缘阻值过大", "总电压压差过大",
            "放电温度过高", "放电温度过低", "充电温度过高", "充电温度过低", "P柱温度过高", "P柱温度过低", "P柱温差过大","回馈过流", "系统事件","回馈过温" };
        public string[] DeviceType = new string[] { "", "单体电压检测模块", "单体温度检测模块", "总电压检测模块", "总电流检测模块", "Can通信模块",
            "串口通信模块", "Eeprom模块", "Flash模块", "SD模块", "RTC模块", "绝缘检测模块", "高压互锁检测模块", "预充电检测故障",
            "充电连续过流3次", "放电连续过流3次", "放电继电器粘连故障", "总负继电器粘连故障", "预充电继电器粘连故障",
            "慢充继电器粘连故障", "快充继电器粘连故障", "加热继电器粘连故障", "风扇继电器粘连故障", "硬件不兼容故障",
            "自检失败故障", "25-253预留", "软件版本不一致", "硬件版本不一致" };
        /// <summary>
        /// Unlike the other tables, index 0 here is a real label, so FaultLevel codes start at 0.
        /// </summary>
        public string[] FaultLevel = new string[] { "故障解除", "严重故障", "一般故障", "警告" };
        public string[] SystemEvent = new string[] { "", "按键开机唤醒", "充电机开机唤醒", "按键关机", "进入低功耗", "开始加热", "结束加热", 
            "开始散热", "结束散热" ,"开启回馈", "结束回馈"};  //系统事件
        /// <summary>
        /// The request builders below and the reply dispatch in MainForm use these addresses.
        /// </summary>
        public const ushort BMSOverviewRegisterStartAddress = 0x0001;     //BMS概述寄存器起始地址
        public const ushort BMSVersionRegisterStartAddress = 0x0100;     //通信协议版本起始地址
        public const ushort BatteryVoltageRegisterStartAddress = 0x1000;  //电压寄存器起始地址
        public const ushort BatteryTemperatureRegisterStartAddress = 0x2000;    //温度寄存器起始地址
        public const ushort feedback_BatteryTemperatureRegisterStartAddress = 0x26;    //feedback温度寄存器起始地址
        public const ushort AmbientTemperatureRegisterStartAddress = 0x4000; //环境温度起始地址
        public const ushort BoardTemperatureRegisterStartAddress = 0x3000; //采集板温度寄存器起始地址
        public const ushort BMSAlarmAndFaultRegisterStartAddress = 0x0200;     //BMS告警故障寄存器起始地址
        public const ushort BMSTimeStartAddress = 0x7900;       //BMS时间起始地址
        public const ushort UpgradeRegisterStartAddress = 0x790C;       //一键升级地址

        /// <summary>
        /// Shared by all builders: each call overwrites RegAddress, RegNumber and Code, so
        /// afterwards these objects describe only the most recently built frame.
        /// </summary>
        public ModbusRequest Request = new ModbusRequest();
        public ModbusRequestWrite RequestWrite = new ModbusRequestWrite();

        /// <summary>
        /// The read and the write request both get the address here, as in SetAddress.
        /// </summary>
        public BMSProtocol(byte addr = 1)
        {
            // With no argument the device address is 1.
            Request.Address = addr;
            RequestWrite.Address = addr;
        }
        //Set address 设置地址
        public void SetAddress(byte addr)
        {
            Request.Address = addr;
            RequestWrite.Address = addr;
        }
        //请求BMS概览 
        public byte [] RequestBMSOverview(string versiontype)
        {
            // The "77" version string reads 39 registers from 0x0001, and any other string,
            // including null, reads 20; either way the read frame is 8 bytes.
            if(versiontype=="77")
            {
                Request.RegNumber = 39;
            }
            else
            {
                Request.RegNumber = 20;
            }
            
            Request.RegAddress = BMSOverviewRegisterStartAddress;
            Request.Code = 0x03;
            return uModbus.Packet(Request.Address, Request.Code, Request.RegAddress, Request.RegNumber);
        }
        //请求BMS主版本号
        public byte[] RequestBMSVersion()
        {

            // Reads two registers starting at 0x0100.
            Request.RegNumber = 0x02U;
            Request.RegAddress = BMSVersionRegisterStartAddress;
            Request.Code = 0x03;
            return uModbus.Packet(Request.Address, Request.Code, Request.RegAddress, Request.RegNumber);
        }
        //请求电压
        public byte[] RequestBatteryVoltage(ushort count)
        {
            // count is a number of 16-bit registers and is sent high byte first, so a count of 16
            // goes out as 0x00 0x10.
            Request.RegNumber = count;
            Request.RegAddress = BatteryVoltageRegisterStartAddress;
            Request.Code = 0x03;
            return uModbus.Packet(Request.Address, Request.Code, Request.RegAddress, Request.RegNumber);
        }
        //请求温度
        public byte[] RequestBatteryTemperature(ushort count)
        {
            Request.RegNumber = count;
            Request.RegAddress = BatteryTemperatureRegisterStartAddress;
            Request.Code = 0x03;
            return uModbus.Packet(Request.Address, Request.Code, Request.RegAddress, Request.RegNumber);
        }

        //请求环境温度
        public byte[] RequestAmbientTemperature()    
        {
            Request.RegNumber = 0x02U;
            Request.RegAddress = AmbientTemperatureRegisterStartAddress;
            Request.Code = 0x03;
            return uModbus.Packet(Request.Address, Request.Code, Request.RegAddress, Request.RegNumber);
        }
        //请求板温度
        public byte[] RequestBoardTemperature()     
        {
            Request.RegNumber = 0x02U;
            Request.RegAddress = BoardTemperatureRegisterStartAddress;
            Request.Code = 0x03;
            return uModbus.Packet(Request.Address, Request.Code, Request.RegAddress, Request.RegNumber);
        }
        //请求BMS告警故障信息
        public byte[] RequestBMSAlarmAndFault()    
        {
            // Reads 60 registers (0x3C) starting at 0x0200.
            Request.RegNumber = 0x003CU;//3C
            Request.RegAddress = BMSAlarmAndFaultRegisterStartAddress;
            Request.Code = 0x03;
            return uModbus.Packet(Request.Address, Request.Code, Request.RegAddress, Request.RegNumber);
        }
        //验证阀值或重阈值
        public byte[] CheckThresholdValueOrReThresholdValue(ushort RegisterStartAddress)
        {
            // The four 100-register blocks are contiguous: 0x7200 + 100 = 0x7264, then 0x72C8,
            // then 0x732C, and 0x732C + 100 = 0x7390, where two 10-register blocks follow (0x7390
            // + 10 = 0x739A). Any other address reads a single register, so 0x7210 gives a count
            // of 1 even though it lies inside the first block.
            if (RegisterStartAddress == 0x7200U || RegisterStartAddress == 0x7264U || RegisterStartAddress == 0x72C8U || RegisterStartAddress == 0x732CU)
            {
                Request.RegNumber = 100;
            }
            else if (RegisterStartAddress == 0x7390U || RegisterStartAddress == 0x739AU)
            {
                Request.RegNumber = 10;
            }
            else
            {
                Request.RegNumber = 1;
            }
            Request.RegAddress = RegisterStartAddress;
            Request.Code = 0x03;
            return uModbus.Packet(Request.Address, Request.Code, Request.RegAddress, Request.RegNumber);
        }

        //配置阀值或重阈值
        public byte[] ConfigThresholdValueOrReThresholdValue(ushort RegisterStartAddress, ushort data)
        {
            // Writes exactly one register with function 0x10; data is split high byte first, so
            // 0x1234 becomes 0x12, 0x34, and the frame comes to 11 bytes with the CRC.
            RequestWrite.RegNumber = 0x0001U;
            RequestWrite.RegAddress = RegisterStartAddress;
            RequestWrite.Code = 0x10;
            RequestWrite.Bytes = new byte[2];
            RequestWrite.Bytes[0] = (byte)((data >> 8) & 0xFF);   //数据高字节
            RequestWrite.Bytes[1] = (byte)(data & 0xFF);       //数据低字节 
            RequestWrite.ByteLength = 2;
            return uModbus.PacketWrite(RequestWrite.Address, RequestWrite.Code, RequestWrite.RegAddress, RequestWrite.RegNumber, RequestWrite.ByteLength, RequestWrite.Bytes);
        }

        //设置BMS时间
        public byte[] BmsTimeSet(ushort[] data)
        {
            // data needs at least six values in year, month, day, hour, minute, second order;
            // fewer throws IndexOutOfRangeException and any extra values are ignored. Each value
            // fills one big-endian register, 12 data bytes in all, so the frame is 21 bytes.
            RequestWrite.RegNumber = 0x0006U;
            RequestWrite.RegAddress = BMSTimeStartAddress;
            RequestWrite.Code = 0x10;
            RequestWrite.ByteLength = 12;
            RequestWrite.Bytes = new byte[12];
            RequestWrite.Bytes[0] = (byte)((data[0] >> 8) & 0xFF);   //年高字节
            RequestWrite.Bytes[1] = (byte)(data[0] & 0xFF);       //年低字节 
            RequestWrite.Bytes[2] = (byte)((data[1] >> 8) & 0xFF);   //月高字节
            RequestWrite.Bytes[3] = (byte)(data[1] & 0xFF);       //月低字节 
            RequestWrite.Bytes[4] = (byte)((data[2] >> 8) & 0xFF);   //日高字节
            RequestWrite.Bytes[5] = (byte)(data[2] & 0xFF);       //日低字节 
            RequestWrite.Bytes[6] = (byte)((data[3] >> 8) & 0xFF);   //时高字节
            RequestWrite.Bytes[7] = (byte)(data[3] & 0xFF);       //时低字节
            RequestWrite.Bytes[8] = (byte)((data[4] >> 8) & 0xFF);   //分高字节
            RequestWrite.Bytes[9] = (byte)(data[4] & 0xFF);       //分低字节
            RequestWrite.Bytes[10] = (byte)((data[5] >> 8) & 0xFF);   //秒高字节
            RequestWrite.Bytes[11] = (byte)(data[5] & 0xFF);       //秒低字节
            return uModbus.PacketWrite(RequestWrite.Address, RequestWrite.Code, RequestWrite.RegAddress, RequestWrite.RegNumber, RequestWrite.ByteLength, RequestWrite.Bytes);
        }

        //检查时间
        public byte[] BmsTimeCheck()
        {
            // Reads back the same six registers at 0x7900 that BmsTimeSet writes.
            Request.RegNumber = 0x0006U;
            Request.RegAddress = BMSTimeStartAddress;
            Request.Code = 0x03;
            return uModbus.Packet(Request.Address, Request.Code, Request.RegAddress, Request.RegNumber);
        }

        //curve配置
        public byte[] CurveConfig(ushort RegisterStartAddress,ushort[] data )
        {
            // Always writes 100 registers (0x64), so data needs at least 100 entries; entry i goes
            // to bytes 2i and 2i+1, so data[3] lands at bytes 6 and 7. The 200 data bytes still
            // fit the byte-sized ByteLength, and the frame is 209 bytes.
            RequestWrite.RegNumber = 0x0064U;
            RequestWrite.RegAddress = RegisterStartAddress;
            RequestWrite.Code = 0x10;
            RequestWrite.Bytes = new byte[200];
            for(int i=0;i<100;i++)
            {
                RequestWrite.Bytes[2*i] = (byte)((data[i] >> 8) & 0xFF);   //数据高字节
                RequestWrite.Bytes[2*i+1] = (byte)(data[i] & 0xFF);       //数据低字节 
            }
            RequestWrite.ByteLength = 200;
            return uModbus.PacketWrite(RequestWrite.Address, RequestWrite.Code, RequestWrite.RegAddress, RequestWrite.RegNumber, RequestWrite.ByteLength, RequestWrite.Bytes);
        }

        //日志读取
        public byte[] FileLogSend(ushort address)
        {
            // The frame is laid out by hand here instead of through the request objects; only
            // bytes 6 and 7 vary, holding address high byte first, and LogPacket appends the CRC
            // to make 12 bytes.
            byte[] data = new byte[10];
            data[0] = 0x01;
            data[1] = 0x14;
            data[2] = 0x07;
            data[3] = 0x06;
            data[4] = 0x01;
            data[5] = 0x00;
            data[6] = (byte)((address >> 8) & 0xFF);   //地址高字节
            data[7] = (byte)(address & 0xFF);       //地址低字节 
            data[8] = 0x00;
            data[9] = 0x3c;
            return uModbus.LogPacket(data);
        }
        //一键升级
        public byte[] One_Click_Upgrade()
        {
            // Writes the value 1 into the single register at 0x790C.
            RequestWrite.RegNumber = 0x01U;
            RequestWrite.RegAddress = UpgradeRegisterStartAddress;
            RequestWrite.Code = 0x10;
            RequestWrite.Bytes = new byte[2];
            RequestWrite.Bytes[0] = 0x00;    //数据高字节
            RequestWrite.Bytes[1] = 0x01;      //数据低字节
            RequestWrite.ByteLength = 2;
            return uModbus.PacketWrite(RequestWrite.Address, RequestWrite.Code, RequestWrite.RegAddress, RequestWrite.RegNumber, RequestWrite.ByteLength, RequestWrite.Bytes);
        }
    }

    public class SerialPortConfiguration
    {
        /// <summary>
        /// Reads the whole file before deserializing. File.OpenText throws if the file is missing,
        /// and the result is null when the file holds the JSON literal null.
        /// </summary>
        public static SerialPortRecord LoadConfiguration(string filePath)
        {
            SerialPortRecord Record = null;
            using (StreamReader file = File.OpenText(filePath))
            {
                string json = file.ReadToEnd();
                Record = JsonHelper.DeserializeJsonToObject<SerialPortRecord>(json);
            }
            return Record;
        }

        public static void WriteSerialConfiguration(string filePath, SerialPortRecord Record)
        {
            // Nothing is written for a null record or an empty serialization; otherwise
            // File.CreateText replaces whatever the file held.
            if (Record != null)
            {
                string str = JsonHelper.SerializeObject(Record);
                if (!string.IsNullOrEmpty(str))
                {
                    using (StreamWriter file = File.CreateText(filePath))
                    {
                        file.Write(str);
                    }
                }
            }
        }
    }
}
