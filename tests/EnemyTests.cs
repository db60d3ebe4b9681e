// Kuribo and Nokonoko.
using UnityEngine;
using Xunit;

/// <summary>
/// Checks the Kuribo's sleep, walk, turn, stomp and removal, an underground Kuribo that wakes only
/// on NoticeGoToUnderground, and the Nokonoko shell cycle, each on a fresh Play scene.
/// </summary>
public class EnemyTests
{
    [Fact]
    public void KuriboWakesWalksAndIsStomped()
    {
        Game.Play();
        GameObject kuribo = Game.Enemy("Kuribo");
        Kuribo k = kuribo.GetComponent<Kuribo>();
        Rigidbody2D rb = kuribo.GetComponent<Rigidbody2D>();
        Game.MoveTo(8f);
        // Asleep with the player at x 8, awake at x 9 and walking left at 1.55.
        Assert.True(k.isSleeping);
        Game.MoveTo(9f);
        Assert.False(k.isSleeping);
        Assert.Equal(-1.55f, rb.velocity.x);
        Assert.Contains(kuribo, Game.Manager.GetAllMovingObjects());
        // Once its x speed is zeroed it turns to +1.55 after one frame.
        rb.velocity = new Vector2(0, rb.velocity.y);
        Game.Run(0.02f);
        Assert.Equal(1.55f, rb.velocity.x);

        // A stomp flattens it: Kuribo_Tsubure sprite, stopped, and the player bounced upward.
        Game.Stomp(kuribo);
        Game.Run(0.04f);
        Assert.True(k.isTreadedOn);
        Assert.Equal("Kuribo_Tsubure", kuribo.GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal(Vector2.zero, rb.velocity);
        Assert.True(Game.Player.rb.velocity.y > 0);
        // 0.4 s after the stomp in all, the Kuribo is destroyed and gone from the moving list.
        Game.Run(0.36f);
        Assert.True(kuribo == null);
        Assert.DoesNotContain(kuribo, Game.Manager.GetAllMovingObjects());

        // A Kuribo made with UNDER sleeps until the manager is told the player went underground.
        Kuribo under = Game.Enemy("Kuribo", "UNDER").GetComponent<Kuribo>();
        Game.Run(0.1f);
        Assert.True(under.isSleeping);
        Game.Manager.NoticeGoToUnderground();
        Game.Run(0.04f);
        Assert.False(under.isSleeping);
    }

    [Fact]
    public void NokonokoWalksAndBecomesAShell()
    {
        Game.Play();
        GameObject noko = Game.Enemy("Nokonoko");
        Nokonoko n = noko.GetComponent<Nokonoko>();
        Rigidbody2D rb = noko.GetComponent<Rigidbody2D>();
        Game.MoveTo(17f);
        Assert.Equal(-1.55f, rb.velocity.x);

        // Stomps cycle the shell: the first makes a still KORA shell, the second kicks it at 10.6,
        // the third stops it, and a touch kicks it again.
        Game.Stomp(noko);
        Game.Run(0.04f);
        Assert.Equal("KORA", n.mode);
        Assert.Equal(0f, rb.velocity.x);
        Game.Stomp(noko);
        Game.Run(0.04f);
        Assert.Equal(10.6f, rb.velocity.x);
        Game.Stomp(noko);
        Game.Run(0.04f);
        Assert.Equal(0f, rb.velocity.x);
        Game.Touch(noko);
        Game.Run(0.04f);
        Assert.Equal(10.6f, rb.velocity.x);

        GameObject kuribo = Game.Enemy("Kuribo");
        // A moving shell knocks the Kuribo away whichever side reports the collision, and keeps
        // its own speed.
        Engine.Contact("OnCollisionEnter2D", kuribo, noko);
        Engine.Contact("OnCollisionEnter2D", noko, kuribo);
        Assert.True(kuribo.GetComponent<Kuribo>().isIndirectDamaged);
        Assert.Equal(10.6f, rb.velocity.x);

        // Touching the moving shell puts the player into the miss state.
        Game.Touch(noko);
        Assert.True(Game.Player.isMissing);
    }
}
