// J13 SPAM powers: crouch with Down, throw spam with B.
using System.Linq;
using UnityEngine;
using Xunit;

public class SpamTests
{
    [Fact]
    public void J13_SpamPowers()
    {
        Game.Load("Play");
        Game.Run(0.1f);
        Matan m = Game.Player;
        m.PowerUp("MATAN");
        Game.EndAnimation();
        m.PowerUp("SPAM");
        Game.EndAnimation();
        Engine.Press(KeyCode.DownArrow);
        Game.Run(0.06f);
        Assert.True(m.isShitDowning);
        Assert.Equal(1.4f, Game.Karada.transform.localScale.y);
        Engine.Release(KeyCode.DownArrow);
        Game.Run(0.06f);
        Assert.False(m.isShitDowning);
        Assert.Equal(1.6f, Game.Karada.transform.localScale.y);

        Keys.Hold(KeyCode.B, 0.04f);
        GameObject spam = Game.Find("Spam_Throw(Clone)");
        Assert.Equal(17f, spam.GetComponent<Rigidbody2D>().velocity.x);
        Assert.Equal(m.rb.position.x + 0.372f + 17f * 0.02f, spam.transform.position.x, 0.01f);
        Game.Run(0.2f);
        Keys.Hold(KeyCode.B, 0.04f);
        Game.Run(0.2f);
        Keys.Hold(KeyCode.B, 0.04f);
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
        Assert.Equal(8f, rb.velocity.y);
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
        Engine.Contact("OnCollisionEnter2D", spam, kuribo);
        Engine.Contact("OnCollisionEnter2D", kuribo, spam);
        Assert.Equal("Hanabi_Middle", spam.GetComponent<SpriteRenderer>().sprite.name);
        Assert.True(kuribo.GetComponent<Kuribo>().isIndirectDamaged);
    }
}
