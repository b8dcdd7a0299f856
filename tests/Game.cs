using System;
using System.IO;
using PlayerStandIn;

// Starts the program the way `dotnet run --project stubs/Player` does, in a data folder of the test's own, and
// drives it with the Player's commands.
public sealed class Game : IDisposable
{
    public readonly string DataDir;
    public PlayerHost Host;

    public Game(string dataDir = null)
    {
        DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "vtt-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataDir);
        // Set before Start, because the program reads its data folder from this process-wide
        // variable.
        Environment.SetEnvironmentVariable("VTT_DATA_DIR", DataDir);
        Host = PlayerHost.Start();
    }

    // One command line, as typed into the Player; returns what it printed.
    public string Run(string commandLine)
    {
        return Host.Run(commandLine);
    }

    // Quits like a phone (the game saves) and starts again on the same data folder.
    public void Restart()
    {
        Host.Quit();
        // Set again, because another Game in this process may have changed it since.
        Environment.SetEnvironmentVariable("VTT_DATA_DIR", DataDir);
        Host = PlayerHost.Start();
    }

    public void Dispose()
    {
        Host.Quit();
        // Resets the engine, which is static, so that the next Game in this process starts fresh.
        // A folder that cannot be deleted is left behind.
        PlayerHost.ResetEngine();
        try { Directory.Delete(DataDir, true); } catch (IOException) { }
    }
}
