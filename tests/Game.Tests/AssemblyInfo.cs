// The game and the stand-in engine keep static state (singletons, config tables, the frame loop), so tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
