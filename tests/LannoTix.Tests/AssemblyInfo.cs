using Xunit;

// The programs keep their services, settings and server address in statics, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
