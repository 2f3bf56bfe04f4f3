/*
 * xUnit tests that run the hunt game's scene through a Play harness and check its fight start,
 * road, hits, power meter, hero buttons and fury. Each test opens its own Play in a using block
 * and may adjust the game manager or save data first. It then drives the scene with text commands
 * such as down, up, drag, tap, call and wait. Results are read off the manager and off objects
 * found by hierarchy path. Later asserts are timed from the sum of the waits before them, so
 * changing one wait moves every check after it.
 */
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
            // A press at screen point (360, 1000) starts the game by itself: the aim shows, the
            // forward run is on, the fight UI is up and the tutorial wolf's hint shows.
            play.Do("down 360 1000");
            Assert.True(play.Manager.isGameStarted);
            Assert.True(hero.transform.Find("aim").gameObject.activeSelf);
            Assert.True(hero.heroAnimatior.GetBool("forwardRun"));
            Assert.True(play.UI.gamestateGrp.activeSelf);
            Assert.True(play.Find("MoveBg/wolf(Clone)/shotTutorialTxt").activeSelf);

            // After startCurrGame and 1.6 s the camera is expected to sit exactly on the fight
            // position, with the music playing.
            play.Do("call GameManager startCurrGame", "wait 1.6");
            Assert.True(play.Manager.isCameraToFightPos);
            Assert.Equal(HuntScene.FightCameraPos, Camera.main.transform.position);
            Assert.True(play.Manager.bgmController.isPlaying);

            // After the press is released, the background speed reads 1.5 at 0.4 s and 0.75 at 0.6
            // s, so the slowdown is checked at two points in time.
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
            // Each drag starts where the command says, not where the last one ended: 100 px to the
            // right reads 20°, while 300 px would go past the limit and reads 30°.
            play.Do("drag 360 1000 460 1000");
            Assert.Equal(20f, hero.localEulerAngles.y, 2);
            float x = hero.localPosition.x;
            play.Do("drag 360 1000 660 1000");
            Assert.Equal(30f, hero.localEulerAngles.y, 2);
            // A 600 px drag to the left hits the other limit, -30°, which localEulerAngles reports
            // as 330.
            play.Do("drag 660 1000 60 1000");
            Assert.Equal(330f, hero.localEulerAngles.y, 2);
            // The hunter's x rose across the drags and falls again within 0.5 s with no input.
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
            // 1.5 s covers the throw and the hit. The damage shows as "30" and fury gets 3. The
            // fury bar fills to 0.1, which puts a full bar at 30. The road still stands at z 0.
            play.Do("wait 1.5");
            Assert.False(wolf.IsAlive());
            Assert.Equal(1f, play.Manager.killedLevelAnimals);
            Assert.Equal("30", play.Spawned("damageNumber").GetComponent<TextMeshPro>().text);
            Assert.Equal(3f, play.Manager.currentFuryValue);
            Assert.Equal(0.1f, play.Find("Canvas/gamestateGrp/furyBtn/furyBar").GetComponent<Image>().fillAmount, 3);
            Assert.Equal(0f, play.Find("MoveBg").transform.position.z);
            Transform spear = wolf.GetComponentInChildren<Bullets>().transform;
            // Clears the list of enemies still to spawn (the road test shows entries leaving it as
            // they spawn), so the next waits only show the tutorial's own ending.
            play.Manager.currMonsterLevelList.Clear();

            // Within 3 s the dead wolf and the spear in it are turned off and tutorial 999 counts
            // as finished; one second later the road has moved past z -1.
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
    /// <summary>
    /// The centre x of lane k, out of nine equal lanes across RoadWidth starting at -4.558, is
    /// -4.558 + (k - 0.5) · RoadWidth / 9; for k = 1 that is -4.558 + RoadWidth / 18.
    /// </summary>
    static float Lane(int k) { return -4.558f + k * HuntScene.RoadWidth / 9 - HuntScene.RoadWidth / 18; }

    [Fact]
    public void TheRoadScrollsSpawnsAheadAndDropsWhatFallsBehind()
    {
        using (var play = new Play())
        {
            // Finishing tutorial 999 and replacing the level with a rock at spawnZ 50 and a door
            // row at 150 keeps the spawns known; the road runs at a base speed of 10.
            play.Manager.tutorialSetFinished(999);
            play.Manager.currHeroShieldNum = 1;
            play.Manager.currMonsterLevelList.Clear();
            play.Manager.currMonsterLevelList.Add(new idleHeroGameManager.enemyConfig { enemyType = ENEMY_TYPE.ROCK, spawnZ = 50 });
            play.Manager.currMonsterLevelList.Add(new idleHeroGameManager.enemyConfig { enemyType = ENEMY_TYPE.DOOR, spawnZ = 150 });
            play.Manager.moveBgController.baseBgMoveSpeed = 10f;
            Transform up = play.Manager.moveBgController.terrain_mesh_up;
            play.StartFight();

            // At the start only the rock is in reach. It stands on the ground within its x range
            // and has left the list, while the door row at 150 still waits.
            idleHuntMonsterController rock = Assert.Single(play.Manager.currMonsterList);
            Assert.Equal(ENEMY_TYPE.ROCK, rock.enemyType);
            Assert.InRange(rock.transform.position.x, -4.16f, -1.7f);
            Assert.Equal(HuntScene.Ground, rock.transform.position.y, 3);
            Assert.Single(play.Manager.currMonsterLevelList);

            // After 0.9 s the door row has come in as 9 new enemies, 2 doors and 7 torches, one on
            // each lane centre. The upper terrain piece now sits beyond z 30.
            play.Do("wait 0.9");
            Assert.Equal(10, play.Manager.currMonsterList.Count);
            var row = play.Manager.currMonsterList.Skip(1).ToList();
            Assert.Equal(2, row.Count(m => m.enemyType == ENEMY_TYPE.DOOR));
            Assert.Equal(7, row.Count(m => m.enemyType == ENEMY_TYPE.TORCH));
            Assert.Equal(Enumerable.Range(1, 9).Select(Lane).ToList(), row.Select(m => m.transform.position.x).OrderBy(x => x).ToList(), new Close());
            Assert.True(up.position.z > 30f);

            // Three more seconds carry the rock behind, where it is turned off and taken out of
            // the monster list.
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
            // The door at place -2 and the end point without a place land on fixed x values, while
            // the bear and the beehive each get an x within their own range.
            Assert.Equal(-3.276f, play.Spawn(ENEMY_TYPE.TRACKDOOR, 10, -2).transform.position.x, 3);
            Assert.Equal(-2.95f, play.Spawn(ENEMY_TYPE.ENDPOINT, 10).transform.position.x, 3);
            Assert.InRange(play.Spawn(ENEMY_TYPE.BEAR, 10, 2.5f).transform.position.x, -4.34f, -1.54f);
            Assert.InRange(play.Spawn(ENEMY_TYPE.BEEHAVIE, 10).transform.position.x, -4.52f, -1.846f);
            // A wolf asked for at 10 stands at z = 10 · RoadWidth / 10, which is exactly
            // RoadWidth.
            Assert.Equal(10f * HuntScene.RoadWidth / 10f, play.Spawn(ENEMY_TYPE.WOLF, 10).transform.position.z, 3);
            // An enemy at 100 lies beyond the horizon, so nothing is added, and its entry stays
            // first in the level list with spawnZ 100.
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
            // Place 3 puts the two doors on lanes 6 and 7, and the other seven lanes get torches.
            play.Spawn(ENEMY_TYPE.DOOR, 10, 3);
            var doors = play.Manager.currMonsterList.Where(m => m.enemyType == ENEMY_TYPE.DOOR).Select(m => m.transform.position.x).OrderBy(x => x).ToList();
            Assert.Equal(new[] { Lane(6), Lane(7) }, doors, new Close());
            Assert.Equal(7, play.Manager.currMonsterList.Count(m => m.enemyType == ENEMY_TYPE.TORCH));
        }
    }

    /// <summary>
    /// Compares lane positions within 0.001. GetHashCode gives 0 for every value, so numbers that
    /// the tolerance calls equal never hash apart.
    /// </summary>
    class Close : System.Collections.Generic.IEqualityComparer<float>
    {
        public bool Equals(float a, float b) { return System.Math.Abs(a - b) < 1e-3f; }
        public int GetHashCode(float f) { return 0; }
    }
}

