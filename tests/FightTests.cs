using System.Linq;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tactical;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FightTests
{
    [Fact]
    public void APressRunsTheHunterAndTheStartButtonBringsTheCamera()
    {
        using (var play = new Play())
        {
            idleHuntHeroController hero = play.Manager.currArcherHero;
            play.Do("down 360 1000");
            Assert.True(play.Manager.isGameStarted);
            Assert.True(hero.transform.Find("aim").gameObject.activeSelf);
            Assert.True(hero.heroAnimatior.GetBool("forwardRun"));
            Assert.True(play.UI.gamestateGrp.activeSelf);
            Assert.True(play.Find("MoveBg/wolf(Clone)/shotTutorialTxt").activeSelf);

            play.Do("call GameManager startCurrGame", "wait 1.6");
            Assert.True(play.Manager.isCameraToFightPos);
            Assert.Equal(HuntScene.FightCameraPos, Camera.main.transform.position);
            Assert.True(play.Manager.bgmController.isPlaying);

            play.Do("up 360 1000", "wait 0.4");
            Assert.Equal(1.5f, play.Manager.moveBgController.BgSpeed);
            play.Do("wait 0.2");
            Assert.Equal(0.75f, play.Manager.moveBgController.BgSpeed);
        }
    }

    [Fact]
    public void ADragTurnsTheHunterWithinItsLimitsAndHeDrifts()
    {
        using (var play = new Play())
        {
            Transform hero = play.Manager.currArcherHero.transform;
            play.StartFight();
            play.Do("drag 360 1000 460 1000");
            Assert.Equal(20f, hero.localEulerAngles.y, 2);
            float x = hero.localPosition.x;
            play.Do("drag 360 1000 660 1000");
            Assert.Equal(30f, hero.localEulerAngles.y, 2);
            play.Do("drag 660 1000 60 1000");
            Assert.Equal(330f, hero.localEulerAngles.y, 2);
            Assert.True(hero.localPosition.x > x);
            x = hero.localPosition.x;
            play.Do("wait 0.5");
            Assert.True(hero.localPosition.x < x);
        }
    }

    [Fact]
    public void TheHunterThrowsAtTheTutorialWolfAndItsDeathOpensTheRoad()
    {
        using (var play = new Play())
        {
            play.StartFight();
            var wolf = play.Find("MoveBg/wolf(Clone)").GetComponent<idleHuntMonsterController>();
            play.Do("wait 1.5");
            Assert.False(wolf.IsAlive());
            Assert.Equal(1f, play.Manager.killedLevelAnimals);
            Assert.Equal("30", play.Spawned("damageNumber").GetComponent<TextMeshPro>().text);
            Assert.Equal(3f, play.Manager.currentFuryValue);
            Assert.Equal(0.1f, play.Find("Canvas/gamestateGrp/furyBtn/furyBar").GetComponent<Image>().fillAmount, 3);
            Assert.Equal(0f, play.Find("MoveBg").transform.position.z);
            Transform spear = wolf.GetComponentInChildren<Bullets>().transform;
            play.Manager.currMonsterLevelList.Clear();

            play.Do("wait 3");
            Assert.False(wolf.gameObject.activeSelf);
            Assert.False(spear.gameObject.activeSelf);
            Assert.True(play.Manager.isTutorialFinished(999));
            play.Do("wait 1");
            Assert.True(play.Find("MoveBg").transform.position.z < -1f);
        }
    }
}

public class RoadTests
{
    static float Lane(int k) { return -4.558f + k * HuntScene.RoadWidth / 9 - HuntScene.RoadWidth / 18; }

