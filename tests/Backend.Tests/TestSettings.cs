using Xunit;

// The parts share process-wide host singletons (the cash-desk domain, its profile and receipt): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
