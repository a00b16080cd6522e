namespace Engine
{
    /// <summary>
    /// One row of a machine's Bets sheet: a bet the player may choose from MinLevel on.
    /// </summary>
    public class Bet
    {
        public double BetAmount { get; set; }
        public int MinLevel { get; set; }
    }
}
