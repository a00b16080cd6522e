using Xunit;

// The engine's GameConfig.Instance and the Unity stand-in's scene are process-wide, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
