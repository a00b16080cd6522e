namespace Engine
{
    /// <summary>
    /// Base of the configs of the extras a purchase can come with (DoubleWheelConfig), read from
    /// a Machine key/value sheet and their own sheets.
    /// </summary>
    public class PurchaseSweetenerBaseConfig : BaseConfig
    {
    }
}
