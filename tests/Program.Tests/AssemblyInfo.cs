using Xunit;

// The engine stand-in keeps static state (objects, frame loop, resources): tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
