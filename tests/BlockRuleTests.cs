// Rules of the blocks that the punch rests on.
using UnityEngine;
using Xunit;

/// <summary>
/// Each test starts a fresh Play scene with Game.Play, calls JumpAt at a block's x and then
/// HitFromBelow on that block, and advances time with Game.Run before checking coin counts,
/// sprites, sounds and spawned clones.
/// </summary>
public class BlockRuleTests
{
    [Fact]
    public void TenCoinBlockGivesACoinAPunchForThreeSecondsThenTurnsEmpty()
    {
        Game.Play();
        GameObject block = Game.Manager.SearchObject(6.5f, -2f);
        int punches = 0;
        // The cap of 30 punches ends the loop even if the block never turns empty, so a broken
        // rule fails the assertion below instead of hanging the test.
        while (block.GetComponent<TenCoinBlock>().isActive && punches < 30)
        {
            Game.JumpAt(6.5f);
            Game.HitFromBelow(block);
            punches++;
            // Punches come 0.3 s apart, longer than one bump, so each punch meets a block that has
            // settled again.
            Game.Run(0.3f);
        }
        // Each bump lasts 14 steps (0.28 s), so the eleventh passes 3 s.
        Assert.Equal(11, punches);
        // One coin per punch: the coin count equals the number of punches.
        Assert.Equal(11, Matan.niceCount);
        Assert.Equal("KaraBlock", block.GetComponent<SpriteRenderer>().sprite.name);
        // A punch on the emptied block still plays punch_block but adds no coin.
        Game.JumpAt(6.5f);
        Game.HitFromBelow(block);
        Game.Run(0.02f);
        Assert.Equal(11, Matan.niceCount);
        Assert.Equal("punch_block", Engine.LastSound(block.GetComponent<AudioSource>()));
    }

    [Fact]
    public void PunchKnocksAwayTheEnemyStandingOnTheBlockOnly()
    {
        Game.Play();
        // other comes from Game.Enemy and is not on the brick; the Kuribo made below is placed at
        // (4.5, -1), one unit above the brick at (4.5, -2).
        GameObject renga = Game.Manager.SearchObject(4.5f, -2f), other = Game.Enemy("Kuribo");
        Game.MoveTo(8.6f);
        Game.JumpAt(4.5f);
        GameObject kuribo = Object.Instantiate(Resources.Load<GameObject>("Prefabs/Kuribo"));
        kuribo.GetComponent<Kuribo>().Initialize("A", 4.5f, -1f);
        Game.Run(0.02f);
        // Confirms the other Kuribo is among the moving objects before the punch, so the check
        // that it stays unhurt means something.
        Assert.Contains(other, Game.Manager.GetAllMovingObjects());
        Game.HitFromBelow(renga);
        Game.Run(0.04f);
        Assert.True(kuribo.GetComponent<Kuribo>().isIndirectDamaged);
        Assert.False(other.GetComponent<Kuribo>().isIndirectDamaged);
    }

    [Fact]
    public void HatenaBlockGivesByModeWhenTheBumpLandsAndOnlyOnce()
    {
        Game.Play();
        GameObject ga = Game.Manager.SearchObject(1.5f, -2f);
        Game.JumpAt(1.5f);
        Game.HitFromBelow(ga);
        Game.Run(0.1f);
        // PowerUp comes 0.1 s after the hit, before the bump has finished, and the item is still
        // Spam, so the mode when the bump lands picks the item.
        Game.PowerUp("MATAN");
        Game.Run(0.2f);
        Assert.NotNull(Game.Find("Spam(Clone)"));
        Assert.Null(Game.Find("Fuwacchikun(Clone)"));
        Game.JumpAt(1.5f);
        Game.HitFromBelow(ga);
        Game.Run(0.5f);
        // The second hit on the spent block must add nothing, so exactly one Spam clone exists.
        Assert.Single(Game.All("Spam(Clone)"));
    }

    [Fact]
    public void UndergroundBrickBreaksThoughBuiltBeforeThePlayer()
    {
        Game.Play();
        Game.PowerUp("MATAN");
        GameObject renga = Game.Manager.SearchObject(-8.5f, -3f);
        // Puts the player two units under the brick at (-8.5, -3) before the jump.
        Game.Player.rb.position = new Vector2(-8.5f, -5f);
        Game.JumpAt(-8.5f);
        Game.HitFromBelow(renga);
        Game.Run(0.04f);
        // renga == null goes through Object's overloaded ==, which is true once the GameObject is
        // destroyed; Assert.Null would check the plain reference, which stays non-null.
        Assert.True(renga == null);
        Assert.Null(Game.Manager.SearchObject(-8.5f, -3f));
    }
}
