/// <summary>
/// What a bonus screen is spun with: the machine view the player came from, whose music comes
/// back when the bonus ends.
/// </summary>
public class FeatureActionResult
{
    public SimpleMachineView CurrentView { get; set; }
}
