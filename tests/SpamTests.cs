// SPAM powers: crouch with Down, throw spam with B; and the rules of the crouch and the throw.
using System.Linq;
using UnityEngine;
using Xunit;

public class SpamTests
{
    /// <summary>
    /// Reloads Play and powers up twice, since SPAM is reached through MATAN.
    /// </summary>
    private static Matan Spam()
    {
        Game.Play();
        Game.PowerUp("MATAN");
        Game.PowerUp("SPAM");
        return Game.Player;
    }

    [Fact]
    public void SpamPowers()
    {
        Matan m = Spam();
        Engine.Press(KeyCode.DownArrow);
        Game.Run(0.06f);
        Assert.True(m.isShitDowning);
        // Crouching shrinks the body's height to 1.4 and releasing Down restores it to 1.6.
        Assert.Equal(1.4f, Game.Karada.transform.localScale.y);
        Engine.Release(KeyCode.DownArrow);
        Game.Run(0.06f);
        Assert.False(m.isShitDowning);
        Assert.Equal(1.6f, Game.Karada.transform.localScale.y);

        Keys.Hold(KeyCode.B, 0.04f);
        GameObject spam = Game.Find("Spam_Throw(Clone)");
        Assert.Equal(17f, spam.GetComponent<Rigidbody2D>().velocity.x);
        // The spam starts 0.372 ahead of the player and has moved one 0.02 s step at 17 by the
        // time it is read.
        Assert.Equal(m.rb.position.x + 0.372f + 17f * 0.02f, spam.transform.position.x, 0.01f);
        Game.Run(0.2f);
        Keys.Hold(KeyCode.B, 0.04f);
        Game.Run(0.2f);
        Keys.Hold(KeyCode.B, 0.04f);
        // The third throw is refused while two spams are alive: the count stays 2 and drops to 1
        // when the first one expires.
        Assert.Equal(2, Game.Manager.GetSpamThrowCount());
        Game.Run(0.3f);
        Assert.True(spam == null);
        Assert.Equal(1, Game.Manager.GetSpamThrowCount());

        Game.Run(0.4f);
        Keys.Hold(KeyCode.B, 0.04f);
        spam = Game.Find("Spam_Throw(Clone)");
        Rigidbody2D rb = spam.GetComponent<Rigidbody2D>();
        Game.Run(0.04f);
        GameObject ground = Game.Manager.SearchObject(rb.position.x, -6f);
        rb.velocity = new Vector2(rb.velocity.x, 0);
        Engine.Contact("OnCollisionEnter2D", spam, ground);
        Game.Run(0.02f);
        // A ground contact while falling bounces the spam up at 8.
        Assert.Equal(8f, rb.velocity.y);
        // With its sideways speed zeroed, the next contact counts as a wall. The spam turns to
        // Hanabi_Middle and is gone within 0.04 s.
        rb.velocity = new Vector2(0, rb.velocity.y);
        Engine.Contact("OnCollisionEnter2D", spam, ground);
        Assert.Equal("Hanabi_Middle", spam.GetComponent<SpriteRenderer>().sprite.name);
        Game.Run(0.04f);
        Assert.True(spam == null);

        Game.MoveTo(9f);
        GameObject kuribo = Game.Enemy("Kuribo");
        Game.Run(0.2f);
        Keys.Hold(KeyCode.B, 0.04f);
        spam = Game.Find("Spam_Throw(Clone)");
        // Both sides are told of the contact: the spam bursts and the Kuribo is marked as damaged
        // indirectly.
        Engine.Contact("OnCollisionEnter2D", spam, kuribo);
        Engine.Contact("OnCollisionEnter2D", kuribo, spam);
        Assert.Equal("Hanabi_Middle", spam.GetComponent<SpriteRenderer>().sprite.name);
        Assert.True(kuribo.GetComponent<Kuribo>().isIndirectDamaged);
    }

    [Fact]
    public void CrouchOrThrowWhileBrakingEndsTheBrakePose()
    {
        // Runs once for Down and once for B, each in a fresh SPAM game.
        foreach (KeyCode key in new[] { KeyCode.DownArrow, KeyCode.B })
        {
            Matan m = Spam();
            Animator an = m.GetComponent<Animator>();
            // Running right and then holding Left puts the player into the brake pose, both as the
            // flag and in the animator.
            Keys.Hold(KeyCode.RightArrow, 0.6f);
            Engine.Press(KeyCode.LeftArrow);
            Game.Run(0.2f);
            Assert.True(m.isBraking && an.GetBool("IsBraking"));
            Keys.Hold(key, 0.04f);
            Engine.Release(KeyCode.LeftArrow);
            Assert.False(m.isBraking);
            Assert.False(an.GetBool("IsBraking"));
        }
    }

    [Fact]
    public void CrouchOnlyAsSpamOnTheGround()
    {
        Game.Play();
        Keys.Hold(KeyCode.DownArrow, 0.06f);
        // A player not in SPAM mode cannot crouch, and neither can a SPAM player in the air at y
        // 2.
        Assert.False(Game.Player.isShitDowning);
        Matan m = Spam();
        m.rb.position = new Vector2(m.rb.position.x, 2f);
        Keys.Hold(KeyCode.DownArrow, 0.06f);
        Assert.False(m.isShitDowning);
    }

    [Fact]
    public void SpamFliesFromTheMouthOnTheFacingSideAndStepsOverALowEdge()
    {
        Matan m = Spam();
        Keys.Hold(KeyCode.LeftArrow, 0.1f);
        Game.Run(0.5f);
        Assert.True(m.GetComponent<SpriteRenderer>().flipX);
        Keys.Hold(KeyCode.B, 0.04f);
        GameObject spam = Game.Find("Spam_Throw(Clone)");
        Rigidbody2D rb = spam.GetComponent<Rigidbody2D>();
        Assert.Equal(-17f, rb.velocity.x);
        // Facing left mirrors the throw: it goes at -17 and starts 0.372 behind the player's
        // centre, one step along.
        Assert.Equal(m.rb.position.x - 0.372f - 17f * 0.02f, rb.position.x, 0.01f);

        Game.Run(0.04f);
        GameObject ground = Game.Manager.SearchObject(rb.position.x, -6f);
        rb.velocity = new Vector2(rb.velocity.x, 0);
        Engine.Contact("OnCollisionEnter2D", spam, ground);
        // Stopped at y -5.25 after a ground contact, the spam gets its -17 run back on the next
        // contact instead of bursting, and keeps its throw sprite.
        rb.position = new Vector2(rb.position.x, -5.25f);
        rb.velocity = Vector2.zero;
        Engine.Contact("OnCollisionEnter2D", spam, ground);
        Assert.Equal(new Vector2(-17f, 0), rb.velocity);
        Assert.Equal("Spam_Throw", spam.GetComponent<SpriteRenderer>().sprite.name);
    }
}
