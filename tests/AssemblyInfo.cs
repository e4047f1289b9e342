// The engine stand-in and the game keep static state (scenes, singletons, the session): one test at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
