// Run, brake, stop, jump and fall: keys through Tools.InputManager into Matan's MoveX_Without_Walk
// and MoveY, with the foot sensor told of the ground by the start's contacts.
using UnityEngine;
using Xunit;

public class MovementTests
{
    [Fact]
    public void RunBrakeStop()
    {
        Game.Play();
        Matan m = Game.Player;
        SpriteRenderer sp = m.GetComponent<SpriteRenderer>();
        Keys.Hold(KeyCode.RightArrow, 0.2f);
        // Running from rest reaches 3.6 after 0.2 s and is capped at 10 by 1 s.
        Assert.Equal(3.6f, m.rb.velocity.x, 0.01f);
        Keys.Hold(KeyCode.RightArrow, 0.8f);
        Assert.Equal(10f, m.rb.velocity.x);
        Assert.False(sp.flipX);

        Engine.Press(KeyCode.LeftArrow);
        Game.Run(0.06f);
        Assert.True(m.isBraking);
        // The expected value allows two decrements of 0.74 within the first 0.06 s of reversing,
        // and the sprite flips at once.
        Assert.Equal(10f - 0.74f * 2, m.rb.velocity.x, 0.01f);
        Assert.True(sp.flipX);
        Game.Run(0.3f);
        // The brake ends once the velocity has crossed zero, leaving the player moving left.
        Assert.False(m.isBraking);
        Assert.True(m.rb.velocity.x < 0);
        Assert.True(sp.flipX);
        Engine.Release(KeyCode.LeftArrow);

        Game.Run(0.06f);
        float v = m.rb.velocity.x;
        Game.Run(0.02f);
        // With no key held, each 0.02 s step moves the velocity 0.5 toward zero, ending at exactly
        // 0.
        Assert.Equal(v + 0.5f, m.rb.velocity.x, 0.01f);
        Game.Run(0.5f);
        Assert.Equal(0f, m.rb.velocity.x);
    }

    [Fact]
    public void JumpAndFall()
    {
        Game.Play();
        Matan m = Game.Player;
        float ground = m.rb.position.y;
        Engine.Press(KeyCode.Space);
        Game.Run(0.04f);
        Assert.Equal(13.5f, m.rb.velocity.y);
        Assert.Equal("mario_jump", Engine.LastSound(m.GetComponent<AudioSource>()));
        Game.Run(0.2f);
        // While Space is held, the rise decays by 20% of 13.5 over 0.2 s.
        Assert.Equal(13.5f - 13.5f * 0.2f, m.rb.velocity.y, 0.01f);
        Game.Run(0.2f);
        // By 0.44 s the held jump has ended and the velocity is well under the linear trend. After
        // 0.3 s more, the fall is capped at -13.5.
        Assert.False(m.isJumping);
        Assert.True(m.rb.velocity.y < 13.5f - 13.5f * 0.3f - 1);
        Game.Run(0.3f);
        Assert.Equal(-13.5f, m.rb.velocity.y);
        Engine.Release(KeyCode.Space);
        Game.Run(0.5f);
        Assert.Equal(ground, m.rb.position.y);
        Assert.False(m.isFlyng || m.GetComponent<Animator>().GetBool("IsFlyng"));

        Keys.Hold(KeyCode.RightArrow, 1.2f);
        Engine.Press(KeyCode.RightArrow);
        Keys.Hold(KeyCode.Space, 0.04f);
        // After 1.2 s of running, the jump starts at 15.5 instead of 13.5. Releasing Space after
        // 0.04 s ends the jump within 0.06 s.
        Assert.Equal(15.5f, m.rb.velocity.y);
        Engine.Release(KeyCode.RightArrow);
        Game.Run(0.06f);
        Assert.False(m.isJumping);
        Assert.True(m.rb.velocity.y < 15.5f - 1);
        Game.Run(1f);
        Assert.Equal(ground, m.rb.position.y);
    }
}
