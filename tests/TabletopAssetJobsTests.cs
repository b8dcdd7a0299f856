using System;
using System.IO;
using Xunit;
using Xunit.Abstractions;

public class TabletopAssetJobsTests
{
    readonly ITestOutputHelper output;
    public TabletopAssetJobsTests(ITestOutputHelper output) { this.output = output; }

    [Fact]
    public void Probe()
    {
        using var game = new Game();
        output.WriteLine("skin: " + (TorvaTia.GUISpec.CurrentSkin == null ? "null" : TorvaTia.GUISpec.CurrentSkin.name));
        output.WriteLine(game.Run("call ViewTabletop.OnMapsPressed"));
        output.WriteLine(game.Run("show"));
    }
}
