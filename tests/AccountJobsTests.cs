using System;
using System.IO;
using System.Linq;
using Xunit;

// The account jobs run from the start against the server stand-in: log in, automatic log in, the Account screen,
// log out, subscriptions, promo codes, cloud sync and the download of other users' pictures.
public class AccountJobsTests
{
    // The Log In screen's Google button (an icon at the middle of the screen).
    const string TapGoogle = "tap 640 400";
    /// <summary>
    /// A tap near the top-left corner; the tests use it to leave the sign-in error and the Log In
    /// screen.
    /// </summary>
    const string TapBack = "tap 22 22";

    /// <summary>
    /// Signed out, the Account button shows the Log In screen, so the Google tap lands on its
    /// button; the two seconds of frames let the sign-in answers arrive.
    /// </summary>
    static void LogIn(Game game)
    {
        game.Run("call ViewTabletop.OnAccountPressed");
        game.Run(TapGoogle);
        game.Run("wait 2");
    }

    /// <summary>
    /// Always writes to the same file name, so a second call in one data folder overwrites the
    /// first picture.
    /// </summary>
    static string Picture(string dir)
    {
        string path = Path.Combine(dir, "photo-taken.png");
        var texture = new UnityEngine.Texture2D(64, 64);
        var pixels = new UnityEngine.Color32[64 * 64];
        // Red follows the column and green the row, each stepping by 4: pixel 130 is column 2, row
        // 2, giving (8, 8, 128, 255); the largest value is 63 * 4 = 252, so the byte casts never
        // wrap.
        for (int i = 0; i < pixels.Length; i++) pixels[i] = new UnityEngine.Color32((byte)(i % 64 * 4), (byte)(i / 64 * 4), 128, 255);
        texture.SetPixels32(pixels);
        File.WriteAllBytes(path, texture.EncodeToPNG());
        return path;
    }

    // Adds a map from a photo through the Maps screen's "+" and the New Map screen's Save.
    static void AddMap(Game game, string name)
    {
        game.Run("call ViewTabletop.OnMapsPressed");
        // The photo is handed to the Player before the "+" tap, so the step that asks for a
        // picture finds this file.
        game.Run("photo " + Picture(game.DataDir));
        game.Run("tap 1258 22");
        game.Run("wait 1");
        // The tap, the typed name and Save give the new map its name; the wait lets the save
        // finish before Escape leaves the screen.
        game.Run("tap 900 75");
        game.Run("type " + name);
        game.Run("click Save");
        game.Run("wait 1");
        game.Run("key Escape");
    }

    [Fact]
    public void LogInFromTheAccountButtonCreatesTheAppUserAndShowsTheAccount()
    {
        using var online = new Online();
        using var game = new Game();
        game.Run("call ViewTabletop.OnAccountPressed");
        Assert.Contains("Sign in with Google to play with others", game.Run("show"));
        game.Run(TapGoogle);
        game.Run("wait 2");
        string screen = game.Run("show");
        Assert.Contains("view ViewAccount", screen);
        Assert.Contains("UserName: text \"Alice Example\"", screen);
        // Exactly one row in each table: the sign-in made one app user and one user tied to the
        // Google account.
        Assert.Single(online.Services.TableRows("appUsers"));
        string user = Assert.Single(online.Services.TableRows("users"));
        Assert.Contains("Google:", user);
    }

    [Fact]
    public void ARefusedSignInShowsTheErrorAndBackGoesToLogIn()
    {
        // With no account, the services refuse the Google sign-in.
        using var online = new Online(account: null);
        using var game = new Game();
        LogIn(game);
        string screen = game.Run("show");
        Assert.Contains("An error occurred when logging in.", screen);
        Assert.DoesNotContain("view ViewAccount", screen);
        game.Run(TapBack);
        Assert.Contains("Sign in with Google to play with others", game.Run("show"));
        // A refused sign-in leaves no app user behind.
        Assert.Empty(online.Services.TableRows("appUsers"));
    }

    [Fact]
    public void TheNextStartLogsInAutomaticallyAndA401SignsInAgain()
    {
        // Not a using declaration: this service is disposed midway, and the next one starts with
        // no memory of the token.
        var online = new Online();
        using var game = new Game();
        LogIn(game);
        // No log in after the restart, so the user name shown proves the saved login was reused.
        game.Restart();
        game.Run("wait 1");
        game.Run("call ViewTabletop.OnAccountPressed");
        string screen = game.Run("show");
        Assert.Contains("UserName: text \"Alice Example\"", screen);
        Assert.Single(online.Services.TableRows("appUsers"));

        // A service that has forgotten the token answers 401: the game signs in again and retries.
        online.Dispose();
        using var online2 = new Online();
        game.Restart();
        game.Run("wait 2");
        game.Run("call ViewTabletop.OnAccountPressed");
        game.Run("wait 1");
        screen = game.Run("show");
        Assert.Contains("UserName: text \"Alice Example\"", screen);
        // The single row sits in the new service, so the game signed in again there rather than
        // failing on the 401.
        Assert.Single(online2.Services.TableRows("appUsers"));
    }

