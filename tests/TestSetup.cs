using Xunit;

// Several tests open servers on fixed loopback ports and share the registry emulation: run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
