using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Loads the scene exactly as the host does, in a game data folder of its own, and collects the
/// errors and exceptions the game logs.
/// </summary>
public class GameScene : IDisposable
{
    public readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
    public readonly List<string> Errors = new List<string>();

    public GameScene()
    {
        Application.logMessageReceived += OnLog;
    }

    void OnLog(string message, string stackTrace, LogType type)
    {
        if (type == LogType.Error || type == LogType.Exception) Errors.Add(message + "\n" + stackTrace);
    }

    /// <summary>Loads the scene, builds its content and starts it, as the host does.</summary>
    public TLoader Start()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
        TLoader loader = SceneRunner.Load<TLoader>(typeof(TGUI));
        MainScene.Build(loader);
        SceneRunner.Start();
        return loader;
    }

    /// <summary>Quits as the player does (the save is written) and starts the game again.</summary>
    public TLoader Restart()
    {
        Application.Quit();
        return Start();
    }

    public void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        if (Directory.Exists(DataDir)) Directory.Delete(DataDir, true);
    }
}
