// Items: what the blocks give and what the player gets from touching it.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Walks one player through each item: Fuwacchikun and Spam change the mode, Drop gives a timed
/// star effect, Amazon_Box adds a life, and coins roll over at 100 into a life.
/// </summary>
public class ItemTests
{
    [Fact]
    public void Items()
    {
        Game.Play();
        Matan m = Game.Player;
        GameManager gm = Game.Manager;
        // Hits the blocks at 3.5 and 1.5 to bring out a Drop and a Fuwacchikun, waiting 1.5 s for
        // both.
        Game.JumpAt(3.5f);
        Game.HitFromBelow(gm.SearchObject(3.5f, -2f));
        Game.JumpAt(1.5f);
        Game.HitFromBelow(gm.SearchObject(1.5f, -2f));
        Game.Run(1.5f);
        GameObject drop = Game.Find("Drop(Clone)"), fuwacchikun = Game.Find("Fuwacchikun(Clone)");
        Assert.Equal(2.5f, fuwacchikun.GetComponent<Rigidbody2D>().velocity.x);

        // Fuwacchikun sets mode MATAN: the mode text, body scale 1.422157 and foot position -0.975
        // change, and the Drop pauses until EndAnimation.
        Game.Touch(fuwacchikun);
        Assert.Equal("MATAN", m.mode);
        Assert.Equal("MATAN", Game.Find<Text>("Text_Mode").text);
        Assert.Equal(1.422157f, Game.Karada.transform.localScale.y);
        Assert.Equal(new Vector3(0, -0.975f, 0), m.transform.Find("MatanAshi").localPosition);
        Assert.True(drop.GetComponent<Drop>().isPausing);
        Game.EndAnimation();
        Assert.False(drop.GetComponent<Drop>().isPausing);
        Assert.True(fuwacchikun == null);

        Game.JumpAt(7.5f);
        Game.HitFromBelow(gm.SearchObject(7.5f, -2f));
        Game.Run(1.5f);
        Game.Touch(Game.Find("Spam(Clone)"));
        Assert.Equal("SPAM", m.mode);
        Game.EndAnimation();

        // Drop starts the star effect: the star sound and a tinted sprite, both gone within 10 s.
        Game.Touch(drop);
        Game.Run(0.1f);
        Assert.True(m.isDrop);
        Assert.Equal("star", Engine.LastSound(gm.GetComponent<AudioSource>()));
        Assert.NotEqual(Color.white, m.GetComponent<SpriteRenderer>().color);
        Game.Run(10f);
        Assert.False(m.isDrop);
        Assert.Equal(Color.white, m.GetComponent<SpriteRenderer>().color);

        Game.JumpAt(5.5f);
        Game.HitFromBelow(gm.SearchObject(5.5f, -2f));
        Game.Run(1.5f);
        Game.Touch(Game.Find("Amazon_Box(Clone)"));
        // Amazon_Box brings life to 4.
        Assert.Equal(4, Matan.life);

        // 98 plus the coin at x 10.5 makes 99; one more rolls over to 0 and raises life from 4 to
        // 5.
        Matan.niceCount = 98;
        GameObject coin = Game.All("Nice(Clone)").Single(g => g.transform.position.x == 10.5f);
        Engine.Contact("OnTriggerEnter2D", coin, Game.Karada);
        Assert.Equal(99, Matan.niceCount);
        Assert.Equal("×99", Game.Find<Text>("Text_Nice").text);
        m.GetNice();
        Assert.Equal(0, Matan.niceCount);
        Assert.Equal(5, Matan.life);
        Game.Run(0.6f);
        // The touched coin is destroyed within 0.6 s.
        Assert.True(coin == null);

        // A second drop plays the star sound again.
        m.GetDrop();
        Game.Run(1f);
        Assert.Equal("star", Engine.LastSound(gm.GetComponent<AudioSource>()));
    }
}