    [Fact]
    public void TheRoadScrollsSpawnsAheadAndDropsWhatFallsBehind()
    {
        using (var play = new Play())
        {
            play.Manager.tutorialSetFinished(999);
            play.Manager.currHeroShieldNum = 1;
            play.Manager.currMonsterLevelList.Clear();
            play.Manager.currMonsterLevelList.Add(new idleHeroGameManager.enemyConfig { enemyType = ENEMY_TYPE.ROCK, spawnZ = 50 });
            play.Manager.currMonsterLevelList.Add(new idleHeroGameManager.enemyConfig { enemyType = ENEMY_TYPE.DOOR, spawnZ = 150 });
            play.Manager.moveBgController.baseBgMoveSpeed = 10f;
            Transform up = play.Manager.moveBgController.terrain_mesh_up;
            play.StartFight();

            idleHuntMonsterController rock = Assert.Single(play.Manager.currMonsterList);
            Assert.Equal(ENEMY_TYPE.ROCK, rock.enemyType);
            Assert.InRange(rock.transform.position.x, -4.16f, -1.7f);
            Assert.Equal(HuntScene.Ground, rock.transform.position.y, 3);
            Assert.Single(play.Manager.currMonsterLevelList);

            play.Do("wait 0.9");
            Assert.Equal(10, play.Manager.currMonsterList.Count);
            var row = play.Manager.currMonsterList.Skip(1).ToList();
            Assert.Equal(2, row.Count(m => m.enemyType == ENEMY_TYPE.DOOR));
            Assert.Equal(7, row.Count(m => m.enemyType == ENEMY_TYPE.TORCH));
            Assert.Equal(Enumerable.Range(1, 9).Select(Lane).ToList(), row.Select(m => m.transform.position.x).OrderBy(x => x).ToList(), new Close());
            Assert.True(up.position.z > 30f);

            play.Do("wait 3");
            Assert.False(rock.gameObject.activeSelf);
            Assert.DoesNotContain(rock, play.Manager.currMonsterList);
        }
    }

    [Fact]
    public void EachKindSpawnsInItsOwnRangeOnlyWithinTheHorizon()
    {
        using (var play = new Play())
        {
            play.Manager.currMonsterLevelList.Clear();
            Assert.Equal(-3.276f, play.Spawn(ENEMY_TYPE.TRACKDOOR, 10, -2).transform.position.x, 3);
            Assert.Equal(-2.95f, play.Spawn(ENEMY_TYPE.ENDPOINT, 10).transform.position.x, 3);
            Assert.InRange(play.Spawn(ENEMY_TYPE.BEAR, 10, 2.5f).transform.position.x, -4.34f, -1.54f);
            Assert.InRange(play.Spawn(ENEMY_TYPE.BEEHAVIE, 10).transform.position.x, -4.52f, -1.846f);
            Assert.Equal(10f * HuntScene.RoadWidth / 10f, play.Spawn(ENEMY_TYPE.WOLF, 10).transform.position.z, 3);
            int spawned = play.Manager.currMonsterList.Count;
            play.Spawn(ENEMY_TYPE.WOLF, 100);
            Assert.Equal(spawned, play.Manager.currMonsterList.Count);
            Assert.Equal(100f, play.Manager.currMonsterLevelList[0].spawnZ);
        }
    }

    [Fact]
    public void ADoorRowWithAPlacePutsItsTwoDoorsThere()
    {
        using (var play = new Play())
        {
            play.Spawn(ENEMY_TYPE.DOOR, 10, 3);
            var doors = play.Manager.currMonsterList.Where(m => m.enemyType == ENEMY_TYPE.DOOR).Select(m => m.transform.position.x).OrderBy(x => x).ToList();
            Assert.Equal(new[] { Lane(6), Lane(7) }, doors, new Close());
            Assert.Equal(7, play.Manager.currMonsterList.Count(m => m.enemyType == ENEMY_TYPE.TORCH));
        }
    }

    class Close : System.Collections.Generic.IEqualityComparer<float>
    {
        public bool Equals(float a, float b) { return System.Math.Abs(a - b) < 1e-3f; }
        public int GetHashCode(float f) { return 0; }
    }
}
