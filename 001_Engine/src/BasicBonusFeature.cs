namespace Engine
{
    /// <summary>
    /// A small extra game the client switches on for base-game spins (SpinOptions
    /// .ActiveBasicFeatures): it plays after each spin has been charged and paid.
    /// </summary>
    public abstract class BasicBonusFeature
    {
        public abstract BasicFeatureResult Spin(double bet, User user, SpinResult result);
    }

    /// <summary>
    /// What a basic feature did on one spin.
    /// </summary>
    public class BasicFeatureResult
    {
        public bool IsHit { get; set; }
        public bool IsAnticipating { get; set; }
    }
}
