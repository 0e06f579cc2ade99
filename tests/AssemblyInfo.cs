using Xunit;

// The engine stand-in is one process-wide host: the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