public class HitTests
{
    /// <summary>
    /// Takes a spear from the pool at the given point and adds it to the manager's spear list. It
    /// then lets 0.1 s run so the overlap with whatever stands there is handled before the caller
    /// reads isHited.
    /// </summary>
    static Bullets SpearAt(Play play, Vector3 position)
    {
        Transform prefab = play.Manager.currArcherHero.spearPrefab.transform;
        Transform spear = DarkTonic.CoreGameKit.PoolBoss.Spawn(prefab, position, prefab.rotation, null);
        play.Manager.spearList.Add(spear);
        play.Do("wait 0.1");
        return spear.GetComponent<Bullets>();
    }

    [Fact]
    public void RocksTorchesAndDeadAnimalsLetSpearsThroughWhileDoorsCatchThem()
    {
        using (var play = new Play())
        {
            play.Manager.currMonsterLevelList.Clear();
            // Rocks and torches let a spear pass, and so does a wolf after dead(), so isHited
            // stays false for each.
            foreach (ENEMY_TYPE type in new[] { ENEMY_TYPE.ROCK, ENEMY_TYPE.TORCH })
            {
                Assert.False(SpearAt(play, play.Spawn(type, 10).transform.position).isHited);
            }
            idleHuntMonsterController wolf = play.Spawn(ENEMY_TYPE.WOLF, 20);
            wolf.dead();
            Assert.False(SpearAt(play, wolf.transform.position).isHited);

            play.Spawn(ENEMY_TYPE.DOOR, 30, 3);
            idleHuntMonsterController door = play.Manager.currMonsterList.Last(m => m.enemyType == ENEMY_TYPE.DOOR);
            // A door catches the spear: the spear is hit, parented to the door, and the door's
            // tween plays. The spear is still on 4.9 s after spawning (0.1 + 4.8). By 5.1 s it is
            // off and out of the spear list.
            Bullets stuck = SpearAt(play, door.transform.position);
            Assert.True(stuck.isHited);
            Assert.Same(door.transform, stuck.transform.parent);
            Assert.True(door.GetComponent<DOTweenAnimation>().tween.IsPlaying());
            play.Do("wait 4.8");
            Assert.True(stuck.gameObject.activeSelf);
            play.Do("wait 0.2");
            Assert.False(stuck.gameObject.activeSelf);
            Assert.DoesNotContain(stuck.transform, play.Manager.spearList);
        }
    }

