// Rules of the moving items: walking, turning, falling and leaving at the bottom border.
using UnityEngine;
using Xunit;

/// <summary>
/// Brings an item out of a block and checks how it walks, turns at a wall, falls and is removed at
/// the bottom border.
/// </summary>
public class ItemRuleTests
{
    /// <summary>
    /// Starts Play, hits the block at (x, -2) from below, waits 1.5 s for the item, and finds its
    /// clone by prefab name.
    /// </summary>
    private static GameObject Spawn(float x, string prefab)
    {
        Game.Play();
        Game.JumpAt(x);
        Game.HitFromBelow(Game.Manager.SearchObject(x, -2f));
        Game.Run(1.5f);
        return Game.Find(prefab + "(Clone)");
    }

    [Fact]
    public void FuwacchikunWalksTurnsAtAWallAndFalls()
    {
        GameObject f = Spawn(1.5f, "Fuwacchikun");
        Rigidbody2D rb = f.GetComponent<Rigidbody2D>();
        GameObject ashi = f.transform.Find("FuwacchikunAshi").gameObject, block = Game.Manager.SearchObject(1.5f, -2f);
        // With y speed cleared and the foot trigger kept on the block for five frames, the item
        // walks right at 2.5 with no vertical speed.
        rb.velocity = new Vector2(rb.velocity.x, 0);
        for (int i = 0; i < 5; i++)
        {
            Engine.Contact("OnTriggerStay2D", ashi, block);
            Game.Run(0.02f);
        }
        Assert.Equal(new Vector2(2.5f, 0), rb.velocity);
        rb.velocity = Vector2.zero;
        // Running into the brick at (3.5, -2) turns it to -2.5.
        Engine.Contact("OnCollisionEnter2D", f, Game.Manager.SearchObject(3.5f, -2f));
        Assert.Equal(-2.5f, rb.velocity.x);
        // 0.1 s later it falls but keeps -2.5 horizontally.
        Game.Run(0.1f);
        Assert.True(rb.velocity.y < 0);
        Assert.Equal(-2.5f, rb.velocity.x);
    }

    [Fact]
    public void ItemsLeaveAtTheBottomBorder()
    {
        foreach ((float x, string prefab) in new[] { (1.5f, "Fuwacchikun"), (3.5f, "Drop") })
        {
            GameObject item = Spawn(x, prefab);
            Assert.Contains(item, Game.Manager.GetAllMovingObjects());
            // Contact with BottomWall removes the item from the scene and from the moving list
            // within one frame, for both kinds.
            Engine.Contact("OnCollisionEnter2D", item, Game.Find("BottomWall"));
            Game.Run(0.02f);
            Assert.True(item == null);
            Assert.DoesNotContain(item, Game.Manager.GetAllMovingObjects());
        }
    }
}
