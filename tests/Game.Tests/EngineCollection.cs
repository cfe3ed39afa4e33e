using Xunit;

// The engine is one per process with static state: tests that start it run one after another.
[CollectionDefinition("Engine", DisableParallelization = true)]
public class EngineCollection { }
