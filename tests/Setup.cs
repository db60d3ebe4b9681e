// Test helpers: one engine serves every test, so tests run one at a time; each test loads its scene fresh,
// runs frames as the start does (with its ground contacts) and reads the scene's objects.
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Game
{
    /// <summary>Loads the scene with the statics that outlive scenes back at their start values.</summary>
    public static void Load(string scene)
    {
        Scenes.Register();
        Matan.life = 3;
        Matan.niceCount = 0;
        Engine.LoadScene(scene);
    }

    /// <summary>Loads Play and runs until every script has started.</summary>
    public static void Play()
    {
        Load("Play");
        Run(0.1f);
    }

    public static void Run(float seconds)
    {
        for (int i = 0; i < Mathf.Floor(seconds / Time.deltaTime + 0.5f); i++)
        {
            Engine.Frame();
            Ground.Step();
        }
    }

    public static GameObject Find(string name) => GameObject.Find(name);
    public static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();
    public static GameObject[] All(string name) => Engine.Objects.Where(g => g.name == name).ToArray();
    public static Matan Player => Find<Matan>("Matan(Clone)");
    public static GameObject Karada => Player.transform.Find("MatanKarada").gameObject;
    public static GameManager Manager => Find<GameManager>("GameManager");

    /// <summary>Puts the player at x; the camera follows it rightward.</summary>
    public static void MoveTo(float x)
    {
        Player.rb.position = new Vector2(x, Player.rb.position.y);
        Run(0.04f);
    }

    /// <summary>The map's first enemy of that prefab and code ("OVER" for A, "UNDER" for Ab).</summary>
    public static GameObject Enemy(string prefab, string mode = "OVER") =>
        All(prefab + "(Clone)").First(g => g.GetComponent<Kuribo>()?.mode != (mode == "OVER" ? "UNDER" : "OVER"));

    /// <summary>The player's stomp sensor and the enemy's head meet; both are told.</summary>
    public static void Stomp(GameObject enemy)
    {
        GameObject feet = Player.transform.Find("Matan_For_TreadingOn").gameObject;
        GameObject head = enemy.transform.Find(enemy.name.StartsWith("Kuribo") ? "KuriboAtama" : "NokonokoAtama").gameObject;
        Engine.Contact("OnTriggerEnter2D", feet, head);
        Engine.Contact("OnTriggerEnter2D", head, feet);
    }

    /// <summary>Puts the player at x, lets it land, then presses Space until it rises.</summary>
    public static void JumpAt(float x)
    {
        Player.rb.position = new Vector2(x, Player.rb.position.y);
        Run(0.5f);
        Keys.Hold(KeyCode.Space, 0.1f);
    }

    /// <summary>The engine stops the rising body at the block above and reports the contact to its body.</summary>
    public static void HitFromBelow(GameObject block)
    {
        Player.rb.velocity = new Vector2(Player.rb.velocity.x, 0);
        Engine.Contact("OnCollisionEnter2D", Karada, block);
    }

    /// <summary>A contact between the player's body and the object, reported to both.</summary>
    public static void Touch(GameObject other)
    {
        Engine.Contact("OnCollisionEnter2D", Karada, other);
        Engine.Contact("OnCollisionEnter2D", other, Karada);
    }

    /// <summary>The player powers up to the mode as from an item, and the animation ends.</summary>
    public static void PowerUp(string mode)
    {
        Player.PowerUp(mode);
        EndAnimation();
    }

    /// <summary>Runs the power-up or damage animation, then sets what its clip's last frame sets: the
    /// animation's flag off and its end flag on.</summary>
    public static void EndAnimation()
    {
        Run(0.1f);
        Matan m = Player;
        if (m.isPowerUp) (m.isPowerUp, m.isPowerUpFinished) = (false, true);
        else (m.isDamaging, m.isDamagingFinished) = (false, true);
        Run(0.02f);
    }
}

public static class Keys
{
    /// <summary>Holds the key for the given seconds (at least one frame), then releases it.</summary>
    public static void Hold(KeyCode key, float seconds)
    {
        Engine.Press(key);
        Game.Run(seconds);
        Engine.Release(key);
    }
}
