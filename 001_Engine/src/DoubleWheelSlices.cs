/*
 * Two double-wheel slice kinds, one carrying a resource amount and one a multiplier. Each
 * overrides GetText to label its slice.
 */
using Excel;

namespace Engine
{
    public class DoubleWheelPayout : SpinningWheelSlice
    {
        public string Resource { get; set; }
        public double Amount { get; set; }
        public double Weight { get; set; }

        public override string GetText()
        {
            return Amount.ToString();
        }
    }

    public class DoubleWheelMultiplier : SpinningWheelSlice
    {
        public double Multiplier { get; set; }
        public double Weight { get; set; }

        public override string GetText()
        {
            // A multiplier of 2.5 shows as "2.5x", with the number formatted for the current
            // culture.
            return Multiplier.ToString() + "x";
        }
    }
}
