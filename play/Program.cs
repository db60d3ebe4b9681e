// The start: builds the scene that the command line names, runs its frames for the given seconds, feeds the
// key events and the title button's click, and prints a line at each scene change and once a second with
// what the screen shows.
// Usage: dotnet run --project play -- <Title|Home|Play> <seconds> [Key@t | Key@t1-t2 | click@t ...]
// Keys: Space, LeftArrow, RightArrow, DownArrow, B. Key@t taps the key; Key@t1-t2 holds it from t1 to t2.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static int Main(string[] args)
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Scenes.Register();
        string scene = args.Length > 0 ? args[0] : "Title";
        float seconds = args.Length > 1 ? float.Parse(args[1]) : 12;
        List<(float at, Action act)> events = new List<(float, Action)>();
        foreach (string e in args.Skip(2))
        {
            string[] parts = e.Split('@');
            float[] times = parts[1].Split('-').Select(float.Parse).ToArray();
            if (parts[0] == "click")
            {
                events.Add((times[0], () => GameObject.Find("Button_Play")?.SendMessage("PlayClicked")));
                continue;
            }
            KeyCode key = Enum.Parse<KeyCode>(parts[0]);
            events.Add((times[0], () => Engine.Press(key)));
            events.Add((times.Length > 1 ? times[1] : times[0] + Time.deltaTime, () => Engine.Release(key)));
        }

        Engine.LoadScene(scene);
        Console.WriteLine($"0.00s scene {scene}");
        int frames = (int)Math.Round(seconds / Time.deltaTime);
        for (int f = 0; f < frames; f++)
        {
            foreach ((float at, Action act) in events.Where(e => e.at <= f * Time.deltaTime + 1e-4f).ToList())
            {
                act();
                events.Remove((at, act));
            }
            string before = Engine.SceneName;
            Engine.Frame();
            Ground.Step();
            float t = (f + 1) * Time.deltaTime;
            if (Engine.SceneName != before) Console.WriteLine($"{t:F2}s scene {Engine.SceneName}");
            if ((f + 1) % 50 == 0) Console.WriteLine($"{t:F2}s {Screen()}");
        }
        return 0;
    }

    /// <summary>The scene, every enabled Text's name and text, and in Play the player and the camera.</summary>
    private static string Screen()
    {
        string line = Engine.SceneName + " | " + string.Join(" | ", Engine.Objects.Select(g => g.GetComponent<Text>())
            .Where(t => t != null && t.enabled).Select(t => t.name + ": " + t.text));
        GameObject matan = Ground.Player(), camera = GameObject.Find("Main Camera");
        if (matan != null)
        {
            Vector3 p = matan.transform.position;
            line += $" | player {matan.GetComponent<Matan>().mode} lives {Matan.life} at ({p.x:F2}, {p.y:F2})";
        }
        if (camera != null) line += $" | camera ({camera.transform.position.x:F2}, {camera.transform.position.y:F2})";
        return line;
    }
}
