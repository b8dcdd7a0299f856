using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The last tabletop at start, maps and miniatures (browse, place, add from a photo, remove).
public class TabletopAssetJobsTests
{
    const string Minus = "\uF068";   // the remove button of the press-and-hold popover
    const string Plus = "\uF067";    // the toolbar's add button

    [Fact]
    public void StartBringsBackTheTabletopAsItWasLeft()
    {
        using var game = new Game();
        Assert.Contains("tabletop map \"Basic Tavern\"", game.Run("show"));
        game.Run("call ViewTabletop.OnMapsPressed");
        game.Run("click Library");

        game.Restart();

        string screen = game.Run("show");   // the start is complete when the saved table is back
        Assert.Contains("tabletop map \"Library\"", screen);
        Assert.Contains("4 miniatures", screen);
        Assert.Contains("miniature \"Naivara\" at (-5.5, 0.0, 1.5), size 1 [locked]", screen);
    }

    [Fact]
    public void MapsShowTheCollectionsAndPlaceTheChosenMap()
    {
        using var game = new Game();
        game.Run("call ViewTabletop.OnMapsPressed");
        Assert.IsType<MapsViewController>(CurrentViewController(game));   // the main screen's OnGUI handed over
        string maps = game.Run("show");
        Assert.Contains("\"Mine\"", maps);
        Assert.Contains("\"Included\"", maps);
        Assert.Contains("\"The Study\"", maps);

        game.Run("click The Study");

        string screen = game.Run("show");
        Assert.Contains("tabletop map \"The Study\"", screen);
        Assert.Contains("4 miniatures", screen);          // the GM's unlocked miniatures go with the old map
        Assert.DoesNotContain("\"Ogre\"", screen);
        Assert.Contains("view ViewTabletop", screen);
        Assert.NotNull(Camera.main);                       // the table's camera draws again after the Maps screen
        Assert.IsType<TorvaTia.PlayingMainViewController>(CurrentViewController(game));
    }

    [Fact]
    public void TheMapsListMovesWithTheFingerPastItsHeader()
    {
        Environment.SetEnvironmentVariable("VTT_SCREEN_WIDTH", "400");   // three maps a row, so the list scrolls
        Environment.SetEnvironmentVariable("VTT_SCREEN_HEIGHT", "400");
        try
        {
            using var game = new Game();
            game.Run("call ViewTabletop.OnMapsPressed");
            float before = LibraryTop(game.Run("show"));
            game.Run("drag 132 350 132 250");                               // between two maps, further than the header is high
            Assert.Equal(before - 100, LibraryTop(game.Run("show")), 1f);
        }
        finally
        {
            Environment.SetEnvironmentVariable("VTT_SCREEN_WIDTH", null);
            Environment.SetEnvironmentVariable("VTT_SCREEN_HEIGHT", null);
        }
    }

    static float LibraryTop(string screen)
    {
        return float.Parse(Regex.Match(screen, @"Button \([\d.]+, ([\d.]+), [\d.]+, [\d.]+\) ""Library""").Groups[1].Value, CultureInfo.InvariantCulture);
    }

    // What MyGUIBehaviour's `viewController = viewController.OnGUI()` holds now.
    static object CurrentViewController(Game game)
    {
        return game.Host.Root.GetType().GetField("viewController", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(game.Host.Root);
    }

    [Fact]
    public void AddMapFromPhotoChecksItsFieldsAndSavesItUnderMine()
    {
        using var game = new Game();
        string photo = Picture(200, 150);
        try
        {
            game.Run("photo " + photo);
            game.Run("call ViewTabletop.OnMapsPressed");
            game.Run("click " + Plus);
            game.Run("frames 20");                       // the new screen slides in
            Assert.Contains("\"New Map\"", game.Run("show"));

            game.Run("click 30");                        // the map width field
            game.Run("key Backspace");
            game.Run("key Backspace");
            game.Run("type 2000");
            game.Run("click Save");
            Assert.Contains("\"Enter a name\"", game.Run("show"));

            Tap(game, "TextField", "");                  // the name field
            game.Run("type Cave");
            game.Run("click Save");
            Assert.Contains("\"Width must be 5.0 - 1000.0\"", game.Run("show"));

            game.Run("click 2000");
            for (int i = 0; i < 4; i++) game.Run("key Backspace");
            game.Run("type 40");
            game.Run("click 0");                         // the grid offset's y field
            game.Run("key Backspace");
            game.Run("type 0.5");
            game.Run("click Save");
            game.Run("frames 5");

            string maps = game.Run("show");
            Assert.Contains("\"Maps\"", maps);
            Assert.True(maps.IndexOf("\"Cave\"") > maps.IndexOf("\"Mine\"") && maps.IndexOf("\"Cave\"") < maps.IndexOf("\"Included\""), maps);

            string xml = File.ReadAllText(Path.Combine(game.DataDir, "UserMaps.xml"));
            Assert.Contains("<FriendlyName>Cave</FriendlyName>", xml);
            Assert.Contains("<SizeInSquares>409.6</SizeInSquares>", xml);   // 40 squares over the photo's 200 of 2048 px
            Assert.Contains("<y>0.5</y>", xml);
            string id = Between(xml, "<AssetID>", "</AssetID>");
            Assert.True(File.Exists(Path.Combine(game.DataDir, "Maps", "Medium", id + ".png")));
            Assert.True(File.Exists(Path.Combine(game.DataDir, "Maps", "Thumbnails", "128", id + "thumb128.png")));
            Assert.True(File.Exists(Path.Combine(game.DataDir, "Maps", "Thumbnails", "256", id + "thumb256.png")));
        }
        finally { File.Delete(photo); }
    }

