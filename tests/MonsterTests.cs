/*
 * Checks each enemy type's movement, animator flags and effect on heroes and game state. Enemies
 * come from Play.Spawn, mostly on a fight set up by Play.Fight (tutorial finished, empty level
 * queue, given shields). Time advances with wait commands, and each wait adds to the previous
 * ones, so assertions sit at cumulative times after spawning. Sturdy gives a monster enough health
 * to outlive the hunter's shots during those waits, letting timed behavior be observed rather than
 * cut short by death.
 */
using System.Linq;
using BehaviorDesigner.Runtime.Tactical;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MonsterTests
{
    /// <summary>
    /// Sets both start and current health so ratio-based and death checks agree at 1000.
    /// </summary>
    static void Sturdy(idleHuntMonsterController monster)
    {
        monster.startHealth = 1000;
        monster.currentHealth = 1000;
    }

    [Fact]
    public void WolvesChaseJumpAndStopOnceTheyHaveRunPast()
    {
        // A wolf spawned at z 14 chases with a path and runs by 0.1 s and is in the Jump state by
        // 1.1 s. By 3.1 s it has passed the hunter, stopped running and had its agent disabled.
        using (var play = Play.Fight(1))
        {
            idleHuntMonsterController wolf = play.Spawn(ENEMY_TYPE.WOLF, 14);
            Sturdy(wolf);
            play.Do("wait 0.1");
            Assert.True(wolf.isChasing);
            Assert.True(wolf.navMeshAgent.hasPath);
            Assert.True(wolf.animator.GetBool("isRunning"));
            play.Do("wait 1");
            Assert.True(wolf.animator.GetCurrentAnimatorStateInfo(0).IsName("Jump"));
            play.Do("wait 2");
            Assert.True(wolf.isPassed);
            Assert.False(wolf.isChasing || wolf.animator.GetBool("isRunning"));
            Assert.False(wolf.navMeshAgent.enabled);
        }
    }

    [Fact]
    public void OnTheFirstLevelWolvesWaitForTheTutorial()
    {
        // Without Play.Fight the tutorial is unfinished, so the test clears the queue and sets
        // isGameStarted itself. The wolf idles for 0.5 s, and finishing the tutorial starts its
        // chase within 0.1 s.
        using (var play = new Play())
        {
            play.Manager.currMonsterLevelList.Clear();
            play.Manager.isGameStarted = true;
            idleHuntMonsterController wolf = play.Spawn(ENEMY_TYPE.WOLF, 12);
            play.Do("wait 0.5");
            Assert.False(wolf.isChasing);
            play.Manager.tutorialSetFinished(999);
            play.Do("wait 0.1");
            Assert.True(wolf.isChasing);
        }
    }

    [Fact]
    public void ABearPouncesAfterSevenSecondsAndCatchesItsHostage()
    {
        // The bear brings a hostage hero placed 1.5 units ahead of it in z, showing a cry mark.
        // The pounce timing is bracketed: the hostage is alive at 6.9 s, and at 7.1 s the bear
        // runs at nine times oriSpeed while the hostage's path is cleared. By 7.6 s the hostage is
        // dead, the game has stopped, and the loss menu later shows the caught reason.
        using (var play = Play.Fight(1))
        {
            idleHuntMonsterController bear = play.Spawn(ENEMY_TYPE.BEAR, 22);
            Sturdy(bear);
            idleHuntHeroController hostage = bear.currAtkHero.GetComponent<idleHuntHeroController>();
            Assert.Equal(bear.transform.position.z + 1.5f, hostage.transform.position.z, 3);
            play.Do("wait 0.1");
            Assert.True(bear.isChasing);
            Assert.True(hostage.transform.Find("cry").gameObject.activeSelf);
            play.Do("wait 6.8");
            Assert.False(hostage.heroAnimatior.GetBool("isDead"));
            play.Do("wait 0.2");
            Assert.Equal(bear.oriSpeed * 9f, bear.navMeshAgent.speed);
            Assert.False(hostage.GetComponent<UnityEngine.AI.NavMeshAgent>().hasPath);
            play.Do("wait 0.5");
            Assert.True(hostage.heroAnimatior.GetBool("isDead"));
            Assert.False(play.Manager.isGameStarted);
            Assert.Equal("The hostage was caught", play.UI.currFailReasongStr);
            play.Do("wait 1.6");
            Assert.Equal("The hostage was caught", play.Find("Canvas/resultMenu/looseGrp/failResultGrp/Text").GetComponent<Text>().text);
        }
    }

    [Fact]
    public void AKilledBearsHostageCheersTurnsAndLeaves()
    {
        using (var play = Play.Fight(1))
        {
            idleHuntMonsterController bear = play.Spawn(ENEMY_TYPE.BEAR, 12);
            // Killing the bear with 9 damage switches the hostage to a happy mark and the victory
            // animation. By about 1.2 s it faces y 180, and by about 3.2 s it is inactive with the
            // mark hidden.
            idleHuntHeroController hostage = bear.currAtkHero.GetComponent<idleHuntHeroController>();
            play.Do("wait 0.1");
            bear.Damage(9, 1);
            Assert.True(hostage.transform.Find("happy").gameObject.activeSelf);
            Assert.True(hostage.heroAnimatior.GetBool("victory"));
            play.Do("wait 1.1");
            Assert.Equal(180f, hostage.transform.localEulerAngles.y, 1);
            play.Do("wait 2");
            Assert.False(hostage.gameObject.activeSelf);
            Assert.False(hostage.transform.Find("happy").gameObject.activeSelf);
        }
    }

    [Fact]
    public void AnElephantJoinsTheHeroesAndMarksLanes()
    {
        using (var play = Play.Fight(1))
        {
            // The elephant joins the hero group and attacks. By 0.7 s a red road marks one of
            // three lane centres, -RoadWidth/3, 0 or +RoadWidth/3. It walks by 1.3 s, and by 3.3 s
            // it attacks again with the mark hidden.
            idleHuntMonsterController elephant = play.Spawn(ENEMY_TYPE.ELEPHANT, 14);
            Sturdy(elephant);
            Transform heroes = play.Manager.heroGrp.transform;
            play.Do("wait 0.1");
            Assert.Same(heroes, elephant.transform.parent);
            Assert.True(elephant.animator.GetBool("isAttacking"));
            play.Do("wait 0.6");
            float third = HuntScene.RoadWidth / 3;
            Assert.True(heroes.Find("thirdRedRoadGrp/RedRoad").gameObject.activeSelf);
            Assert.Contains(new[] { -third, 0, third }, x => System.Math.Abs(x - heroes.Find("thirdRedRoadGrp").localPosition.x) < 1e-3f);
            play.Do("wait 0.6");
            Assert.True(elephant.animator.GetBool("isWalking"));
            play.Do("wait 2");
            Assert.True(elephant.animator.GetBool("isAttacking"));
            Assert.False(heroes.Find("thirdRedRoadGrp/RedRoad").gameObject.activeSelf);

            // 700 damage leaves 300 of its 1000 health and brings quarter-lane marks. The two
            // marks sit at different centres among ±0.5 and ±1.5 times RoadWidth/4; with RoadWidth
            // 4, that means among -3, -1, 1 and 3 before division, giving x in {-1.5, -0.5, 0.5,
            // 1.5}.
            elephant.Damage(700, 1);
            play.Do("wait 0.7");
            float quarter = HuntScene.RoadWidth / 4;
            var lanes = new[] { 1, 2 }.Select(i => heroes.Find("fourthRedRoadGrp" + i).localPosition.x).ToList();
            Assert.True(heroes.Find("fourthRedRoadGrp2/RedRoad").gameObject.activeSelf);
            Assert.NotEqual(lanes[0], lanes[1]);
            Assert.All(lanes, x => Assert.Contains(new[] { -1.5f, -0.5f, 0.5f, 1.5f }, k => System.Math.Abs(k * quarter - x) < 1e-3f));
        }
    }

    [Fact]
    public void TheLastElephantsDeathPlacesTheEndPoint()
    {
        using (var play = Play.Fight(1))
        {
            // Killing the ELEPHANT at 16 adds an ENDPOINT 2.5 road widths beyond it; with
            // RoadWidth 4 that is z 26. The dead elephant returns under sceneGrp and stays last in
            // currMonsterList, so the endpoint is not appended after it. Killing the ELEPHANT_2
            // adds no second endpoint and ends its attack flag by 2.1 s.
            idleHuntMonsterController first = play.Spawn(ENEMY_TYPE.ELEPHANT_2, 14), last = play.Spawn(ENEMY_TYPE.ELEPHANT, 16);
            float z = last.transform.position.z;
            last.dead();
            idleHuntMonsterController end = play.Manager.currMonsterList.Single(m => m.enemyType == ENEMY_TYPE.ENDPOINT);
            Assert.Equal(z + HuntScene.RoadWidth * 2.5f, end.transform.position.z, 3);
            Assert.Equal(play.Manager.sceneGrp.transform, last.transform.parent);
            Assert.Same(last, play.Manager.currMonsterList[play.Manager.currMonsterList.Count - 1]);
            first.attackFinished();
            first.Damage(first.currentHealth, 1);
            Assert.Single(play.Manager.currMonsterList, m => m.enemyType == ENEMY_TYPE.ENDPOINT);
            play.Do("wait 2.1");
            Assert.False(first.animator.GetBool("isAttacking"));
        }
    }

    [Fact]
    public void DizzinessStopsAMonsterForItsTime()
    {
        using (var play = Play.Fight(1))
        {
            // At dizzyLevel 10 dizziness lasts between 2.4 and 2.6 s. It shows the effect and
            // stops the agent, then resumes running toward currDestinationPos. A monster that dies
            // while dizzy does not start running again when the dizziness ends.
            play.Data.dizzyLevel = 10;
            idleHuntMonsterController wolf = play.Spawn(ENEMY_TYPE.WOLF, 14);
            Sturdy(wolf);
            play.Do("wait 0.1");
            wolf.currDestinationPos = wolf.transform.position;
            wolf.dizzyStart();
            Assert.True(wolf.dizzyEffect.activeSelf);
            Assert.True(wolf.navMeshAgent.isStopped);
            play.Do("wait 2.3");
            Assert.True(wolf.dizzyEffect.activeSelf);
            play.Do("wait 0.2");
            Assert.False(wolf.dizzyEffect.activeSelf);
            Assert.False(wolf.navMeshAgent.isStopped);
            Assert.True(wolf.animator.GetBool("isRunning"));

            wolf.dizzyStart();
            wolf.dead();
            play.Do("wait 2.5");
            Assert.False(wolf.animator.GetBool("isRunning"));
        }
    }

    [Fact]
    public void AFallenBeehiveKillsTheAnimalsUnderIt()
    {
        using (var play = Play.Fight(1))
        {
            // The wolf's agent is turned off so it can be placed under the hive. Restarting the
            // hive's fall tween kills it within one second.
            idleHuntMonsterController hive = play.Spawn(ENEMY_TYPE.BEEHAVIE, 30), wolf = play.Spawn(ENEMY_TYPE.WOLF, 30);
            Sturdy(wolf);
            wolf.navMeshAgent.enabled = false;
            wolf.transform.position = hive.transform.position;
            hive.GetComponent<DG.Tweening.DOTweenAnimation>().DORestart();
            play.Do("wait 1");
            Assert.False(wolf.IsAlive());
        }
    }

    [Fact]
    public void ADespawnedTigerGoesBackToItsIdle()
    {
        // Despawning through PoolBoss puts the tiger back in Idle with idleIndex 0 to 2, and
        // resets the CG child's height to the pinned value after it was moved to Vector3.one.
        using (var play = new Play())
        {
            play.Manager.currMonsterLevelList.Clear();
            idleHuntMonsterController tiger = play.Spawn(ENEMY_TYPE.TIGER, 12);
            tiger.transform.Find("TigerCasual/CG").localPosition = Vector3.one;
            DarkTonic.CoreGameKit.PoolBoss.Despawn(tiger.transform);
            Assert.True(tiger.animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"));
            Assert.InRange(tiger.animator.GetInteger("idleIndex"), 0, 2);
            Assert.Equal(0.8549313f, tiger.transform.Find("TigerCasual/CG").localPosition.y);
        }
    }
}
