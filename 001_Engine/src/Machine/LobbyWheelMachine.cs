namespace Engine.Machine
{
    /// <summary>
    /// The lobby wheel; machines grant its spins under SpinAmountKey.
    /// </summary>
    public class LobbyWheelMachine
    {
        public const string SpinAmountKey = "SpinAmount";
    }
}
