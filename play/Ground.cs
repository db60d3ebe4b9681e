// Stands for the engine's contacts between the player's feet and what they land on, which the stand-in
// engine does not detect: a solid recorded block under the feet stops the fall and is reported to the foot
// sensor MatanAshi (enter, stay, exit), and the feet reaching the bottom border are reported once.
using UnityEngine;

public static class Ground
{
    private static GameObject standing;
    private static bool belowBorder;

    /// <summary>Runs after a frame, as the physics step's contacts would.</summary>
    public static void Step()
    {
        GameObject matan = GameObject.Find("Matan(Clone)"), gm = GameObject.Find("GameManager");
        Matan m = matan?.GetComponent<Matan>();
        if (m?.rb == null || gm == null) return;
        GameObject ashi = matan.transform.Find("MatanAshi").gameObject;
        float feet = m.GetBottom();

        GameObject wall = GameObject.Find("BottomWall");
        bool below = feet <= wall.transform.position.y + 0.5f;
        if (below && !belowBorder) Engine.Contact("OnTriggerEnter2D", ashi, wall);
        belowBorder = below;

        GameObject block = m.rb.velocity.y > 0 ? null : gm.GetComponent<GameManager>().SearchObject(m.rb.position.x, feet - 0.01f);
        if (block != null && (block.GetComponent<Collider2D>().isTrigger || feet < Top(block) - 0.5f)) block = null;
        if (standing != null && standing != block) Engine.Contact("OnTriggerExit2D", ashi, standing);
        if (block != null)
        {
            m.rb.position = new Vector2(m.rb.position.x, Top(block) + m.GetHeightUnderCenter());
            m.rb.velocity = new Vector2(m.rb.velocity.x, 0);
            Engine.Contact(block == standing ? "OnTriggerStay2D" : "OnTriggerEnter2D", ashi, block);
        }
        standing = block;
    }

    private static float Top(GameObject block) => block.transform.position.y + block.GetComponent<SpriteRenderer>().bounds.size.y / 2;
}
