// Damage, miss and game over.
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MissTests
{
    [Fact]
    public void DamageMissGameOver()
    {
        Game.Play();
        Matan m = Game.Player;
        // Powering up first makes the first hit a downgrade rather than a miss.
        Game.PowerUp("MATAN");
        Game.MoveTo(9f);
        GameObject kuribo = Game.Enemy("Kuribo");
        Game.Touch(kuribo);
        // On the hit, the mode text already reads MARIO and the enemy pauses, while the damage
        // animation is still running.
        Assert.True(m.isDamaging);
        Assert.Equal("MARIO", Game.Find<Text>("Text_Mode").text);
        Assert.True(kuribo.GetComponent<Kuribo>().isPausing);
        Game.EndAnimation();
        Assert.Equal("MARIO", m.mode);
        // After the animation, the body is scaled to the small height and the player turns
        // invulnerable, flickering between clear and white.
        Assert.Equal(0.9375f, Game.Karada.transform.localScale.y);
        Assert.True(m.isThroughing);
        Game.Run(0.06f);
        Assert.Equal(Color.clear, m.GetComponent<SpriteRenderer>().color);
        Game.Run(2f);
        Assert.False(m.isThroughing);
        Assert.Equal(Color.white, m.GetComponent<SpriteRenderer>().color);
        // The downgrade costs no life.
        Assert.Equal(3, Matan.life);

        // A second hit after the invulnerability, now as MARIO, takes a life and starts the miss.
        Game.Touch(kuribo);
        Assert.Equal(2, Matan.life);
        Assert.True(m.isMissing);
        // The miss sequence: a rise after 1 s, then the life screen showing 2 about 4.1 s after
        // the hit, then a new player object and a reset timer by about 6.6 s.
        Game.Run(1f);
        Assert.True(m.rb.velocity.y > 0);
        Assert.Equal("miss", Engine.LastSound(Game.Manager.GetComponent<AudioSource>()));
        Game.Run(3.1f);
        Assert.True(Game.Find<Text>("ChangeScene_Life").enabled);
        Assert.Equal("2", Game.Find<Text>("ChangeScene_Life").text);
        Game.Run(2.5f);
        Assert.NotSame(m, Game.Player);
        Assert.Equal("400", Game.Find<Text>("Text_Time").text);

        // Standing at x 40.5 costs a life within a second, and the scene reloads as Play rather
        // than going Home.
        Game.MoveTo(40.5f);
        Game.Run(1f);
        Assert.Equal(1, Matan.life);
        Game.Run(6.5f);
        Assert.Equal("Play", Engine.SceneName);

        // With the last life lost, the game-over text shows. Life and niceCount reset to 3 and 0
        // while still in Play, and Home follows 4 s later.
        Matan.niceCount = 5;
        Game.MoveTo(9f);
        Game.Touch(Game.Enemy("Kuribo"));
        Assert.Equal(0, Matan.life);
        Game.Run(4.1f);
        Assert.True(Game.Find<Text>("Text_GameOver").enabled);
        Assert.Equal((3, 0), (Matan.life, Matan.niceCount));
        Assert.Equal("Play", Engine.SceneName);
        Game.Run(4f);
        Assert.Equal("Home", Engine.SceneName);
    }
}
