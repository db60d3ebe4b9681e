// Pipes, the bath, the goal and birthday, the debug components.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WorldTests
{
    [Fact]
    public void Pipes()
    {
        Game.Play();
        Matan m = Game.Player;
        GameManager gm = Game.Manager;
        GameObject pipe = gm.SearchObject(14.5f, -4f);
        m.rb.position = new Vector2(15f, -2.5f);
        Game.Run(0.5f);
        // Standing on the pipe puts the player's bottom at -3.5, and Down over it switches the
        // world to UNDERGROUND at once.
        Assert.Equal(-3.5f, m.GetBottom());
        Engine.Press(KeyCode.DownArrow);
        Game.Run(0.04f);
        Engine.Contact("OnCollisionStay2D", pipe, Game.Karada);
        Engine.Release(KeyCode.DownArrow);
        Assert.Equal("UNDERGROUND", gm.world);
        Game.Run(1f);
        // One second in, the player has sunk about 1.6 into the pipe.
        Assert.Equal(-3.5f - 1.6f, m.GetBottom(), 0.1f);
        Game.Run(1.1f);
        Transform camera = Game.Find("Main Camera").transform;
        // By 2.1 s the camera is at -16.5 with the underground music, the player is placed at
        // -22.5 and the underground Kuribo is awake. The player lands at -5.5 1.5 s later.
        Assert.Equal(-16.5f, camera.position.x);
        Assert.Equal("1_1_underground_main", gm.GetComponent<AudioSource>().clip.name);
        Assert.Equal(-22.5f, m.rb.position.x);
        Assert.False(Game.Enemy("Kuribo", "UNDER").GetComponent<Kuribo>().isSleeping);
        Game.Run(1.5f);
        Assert.Equal(-5.5f, m.GetBottom());

        GameObject chika = Game.Find("ChikaDokan(Clone)");
        m.rb.position = new Vector2(-12.5f, m.rb.position.y);
        Engine.Press(KeyCode.RightArrow);
        Game.Run(0.04f);
        // The side pipe is entered by pressing Right while its trigger child reports the body.
        Engine.Contact("OnTriggerStay2D", chika.transform.Find("Dokan_Trigger").gameObject, Game.Karada);
        Engine.Release(KeyCode.RightArrow);
        Assert.Equal("OVERWORLD", gm.world);
        float x = m.rb.position.x;
        Game.Run(1f);
        Assert.True(m.rb.position.x > x + 1);
        Game.Run(1.1f);
        Transform exit = gm.GetFromChikaDokan();
        // After walking into the pipe, the player and camera both end at the exit's x with the
        // overworld music. The player rises to stand one unit above the exit and is back on the
        // player layer.
        Assert.Equal(exit.position.x, camera.position.x);
        Assert.Equal(exit.position.x, m.rb.position.x);
        Assert.Equal("1_1_overworld_main", gm.GetComponent<AudioSource>().clip.name);
        Game.Run(2f);
        Assert.Equal(exit.position.y + 1f, m.GetBottom(), 0.01f);
        Assert.Equal(Prefabs.LAYER_PLAYER, m.gameObject.layer);
    }

    [Fact]
    public void Bath()
    {
        Game.Play();
        GameObject bath = Game.Find("Bath(Clone)");
        AudioSource music = Game.Manager.GetComponent<AudioSource>();
        // Music stays at full volume 10.5 units from the bath. At 9 units it fades, to between 0.7
        // and 0.8 after 1 s and down to 0.4 by 3 s.
        Game.MoveTo(bath.transform.position.x - 10.5f);
        Game.Run(1f);
        Assert.Equal(1f, music.volume);
        Game.MoveTo(bath.transform.position.x - 9f);
        Game.Run(1f);
        Assert.InRange(music.volume, 0.7f, 0.8f);
        Game.Run(2f);
        Assert.Equal(0.4f, music.volume);
        // Backing off to 12 units raises it again, to between 0.6 and 0.7 after 1 s.
        Game.MoveTo(bath.transform.position.x - 12f);
        Game.Run(1f);
        Assert.InRange(music.volume, 0.6f, 0.7f);

        Game.MoveTo(bath.transform.position.x);
        // Entering the bath restores full volume and plays the bath sound. The sound has ended
        // after 1 s and a second entry plays it again.
        Engine.Contact("OnTriggerEnter2D", bath, Game.Karada);
        Assert.Equal(1f, music.volume);
        Assert.Equal("bath", Engine.LastSound(bath.GetComponent<AudioSource>()));
        Game.Run(1f);
        Assert.False(bath.GetComponent<AudioSource>().isPlaying);
        Engine.Contact("OnTriggerEnter2D", bath, Game.Karada);
        Assert.True(bath.GetComponent<AudioSource>().isPlaying);
        Game.MoveTo(bath.transform.position.x - 12f);
        Game.Run(1f);
        Assert.Equal(1f, music.volume);
    }

    [Fact]
    public void TurningBackNearTheBathEndsTheOtherFade()
    {
        Game.Play();
        float bath = Game.Find("Bath(Clone)").transform.position.x;
        AudioSource music = Game.Manager.GetComponent<AudioSource>();
        Game.MoveTo(bath - 9f);
        Game.Run(0.5f);
        // The volume while still fading down, used to show that backing off reverses the fade.
        float falling = music.volume;
        Game.MoveTo(bath - 12f);
        Game.Run(0.3f);
        Assert.True(music.volume > falling);
        Game.MoveTo(bath - 9f);
        Game.Run(3f);
        // Coming back must still reach 0.4 within 3 s, so the rising fade has to end when the
        // player turns back.
        Assert.Equal(0.4f, music.volume);
    }

    [Fact]
    public void GoalAndBirthday()
    {
        Game.Play();
        Matan m = Game.Player;
        GameManager gm = Game.Manager;
        GameObject pole = Game.Find("Pole(Clone)");
        Transform flag = Game.Find("Hata(Clone)").transform;
        AudioSource music = gm.GetComponent<AudioSource>();
        // The player is placed just left of the pole, high up at y 2, before touching it.
        m.rb.position = new Vector2(pole.transform.position.x - 0.4f, 2f);
        Game.Run(0.02f);
        Engine.Contact("OnCollisionEnter2D", Game.Karada, pole);
        Assert.True(m.isClear);
        Assert.Equal("pole", Engine.LastSound(music));
        Game.Run(1.5f);
        // 1.5 s after the touch, the flag is down at -4 and the player's bottom is at -4.3. The
        // clear sound follows by 2.5 s, with the player past the pole.
        Assert.Equal(-4f, flag.position.y);
        Assert.Equal(-4.3f, m.GetBottom(), 0.01f);
        Game.Run(1f);
        Assert.Equal("clear", Engine.LastSound(music));
        Assert.True(m.rb.position.x > pole.transform.position.x);
        Game.Run(2f);
        Assert.Equal(-5.5f, m.GetBottom(), 0.01f);
        Game.Run(2f);
        // By 6.5 s the player has walked to 7.5 short of the map's right end, within 0.2. The
        // timer is hidden and the birthday text, balloon and sound have started.
        Assert.Equal(gm.GetMaxPositionX() - 7.5f, m.rb.position.x, 0.2f);
        Assert.False(Game.Find<Text>("Text_Time").enabled);
        Assert.True(Game.Find<Text>("Text_HappyBirthday").enabled && Game.Find<Image>("Image_Baroon").enabled);
        Assert.Equal("happyBirthday", Engine.LastSound(music));

        Transform castle = Game.Find("Shiro(Clone)").transform;
        Game.Run(10.3f);
        Assert.Equal(5f, castle.position.y);
        // After 10.3 s more, the castle has risen to y 5 and exactly one of the two sparkle images
        // is shown. Home loads within 4.4 s more.
        Assert.True(Game.Find<Image>("Image_Kirakira_alpha").enabled ^ Game.Find<Image>("Image_Kirakira_white").enabled);
        Assert.True(Game.Find("Image_Left_Paper").transform.localPosition.x > 0);
        Assert.Equal("Play", Engine.SceneName);
        Game.Run(4.4f);
        Assert.Equal("Home", Engine.SceneName);
    }

    [Fact]
    public void DebugComponents()
    {
        string log = Path.GetTempFileName();
        // The test relies on Debug.Log lines going to the file named by this variable, and clears
        // it again in the finally block.
        Environment.SetEnvironmentVariable("UNITY_LOG", log);
        try
        {
            Game.Load("Title");
            // The probe carries both debug components, and its collider is 1 by 0.4.
            GameObject probe = new GameObject("Probe", typeof(BoxCollider2D), typeof(Debug_Kuribo), typeof(Debug_Ashi));
            probe.GetComponent<BoxCollider2D>().size = new Vector2(1, 0.4f);
            Game.Run(0.06f);
            Engine.Contact("OnCollisionEnter2D", probe, Game.Find("Button_Play"));
            Engine.Contact("OnTriggerEnter2D", probe, probe);
            // After the contacts, the probe's collider offset is expected to have moved to -0.3.
            Assert.Equal(new Vector2(0, -0.3f), probe.GetComponent<BoxCollider2D>().offset);
        }
        finally
        {
            Environment.SetEnvironmentVariable("UNITY_LOG", null);
            Debug.Log("");
        }
        string text = File.ReadAllText(log);
        // Lines reading ashi are removed first, so the 1, 2, 3 lines only need to be in order,
        // with ashi lines allowed between them. The collision line must come right before the
        // trigger line.
        Assert.Contains("1\n2\n3\n", text.Replace("ashi\n", ""));
        Assert.Contains("enter\nenter_trigger\n", text);
        File.Delete(log);
    }
}
