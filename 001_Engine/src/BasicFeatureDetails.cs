namespace Engine
{
    /// <summary>
    /// What MachineConfig.PeekNameAndCategory reads from a workbook without loading it.
    /// </summary>
    public class BasicFeatureDetails
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public string Category { get; set; }
    }
}
