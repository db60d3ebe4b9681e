// Rules of Tools.AudioManager: which music follows which.
using UnityEngine;
using Xunit;

public class SoundRuleTests
{
    /// <summary>
    /// Shared with Run's caller so that each test can read the speaker that its latest Manager call
    /// created.
    /// </summary>
    private static AudioSource source;

    /// <summary>
    /// Loads Title for a fresh engine and wraps a new speaker in a manager built with new, so
    /// nothing else drives it.
    /// </summary>
    private static Tools.AudioManager Manager()
    {
        Game.Load("Title");
        source = new GameObject("Speaker", typeof(AudioSource)).GetComponent<AudioSource>();
        return new Tools.AudioManager(source);
    }

    /// <summary>
    /// Advances frames like Game.Run but calls the manager's Update after each one, because the
    /// engine does not.
    /// </summary>
    private static void Run(Tools.AudioManager aM, float seconds)
    {
        for (int i = 0; i < Mathf.Floor(seconds / Time.deltaTime + 0.5f); i++)
        {
            Engine.Frame();
            aM.Update();
        }
    }

    [Fact]
    public void HurryAlertGivesWayToTheAreasHurryMusic()
    {
        Tools.AudioManager aM = Manager();
        aM.UndergroundStart();
        aM.HurryUp();
        // The alert plays first and gives way to the area's hurry music within 0.1 s. An area
        // change after that picks that area's hurry track, looping.
        Assert.Equal("hurry_up_alert", Engine.LastSound(source));
        Run(aM, 0.1f);
        Assert.Equal("underground_hurry", source.clip.name);
        aM.OverWorldStart();
        Run(aM, 0.1f);
        Assert.Equal("overworld_main_hurry", source.clip.name);
        Assert.True(source.loop && source.isPlaying);
    }

    [Fact]
    public void StarMusicLastsTenSecondsThenTheAreaMusicReturns()
    {
        Tools.AudioManager aM = Manager();
        aM.UndergroundStart();
        aM.Drop();
        // Star music is still playing at 9.9 s and the underground music is back by 10.1 s.
        Run(aM, 9.9f);
        Assert.Equal("star", source.clip.name);
        Run(aM, 0.2f);
        Assert.Equal("1_1_underground_main", source.clip.name);
    }

    [Fact]
    public void MissCutsTheHurryAlertAndPlaysOnlyTheMissMusic()
    {
        Tools.AudioManager aM = Manager();
        aM.OverWorldStart();
        aM.HurryUp();
        aM.Miss();
        Run(aM, 0.8f);
        // A miss cuts the hurry alert, leaving silence for 0.8 s. Only the miss sound follows, and
        // it has stopped by 2 s without any hurry music coming back.
        Assert.False(source.isPlaying);
        Run(aM, 0.2f);
        Assert.Equal("miss", Engine.LastSound(source));
        Run(aM, 1f);
        Assert.Equal("miss", source.clip.name);
        Assert.False(source.isPlaying);
    }
}
