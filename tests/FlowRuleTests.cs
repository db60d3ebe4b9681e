// Rules of the scene flow: the clear's time limit, the castle event and the home screen's key.
using UnityEngine;
using Xunit;

/// <summary>
/// Checks when Play gives way to Home after a clear, and that Space on the loading Home screen
/// still leads to Play in time.
/// </summary>
public class FlowRuleTests
{
    [Fact]
    public void ClearLoadsHomeAfterThirtySecondsUnlessAnEventLetsItSooner()
    {
        Game.Play();
        Game.Manager.NoticeClear();
        // Still Play at 29.9 s after the clear; 0.2 s more passes 30 s and Home loads.
        Game.Run(29.9f);
        Assert.Equal("Play", Engine.SceneName);
        Game.Run(0.2f);
        Assert.Equal("Home", Engine.SceneName);

        Game.Play();
        Game.Manager.NoticeClear();
        Game.Run(1f);
        // The castle event one second after the clear loads Home within a frame.
        Game.Manager.NoticeMatanEnterIntoMatan();
        Game.Run(0.02f);
        Assert.Equal("Home", Engine.SceneName);
    }

    [Fact]
    public void SpaceWhileHomeIsLoadingDoesNotDelayPlay()
    {
        Game.Load("Home");
        Game.Run(0.1f);
        // Two Space presses during loading must not push the start of Play beyond the time run
        // here.
        Keys.Hold(KeyCode.Space, 0.04f);
        Game.Run(1f);
        Keys.Hold(KeyCode.Space, 0.04f);
        Game.Run(1.5f);
        Assert.Equal("Play", Engine.SceneName);
    }
}
