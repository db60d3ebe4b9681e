// Rules of the SPAM form's crouch and throw.
using UnityEngine;
using Xunit;

public class SpamRuleTests
{
    private static Matan Spam()
    {
        Game.Load("Play");
        Game.Run(0.1f);
        Matan m = Game.Player;
        m.PowerUp("MATAN");
        Game.EndAnimation();
        m.PowerUp("SPAM");
        Game.EndAnimation();
        return m;
    }

    [Fact]
    public void CrouchOnlyAsSpamOnTheGround()
    {
        Game.Load("Play");
        Game.Run(0.1f);
        Keys.Hold(KeyCode.DownArrow, 0.06f);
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
        Assert.Equal(m.rb.position.x - 0.372f - 17f * 0.02f, rb.position.x, 0.01f);

        Game.Run(0.04f);
        GameObject ground = Game.Manager.SearchObject(rb.position.x, -6f);
        rb.velocity = new Vector2(rb.velocity.x, 0);
        Engine.Contact("OnCollisionEnter2D", spam, ground);
        rb.position = new Vector2(rb.position.x, -5.25f);
        rb.velocity = Vector2.zero;
        Engine.Contact("OnCollisionEnter2D", spam, ground);
        Assert.Equal(new Vector2(-17f, 0), rb.velocity);
        Assert.Equal("Spam_Throw", spam.GetComponent<SpriteRenderer>().sprite.name);
    }
}
