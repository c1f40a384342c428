using Xunit;

// The program keeps its settings, database and bookmarks in static fields, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
