/*
 * Base wheel slice with a size and a text colour. Its GetText returns an empty string unless a
 * subclass overrides it.
 */
namespace Engine
{
    public class SpinningWheelSlice
    {
        public SpinningWheelSlice()
        {
        }

        public double SliceSize { get; set; }

        public string TextColor { get; set; }

        public virtual string GetText()
        {
            return string.Empty;
        }
    }
}
