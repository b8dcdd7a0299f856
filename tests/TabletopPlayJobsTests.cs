/*
 * Plays on the demo table through the Player's text commands and checks the described screen and
 * engine objects: the main camera's transform, miniature roots and label children. Taps and drags
 * are aimed at world points projected through the main camera. Miniature positions are parsed from
 * the show text, and the saved tabletop is read back as JSON from PlayerPrefs.txt after quitting.
 * Settings are changed on ViewSettings and applied with its OnBackPressed. Restart checks what
 * persists, and scenario work that ends on worker threads is polled with Until.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Playing on the table (moving and editing miniatures, fog of war, camera), scenarios, settings
// and help, driven as a user would from the Player.
public class TabletopPlayJobsTests
{
    // The demo scene's Hobgoblin Marauder stands on the square whose centre is (0.5, 0, 0.5).
    static readonly Vector3 Marauder = new Vector3(0.5f, 0.3f, 0.5f);

    // "X Y" in the Player's coordinates (top-left origin) of a point on the table, seen by the main camera.
    static string At(Vector3 world)
    {
        // WorldToScreenPoint counts y from the bottom, so y is flipped against Screen.height. On a
        // 720 px high screen, a projected y of 200 is sent as 520.
        Vector3 p = Camera.main.WorldToScreenPoint(world);
        return F(p.x) + " " + F(UnityEngine.Screen.height - p.y);
    }

    static string F(float v) { return v.ToString(CultureInfo.InvariantCulture); }

    // Starts the demo table and lets the miniatures settle on it.
    static Game Table()
    {
        Game game = new Game();
        game.Run("frames 30");
        return game;
    }

    static Vector3 MiniPosition(string screen, string name)
    {
        // A space in the name may also appear as %20, since names can be stored escaped. The
        // groups are the x, y and z of the first match, and a missing miniature fails with the
        // whole screen.
        Match m = Regex.Match(screen, "miniature \"" + name.Replace(" ", "(?: |%20)") + "\" at \\(([-0-9.]+), ([-0-9.]+), ([-0-9.]+)\\)");
        Assert.True(m.Success, name + " is not on the table:\n" + screen);
        return new Vector3(float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture), float.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture), float.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture));
    }

    // The tabletop the game saved in its player prefs (key "scene") when it quit.
    static JsonElement SavedScene(Game game)
    {
        // Lines look like s, tab, key, tab, value. A byte-order mark may lead the line, so it is
        // trimmed before the match. 7 is the length of the tab-scene-tab marker that the JSON
        // follows.
        string line = File.ReadAllLines(Path.Combine(game.DataDir, "PlayerPrefs.txt")).First(l => l.TrimStart('\uFEFF').StartsWith("s\tscene\t"));
        return JsonDocument.Parse(line.Substring(line.IndexOf("\tscene\t") + 7)).RootElement;
    }

    static int ActiveLabels()
    {
        // Counts only the active children of the labels parent, so with names shown the 9 demo
        // miniatures give 9.
        ZalraDor.LabelDisplayerBehaviour labels = UnityEngine.Object.FindObjectOfType<ZalraDor.LabelDisplayerBehaviour>();
        int count = 0;
        foreach (Transform t in labels.LabelsParent.transform)
            if (t.gameObject.activeSelf) count++;
        return count;
    }

    static IEnumerable<MiniatureBehaviour> Minis()
    {
        return UnityEngine.Object.FindObjectsOfType<MiniatureBehaviour>();
    }

    // A miniature shows its token (not its standing card) in the top-down view.
    static bool ShowsToken(MiniatureBehaviour mini)
    {
        // Looks only at direct children of the miniature's root and answers for the first one
        // tagged TokenFace. Having no such child counts as not showing the token.
        foreach (Transform child in mini.transform.root)
            if (child.gameObject.CompareTag("TokenFace")) return child.gameObject.activeSelf;
        return false;
    }

    // Saving and loading scenarios finish on worker threads: runs frames (at most 5 s) until the condition holds.
    static void Until(Game game, Func<bool> done)
    {
        // The loop stops as soon as done is true, after at most 50 waits of 0.1 s. It never fails
        // by itself, so callers assert afterwards.
        for (int i = 0; i < 50 && !done(); i++) game.Run("wait 0.1");
    }

    [Fact]
    public void DraggingAMiniatureMovesItSnappedToTheGridOnlyWhileSnapToGridIsOn()
    {
        using (Game game = Table())
        {
            // With snapping on, the drop at (-2.2, 3.1) lands on that square's centre, (-2.5,
            // 3.5). That square spans x -3 to -2 and z 3 to 4.
            game.Run("drag " + At(Marauder) + " " + At(new Vector3(-2.2f, 0f, 3.1f)));
            Vector3 snapped = MiniPosition(game.Run("show"), "Hobgoblin Marauder");
            Assert.Equal(-2.5f, snapped.x, 2);
            Assert.Equal(3.5f, snapped.z, 2);

            game.Run("call ViewTabletop.OnSettingsPressed");
            game.Run("set ViewSettings.SnapToGridToggle off");
            game.Run("call ViewSettings.OnBackPressed");
            // The drag starts at the snapped place at the same 0.3 height as Marauder, so it grabs
            // the same miniature.
            game.Run("drag " + At(new Vector3(-2.5f, 0.3f, 3.5f)) + " " + At(new Vector3(1.2f, 0f, -0.8f)));
            Vector3 free = MiniPosition(game.Run("show"), "Hobgoblin Marauder");
            // Unsnapped, it must end within 0.6 of (1.2, -0.8) on each axis and not on a square
            // centre, where both coordinates modulo 1 are 0.5. Repeat maps -0.8 to 0.2.
            Assert.True(Math.Abs(free.x - 1.2f) < 0.6f && Math.Abs(free.z + 0.8f) < 0.6f, "moved to " + free);
            Assert.False(Mathf.Abs(Mathf.Repeat(free.x, 1f) - 0.5f) < 0.01f && Mathf.Abs(Mathf.Repeat(free.z, 1f) - 0.5f) < 0.01f, "snapped although the setting is off: " + free);
        }
    }

    [Fact]
    public void EditingAMiniatureRenamesLocksUnlocksRemovesAndRemovesAllAfterConfirmation()
    {
        using (Game game = Table())
        {
            // Tapping a miniature opens the edit toolbar with its name in the name input.
            game.Run("tap " + At(Marauder));
            Assert.Contains("MiniEditToolbarNameInput: input \"Hobgoblin Marauder\"", game.Run("show"));
            game.Run("set ViewTabletop.MiniEditToolbarNameInput Zed");
            // The lock button toggles. The first press adds [locked] and the hint, and the second
            // clears [locked], seen as the line ending right after size 1. \r is removed so this
            // holds with either line ending.
            game.Run("call ViewTabletop.OnMiniEditLockPressed");
            string screen = game.Run("show");
            Assert.Contains("miniature \"Zed\" at (0.5, 0.0, 0.5), size 1 [locked]", screen);
            Assert.Contains("Locked miniatures will stay on the tabletop when the GM loads a scenario or changes the map.", screen);
            game.Run("call ViewTabletop.OnMiniEditLockPressed");
            Assert.Contains("miniature \"Zed\" at (0.5, 0.0, 0.5), size 1\n", game.Run("show").Replace("\r", ""));
            game.Run("call ViewTabletop.OnMiniEditRemovePressed");
            screen = game.Run("show");
            Assert.Contains("8 miniatures", screen);
            Assert.DoesNotContain("Zed", screen);

            // The point (2, 1, 1) is aimed at the Ogre, whose name then fills the toolbar.
            game.Run("tap " + At(new Vector3(2f, 1f, 1f)));
            Assert.Contains("MiniEditToolbarNameInput: input \"Ogre\"", game.Run("show"));
            // Remove all asks first: button 1 dismisses it and keeps 8, while button 0 confirms
            // and leaves 0.
            game.Run("call ViewTabletop.OnMiniEditRemoveAllPressed");
            Assert.Contains("Remove all miniatures?", game.Run("show"));
            game.Run("call ViewAlertProximal.OnButton1Pressed");
            Assert.Contains("8 miniatures", game.Run("show"));
            game.Run("call ViewTabletop.OnMiniEditRemoveAllPressed");
            game.Run("call ViewAlertProximal.OnButton0Pressed");
            Assert.Contains("0 miniatures", game.Run("show"));
        }
    }

    [Fact]
    public void FogOfWarHidesAndRevealsTappedSquaresAndAllAfterConfirmation()
    {
        using (Game game = Table())
        {
            // Everything is hidden with button 0 confirming, two squares are revealed and the
            // second is hidden again. Reveal all is then dismissed with button 1, so only the
            // first square stays visible.
            game.Run("call ViewTabletop.OnFogOfWarToggleToolbar");
            game.Run("call ViewTabletop.OnFogOfWarHideAll");
            Assert.Contains("Hide the entire map?", game.Run("show"));
            game.Run("call ViewAlertProximal.OnButton0Pressed");
            game.Run("set ViewTabletop.FogOfWarRevealToggle on");
            Assert.Contains("Press on areas of the map to reveal them from Fog of War.", game.Run("show"));
            game.Run("tap " + At(new Vector3(-2.2f, 0f, 3.1f)));
            game.Run("tap " + At(new Vector3(0.7f, 0f, -1.6f)));
            game.Run("set ViewTabletop.FogOfWarHideToggle on");
            Assert.Contains("Press areas on the map to hide them with Fog of War.", game.Run("show"));
            game.Run("tap " + At(new Vector3(0.7f, 0f, -1.6f)));
            game.Run("call ViewTabletop.OnFogOfWarRevealAll");
            Assert.Contains("Reveal the entire map?", game.Run("show"));
            game.Run("call ViewAlertProximal.OnButton1Pressed");
            game.Host.Quit();

            JsonElement visible = SavedScene(game).GetProperty("tabletop").GetProperty("visibleregions");
            Assert.Equal(0, visible.GetProperty("areas").GetArrayLength());
            JsonElement square = Assert.Single(visible.GetProperty("positions").EnumerateArray());
            // The revealed point (-2.2, 3.1) is saved as square (-3, 3), the floor of each
            // coordinate, not the square's centre.
            Assert.Equal(-3, square.GetProperty("x").GetSingle());
            Assert.Equal(3, square.GetProperty("z").GetSingle());
        }
    }

    [Fact]
    public void FogOfWarIsRefusedOnATableSavedAsAPlayer()
    {
        using (Game game = Table())
        {
            game.Host.Quit();
            string prefs = Path.Combine(game.DataDir, "PlayerPrefs.txt");
            // Setting isgm to false in the saved scene makes the restarted table one saved as a
            // player, so the fog toolbar is refused.
            File.WriteAllText(prefs, File.ReadAllText(prefs).Replace("\"isgm\":true", "\"isgm\":false"));
            game.Restart();
            game.Run("call ViewTabletop.OnFogOfWarToggleToolbar");
            string screen = game.Run("show");
            Assert.Contains("You can only change Fog of War on your own maps.", screen);
            Assert.DoesNotContain("FogOfWarHideToggle", screen);
        }
    }

    [Fact]
    public void CameraPansRotatesZoomsRaisesToTheTopDownViewAndGoesHome()
    {
        using (Game game = Table())
        {
            Transform camera = Camera.main.transform;
            Vector3 start = camera.position;
            // A 100 px drag to the right pans the camera toward +x without changing its height.
            game.Run("drag 640 500 740 500");
            Assert.True(camera.position.x - start.x > 0.3f, "pan: " + camera.position);
            Assert.Equal(start.y, camera.position.y, 2);

            float heading = camera.eulerAngles.y;
            // An rdrag of 200 px turns the heading by over 20 degrees; DeltaAngle handles the wrap
            // at 360.
            game.Run("rdrag 640 500 840 500");
            Assert.True(Mathf.Abs(Mathf.DeltaAngle(heading, camera.eulerAngles.y)) > 20f, "rotate: " + camera.eulerAngles);

            float height = camera.position.y;
            game.Run("scroll -0.1");
            game.Run("frames 30");
            Assert.True(camera.position.y < height - 0.2f, "zoom: " + camera.position);

            Assert.DoesNotContain(Minis(), ShowsToken);
            // A vertical rdrag from near the top to near the bottom tilts the camera to look
            // straight down at 90 degrees, and every miniature then shows its token.
            game.Run("rdrag 640 100 640 700");
            game.Run("frames 30");
            Assert.Equal(90f, camera.eulerAngles.x, 1);
            Assert.All(Minis(), m => Assert.True(ShowsToken(m)));

            // Home is given 60 frames to return to a 45 degree pitch and 180 degree heading, with
            // standing cards again.
            game.Run("call ViewTabletop.OnHomePressed");
            game.Run("frames 60");
            Assert.Equal(45f, camera.eulerAngles.x, 1);
            Assert.Equal(180f, camera.eulerAngles.y, 1);
            Assert.DoesNotContain(Minis(), ShowsToken);
        }
    }

    [Fact]
    public void ScenariosAreSavedWithThumbnailsLoadedRenamedAndRemoved()
    {
        using (Game game = Table())
        {
            game.Run("call ViewTabletop.OnScenariosPressed");
            game.Run("call ViewScenarios.OnAddPressed");
            Until(game, () => game.Run("show").Contains("ItemNameText: text \"Basic Tavern "));
            Assert.Contains("ItemNameText: text \"Basic Tavern ", game.Run("show"));
            string index = Path.Combine(game.DataDir, "scenarios.json");
            // scenarios.json is an array with one entry here, and its assetid names the data file
            // and thumbnails.
            JsonElement item = Assert.Single(JsonDocument.Parse(File.ReadAllText(index)).RootElement.EnumerateArray());
            string id = item.GetProperty("assetid").GetString();
            string data = Path.Combine(game.DataDir, "scenarios", "data", id + "data.json");
            Assert.Contains("Hobgoblin", File.ReadAllText(data));
            foreach (int size in new[] { 128, 256 })
            {
                byte[] jpg = File.ReadAllBytes(Path.Combine(game.DataDir, "scenarios", "thumbnails", size.ToString(), id + "thumb" + size + ".jpg"));
                // Each thumbnail begins with the JPEG start-of-image bytes FF D8, decodes, and is
                // as wide as the size its folder is named by.
                Assert.Equal(new byte[] { 0xFF, 0xD8 }, jpg.Take(2).ToArray());
                Texture2D thumb = new Texture2D(2, 2);
                Assert.True(thumb.LoadImage(jpg));
                Assert.Equal(size, thumb.width);
            }

            // Change the table, then load the scenario: it comes back as saved.
            game.Run("call ViewScenarios.OnBackPressed");
            game.Run("tap " + At(Marauder));
            game.Run("call ViewTabletop.OnMiniEditRemovePressed");
            Assert.Contains("8 miniatures", game.Run("show"));
            game.Run("call ViewTabletop.OnScenariosPressed");
            game.Run("call ThumbnailListItemWithTextBehaviour.OnPressed");
            Until(game, () => game.Run("show").Contains("Hobgoblin Marauder\" at (0.5, 0.0, 0.5)"));
            // Unlocked miniatures are replaced by the scenario's; locked ones stay on the table.
            string screen = game.Run("show");
            // Lines ending right after size N have no [locked] suffix. The load brings the table
            // back to 5 such miniatures, including the unlocked Marauder at its saved square.
            Assert.Equal(5, Regex.Matches(screen, "miniature \".*, size \\d+\r?\n").Count);
            Assert.Equal(new Vector3(0.5f, 0f, 0.5f), MiniPosition(screen, "Hobgoblin Marauder"));

            game.Run("call ViewTabletop.OnScenariosPressed");
            // The alternate press at (400, 400) opens the scenario's edit toolbar, where the name
            // is changed.
            game.Run("call ThumbnailListItemWithTextBehaviour.OnAlternatePressed 400,400");
            game.Run("set EditScenarioToolbarBehaviour.NameInput My Fight");
            // The index stores the name escaped, so the space shows as %20.
            Until(game, () => File.ReadAllText(index).Contains("My%20Fight"));
            Assert.Contains("ItemNameText: text \"My Fight\"", game.Run("show"));
            Assert.Contains("\"name\":\"My%20Fight\"", File.ReadAllText(index));

            game.Run("call EditScenarioToolbarBehaviour.OnRemovePressed");
            // Removal leaves an empty array in the index and deletes the data file and every
            // thumbnail.
            Until(game, () => File.ReadAllText(index).Trim() == "[]");
            Assert.DoesNotContain("My Fight", game.Run("show"));
            Assert.Equal("[]", File.ReadAllText(index).Trim());
            Assert.False(File.Exists(data));
            Assert.Empty(Directory.GetFiles(Path.Combine(game.DataDir, "scenarios", "thumbnails"), "*", SearchOption.AllDirectories));
        }
    }

    [Fact]
    public void SettingsChangeTheTableAndPersistAfterARestart()
    {
        // Each entry plus Toggle names a ViewSettings toggle. Without it, each entry is the saved
        // PlayerPrefs key, except MinisAlwaysFaceYou.
        string[] toggles = { "MapsStartHidden", "ShowGrid", "MinisAlwaysFaceYou", "NameMinisWhenAdding", "ShowMiniNames", "SnapToGrid" };
        using (Game game = Table())
        {
            // 9 active labels means ShowMiniNames starts on, so flipping it below hides them all.
            Assert.Equal(9, ActiveLabels());
            game.Run("call ViewTabletop.OnSettingsPressed");
            string before = game.Run("show");
            foreach (string t in toggles)
            {
                bool on = before.Contains(t + "Toggle: toggle [on]");
                game.Run("set ViewSettings." + t + "Toggle " + (on ? "off" : "on"));
            }
            game.Run("call ViewSettings.OnBackPressed");
            Assert.Equal(0, ActiveLabels());

            // Miniatures now turn to face the camera when it moves.
            game.Run("rdrag 640 500 840 500");
            game.Run("frames 30");
            Vector3 eye = Camera.main.transform.position;
            foreach (MiniatureBehaviour mini in Minis())
            {
                // Yaw toward the camera is Atan2(x, z) of the offset from the root, so a camera
                // straight along +x gives 90 degrees. Each root must be within 3 degrees of it.
                Vector3 toEye = eye - mini.transform.root.position;
                float wanted = Mathf.Atan2(toEye.x, toEye.z) * Mathf.Rad2Deg;
                Assert.True(Mathf.Abs(Mathf.DeltaAngle(wanted, mini.transform.root.eulerAngles.y)) < 3f, "faces " + mini.transform.root.eulerAngles.y + ", camera at " + wanted);
            }

            game.Restart();
            string prefs = File.ReadAllText(Path.Combine(game.DataDir, "PlayerPrefs.txt"));
            // These values expect MapsStartHidden to start off and the other five to start on.
            // MinisAlwaysFaceYou is stored as MinisFaceCamera.
            foreach (string key in new[] { "MapsStartHidden\t1", "ShowGrid\t0", "MinisFaceCamera\t1", "NameMinisWhenAdding\t0", "ShowMiniNames\t0", "SnapToGrid\t0" })
                Assert.Contains(key, prefs);
            game.Run("frames 10");
            Assert.Equal(0, ActiveLabels());
            game.Run("call ViewTabletop.OnSettingsPressed");
            string after = game.Run("show");
            foreach (string t in toggles)
                Assert.Contains(t + "Toggle: toggle [" + (before.Contains(t + "Toggle: toggle [on]") ? "off" : "on") + "]", after);
        }
    }

    [Fact]
    public void HelpLinksAndTheLogoOpenTheirAddresses()
    {
        using (Game game = Table())
        {
            // The opened address is looked for in the call's reply and the host's last log line
            // together.
            Assert.Contains("OpenURL: https://community.example/tabletop", game.Run("call ViewTabletop.OnLogoPressed") + game.Host.LastLog);
            game.Run("call ViewTabletop.OnHelpPressed");
            foreach (string link in new[] { "Changing maps", "Importing your own map", "Top down view", "Adding a miniature to the tabletop", "Importing your own miniature", "Remove a miniature from the tabletop", "Snap to Grid" })
                Assert.StartsWith("tapped Button \"" + link + "\"", game.Run("click " + link));
            // OpenedURLs must hold every opened address in order: the logo's first, then one per
            // help link in the order clicked.
            Assert.Equal(new[]
            {
                "https://community.example/tabletop",
                "http://youtu.be/KiztBo9GMQs", "http://youtu.be/U5-RtV73R_E", "http://youtu.be/jZUQCJkLS3c",
                "http://youtu.be/X4D72UT21K0", "http://youtu.be/8bmuxyuoSBs", "http://youtu.be/0G6EMViLnJc",
                "https://youtu.be/fV0nd1gxeso",
            }, Application.OpenedURLs);
        }
    }
}
