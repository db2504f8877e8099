using Xunit;

// The tests share one graphics device, the static account and the store: they run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
