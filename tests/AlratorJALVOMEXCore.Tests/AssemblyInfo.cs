using Xunit;

// DongleManager and RfProjectManager are one per process, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
