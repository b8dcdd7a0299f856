using PlayerStandIn;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartShowsTheMainTableWithTheDemoSceneAndItsButtons()
    {
        using (var game = new Game())
        {
            game.Run("frames 30");
            string screen = game.Run("show");
            Assert.Contains("Basic Tavern", screen);
            Assert.Contains("9 miniatures", screen);
            Assert.Contains("OnMapsPressed", screen);
        }
    }

    [Fact]
    public void AnUnreadableSavedTableGivesTheDemoScene()
    {
        string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "vtt-test-" + System.Guid.NewGuid().ToString("N"));
        System.Environment.SetEnvironmentVariable("VTT_DATA_DIR", dir);
        // The order matters here: the data folder is set and the engine reset before the scene
        // string is written, and the Game is then started on that same folder.
        PlayerHost.ResetEngine();
        // This saved scene has a version and an empty camera, and its load has to fail.
        UnityEngine.PlayerPrefs.SetString("scene", "{\"version\": 1, \"camera\": {}}");
        UnityEngine.PlayerPrefs.Save();
        using (var game = new Game(dir))
        {
            game.Run("frames 30");
            string screen = game.Run("show");
            Assert.Contains("Basic Tavern", screen);
            Assert.Contains("9 miniatures", screen);
            Assert.Contains(game.Host.Log, line => line.Contains("Failed to load scene from prefs."));
        }
    }

    [Fact]
    public void BugSceneRevealsItsGrids()
    {
        var host = PlayerHost.Start("ios64bitbug");
        string screen = host.Run("show");
        // The host is quit and the engine reset before any assertion, so a failing check does not
        // leave the host running.
        host.Quit();
        PlayerHost.ResetEngine();
        Assert.Contains("Reveal grids complete.", host.Log);
        Assert.Contains("tabletop map \"Bug Test\"", screen);
        Assert.Contains("fog of war: 24 areas and 4032 squares visible", screen);
    }
}
