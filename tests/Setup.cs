using Xunit;

// The engine stand-in is one static world: test classes run one after the other.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
