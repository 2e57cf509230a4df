/*
 * Plain data holder with four settable values; IValue starts at 255 and the others at zero.
 */
namespace ZenriVia
{
    public class BatteryData
    {
        public int CSCNum { get; set; }
        public int Number { get; set; }
        public float FValue { get; set; }
        public int IValue { get; set; }

        public BatteryData()
        {
            IValue = 255;
        }
    }
}
