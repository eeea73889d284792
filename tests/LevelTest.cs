using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Loads the example's level afresh for each test and drives it with the example's own input lines.
/// </summary>
public abstract class LevelTest
{
    protected readonly StringWriter log = new StringWriter();

    protected LevelTest()
    {
        System.Console.SetOut(log);
        Player.quit = false;
        Application.isPlaying = true;
        Input.mousePosition = new Vector3(512, 384);
        Program.Load();
    }

    protected static void Play(params string[] lines)
    {
        foreach (var line in lines) {
            Program.Run(line);
        }
    }

    protected static void Command(string text) => Play("key Return", "type " + text, "key Return");

    protected static void Click(string name)
    {
        var at = Camera.main.WorldToScreenPoint(GameObject.Find(name).transform.position);
        Play($"mouse {at.x} {at.y}", "click 0");
    }

    /// <summary>
    /// Keeps the seeker out of a case that would otherwise depend on its random walk.
    /// </summary>
    protected static void HoldSeeker() => GameObject.Find("Seeker").SetActive(false);

    protected static Node NodeNamed(string name) => GameObject.Find(name).GetComponent<Node>();

    protected static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();

    protected static object Field(object target, string name) =>
        target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);

    protected static void SetField(object target, string name, object value) =>
        target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

    protected static void Call(object target, string method) =>
        target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, null);
}