    [Fact]
    public void TheAccountScreenShowsNameSubscriptionsPriceGameAndSyncStatus()
    {
        using var online = new Online();
        using var game = new Game();
        LogIn(game);
        // The extra wait lets the subscription count, price and sync answers reach the screen.
        game.Run("wait 2");
        string screen = game.Run("show");
        Assert.Contains("UserName: text \"Alice Example\"", screen);
        Assert.Contains("ActiveSubscriptionsText: text \"0\"", screen);
        Assert.Contains("MonthlyButtonText: text \"$", screen);
        Assert.Contains("SubscriptionText: text \"with free trial\"", screen);
        Assert.Contains("GameNameInput: input \"\"", screen);   // connected: ready to enter a game
        Assert.Contains("SyncTitle: text \"Last Successful Sync:\"", screen);
        // The status has moved off "Never", so a sync ran after the log in.
        Assert.DoesNotContain("SyncStatus: text \"Never\"", screen);
    }

    [Fact]
    public void LogOutGoesBackToLogInAndTheNextStartStaysLoggedOut()
    {
        using var online = new Online();
        using var game = new Game();
        LogIn(game);
        game.Run("call ViewAccount.OnLogOutPressed");
        string screen = game.Run("show");
        Assert.Contains("Sign in with Google to play with others", screen);
        Assert.DoesNotContain("view ViewAccount", screen);
        // Sync stops: a map added now is not uploaded.
        game.Run(TapBack);
        AddMap(game, "Local");
        game.Run("wait 1");
        Assert.Empty(online.Services.TableRows("userMaps"));
        // The restart proves the log out was saved: the Account button still leads to Log In.
        game.Restart();
        game.Run("call ViewTabletop.OnAccountPressed");
        Assert.Contains("Sign in with Google to play with others", game.Run("show"));
    }

    [Fact]
    public void BuyingTheMonthlySubscriptionIsRefusedUnlessTheStoreAndTheServerLetItThrough()
    {
        using var online = new Online();
        using var game = new Game();
        LogIn(game);
        game.Run("call ViewAccount.OnViewTubsPressed");
        game.Run("wait 1");
        // With no approval queued, the store refuses, so an error shows and the count stays at 0.
        game.Run("call ViewTubs.OnRaceTubMoonPressed");
        game.Run("wait 1");
        string screen = game.Run("show");
        Assert.Contains("view ViewTubs", screen);
        Assert.Contains("MoonErrorText: text", screen);
        Assert.Contains("ActiveStatusText: text \"0\"", screen);
        Assert.Empty(online.Services.TableRows("usersubscriptions"));

        // The store takes the payment, but the server records no subscription that a test's call did not let through.
        Unibiller.StandInApproveNextPurchase("sm001");
        game.Run("call ViewTubs.OnRaceTubMoonPressed");
        game.Run("wait 2");
        screen = game.Run("show");
        Assert.Contains("MoonErrorText: text \"The purchase could not be recorded.", screen);
        Assert.Contains("ActiveStatusText: text \"0\"", screen);
        Assert.Empty(online.Services.TableRows("usersubscriptions"));

        // The store's approval and the server's ExpectPurchase are both needed; with only the
        // first, the server recorded nothing above.
        Unibiller.StandInApproveNextPurchase("sm001");
        online.Services.ExpectPurchase();
        game.Run("call ViewTubs.OnRaceTubMoonPressed");
        game.Run("wait 2");
        screen = game.Run("show");
        Assert.Contains("ActiveStatusText: text \"1\"", screen);
        Assert.Single(online.Services.TableRows("usersubscriptions"));
    }

    [Fact]
    public void RedeemingAPromoCode()
    {
        using var online = new Online();
        online.Services.AddPromoCode("FREE3", 3);
        using var game = new Game();
        LogIn(game);
        game.Run("call ViewAccount.OnViewTubsPressed");
        game.Run("call ViewTubs.OnRedeemPromoCodePressed");
        game.Run("call ViewPromoCode.OnRedeemPressed");
        // No wait and no server call: an empty code is refused on the screen itself.
        Assert.Contains("Enter a code.", game.Run("show"));
        game.Run("set ViewPromoCode.PromoCodeInput NOSUCHCODE");
        game.Run("call ViewPromoCode.OnRedeemPressed");
        game.Run("wait 1");
        string screen = game.Run("show");
        Assert.Contains("Failed to redeem the promo code.", screen);
        game.Run("set ViewPromoCode.PromoCodeInput FREE3");
        game.Run("call ViewPromoCode.OnRedeemPressed");
        game.Run("wait 1");
        screen = game.Run("show");
        // The three months from the code show on this screen at once, and on the subscriptions
        // screen after going back.
        Assert.Contains("NewSubscriptionsText: text \"3\"", screen);
        Assert.DoesNotContain("Failed to redeem", screen);
        game.Run("call ViewPromoCode.OnBackPressed");
        game.Run("wait 1");
        screen = game.Run("show");
        Assert.Contains("ActiveStatusText: text \"3\"", screen);
    }

