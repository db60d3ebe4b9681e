// Hitting a block from below and the hidden block.
using UnityEngine;
using Xunit;

/// <summary>
/// Drives one player through the Play scene's blocks in order: a brick that only bumps before
/// PowerUp("MATAN") and breaks after it, a question block that turns empty and pays a coin, and a
/// hidden block that appears only when entered from below.
/// </summary>
public class BlockTests
{
    [Fact]
    public void HitBlockFromBelow()
    {
        Game.Play();
        Matan m = Game.Player;
        GameManager gm = Game.Manager;
        GameObject renga = gm.SearchObject(2.5f, -2f);
        Assert.Equal("RengaBlock(Clone)", renga.name);
        Game.JumpAt(2.5f);
        Game.HitFromBelow(renga);
        Assert.True(m.isPunching);
        // The hit sends the player downward at once, before any frame runs.
        Assert.True(m.rb.velocity.y < 0);
        Game.Run(0.1f);
        // At 0.1 s the brick is raised; by 0.6 s it is back at exactly -2, its starting height.
        Assert.True(renga.transform.position.y > -2f);
        Game.Run(0.5f);
        Assert.Equal(-2f, renga.transform.position.y);

        Game.PowerUp("MATAN");
        Game.JumpAt(2.5f);
        Game.HitFromBelow(renga);
        Game.Run(0.04f);
        // Within 0.04 s after the powered-up hit the brick is destroyed and no longer found at its
        // cell, and fragments appear.
        Assert.True(renga == null);
        Assert.Null(gm.SearchObject(2.5f, -2f));
        Assert.NotNull(Game.Find("Renga_Fragments(Clone)"));

        GameObject hatena = gm.SearchObject(-0.5f, -2f);
        Game.JumpAt(-0.5f);
        Game.HitFromBelow(hatena);
        Game.Run(0.02f);
        // Spent question block shows the KaraBlock sprite and the coin count rises to 1.
        Assert.Equal("KaraBlock", hatena.GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal(1, Matan.niceCount);
        Assert.Equal(2, Game.All("Nice(Clone)").Length);
    }

    [Fact]
    public void HiddenBlock()
    {
        Game.Play();
        GameObject hidden = Game.Manager.SearchObject(8.5f, -2f);
        Assert.Equal("KakushiHatenaBlock(Clone)", hidden.name);
        // The hidden block starts fully transparent with a trigger collider, so the player can
        // pass through it.
        Assert.Equal(Color.clear, hidden.GetComponent<SpriteRenderer>().color);

        Game.Player.rb.position = new Vector2(8.5f, -0.5f);
        Game.Run(0.04f);
        // Touched from above (player at y -0.5, block at -2), the trigger changes nothing and no
        // box appears.
        Engine.Contact("OnTriggerEnter2D", hidden, Game.Karada);
        Assert.True(hidden.GetComponent<PolygonCollider2D>().isTrigger);
        Assert.Null(Game.Find("Amazon_Box(Clone)"));

        Game.Run(1f);
        Game.JumpAt(8.5f);
        // Entered while jumping at it, the block turns opaque and solid, bounces the player down,
        // and the box rises out of it over the next 0.5 s.
        Engine.Contact("OnTriggerEnter2D", hidden, Game.Karada);
        Assert.Equal(Color.white, hidden.GetComponent<SpriteRenderer>().color);
        Assert.False(hidden.GetComponent<PolygonCollider2D>().isTrigger);
        Assert.True(Game.Player.rb.velocity.y < 0);
        Transform box = Game.Find("Amazon_Box(Clone)").transform;
        float y = box.position.y;
        Game.Run(0.5f);
        Assert.True(box.position.y > y);
    }
}