    [Fact]
    public void TrackDoorsAndBeehivesPlayTheirTweensWhenHit()
    {
        using (var play = new Play())
        {
            play.Manager.currMonsterLevelList.Clear();
            idleHuntMonsterController trackDoor = play.Spawn(ENEMY_TYPE.TRACKDOOR, 10);
            // The spear is placed 0.5 above the track door's stick, and the hit starts both the
            // door's and the stick's tweens.
            Assert.True(SpearAt(play, trackDoor.transform.Find("stick").position + Vector3.up * 0.5f).isHited);
            Assert.True(trackDoor.transform.Find("trackDoor").GetComponent<DOTweenAnimation>().tween.IsPlaying());
            Assert.True(trackDoor.transform.Find("stick").GetComponent<DOTweenAnimation>().tween.IsPlaying());

            idleHuntMonsterController hive = play.Spawn(ENEMY_TYPE.BEEHAVIE, 20);
            Transform blast = hive.transform.Find("exploreArea");
            // The hive is hit 0.5 above its beehiveGrp, and within a second its exploreArea has
            // dropped by more than 5 units.
            float high = blast.position.y;
            SpearAt(play, hive.transform.Find("beehiveGrp").position + Vector3.up * 0.5f);
            play.Do("wait 1");
            Assert.True(blast.position.y < high - 5f);
        }
    }

    [Fact]
    public void DamageGrowsWithTheAttackLevelAndShowsTenfold()
    {
        using (var play = new Play())
        {
            play.Manager.currMonsterLevelList.Clear();
            // At attack level 2 the bear ends at 4 health with its bar at 4/9, so it had 9 and the
            // hit took 5. The damage number shows that 5 as "50".
            play.Data.heroAttackLevel = 2;
            idleHuntMonsterController bear = play.Spawn(ENEMY_TYPE.BEAR, 12);
            // The target and the started flag are set by hand instead of through a press.
            play.Manager.currArcherHero.currHeroAtkMonster = bear.gameObject;
            play.Manager.isGameStarted = true;
            play.Manager.currArcherHero.startShotSpear();
            play.Do("wait 1.5");
            Assert.Equal(4f, bear.currentHealth);
            Assert.Equal("50", play.Spawned("damageNumber").GetComponent<TMPro.TextMeshPro>().text);
            Assert.Equal(4f / 9f, bear.GetComponent<EnergyBarToolkit.EnergyBarSpawnerUGUI>().instance.ValueF, 3);
        }
    }
}

public class MeterTests
{
    /// <summary>
    /// Turns the three result labels off, puts the meter's arrow at x, taps, and returns the one
    /// label the tap turned on. Single throws InvalidOperationException when none or several are
    /// on.
    /// </summary>
    static string TapAt(Play play, float x)
    {
        foreach (string label in new[] { "PerfectInfor", "GoodInfor", "MissInfor" }) play.Find("Canvas/gamestateGrp/powerGrp/" + label).SetActive(false);
        ((RectTransform)play.Find("Canvas/gamestateGrp/powerGrp/arrow").transform).anchoredPosition = new Vector2(x, 0);
        play.Do("tap 360 500");
        return new[] { "PerfectInfor", "GoodInfor", "MissInfor" }.Single(label => play.Find("Canvas/gamestateGrp/powerGrp/" + label).activeSelf);
    }

