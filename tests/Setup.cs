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
    public static GameManager Manager => Find<GameManager>("GameManager");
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
