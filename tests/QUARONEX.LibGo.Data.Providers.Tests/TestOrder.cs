// The providers register into the program's static registries (FeatureTableLoader, WrappedDBConnection), which
// the program fills once at start before any use; the tests register as they run, so they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
