namespace Engine
{
    /// <summary>
    /// One slice of the sale wheel, drawn by its weight.
    /// </summary>
    public class SaleConfigOption
    {
        public int Weight { get; set; }
    }
}
