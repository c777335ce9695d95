using Xunit;

// The Android host stand-in is one process-wide system, as a device is.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
