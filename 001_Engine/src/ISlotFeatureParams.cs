namespace Engine
{
    /// <summary>
    /// Settings handed to a machine's constructor for a feature it may create (see
    /// BreakingChainsSlotFeatureParams).
    /// </summary>
    public interface ISlotFeatureParams
    {
    }
}
