// Rules of the player's movement, punches and sensors that the jobs rest on.
using UnityEngine;
using Xunit;

public class PlayerRuleTests
{
    [Fact]
    public void BrakeIsStrongerInTheAir()
    {
        Game.Play();
        Matan m = Game.Player;
        Keys.Hold(KeyCode.RightArrow, 1f);
        Engine.Press(KeyCode.RightArrow);
        Keys.Hold(KeyCode.Space, 0.04f);
        Engine.Release(KeyCode.RightArrow);
        Engine.Press(KeyCode.LeftArrow);
        Game.Run(0.04f);
        float v = m.rb.velocity.x;
        Game.Run(0.02f);
        Assert.True(m.isFlyng);
        // In the air a reversing step takes 1 off the velocity, against 0.74 a step on the ground
        // in RunBrakeStop.
        Assert.Equal(v - 1f, m.rb.velocity.x, 0.01f);
        Engine.Release(KeyCode.LeftArrow);
    }

    [Fact]
    public void StompBounceBecomesAHeldJumpWhileSpaceIsHeld()
    {
        // Each call reloads Play and puts the player just above the first Kuribo. It stomps with
        // or without Space held and returns the highest y sampled over 40 steps of 0.02 s.
        float Bounce(bool holdSpace)
        {
            Game.Play();
            Game.MoveTo(9f);
            Game.Player.rb.position = new Vector2(17.5f, -3f);
            if (holdSpace) Engine.Press(KeyCode.Space);
            Game.Run(0.02f);
            Game.Stomp(Game.Enemy("Kuribo"));
            float top = float.MinValue;
            for (int i = 0; i < 40; i++)
            {
                Game.Run(0.02f);
                top = System.Math.Max(top, Game.Player.rb.position.y);
            }
            Engine.Release(KeyCode.Space);
            return top;
        }
        // Holding Space must turn the bounce into a climb at least one unit higher.
        Assert.True(Bounce(true) > Bounce(false) + 1);
    }

    [Fact]
    public void CornerHitSlidesPastALoneCornerAndPunchesBesideABlock()
    {
        Game.Play();
        Matan m = Game.Player;
        // A HatenaBlock at 1.5 and a RengaBlock beside it at 2.5, both centred at y -2.
        GameObject ga = Game.Manager.SearchObject(1.5f, -2f), renga = Game.Manager.SearchObject(2.5f, -2f);
        Game.JumpAt(0.9f);
        m.rb.velocity = new Vector2(m.rb.velocity.x, 5);
        Engine.Contact("OnCollisionEnter2D", Game.Karada, ga);
        // Hitting the lone block's corner while rising pushes the player left to 0.62, short of x
        // = 1, with no punch.
        Assert.Equal(1f - 0.35f - 0.03f, m.rb.position.x, 0.001f);
        Assert.False(m.isPunching);

        // At 1.9 the player is under both blocks, so the contact punches the block and turns the
        // rise into a fall.
        Game.JumpAt(1.9f);
        m.rb.velocity = new Vector2(m.rb.velocity.x, 5);
        Engine.Contact("OnCollisionEnter2D", Game.Karada, renga);
        Assert.True(m.isPunching);
        Assert.True(m.rb.velocity.y < 0);
    }

    [Fact]
    public void FeetIgnoreTheHiddenBlockUntilItIsRevealed()
    {
        Game.Play();
        Matan m = Game.Player;
        // The block found at this spot is expected to start as a trigger.
        GameObject hidden = Game.Manager.SearchObject(8.5f, -2f);
        GameObject ashi = m.transform.Find("MatanAshi").gameObject;
        m.rb.position = new Vector2(8.5f, 0f);
        Game.Run(0.04f);
        Engine.Contact("OnTriggerEnter2D", ashi, hidden);
        // While the block's collider is a trigger, the foot sensor ignores it and the player stays
        // airborne. Once it is solid, the same contact counts as ground.
        Assert.True(ashi.GetComponent<MatanAshi>().IsFlyng());
        hidden.GetComponent<PolygonCollider2D>().isTrigger = false;
        Engine.Contact("OnTriggerEnter2D", ashi, hidden);
        Assert.False(ashi.GetComponent<MatanAshi>().IsFlyng());
    }

    [Fact]
    public void BodyKeepsItsBlockBetweenContactsUntilItLeaves()
    {
        Game.Play();
        MatanKarada body = Game.Karada.GetComponent<MatanKarada>();
        GameObject ground = Game.Manager.SearchObject(-5.5f, -6f);
        Engine.Contact("OnCollisionStay2D", Game.Karada, ground);
        Game.Run(0.04f);
        Assert.True(body.isStay);
        // The body remembers the touching block across frames with no new contact, until an exit
        // is reported.
        Assert.Equal(ground, body.GetTouchingBlock());
        Engine.Contact("OnCollisionExit2D", Game.Karada, ground);
        Game.Run(0.02f);
        Assert.False(body.isStay);
    }
}
