// Stands for the engine's contacts between the player's feet and what they land on, which the stand-in
// engine does not detect: the solid recorded blocks under the foot sensor MatanAshi (as wide as the body)
// stop the fall and are reported to it (enter, stay, exit), and the feet reaching the bottom border are
// reported once. A player moved off the player layer (a miss, the goal, a pipe) passes through blocks; past
// the map's last column (the bottom border is as wide as the map, whose first column is -24) nothing holds it.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Ground
{
    private static List<GameObject> standing = new List<GameObject>();
    private static bool belowBorder;

    /// <summary>Runs after a frame, as the physics step's contacts would.</summary>
    public static void Step()
    {
        GameObject matan = Player(), gm = GameObject.Find("GameManager");
        Matan m = matan?.GetComponent<Matan>();
        if (m?.rb == null || gm == null) return;
        GameObject ashi = matan.transform.Find("MatanAshi").gameObject;
        float feet = m.GetBottom(), x = m.rb.position.x;

        GameObject wall = GameObject.Find("BottomWall");
        bool below = feet <= wall.transform.position.y + 0.5f;
        if (below && !belowBorder) Engine.Contact("OnTriggerEnter2D", ashi, wall);
        belowBorder = below;

        List<GameObject> blocks = new List<GameObject>();
        if (m.rb.velocity.y <= 0 && matan.layer == Prefabs.LAYER_PLAYER)
            foreach (float edge in new[] { x - m.karada_width / 2, x + m.karada_width / 2 }.Where(e => e < wall.transform.localScale.x - 24))
            {
                GameObject b = gm.GetComponent<GameManager>().SearchObject(edge, feet - 0.01f);
                if (b != null && !b.GetComponent<Collider2D>().isTrigger && Top(b) - 0.5f <= feet && !blocks.Contains(b)) blocks.Add(b);
            }
        foreach (GameObject b in standing.Where(b => b != null && !blocks.Contains(b))) Engine.Contact("OnTriggerExit2D", ashi, b);
        if (blocks.Count > 0)
        {
            m.rb.position = new Vector2(x, blocks.Max(Top) + m.GetHeightUnderCenter());
            m.rb.velocity = new Vector2(m.rb.velocity.x, 0);
        }
        foreach (GameObject b in blocks) Engine.Contact(standing.Contains(b) ? "OnTriggerStay2D" : "OnTriggerEnter2D", ashi, b);
        standing = blocks;
    }

    /// <summary>The playable player (map code "@", not "@b"), or null while there is none.</summary>
    public static GameObject Player() => Engine.Objects.LastOrDefault(g => g.name == "Matan(Clone)" && !g.GetComponent<Matan>().isNonPlayable);

    private static float Top(GameObject block) => block.transform.position.y + block.GetComponent<SpriteRenderer>().bounds.size.y / 2;
}
