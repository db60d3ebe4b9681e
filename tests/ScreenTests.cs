// Title button and Home screen.
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ScreenTests
{
    [Fact]
    public void TitleButton()
    {
        Game.Load("Title");
        Game.Run(0.1f);
        // The click plays the button's sound and starts a curtain fade that reaches 0.24 alpha at
        // 0.5 s and is opaque by 2.04 s.
        Game.Find("Button_Play").SendMessage("PlayClicked");
        Assert.True(Game.Find<AudioSource>("Button_Play").isPlaying);
        Image curtain = Game.Find<Image>("Curtain");
        Game.Run(0.5f);
        Assert.Equal(0.24f, curtain.color.a, 0.01f);
        Game.Run(1.54f);
        Assert.Equal(1f, curtain.color.a);
        Game.Run(0.96f);
        // The scene switches to Home between 3.0 s and 3.06 s after the click.
        Assert.Equal("Title", Engine.SceneName);
        Game.Run(0.06f);
        Assert.Equal("Home", Engine.SceneName);
    }

    [Fact]
    public void HomeScreen()
    {
        Game.Load("Home");
        Text pressSpace = Game.Find<Text>("Text_PressSpace"), menu = Game.Find<Text>("Text_Menu_Matan");
        Game.Run(0.2f);
        float a = pressSpace.color.a;
        // The two texts blink together: their alpha changes over time but always matches.
        Assert.Equal(a, menu.color.a);
        Game.Run(0.6f);
        Assert.NotEqual(a, pressSpace.color.a);
        Assert.Equal(pressSpace.color.a, menu.color.a);

        // Space turns the background black, hides the home texts and shows the world, lives and
        // the other change-scene parts. Play loads between 2.34 s and 2.64 s later.
        Keys.Hold(KeyCode.Space, 0.04f);
        Assert.Equal(Color.black, Game.Find<Image>("Background").color);
        Assert.False(pressSpace.enabled || menu.enabled || Game.Find<Text>("Text_Home_C").enabled);
        Assert.True(Game.Find<Text>("ChangeScene_World").enabled && Game.Find<Image>("ChangeScene_Mario").enabled
            && Game.Find<Text>("ChangeScene_Closs").enabled && Game.Find<Text>("ChangeScene_Life").enabled);
        Game.Run(2.3f);
        Assert.Equal("Home", Engine.SceneName);
        Game.Run(0.3f);
        Assert.Equal("Play", Engine.SceneName);
    }
}
