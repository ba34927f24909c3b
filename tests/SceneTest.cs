using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test builds its scene with the stand-in for Unity, as the host would, and ends it after.
public abstract class SceneTest : IDisposable
{
    public void Dispose() => Host.EndScene();

    protected static GameObject Make(string name, Vector3 localPosition, GameObject parent = null)
    {
        var g = new GameObject(name);
        if (parent != null) g.transform.SetParent(parent.transform, false);
        g.transform.localPosition = localPosition;
        return g;
    }

    // A field as the inspector sets it, private serialized ones too.
    protected static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

    protected static void Frames(int count, float deltaTime = 1f / 60f)
    {
        for (int i = 0; i < count; i++) Host.Step(deltaTime);
    }

    // Presses, moves to the end point over a few frames, and releases there.
    protected static void Drag(Vector2 from, Vector2 to, int moves = 1)
    {
        Host.SetMouse(from, true);
        Host.Step();
        for (int i = 1; i <= moves; i++)
        {
            Host.SetMouse(from + (to - from) * ((float)i / moves), true);
            Host.Step();
        }
        Host.SetMouse(to, false);
        Host.Step();
    }

    protected static void Click(Vector2 at) => Drag(at, at);

    // What the scripts log while the action runs.
    protected static string Logged(Action action)
    {
        var log = new StringWriter();
        var console = Console.Out;
        Console.SetOut(log);
        try { action(); }
        finally { Console.SetOut(console); }
        return log.ToString();
    }

    protected static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f) =>
        Assert.True(Vector3.Distance(expected, actual) < tolerance, $"expected {expected}, got {actual}");
}
