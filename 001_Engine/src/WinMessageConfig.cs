namespace Engine
{
    /// <summary>
    /// One row of a machine's Message sheet: the texts that may be shown, with Chance, for a win
    /// of Outcome.
    /// </summary>
    public class WinMessageConfig
    {
        public double Chance { get; set; }
        public double Outcome { get; set; }
        public string[] Messages { get; set; }

        public WinMessageConfig(double chance, double outcome, string[] messages)
        {
            Chance = chance;
            Outcome = outcome;
            Messages = messages;
        }
    }
}
