using Engine;

/// <summary>
/// The resource a package grants when it grants no credits; a key/value sheet.
/// </summary>
public class ResourceConfig : BaseConfig
{
    public string ResourceName { get; set; }
}