    [Fact]
    public void MyMapsGoUpAndComeDownOnAnotherDeviceAndARemovalFollows()
    {
        using var online = new Online();
        // Not a using declaration: its host is quit by hand, and its data folder is reused later
        // by the third Game.
        var first = new Game();
        LogIn(first);
        first.Run("call ViewAccount.OnBackPressed");
        AddMap(first, "Cloud");
        first.Run("wait 3");
        Assert.Single(online.Services.TableRows("userMaps"));
        first.Host.Quit();
        // The engine is static, so it must be reset before the next Game in this process.
        PlayerStandIn.PlayerHost.ResetEngine();

        using (var other = new Game())
        {
            LogIn(other);
            other.Run("wait 3");
            other.Run("call ViewAccount.OnBackPressed");
            other.Run("call ViewTabletop.OnMapsPressed");
            string screen = other.Run("show");
            Assert.Contains("\"Cloud\"", screen);
            // The map came down with its picture, saved under Maps/Medium in the other device's
            // folder.
            Assert.Single(Directory.GetFiles(Path.Combine(other.DataDir, "Maps", "Medium")));
            // Remove it here: press and hold it, then the popover's remove button (its part above the map's picture).
            other.Run("hold 75 200 1.5");
            other.Run("tap 75 110");
            other.Run("wait 3");
            Assert.DoesNotContain("\"Cloud\"", other.Run("show"));
        }

        // Starting again on the first folder, sync follows the removal made elsewhere: the name
        // and the picture file are both gone.
        using (var again = new Game(first.DataDir))
        {
            again.Run("wait 4");
            again.Run("call ViewTabletop.OnMapsPressed");
            string screen = again.Run("show");
            Assert.DoesNotContain("\"Cloud\"", screen);
            Assert.Empty(Directory.GetFiles(Path.Combine(again.DataDir, "Maps", "Medium")));
        }
    }

    [Fact]
    public void AMapThatAnotherUserPlacedIsDownloadedWhenNeeded()
    {
        using var online = new Online();
        Guid mapId;
        using (var alice = new Game())
        {
            LogIn(alice);
            alice.Run("call ViewAccount.OnBackPressed");
            AddMap(alice, "Shared");
            alice.Run("wait 3");
            Assert.Single(online.Services.TableRows("userMaps"));
            // The picture's file name is the map's id, taken from the only file in Maps/Medium.
            mapId = new Guid(Path.GetFileNameWithoutExtension(Directory.GetFiles(Path.Combine(alice.DataDir, "Maps", "Medium")).Single()));
        }

        // Bob's table holds the map Alice placed (as when he quit while in her game).
        online.Services.Settings.Account = "Bob Example";
        using var bob = new Game();
        LogIn(bob);
        Assert.Contains("UserName: text \"Bob Example\"", bob.Run("show"));
        // Quitting writes PlayerPrefs.txt, which is then edited while no host is running.
        bob.Host.Quit();
        string prefs = Path.Combine(bob.DataDir, "PlayerPrefs.txt");
        // Replaces a fixed id with Alice's map id and an escaped name with "Shared", so the next
        // start shows that map on the table.
        File.WriteAllText(prefs, File.ReadAllText(prefs).Replace("312d2a85-3b8c-45b1-809d-c28c3d0c09a8", mapId.ToString()).Replace("Basic%20Tavern", "Shared"));
        // A fresh Start, not Restart, since the host has already quit; VTT_DATA_DIR still points
        // at Bob's folder.
        bob.Host = PlayerStandIn.PlayerHost.Start();
        Assert.Contains("tabletop map \"Shared\"", bob.Run("show"));
        bob.Run("wait 2");
        string downloaded = Assert.Single(Directory.GetFiles(bob.DataDir, mapId + ".*", SearchOption.AllDirectories));
        Assert.StartsWith(Path.Combine(bob.DataDir, "cache"), downloaded);
        // The file sits under cache and no UserMaps.xml is written, so the map was fetched for the
        // table without joining Bob's own maps.
        Assert.False(File.Exists(Path.Combine(bob.DataDir, "UserMaps.xml")));
    }
}
