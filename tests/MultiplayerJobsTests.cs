using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

// The multiplayer jobs through the game's own MultiplayerManager, as the Player drives it: the Account
// screen's buttons, with the services and the Photon relay in the test's process, and a second game client as a
// second Player process (the engine and the Photon client are static, one game per process).
public class MultiplayerJobsTests
{
    const string GoogleButton = "tap 640 400";

    // Opens the Account screen and signs in with Google (the Log In screen's one button), as a user does.
    static string LogIn(Func<string, string> run)
    {
        run("call ViewTabletop.OnAccountPressed");
        run(GoogleButton);
        // Three seconds, since the sign-in may run in another process.
        run("wait 3");
        return run("show");
    }

    // A paid subscription, behind the store's gate by the test's own call, bought from the Account screen.
    static void BuySubscription(Online online, Game game)
    {
        // Both gates must be opened: without the store's approval or the server's expectation, no
        // subscription is recorded.
        Unibiller.StandInApproveNextPurchase("sm001");
        online.Services.ExpectPurchase();
        game.Run("call ViewAccount.OnRaceTubPressed");
        game.Run("wait 2");
    }

    // J9. Hosting: a user's try ends at the gate; behind it (a paid subscription) the room and its game-properties row
    // are made, the guest spot is published and the Account screen shows the game.
    [Fact]
    public void HostGameAsGM()
    {
        using var online = new Online();
        using var game = new Game();
        LogIn(game.Run);
        game.Run("set ViewAccount.GameNameInput Friday");
        game.Run("call ViewAccount.OnCreateGamePressed");
        Assert.Contains("You need a subscription to start a multiplayer game.", game.Run("show"));
        // Back from the subscriptions screen that the refusal opened.
        game.Run("call ViewTubs.OnBackPressed");

        BuySubscription(online, game);
        game.Run("set ViewAccount.GameNameInput Friday");
        game.Run("call ViewAccount.OnCreateGamePressed");
        game.Run("wait 2");
        string screen = game.Run("show");
        Assert.Contains("GameStatusText: text \"Friday\"", screen);
        Assert.Contains("GuestSpotsText: text \"1\"", screen);
        // The gameproperties row holds the game's name and its one guest spot.
        Assert.Contains("\"name\":\"Friday\",\"guestspotsavailable\":1", string.Join("\n", online.Services.TableRows("gameproperties")));
    }

    // J10. Joining by name: an unknown name is refused; a player without a subscription joins on the game's guest spot
    // and gets the GM's table (its map and miniatures); once the spot is taken, the next one without a subscription
    // is sent to the subscriptions screen.
    [Fact]
    public void JoinGameByName()
    {
        using var online = new Online();
        using var game = new Game();
        // Picks Armory before hosting, so the guest can be checked for the same map.
        game.Run("call ViewTabletop.OnMapsPressed");
        game.Run("wait 0.5");
        game.Run("click Armory");
        HostFriday(online, game);

        // Each player signs in as the account that is set when he logs in, so it is changed just
        // before each sign-in.
        online.Services.Settings.Account = "Bob Example";
        using var bob = new OtherPlayer();
        LogIn(bob.Run);
        online.Services.Settings.Account = "Carol Example";
        using var carol = new OtherPlayer();
        LogIn(carol.Run);

        bob.Run("set ViewAccount.GameNameInput Nobody");
        bob.Run("call ViewAccount.OnJoinGamePressed");
        Assert.Contains("No game called \"Nobody\".", bob.Run("show"));

        bob.Run("set ViewAccount.GameNameInput Friday");
        bob.Run("call ViewAccount.OnJoinGamePressed");
        // Waits alternate, because each game runs frames only during its own wait, and the table
        // needs both to reach Bob.
        bob.Run("wait 2");
        game.Run("wait 2");
        bob.Run("wait 2");
        string bobScreen = bob.Run("show");
        Assert.Contains("GameStatusText: text \"Friday\"", bobScreen);
        Assert.Contains("tabletop map \"Armory\"", bobScreen);
        // The GM's four miniatures came with the table (the player's own nine stay on his).
        Assert.Contains("13 miniatures", bobScreen);
        Assert.Contains("GuestSpotsText: text \"0\"", game.Run("show"));

        carol.Run("set ViewAccount.GameNameInput Friday");
        carol.Run("call ViewAccount.OnJoinGamePressed");
        carol.Run("wait 2");
        string carolScreen = carol.Run("show");
        Assert.Contains("You need a subscription to join the game because it does not have any available guest spots.", carolScreen);
    }

