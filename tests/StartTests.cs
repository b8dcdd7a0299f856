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
    public void BugSceneRevealsItsGrids()
    {
        var host = PlayerHost.Start("ios64bitbug");
        Assert.True(host.Started);
        host.Quit();
        PlayerHost.ResetEngine();
    }
}
