/// <summary>
/// The machine screen's own sounds (clips under Audio/ by these names).
/// </summary>
public enum Sound
{
    CreditsRollup
}