    [Fact]
    public void ATapInTheFightStopsTheArrowAndReloads()
    {
        using (var play = new Play())
        {
            play.StartFight();
            DOTweenAnimation arrow = play.Find("Canvas/gamestateGrp/powerGrp/arrow").GetComponent<DOTweenAnimation>();
            Assert.True(arrow.tween.IsPlaying());
            // x = 10 lies in the perfect band: the multiplier becomes 2, the arrow stops and a
            // reload starts. The mask shows by 0.2 s. By 1.7 s the reload is over, the mask is off
            // and the arrow moves again.
            Assert.Equal("PerfectInfor", TapAt(play, 10));
            Assert.Equal(2f, play.Manager.currPowerMultiNum);
            Assert.False(arrow.tween.IsPlaying());
            Assert.True(play.Manager.isReloading);
            play.Do("wait 0.2");
            Assert.True(play.Find("Canvas/gamestateGrp/powerGrp/powerIntervalMask").activeSelf);
            play.Do("wait 1.5");
            Assert.False(play.Manager.isReloading);
            Assert.False(play.Find("Canvas/gamestateGrp/powerGrp/powerIntervalMask").activeSelf);
            Assert.True(arrow.tween.IsPlaying());
        }
    }

    [Fact]
    public void TheMeterBandsAreHalfTheRedThenTheOrange()
    {
        using (var play = new Play())
        {
            play.StartFight();
            // Each tap is followed by 1.8 s, longer than the 1.7 s reload seen above, so every tap
            // counts. The results put the band edges at 30 and 80 from zero: 29.9 is perfect, 30
            // and -79.9 are good, and 80 and -150 miss.
            var results = new[] { 29.9f, 30f, -79.9f, 80f, -150f }.Select(x =>
            {
                string label = TapAt(play, x);
                play.Do("wait 1.8");
                return label;
            }).ToList();
            Assert.Equal(new[] { "PerfectInfor", "GoodInfor", "GoodInfor", "MissInfor", "MissInfor" }, results);
            // After the last miss the multiplier is back at 1.
            Assert.Equal(1f, play.Manager.currPowerMultiNum);

            // This tap starts a reload. The tap right after it, with no wait, turns on no label,
            // so the Single in TapAt throws.
            play.Do("tap 360 500");
            Assert.Throws<System.InvalidOperationException>(() => TapAt(play, 0));
        }
    }
}

public class PowerAndHeroButtonTests
{
    [Fact]
    public void AChargeRisesThroughTheColoursToItsMaximum()
    {
        using (var play = new Play())
        {
            Image bar = play.UI.powerIcon.GetComponent<Image>();
            // A charge shows red after 0.1 s, yellow at 1.0 s and green at 2.2 s. By then the shot
            // speed has reached its maximum of 10 and the bar is full. Starting again while
            // charged keeps 10, but stopping first restarts the charge low, under 3 after 0.1 s.
            play.Do("call UIController startRaisePower", "wait 0.1");
            Assert.Equal(Color.red, bar.color);
            play.Do("wait 0.9");
            Assert.Equal(Color.yellow, bar.color);
            play.Do("wait 1.2");
            Assert.Equal(Color.green, bar.color);
            Assert.Equal(10f, play.Manager.currHero.currShotSpeed);
            Assert.Equal(1f, bar.fillAmount);
            play.Do("call UIController startRaisePower", "wait 0.1");
            Assert.Equal(10f, play.Manager.currHero.currShotSpeed);
            play.Do("call UIController stopRaisePower", "call UIController startRaisePower", "wait 0.1");
            Assert.True(play.Manager.currHero.currShotSpeed < 3f);
        }
    }

