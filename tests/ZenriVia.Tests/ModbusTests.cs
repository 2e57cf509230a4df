using System;
using Xunit;
using ZenriVia;

namespace ZenriVia.Tests
{
    public class ModbusTests
    {
        private static string Hex(byte[] data)
        {
            return BitConverter.ToString(data).Replace("-", " ");
        }

        [Fact]
        public void RequestsCarryTheModbusCrcLowByteFirst()
        {
            BMSProtocol protocol = new BMSProtocol(1);
            protocol.SetAddress(1);
            Assert.Equal("01 03 01 00 00 02 C5 F7", Hex(protocol.RequestBMSVersion()));
            Assert.Equal("01 10 79 0C 00 01 02 00 01 8F 9B", Hex(protocol.One_Click_Upgrade()));
            Assert.Equal("01 14 07 06 01 00 00 3C 00 3C 38 E8", Hex(protocol.FileLogSend(60)));
        }
    }
}
