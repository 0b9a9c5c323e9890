using Xunit;

// The tests share ERep.config, registry values, environment variables and the stand-ins' folders.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