    [Fact]
    public void RemoveMyMapFromMine()
    {
        string id = Guid.NewGuid().ToString();
        using var game = new Game(Seeded("Maps", "UserMaps.xml", "<UserAssetCollectionOfMapAsset><Name>Mine</Name><Assets><MapAsset><AssetID>" + id +
            "</AssetID><FriendlyName>Cave</FriendlyName><TextureName>" + id + "</TextureName><GridType>Square</GridType><OffsetInSquares><x>0</x><y>0</y></OffsetInSquares>" +
            "<SizeInSquares>30</SizeInSquares></MapAsset></Assets><Deleted /></UserAssetCollectionOfMapAsset>", id));
        game.Run("call ViewTabletop.OnMapsPressed");
        Assert.Contains("\"Cave\"", game.Run("show"));

        Hold(game, "Cave");
        game.Run("click " + Minus);
        game.Run("frames 5");

        string maps = game.Run("show");
        Assert.DoesNotContain("\"Cave\"", maps);
        Assert.Contains("\"Maps\"", maps);
        Assert.DoesNotContain("<MapAsset>", File.ReadAllText(Path.Combine(game.DataDir, "UserMaps.xml")));
        Assert.False(File.Exists(Path.Combine(game.DataDir, "Maps", "Thumbnails", "128", id + "thumb128.png")));
    }

    [Fact]
    public void MiniatureGoesToTheCameraTargetNamedOrNotBySetting()
    {
        using var game = new Game();
        game.Run("call ViewTabletop.OnMiniaturesPressed");
        Assert.Contains("\"Included\"", game.Run("show"));
        game.Run("click Basilisk");
        game.Run("frames 30");                            // a second of game time: the miniature has dropped onto the table
        Assert.Contains("miniature \"Basilisk\" at (-1.5, 0.0, 1.5), size 1\n", game.Run("show"));

        game.Run("call ViewTabletop.OnSettingsPressed");
        game.Run("set ViewSettings.NameMinisWhenAddingToggle off");
        game.Run("call ViewSettings.OnBackPressed");
        game.Run("call ViewTabletop.OnMiniaturesPressed");
        game.Run("click Basilisk");
        game.Run("frames 30");

        string screen = game.Run("show");
        Assert.Contains("11 miniatures", screen);
        Assert.Contains("miniature \"\" at (-1.5, 0.0, 1.5), size 1\n", screen);
    }

    [Fact]
    public void AddMiniatureFromPhotoChecksNameAndSizeAndSavesItUnderMine()
    {
        using var game = new Game();
        string photo = Picture(64, 64);
        try
        {
            game.Run("photo " + photo);
            game.Run("call ViewTabletop.OnMiniaturesPressed");
            game.Run("click " + Plus);
            game.Run("frames 20");                       // the new screen slides in
            string form = game.Run("show");
            Assert.Contains("\"New Miniature\"", form);
            Assert.DoesNotContain("Hello", form);

            game.Run("click Save");
            Assert.Contains("\"Enter a name\"", game.Run("show"));

            Tap(game, "TextField", "");                  // the name field
            game.Run("type Elf");
            string size = "1";
            foreach (string wrong in new[] { "10", "1.5" })
            {
                game.Run("click " + size);
                for (int i = 0; i < 3; i++) game.Run("key Backspace");
                game.Run("type " + wrong);
                game.Run("click Save");
                Assert.Contains("\"Size must be 1 - 9 or 0.5.\"", game.Run("show"));
                size = wrong;
            }
            game.Run("click " + size);
            for (int i = 0; i < 3; i++) game.Run("key Backspace");
            game.Run("type 0.5");
            game.Run("click Save");
            game.Run("frames 5");

            string minis = game.Run("show");
            Assert.Contains("\"Miniatures\"", minis);
            Assert.True(minis.IndexOf("\"Elf\"") > minis.IndexOf("\"Mine\"") && minis.IndexOf("\"Elf\"") < minis.IndexOf("\"Included\""), minis);
            string xml = File.ReadAllText(Path.Combine(game.DataDir, "UserPortraits.xml"));
            Assert.Contains("<FriendlyName>Elf</FriendlyName>", xml);
            Assert.Contains("<SizeCategory>0</SizeCategory>", xml);
            Assert.True(File.Exists(Path.Combine(game.DataDir, "Portraits", "Medium", Between(xml, "<AssetID>", "</AssetID>") + ".png")));
        }
        finally { File.Delete(photo); }
    }

