using Xunit;

// The engine stand-in and the game keep static state (frame loop, player prefs, Photon): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
