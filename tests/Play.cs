using System;
using System.IO;
using BehaviorDesigner.Runtime.Tactical;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game from the start's own scene, with a save folder of its own, and drives it with the
/// start's commands, as a player would.
/// </summary>
public sealed class Play : IDisposable
{
    readonly string folder = Path.Combine(Path.GetTempPath(), "hunter-test-" + Guid.NewGuid().ToString("N"));

    public Play(int seed = 1)
    {
        ES3Settings.folder = folder;
        Restart(seed);
    }

    /// <summary>Closes the app and opens it again on the same save folder.</summary>
    public void Restart(int seed = 1)
    {
        Engine.Unload();
        Time.time = 0;
        AudioListener.pause = false;
        UnityEngine.Random.InitState(seed);
        Player.StartGame();
        Do("wait 0.1");
    }

    public idleHeroGameManager Manager { get { return idleHeroGameManager.Instance; } }
    public UIController UI { get { return Manager.uiController; } }
    public gameSaveData.gameDataAttrib Data { get { return Manager.gameStutasData.gameData; } }

    public void Do(params string[] commands)
    {
        foreach (string command in commands) Player.Run(command);
    }

    public GameObject Find(string path) { return Player.Find(path); }

    public void Dispose()
    {
        Assert.Empty(Engine.errors);
        Engine.errors.Clear();
        Engine.Unload();
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
    }
}