    [Fact]
    public void RemoveMyMiniatureFromMine()
    {
        string id = Guid.NewGuid().ToString();
        using var game = new Game(Seeded("Portraits", "UserPortraits.xml", "<UserAssetCollectionOfPortraitAsset><Name>Mine</Name><Assets><PortraitAsset><AssetID>" + id +
            "</AssetID><FriendlyName>Elf</FriendlyName><TextureName>" + id + "</TextureName><Model /><ModelType>RoundedCardFullHeight</ModelType>" +
            "<PreferredFormFactor>Card</PreferredFormFactor><SizeCategory>1</SizeCategory></PortraitAsset></Assets><Deleted /></UserAssetCollectionOfPortraitAsset>", id));
        game.Run("call ViewTabletop.OnMiniaturesPressed");
        Assert.Contains("\"Elf\"", game.Run("show"));

        Hold(game, "Elf");
        game.Run("click " + Minus);
        game.Run("frames 5");

        Assert.DoesNotContain("\"Elf\"", game.Run("show"));
        Assert.DoesNotContain("<PortraitAsset>", File.ReadAllText(Path.Combine(game.DataDir, "UserPortraits.xml")));
        Assert.False(File.Exists(Path.Combine(game.DataDir, "Portraits", "Medium", id + ".png")));
    }

    // A PNG picture made with the engine, as a phone's photo.
    static string Picture(int width, int height)
    {
        Texture2D texture = new Texture2D(width, height, TextureFormat.RGBA32, false);
        Color32[] pixels = new Color32[width * height];
        for (int i = 0; i < pixels.Length; i++) pixels[i] = new Color32((byte)(i % 251), (byte)(i / width), 90, 255);
        texture.SetPixels32(pixels);
        string path = Path.Combine(Path.GetTempPath(), "vtt-photo-" + Guid.NewGuid().ToString("N") + ".png");
        File.WriteAllBytes(path, texture.EncodeToPNG());
        return path;
    }

    // A data folder holding one asset of my own (its collection file, picture and thumbnails), as an earlier save left it.
    static string Seeded(string folder, string collectionFile, string xml, string id)
    {
        string dir = Path.Combine(Path.GetTempPath(), "vtt-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, collectionFile), xml);
        string picture = Picture(64, 64);
        byte[] png = File.ReadAllBytes(picture);
        File.Delete(picture);
        foreach (string file in new[] { Path.Combine("Medium", id + ".png"), Path.Combine("Small", id + ".png"),
            Path.Combine("Thumbnails", "128", id + "thumb128.png"), Path.Combine("Thumbnails", "256", id + "thumb256.png") })
        {
            string path = Path.Combine(dir, folder, file);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, png);
        }
        return dir;
    }

    // Taps the centre of the last-drawn IMGUI control of that kind showing exactly that text.
    static void Tap(Game game, string kind, string text)
    {
        for (int i = GUI.RecordedControls.Count - 1; i >= 0; i--)
        {
            var c = GUI.RecordedControls[i];
            if (c.Kind == kind && c.Text == text)
            {
                game.Run("tap " + Num(c.Rect.center.x) + " " + Num(c.Rect.center.y));
                return;
            }
        }
        throw new InvalidOperationException("no " + kind + " showing \"" + text + "\"");
    }

    // Presses and holds on the item's picture (the button drawn before its name) for 1.5 s, which pops its remove popover.
    static void Hold(Game game, string itemName)
    {
        GUIControlRecord picture = null;
        foreach (var c in GUI.RecordedControls)
        {
            if (c.Kind == "Button" && c.Text == itemName && picture != null)
            {
                game.Run("hold " + Num(picture.Rect.center.x) + " " + Num(picture.Rect.center.y) + " 1.5");
                return;
            }
            if (c.Kind == "Button" && c.Text == "") picture = c;
        }
        throw new InvalidOperationException("no item " + itemName);
    }

    static string Num(float f) { return f.ToString(CultureInfo.InvariantCulture); }

    static string Between(string text, string start, string end)
    {
        int a = text.IndexOf(start) + start.Length;
        return text.Substring(a, text.IndexOf(end, a) - a);
    }
}
