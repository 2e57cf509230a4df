/*
 * Checks the Modbus framing against fixed byte strings. Requests built by BMSProtocol must end in
 * the CRC low byte first. uModbus.UnPacket must give back the function code and big-endian
 * register words only for an intact frame from the expected address.
 */
using System;
using Xunit;
using ZenriVia;

namespace ZenriVia.Tests
{
    public class ModbusTests
    {
        /// <summary>
        /// Renders a frame as the space-separated upper-case hex the expected strings are written
        /// in.
        /// </summary>
        private static string Hex(byte[] data)
        {
            return SerialPortHelper.SerialPortUtil.ByteToHex(data);
        }

        [Fact]
        public void RequestsCarryTheModbusCrcLowByteFirst()
        {
            // The constructor and SetAddress are both given address 1, so every request below
            // starts with 01.
            BMSProtocol protocol = new BMSProtocol(1);
            protocol.SetAddress(1);
            // Address 01, function 03, register 0x0100, count 2, then the CRC bytes C5 F7, low
            // byte first.
            Assert.Equal("01 03 01 00 00 02 C5 F7", Hex(protocol.RequestBMSVersion()));
            Assert.Equal("01 10 79 0C 00 01 02 00 01 8F 9B", Hex(protocol.One_Click_Upgrade()));
            Assert.Equal("01 14 07 06 01 00 00 3C 00 3C 38 E8", Hex(protocol.FileLogSend(60)));
            // Only the first byte is checked here: it is the address 5 given to the constructor,
            // with no SetAddress call.
            Assert.Equal(5, new BMSProtocol(5).ConfigThresholdValueOrReThresholdValue(0x7001, 1)[0]);
        }

        [Fact]
        public void UnPacketTakesOnlyAGoodFrameFromItsAddress()
        {
            // Address 01, function 03, byte count 04, two registers 02 4D and 00 07, then the CRC
            // 2A 5E.
            byte[] reply = { 0x01, 0x03, 0x04, 0x02, 0x4D, 0x00, 0x07, 0x2A, 0x5E };
            ModbusResponse response = uModbus.UnPacket(1, reply);
            Assert.Equal(0x03, response.Code);
            Assert.Equal(new ushort[] { 0x024D, 0x0007 }, response.Data);

            // The same good frame is refused when it comes from an address other than the one
            // asked for.
            Assert.Null(uModbus.UnPacket(2, reply));
            // Flipping the CRC's last byte makes the check fail, so the frame is refused even from
            // the right address.
            reply[8] ^= 0xFF;
            Assert.Null(uModbus.UnPacket(1, reply));
        }
    }
}