    // J11. Leaving and rejoining: a player whose game is still on rejoins it automatically after a restart; leaving
    // forgets it (no rejoin after the next restart); having been a player, hosting needs a map chosen here first.
    [Fact]
    public void LeaveGameAndRejoinAfterRestart()
    {
        using var online = new Online();
        using var game = new Game();
        HostFriday(online, game);
        online.Services.Settings.Account = "Bob Example";
        // Gives Bob a subscription later, so that his try to host passes the subscription gate and
        // reaches the map check.
        online.Services.AddPromoCode("BOB-1", 1);
        using var bob = new OtherPlayer();
        LogIn(bob.Run);
        bob.Run("set ViewAccount.GameNameInput Friday");
        bob.Run("call ViewAccount.OnJoinGamePressed");
        bob.Run("wait 3");

        // His game is still on, so the restart rejoins it with nothing pressed.
        bob.Restart();
        bob.Run("wait 4");
        bob.Run("call ViewTabletop.OnAccountPressed");
        bob.Run("wait 1");
        Assert.Contains("GameStatusText: text \"Friday\"", bob.Run("show"));

        bob.Run("call ViewAccount.OnLeaveGamePressed");
        bob.Run("wait 2");
        string left = bob.Run("show");
        Assert.Contains("GameNameInput: input", left);
        Assert.DoesNotContain("GameStatusText: text \"Friday\"", left);
        // Leaving removes LastGameName from the saved prefs, which is why the next restart does
        // not rejoin.
        Assert.DoesNotContain("LastGameName", File.ReadAllText(Path.Combine(bob.DataDir, "PlayerPrefs.txt")));

        bob.Run("call ViewAccount.OnViewTubsPressed");
        bob.Run("call ViewTubs.OnRedeemPromoCodePressed");
        bob.Run("set ViewPromoCode.PromoCodeInput BOB-1");
        bob.Run("call ViewPromoCode.OnRedeemPressed");
        bob.Run("wait 2");
        bob.Run("call ViewPromoCode.OnBackPressed");
        bob.Run("call ViewTubs.OnBackPressed");
        bob.Run("wait 2");
        bob.Run("set ViewAccount.GameNameInput Saturday");
        bob.Run("call ViewAccount.OnCreateGamePressed");
        Assert.Contains("You need to change the map before you can create a multiplayer game.", bob.Run("show"));

        bob.Restart();
        bob.Run("wait 3");
        bob.Run("call ViewTabletop.OnAccountPressed");
        bob.Run("wait 1");
        Assert.DoesNotContain("GameStatusText: text \"Friday\"", bob.Run("show"));
    }

