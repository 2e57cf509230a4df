/*
 * Builds and parses Modbus RTU frames. Packet, PacketWrite and LogPacket lay out the bytes, Header
 * fills the first six, and AppendCRC writes CRC16 of everything before it into the last two bytes,
 * low byte first. UnPacket takes the reverse path: it checks the slave address and that CRC, then
 * joins the register bytes into big-endian 16-bit values.
 */
namespace ZenriVia
{
    /// <summary>
    /// Modbus 读请求 (功能码 0x03)
    /// </summary>
    public class ModbusRequest
    {
        public byte Address { get; set; }
        public byte Code { get; set; }
        public uint RegAddress { get; set; }
        public uint RegNumber { get; set; }
    }

    /// <summary>
    /// Modbus 写请求 (功能码 0x10)
    /// </summary>
    public class ModbusRequestWrite : ModbusRequest
    {
        public byte ByteLength { get; set; }
        public byte[] Bytes { get; set; }
    }

    /// <summary>
    /// Modbus 应答: 功能码和寄存器值
    /// </summary>
    public class ModbusResponse
    {
        public byte Code { get; set; }
        public ushort[] Data { get; set; }
    }

    /// <summary>
    /// Modbus RTU 组帧/解帧, CRC-16/MODBUS 低字节在前
    /// </summary>
    public class uModbus
    {
        /// <summary>
        /// Reflected CRC with start value 0xFFFF and polynomial 0xA001, shifted one bit at a time
        /// over the first length bytes; bytes beyond length are ignored.
        /// </summary>
        public static ushort CRC16(byte[] data, int length)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < length; i++)
            {
                crc ^= data[i];
                for (int j = 0; j < 8; j++)
                {
                    if ((crc & 0x0001) != 0)
                        crc = (ushort)((crc >> 1) ^ 0xA001);
                    else
                        crc = (ushort)(crc >> 1);
                }
            }
            return crc;
        }

        //读寄存器请求
        public static byte[] Packet(byte address, byte code, uint regAddress, uint regNumber)
        {
            // Eight bytes: six header bytes, then the CRC at indexes 6 and 7.
            byte[] data = Header(8, address, code, regAddress, regNumber);
            return AppendCRC(data, 6);
        }

        //写多个寄存器请求
        public static byte[] PacketWrite(byte address, byte code, uint regAddress, uint regNumber, byte byteLength, byte[] bytes)
        {
            // Frame is 9 + byteLength bytes: header, byte count at index 6, data from index 7, CRC
            // at 7 + byteLength; bytes must hold at least byteLength entries, so byteLength 2
            // gives 11 bytes.
            byte[] data = Header(9 + byteLength, address, code, regAddress, regNumber);
            data[6] = byteLength;
            System.Array.Copy(bytes, 0, data, 7, byteLength);
            return AppendCRC(data, 7 + byteLength);
        }

        //日志请求: 给已组好的帧加 CRC
        public static byte[] LogPacket(byte[] bytes)
        {
            byte[] data = new byte[bytes.Length + 2];
            System.Array.Copy(bytes, data, bytes.Length);
            return AppendCRC(data, bytes.Length);
        }

        /// <summary>
        /// 解析读应答; 地址不符或 CRC 错误时返回 null
        /// </summary>
        public static ModbusResponse UnPacket(byte address, byte[] frame)
        {
            if (frame == null || frame.Length < 5 || frame[0] != address)
            {
                return null;
            }
            ushort crc = CRC16(frame, frame.Length - 2);
            if (frame[frame.Length - 2] != (byte)(crc & 0xFF) || frame[frame.Length - 1] != (byte)(crc >> 8))
            {
                return null;
            }
            ModbusResponse response = new ModbusResponse();
            response.Code = frame[1];
            // The register count comes from the frame length rather than from the byte count at
            // index 2: a 3-byte head and 2-byte CRC are subtracted, so a 9-byte reply yields 2
            // registers and a 5-byte reply yields none.
            int count = (frame.Length - 5) / 2;
            response.Data = new ushort[count];
            for (int i = 0; i < count; i++)
            {
                response.Data[i] = (ushort)((frame[3 + 2 * i] << 8) | frame[4 + 2 * i]);
            }
            return response;
        }

        //地址, 功能码, 寄存器地址和数量, 高字节在前
        private static byte[] Header(int length, byte address, byte code, uint regAddress, uint regNumber)
        {
            byte[] data = new byte[length];
            data[0] = address;
            data[1] = code;
            // Only the low 16 bits of regAddress and regNumber reach the frame.
            data[2] = (byte)(regAddress >> 8);
            data[3] = (byte)(regAddress & 0xFF);
            data[4] = (byte)(regNumber >> 8);
            data[5] = (byte)(regNumber & 0xFF);
            return data;
        }

        private static byte[] AppendCRC(byte[] data, int length)
        {
            // data must have room for two more bytes after length.
            ushort crc = CRC16(data, length);
            data[length] = (byte)(crc & 0xFF);
            data[length + 1] = (byte)(crc >> 8);
            return data;
        }
    }
}
