/// <summary>
/// The player's tournaments, one per machine.
/// </summary>
public static class TournamentManager
{
    /// <summary>
    /// The name the tournament of the machine on the screen goes by: the machine's name.
    /// </summary>
    public static string GenerateTournamentName()
    {
        return Util.GetMachineName();
    }
}