    // J12. The shared table: a map the GM picks in the game and a miniature the GM adds reach the player; a miniature
    // the player adds reaches the GM; moves, renames, locks and removals go both ways; the GM's fog of war reaches the
    // player; when the player leaves, the master client takes his miniature over (it stays on the GM's table with a
    // view the GM owns).
    [Fact]
    public void SharedTable()
    {
        using var online = new Online();
        using var game = new Game();
        HostFriday(online, game);
        online.Services.Settings.Account = "Bob Example";
        using var bob = new OtherPlayer();
        LogIn(bob.Run);
        bob.Run("set ViewAccount.GameNameInput Friday");
        bob.Run("call ViewAccount.OnJoinGamePressed");
        bob.Run("wait 2");
        game.Run("wait 1");

        game.Run("call ViewAccount.OnBackPressed");
        game.Run("call ViewTabletop.OnMapsPressed");
        game.Run("wait 0.5");
        game.Run("click Library");
        game.Run("call ViewTabletop.OnMiniaturesPressed");
        game.Run("wait 0.5");
        game.Run("click Basilisk");
        game.Run("wait 2");
        bob.Run("wait 2");
        // The map and the miniature travel through the relay, so both sides need frames.
        Settle(game, bob);
        string bobScreen = bob.Run("show");
        Assert.Contains("tabletop map \"Library\"", bobScreen);
        // It stands where it landed on the GM's table, before anyone drags it.
        Assert.Contains(Mini(game.Run("show"), "Basilisk").Groups[4].Value, bobScreen);

        bob.Run("call ViewAccount.OnBackPressed");
        bob.Run("call ViewTabletop.OnMiniaturesPressed");
        bob.Run("wait 0.5");
        bob.Run("click Centaur at Ease");
        bob.Run("wait 1");
        game.Run("wait 2");
        Assert.Contains("miniature \"Centaur at Ease\"", game.Run("show"));

        // Moves, renames, locks and removals go both ways: each drags, renames and locks his own miniature; the player
        // drags the GM's (its owner moves it for him) and removes it; the GM removes one of his characters.
        Edit(game.Run, "Basilisk", "Stony");
        Edit(bob.Run, "Centaur at Ease", "Cent");
        Settle(game, bob);
        Assert.Contains(Mini(game.Run("show"), "Stony").Groups[4].Value, bob.Run("show"));
        Assert.Contains(Mini(bob.Run("show"), "Cent").Groups[4].Value, game.Run("show"));
        // The GM's line before Bob's drag must disappear once the owner has moved it.
        string stony = Mini(game.Run("show"), "Stony").Groups[4].Value;
        Drag(bob.Run, "Stony", -70);
        Settle(game, bob);
        Assert.DoesNotContain(stony, game.Run("show"));
        Assert.Contains(Mini(bob.Run("show"), "Stony").Groups[4].Value, game.Run("show"));
        Tap(bob.Run, "Stony");
        bob.Run("call ViewTabletop.OnMiniEditRemovePressed");
        Tap(game.Run, "Grigor");
        game.Run("call ViewTabletop.OnMiniEditRemovePressed");
        Settle(game, bob);
        Assert.DoesNotContain("Stony", game.Run("show"));
        Assert.Single(Regex.Matches(bob.Run("show"), "\"Grigor\""));   // the player's own stays

        // The GM's fog of war reaches the player: all hidden, then one square revealed.
        game.Run("call ViewTabletop.OnFogOfWarToggleToolbar");
        game.Run("call ViewTabletop.OnFogOfWarHideAll");
        // Confirms the hide-all alert.
        game.Run("call ViewAlertProximal.OnButton0Pressed");
        Settle(game, bob);
        Assert.Contains("fog of war: all hidden", bob.Run("show"));
        // With reveal on, tapping the middle of the screen reveals one square.
        game.Run("set ViewTabletop.FogOfWarRevealToggle on");
        game.Run("tap 640 400");
        Settle(game, bob);
        Assert.Contains("fog of war: 0 areas and 1 squares visible", bob.Run("show"));

        bob.Run("call ViewTabletop.OnAccountPressed");
        bob.Run("call ViewAccount.OnLeaveGamePressed");
        bob.Run("wait 1");
        // The GM waits longer so the master client can take over Bob's miniature.
        game.Run("wait 3");
        Assert.Contains("miniature \"Cent\"", game.Run("show"));
        // Runs in the test's process, so it sees only the GM's miniatures.
        foreach (MiniatureBehaviour mini in UnityEngine.Object.FindObjectsOfType<MiniatureBehaviour>())
            Assert.True(mini.photonView.owner != null, mini.EscapedLabelText + " has no owner in the game");
    }

    // The miniature's line of `show`: the command that taps it (group 1, with X and Y in 2 and 3) and the rest of the
    // line from its name on (group 4).
    static Match Mini(string screen, string name)
    {
        // The name goes into the pattern as it is, so it must hold no regex metacharacters. For
        // "tap 412 300: miniature "Stony" at …", group 2 is 412 and group 3 is 300.
        var m = Regex.Match(screen, "(tap (\\d+) (\\d+)): (miniature \"" + name + "\" at [^\r\n]*)");
        Assert.True(m.Success, name + " is not on the table:\n" + screen);
        return m;
    }

    static void Tap(Func<string, string> run, string name)
    {
        run(Mini(run("show"), name).Groups[1].Value);
    }

    // Drags the named miniature dx pixels to the right; it moves on this table.
    static void Drag(Func<string, string> run, string name, int dx)
    {
        var m = Mini(run("show"), name);
        // Keeps Y: from X 412 with dx -70, it drags to X 342 on the same row.
        run("drag " + m.Groups[2] + " " + m.Groups[3] + " " + (int.Parse(m.Groups[2].Value) + dx) + " " + m.Groups[3]);
        // The line must change, or the drag did nothing on this table.
        Assert.NotEqual(m.Groups[4].Value, Mini(run("show"), name).Groups[4].Value);
    }

