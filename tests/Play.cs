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
    }

    public idleHeroGameManager Manager { get { return idleHeroGameManager.Instance; } }
    public UIController UI { get { return Manager.uiController; } }
    public gameSaveData.gameDataAttrib Data { get { return Manager.gameStutasData.gameData; } }

    public void Do(params string[] commands)
    {
        foreach (string command in commands) Player.Run(command);
    }

    public GameObject Find(string path) { return Player.Find(path); }

    /// <summary>What the commands print.</summary>
    public string Output(params string[] commands)
    {
        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            Do(commands);
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    /// <summary>An active clone of a prefab that was spawned with no parent.</summary>
    public GameObject Spawned(string prefab) { return Engine.roots.Find(r => r.name == prefab + "(Clone)" && r.activeSelf); }

    public Transform Area(int id) { return Find("SceneGrp/BaseTribeGrp/mergeArea/area" + id).transform; }

    public int UnitsIn(int area) { return Area(area).Find("heroGrp").GetComponentsInChildren<idleHuntHeroController>().Length; }

    /// <summary>The area holds an army of the level, each copy at its slot of heroPosAttribs.</summary>
    public void AssertInSlots(int area, int level)
    {
        idleHuntHeroController[] copies = Area(area).Find("heroGrp").GetComponentsInChildren<idleHuntHeroController>();
        Assert.Equal(level, copies.Length);
        for (int j = 0; j < level; j++) Assert.Equal(Manager.heroPosAttribs[level - 1].heroPos[j].transform.localPosition, copies[j].transform.localPosition);
    }

    /// <summary>The mouse command at an area's place on the screen.</summary>
    public void Mouse(string what, int area)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(Area(area).position);
        Do(what + " " + (int)p.x + " " + (int)p.y);
    }

    /// <summary>Presses the touch pad, then the start button, and waits for the camera.</summary>
    public void StartFight()
    {
        Do("down 360 1000", "call GameManager startCurrGame", "wait 1.6");
    }

    /// <summary>A fight with the tutorial done, an empty queue and the given shields.</summary>
    public static Play Fight(int shields)
    {
        var play = new Play();
        play.Manager.tutorialSetFinished(999);
        play.Manager.currMonsterLevelList.Clear();
        play.StartFight();
        play.Manager.currHeroShieldNum = shields;
        return play;
    }

    /// <summary>Spawns one queued enemy of the level at spawnZ, the way the road does.</summary>
    public idleHuntMonsterController Spawn(ENEMY_TYPE type, float spawnZ, float spawnX = 0)
    {
        Manager.currMonsterLevelList.Insert(0, new idleHeroGameManager.enemyConfig { enemyType = type, spawnZ = spawnZ, spawnX = spawnX });
        Manager.checkWildLevelMonsterShow(0);
        return Manager.currMonsterList[Manager.currMonsterList.Count - 1];
    }

    /// <summary>Buys a unit, opens it and claims it with the menu's buttons.</summary>
    public void BuyAndClaim()
    {
        Do("call UIController clickUpdateBtn 0", "call UIController getNewHero", "wait 0.2",
            "call UIController clickClaimHeroBtn", "call Canvas/mainMunGrp SetActive true", "wait 1");
    }

    public void Dispose()
    {
        Assert.Empty(Engine.errors);
        Engine.errors.Clear();
        Engine.Unload();
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
    }
}
