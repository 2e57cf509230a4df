/*
 * Serial port settings as stored in the JSON file, with every value kept as a string.
 */
using Newtonsoft.Json;

namespace ZenriVia
{
    public class SerialPortRecord
    {

        /// <summary>
        /// Required.AllowNull makes each key mandatory in the JSON while allowing a null value, so
        /// a missing key throws during deserialization.
        /// </summary>
        [JsonProperty("PortName", Required = Required.AllowNull)]
        public string PortName { get; set; }
        [JsonProperty("BaudRate", Required = Required.AllowNull)]
        public string BaudRate { get; set; }
        [JsonProperty("Databits", Required = Required.AllowNull)]
        public string Databits { get; set; }
        [JsonProperty("StopBits", Required = Required.AllowNull)]
        public string StopBits { get; set; }
        [JsonProperty("Parity", Required = Required.AllowNull)]
        public string Parity { get; set; }
    }
}
