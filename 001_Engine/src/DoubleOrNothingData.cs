namespace Engine
{
    /// <summary>
    /// The user's state in the double-or-nothing gamble.
    /// </summary>
    public class DoubleOrNothingData
    {
        public DoubleOrNothingData DeepCopy()
        {
            return (DoubleOrNothingData)MemberwiseClone();
        }
    }
}
