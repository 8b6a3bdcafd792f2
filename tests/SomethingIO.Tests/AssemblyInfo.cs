using Xunit;

// The stand-in engine and the game's registries are process-wide: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
