namespace ZallaTix
{
    /// <summary>
    /// What a state button shows: the spin button is ready to spin, or the reels are spinning.
    /// </summary>
    public enum StateButtonState
    {
        SpinState,
        SpinningState
    }
}
