using Xunit;

// The tests share the user settings file, the account lock list and the in-process API server.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
