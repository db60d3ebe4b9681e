// Level build: GameManager.Awake -> CreateMap -> Tools.Factory on the real map files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelTests
{
    /// <summary>
    /// Maps each object-map cell code to the prefab names expected at that cell. A code with a
    /// colon places two prefabs. Codes missing from the table get no placement check.
    /// </summary>
    private static readonly Dictionary<string, string[]> Pieces = new Dictionary<string, string[]>
    {
        ["@"] = new[] { "Matan" }, ["@b"] = new[] { "Matan" }, ["a"] = new[] { "RengaBlock" }, ["aa"] = new[] { "RengaBlock" },
        ["ab"] = new[] { "RengaBlock" }, ["c"] = new[] { "JimenBlock" }, ["cb"] = new[] { "JimenBlock" },
        ["c:j"] = new[] { "JimenBlock", "Dokan" }, ["c:jb"] = new[] { "JimenBlock", "Dokan" }, ["e"] = new[] { "KataiBlock" },
        ["ga"] = new[] { "HatenaBlock" }, ["gb"] = new[] { "HatenaBlock" }, ["gc"] = new[] { "HatenaBlock" }, ["gd"] = new[] { "HatenaBlock" },
        ["h"] = new[] { "TenCoinBlock" }, ["ic"] = new[] { "KakushiHatenaBlock" }, ["j"] = new[] { "Dokan" }, ["ja"] = new[] { "Dokan" },
        ["jb"] = new[] { "Dokan" }, ["jc"] = new[] { "Dokan" }, ["k"] = new[] { "ChikaDokan" }, ["l"] = new[] { "Bath" },
        ["ma"] = new[] { "Moyashi" }, ["mb"] = new[] { "Moyashi" }, ["x"] = new[] { "KataiBlock" }, ["y"] = new[] { "Shiro" },
        ["z"] = new[] { "Menu_Title" }, ["A"] = new[] { "Kuribo" }, ["Ab"] = new[] { "Kuribo" }, ["C"] = new[] { "Nokonoko" },
        ["D"] = new[] { "Nice" },
    };
    /// <summary>
    /// Background-map cell codes mapped the same way; their pieces are checked with x shifted 16 to
    /// the right.
    /// </summary>
    private static readonly Dictionary<string, string[]> Scenery = new Dictionary<string, string[]>
    {
        ["q"] = new[] { "Yama" }, ["q:w"] = new[] { "Yama", "Kusa_Right" }, ["r"] = new[] { "Kumo_Left" }, ["s"] = new[] { "Kumo_Center" },
        ["t"] = new[] { "Kumo_Right" }, ["u"] = new[] { "Kusa_Left" }, ["v"] = new[] { "Kusa_Center" }, ["w"] = new[] { "Kusa_Right" },
    };

    [Fact]
    public void LevelBuild()
    {
        Game.Load("Play");
        // Both files are split on CRLF only. The background file must have at least as many lines
        // as the object file, and each of its lines at least as many cells, or the indexing below
        // throws.
        string[] objects = Lines("1_1_overworld_object"), background = Lines("1_1_overworld_background");
        HashSet<string> seen = new HashSet<string>();
        for (int j = 0; j < objects.Length; j++)
        {
            string[] o = objects[j].Split(','), b = background[j].Split(',');
            for (int i = 0; i < o.Length; i++)
            {
                foreach (string piece in Pieces.GetValueOrDefault(o[i], new string[0])) AssertPlaced(piece, j - 24, i - 7.5f, 0);
                // A background piece sits 16 further right than the object line with the same
                // index. Names starting with Ku are expected 0.5 higher.
                foreach (string piece in Scenery.GetValueOrDefault(b[i], new string[0])) AssertPlaced(piece, j - 24 + 16, i - 7.5f, piece.StartsWith("Ku") ? 0.5f : 0);
                seen.Add(o[i]);
                seen.Add(b[i]);
            }
        }
        // xUnit takes the superset first, so every code in the two tables must occur somewhere in
        // the maps. Blank or unlisted cells collected in seen do not fail it.
        Assert.Subset(seen, Pieces.Keys.Concat(Scenery.Keys).ToHashSet());

        // Single throws unless exactly one KataiBlock has a Pole child. That same block must also
        // carry the flag.
        GameObject block = Game.All("KataiBlock(Clone)").Single(g => g.transform.Find("Pole(Clone)") != null);
        Assert.NotNull(block.transform.Find("Hata(Clone)"));
        Transform castle = Game.Find("Shiro(Clone)").transform;
        Assert.NotNull(castle.Find("Shiro_Hata(Clone)"));
        Assert.NotNull(castle.Find("Ranmaru(Clone)"));

        Transform wall = Game.Find("BottomWall").transform;
        // The wall is as wide as the map has lines and is centred at half that minus 8. With 200
        // lines it has scale 200, sits at x = 92 and spans x = -8 to 192.
        Assert.Equal(new Vector3(objects.Length, 1, 0), wall.localScale);
        Assert.Equal(new Vector3(objects.Length / 2f - 8, -10.5f, 0), wall.position);

        GameManager gm = Game.Manager;
        // A lookup by cell centre returns the object there, and an empty cell returns null.
        Assert.Equal("HatenaBlock(Clone)", gm.SearchObject(1.5f, -2f).name);
        Assert.Null(gm.SearchObject(1.5f, 0f));
    }

    [Fact]
    public void SearchObjectTakesTheColumnBelowANegativeX()
    {
        Game.Load("Play");
        GameManager gm = Game.Manager;
        Assert.Null(gm.SearchObject(-1.5f, -2f));
        Assert.Equal(-23.5f, gm.SearchObject(-23.5f, -6f).transform.position.x);
    }

    private static string[] Lines(string map) =>
        File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Maps", map + ".txt")).Split("\r\n");

    /// <summary>
    /// A piece is expected with the lower-left corner of its sprite bounds on the cell, so a 2x2
    /// sprite at cell (3, -6.5) must be centred at (4, -5.5). Passing only shows that some clone of
    /// that name is there.
    /// </summary>
    private static void AssertPlaced(string piece, float x, float y, float raise)
    {
        Assert.Contains(Game.All(piece + "(Clone)"), g =>
        {
            Vector3 size = g.GetComponent<SpriteRenderer>().bounds.size;
            return g.transform.position == new Vector3(x + size.x / 2, y + size.y / 2 + raise, 0);
        });
    }
}
