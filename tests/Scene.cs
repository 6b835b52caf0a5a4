using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds the objects a scene or prefab would hold, and destroys them when the test ends.
/// </summary>
public sealed class Scene : IDisposable
{
    private readonly List<GameObject> _roots = new List<GameObject>();

    public GameObject Object(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject();
        go.name = name;
        go.SetActive(active);
        if (parent != null) go.transform.parent = parent;
        else _roots.Add(go);
        return go;
    }

    public T Add<T>(string name, Transform parent = null) where T : Component
    {
        return Object(name, parent).AddComponent<T>();
    }

    public static void Frames(int count = 1)
    {
        Engine.RunFrame(count);
    }

    /// <summary>What the engine's log printed while action ran.</summary>
    public static string Log(Action action)
    {
        var writer = new StringWriter();
        var previous = Console.Out;
        Console.SetOut(writer);
        try { action(); }
        finally { Console.SetOut(previous); }
        return writer.ToString();
    }

    public void Dispose()
    {
        foreach (var root in _roots) UnityEngine.Object.Destroy(root);
    }
}
