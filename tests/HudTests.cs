// Timer and HUD: GameManager's countdown, the coin text, the hurry-up music and the time over.
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Runs the Play scene for its whole time limit, checking the timer and coin texts, the hurry
/// music, and the miss at time over.
/// </summary>
public class HudTests
{
    [Fact]
    public void TimerAndHud()
    {
        Game.Load("Play");
        Text time = Game.Find<Text>("Text_Time"), coins = Game.Find<Text>("Text_Nice");
        AudioSource music = Game.Find<AudioSource>("GameManager");
        Game.Run(0.02f);
        // 400 right after load, 398 after 1.02 s.
        Assert.Equal("400", time.text);
        Assert.Equal("×00", coins.text);
        Game.Run(1f);
        Assert.Equal("398", time.text);
        // Setting 41 and taking one coin shows ×42.
        Matan.niceCount = 41;
        Game.Player.GetNice();
        Assert.Equal("×42", coins.text);

        // Times add up: at 136.42 s the timer reads 100; at 136.92 s it reads 99 and the hurry
        // clip plays.
        Game.Run(135.4f);
        Assert.Equal("100", time.text);
        Game.Run(0.5f);
        Assert.Equal("99", time.text);
        Assert.Equal("overworld_main_hurry", music.clip.name);

        // At 0 the miss does not come at once but within the next 0.5 s: life 2, IsMiss set, and
        // the miss sound about a second later.
        Game.Run(45f);
        Assert.Equal("0", time.text);
        Assert.False(Game.Player.isMissing);
        Game.Run(0.5f);
        Assert.True(Game.Player.isMissing);
        Assert.Equal(2, Matan.life);
        Assert.True(Game.Player.GetComponent<Animator>().GetBool("IsMiss"));
        Game.Run(1f);
        Assert.Equal("miss", Engine.LastSound(music));
    }
}
