using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests: each test gets its own save folder (GAME_DATA_PATH) and a fresh engine.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string SaveDir;

    protected GameTest()
    {
        SaveDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(SaveDir);
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", SaveDir);
        EngineLoop.Reset();
    }

    public void Dispose()
    {
        EngineLoop.Reset();
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", null);
        try { Directory.Delete(SaveDir, true); } catch (IOException) { }
    }
}