    [Fact]
    public void TheHerosButtonsAndStatusWorkOnTheCurrentHero()
    {
        using (var play = new Play())
        {
            idleHuntHeroController hero = play.Manager.currHero;
            // Each run button sets or clears its animator flag on the current hero, and
            // heroShowSpear brings back the hidden hand spear.
            play.Do("call GameManager heroRunforwardStart");
            Assert.True(hero.heroAnimatior.GetBool("forwardRun"));
            play.Do("call GameManager heroRunforwardStop", "call GameManager heroRunbackStart");
            Assert.False(hero.heroAnimatior.GetBool("forwardRun"));
            Assert.True(hero.heroAnimatior.GetBool("backwardRun"));
            play.Do("call GameManager heroRunbackStop");
            Assert.False(hero.heroAnimatior.GetBool("backwardRun"));
            hero.handSpear.SetActive(false);
            play.Do("call GameManager heroShowSpear");
            Assert.True(hero.handSpear.activeSelf);
            play.Manager.isGameStarted = true;
            play.Do("call GameManager heroShotSpear");
            Assert.True(hero.heroAnimatior.GetBool("attackThrow"));

            // These upgrade levels read back as 140 life (full), 6 spears, a run speed of 4.8 and
            // a maximum power of 11.
            play.Data.bloodLevel = 3;
            play.Data.spearNumLevel = 2;
            play.Data.runSpeedLevel = 3;
            play.Data.spearPowerLevel = 2;
            play.Do("call GameManager updateHerosStatus");
            idleHeroGameManager.heroAttrib status = play.Manager.attrib;
            Assert.Equal((140f, 140f, 6), (status.MaxLife, status.currLife, status.MaxSpearNum));
            Assert.Equal(4.8f, status.runSpeed, 3);
            Assert.Equal(11f, play.Manager.currMaxPower, 3);
        }
    }
}

public class FuryTests
{
    [Fact]
    public void DamageFillsFuryAndTheButtonRunsItUntilItDrains()
    {
        using (var play = new Play())
        {
            play.Manager.currMonsterLevelList.Clear();
            play.StartFight();
            // The fury button is pressed while there is no fury and does nothing. Two hits of 20
            // then bring fury to 30, the full amount, which shows the hand hint and plays the
            // bar's tween.
            idleHuntMonsterController elephant = play.Spawn(ENEMY_TYPE.ELEPHANT, 60);
            elephant.currentHealth = 100;
            play.Do("call UIController clickFuryBtn");
            Assert.False(play.Manager.isFuryStart);
            elephant.Damage(20, 1);
            elephant.Damage(20, 1);
            Assert.Equal(30f, play.Manager.currentFuryValue);
            Assert.True(play.Find("Canvas/gamestateGrp/furyBtn/hand").activeSelf);
            Assert.True(play.Find("Canvas/gamestateGrp/furyBtn/furyBar").GetComponent<DOTweenAnimation>().tween.IsPlaying());

            // With full fury the button starts it: the hero and the follower both show furyEffect,
            // and the follower animates at double speed.
            play.Do("call UIController clickFuryBtn");
            Transform leader = play.Find("HeroGrp/hero").transform, agent = play.Find("HeroGrp/follower").transform;
            Assert.True(play.Manager.isFuryStart);
            Assert.True(leader.Find("Stickman_01.c/furyEffect").gameObject.activeSelf && agent.Find("Stickman_01.c/furyEffect").gameObject.activeSelf);
            Assert.Equal(2f, agent.GetComponent<Animator>().speed);
            // Fury drains from 30 to 27 in 0.5 s, which is 6 per second. It gains nothing from
            // hits while running and keeps heroShotSpear from setting attackThrow. At that rate 30
            // lasts 5 s, and 0.5 + 4.6 = 5.1 s, so fury has ended by then, with the effect off and
            // the animator speed back at 1.
            play.Do("wait 0.5");
            Assert.Equal(27f, play.Manager.currentFuryValue, 3);
            elephant.Damage(20, 1);
            Assert.Equal(27f, play.Manager.currentFuryValue, 3);
            play.Manager.currHero.heroAnimatior.SetBool("attackThrow", false);
            play.Do("call GameManager heroShotSpear");
            Assert.False(play.Manager.currHero.heroAnimatior.GetBool("attackThrow"));

            play.Do("wait 4.6");
            Assert.False(play.Manager.isFuryStart);
            Assert.Equal(0f, play.Manager.currentFuryValue);
            Assert.False(leader.Find("Stickman_01.c/furyEffect").gameObject.activeSelf);
            Assert.Equal(1f, leader.GetComponent<Animator>().speed);
        }
    }

    [Fact]
    public void FollowersAttackWithTheirTreesAndSpears()
    {
        using (var play = new Play())
        {
            GameObject follower = play.Find("HeroGrp/follower");
            // allFollowHuntsAttack turns on the follower's behaviour tree and shows its hand
            // spear.
            play.Do("call GameManager allFollowHuntsAttack");
            Assert.True(follower.GetComponent<BehaviorTree>().enabled);
            Assert.True(follower.GetComponent<idleHuntHeroController>().handSpear.activeSelf);
        }
    }
}