    // Drags the named miniature, taps it, renames and locks it on its edit toolbar, and taps away, which closes it.
    static void Edit(Func<string, string> run, string name, string newName)
    {
        Drag(run, name, 100);
        Tap(run, name);
        run("set ViewTabletop.MiniEditToolbarNameInput " + newName);
        run("call ViewTabletop.OnMiniEditLockPressed");
        // Tapping the top-left corner, away from the miniature, closes its edit toolbar.
        run("tap 1 1");
    }

    // Runs the GM's and the player's frames in turn while RPCs and view updates go through the relay.
    static void Settle(Game game, OtherPlayer bob)
    {
        // Two rounds each, so an RPC and its answer can both pass the relay.
        game.Run("wait 0.5");
        bob.Run("wait 0.5");
        game.Run("wait 0.5");
        bob.Run("wait 0.5");
    }

    // Signs in, buys a subscription and hosts the game "Friday".
    static void HostFriday(Online online, Game game)
    {
        LogIn(game.Run);
        BuySubscription(online, game);
        game.Run("set ViewAccount.GameNameInput Friday");
        game.Run("call ViewAccount.OnCreateGamePressed");
        game.Run("wait 2");
    }

    // A second game client: the Player program in a process of its own, on its own data folder (another device),
    // with the service and relay settings of the test. Each command's output ends at a marker line.
    sealed class OtherPlayer : IDisposable
    {
        Process process;
        readonly object sync = new object();
        readonly StringBuilder pending = new StringBuilder();
        public readonly string DataDir;
        int marker;

        public OtherPlayer()
        {
            DataDir = Path.Combine(Path.GetTempPath(), "vtt-test-other-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataDir);
            Start();
        }

        void Start()
        {
            string player = Path.Combine(AppContext.BaseDirectory, "Player.dll");
            // Runs the Player.dll built next to the tests through dotnet, with the pipes
            // redirected so commands can be written and output read.
            ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + player + "\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                WorkingDirectory = DataDir,
            };
            // Set only for the child, so the test process keeps its own data folder.
            start.Environment["VTT_DATA_DIR"] = DataDir;
            process = Process.Start(start);
            // Both streams go into one buffer; the pulse wakes a Run waiting for its marker.
            process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (sync) { pending.AppendLine(e.Data); Monitor.PulseAll(sync); } };
            process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (sync) { pending.AppendLine(e.Data); Monitor.PulseAll(sync); } };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            // The first command takes the start's output with it, so later commands return only
            // their own output.
            Run("frames 1");
        }

        // Runs one command line in the other game and returns what it printed (the start's lines come with the first).
        public string Run(string commandLine)
        {
            // The marker line is echoed back as an unknown command. The counter makes each marker
            // unique, so a late echo of an earlier one never ends this command.
            string end = "error: unknown command 'end-of-" + (++marker) + "'";
            process.StandardInput.WriteLine(commandLine);
            process.StandardInput.WriteLine("end-of-" + marker);
            process.StandardInput.Flush();
            DateTime deadline = DateTime.UtcNow.AddSeconds(120);
            lock (sync)
            {
                while (true)
                {
                    string text = pending.ToString();
                    int at = text.IndexOf(end, StringComparison.Ordinal);
                    if (at >= 0)
                    {
                        int lineEnd = text.IndexOf('\n', at);
                        // Drops everything through the marker's line; output after it waits for
                        // the next Run.
                        pending.Remove(0, lineEnd < 0 ? text.Length : lineEnd + 1);
                        return text.Substring(0, at);
                    }
                    // Gives up once the process has exited or after 120 seconds without the
                    // marker.
                    if (process.HasExited || DateTime.UtcNow > deadline) throw new InvalidOperationException("the other player stopped answering: " + text);
                    // Wakes on new output or every 200 ms to check the deadline and the exit.
                    Monitor.Wait(sync, 200);
                }
            }
        }

        // Quits like a phone (the game saves) and starts the program again on the same data folder.
        public void Restart()
        {
            Quit();
            // Leftover output from the old process must not reach the new one's first command.
            lock (sync) pending.Clear();
            Start();
        }

        void Quit()
        {
            try
            {
                if (!process.HasExited)
                {
                    process.StandardInput.WriteLine("quit");
                    // Closing input as well ends the read loop; a process still running after 15
                    // seconds is killed.
                    process.StandardInput.Close();
                    if (!process.WaitForExit(15000)) process.Kill();
                }
            }
            catch (InvalidOperationException) { }
            // Waits with no limit so the asynchronous output readers finish before Dispose.
            process.WaitForExit();
            process.Dispose();
        }

        public void Dispose()
        {
            Quit();
            try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }
    }
}
