using Xunit;

// The add-in keeps its host and contexts in statics, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
