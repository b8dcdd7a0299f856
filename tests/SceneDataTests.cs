/*
 * Saves a map through the game's JSON helper, parses it back with MiniJSON and deserializes it
 * into a new map. It checks that the asset id, grid offset and size come back unchanged.
 */
using System;
using UnityEngine;
using Xunit;

public class SceneDataTests
{
    [Fact]
    public void SavedMapKeepsItsNameAndPlaceThroughJson()
    {
        var json = new ZalraDor.JSONHelper(new Logger());
        var id = Guid.NewGuid();
        // The name is stored URL-escaped, so the last assertion checks that the sanitizer's
        // unescape gives back the quotes, angle brackets and ampersand.
        var map = new SerializableMap(new Vector2(1.5f, -2f), 40f, id, Uri.EscapeDataString("Tom's <Cellar> & \"Crypt\""));

        string text = MiniJSON.Json.Serialize(map.JSONable(json));
        object parsed;
        Assert.True(json.Deserialize(text, out parsed));
        var back = new SerializableMap();
        Assert.True(back.TryDeserialize(parsed, json));

        Assert.Equal(id, back.AssetID);
        Assert.Equal(new Vector2(1.5f, -2f), back.OffsetInSquares);
        Assert.Equal(40f, back.SizeInSquares);
        Assert.Equal(map.Name, back.Name);
        Assert.Equal("Tom's <Cellar> & \"Crypt\"", new TorvaTia.Sanitizer().UnescapeUserInput(back.Name));
    }
}
