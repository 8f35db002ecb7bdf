using Xunit;

namespace Garvelin.MissionControl.Tests
{
    /// <summary>
    /// Tests whose code under test blocks pool threads on its own tasks (sync-over-async HTTP):
    /// they run alone, after the others, so they do not starve the timing-bound tests of threads.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class BlockingCallsCollection
    {
        public const string Name = "blocking calls";
    }
}
