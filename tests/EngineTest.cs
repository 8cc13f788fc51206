using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts on a fresh engine with its own persistent data folder, and collects what the game logs.
public abstract class EngineTest : IDisposable
{
    protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "duck-tests-" + Guid.NewGuid().ToString("N"));
    protected readonly List<string> Log = new List<string>();

    protected EngineTest()
    {
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
        EngineHost.Reset();
        UnityEngine.Random.InitState(7);
        Debug.LogHandler = Log.Add;
    }

    // An exception the engine caught in a script (a message, coroutine or Invoke) fails the test too.
    public void Dispose()
    {
        EngineHost.Reset();
        Assert.DoesNotContain(Log, line => line.StartsWith("Exception:"));
        if (Directory.Exists(DataPath)) Directory.Delete(DataPath, true);
    }

    // The pool scene as the start builds it, after its first frame.
    protected static PoolScene Pool()
    {
        PoolScene scene = PoolScene.Build();
        EngineHost.Step();
        return scene;
    }

    protected static void Press(KeyCode key)
    {
        Input.PressKey(key);
        EngineHost.Step();
    }

    protected static void Click(int button = 0)
    {
        Input.PressMouseButton(button);
        EngineHost.Step();
    }
}
