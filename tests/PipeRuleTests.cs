// Rules of the pipes: entering takes Down over the mouth, and the way down works once.
using UnityEngine;
using Xunit;

public class PipeRuleTests
{
    [Fact]
    public void DownEntersOnlyOverTheMouthAndOnlyOnce()
    {
        Game.Play();
        Matan m = Game.Player;
        GameManager gm = Game.Manager;
        // The pipe whose mouth the player must stand over.
        GameObject pipe = gm.SearchObject(14.5f, -4f);
        // Places the player at x above the pipe and lets it settle. It then holds Down for 0.04 s
        // and reports the pipe's ongoing contact with the body, which is the moment entry is
        // decided.
        void PressDownAt(float x)
        {
            m.rb.position = new Vector2(x, -2.5f);
            Game.Run(0.5f);
            Engine.Press(KeyCode.DownArrow);
            Game.Run(0.04f);
            Engine.Contact("OnCollisionStay2D", pipe, Game.Karada);
            Engine.Release(KeyCode.DownArrow);
        }
        // At 15.7 the player is not over the mouth, so the world stays OVERWORLD. At 15 the player
        // enters.
        PressDownAt(15.7f);
        Assert.Equal("OVERWORLD", gm.world);
        PressDownAt(15f);
        Assert.Equal("UNDERGROUND", gm.world);
        Game.Run(2.5f);
        // Once used, the pipe's type becomes PLANE, so Down over it does nothing again.
        Assert.Equal("PLANE", pipe.GetComponent<Dokan>().type);
    }
}
