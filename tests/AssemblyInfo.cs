using Xunit;

// The engine stand-in and the singletons are shared state: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
