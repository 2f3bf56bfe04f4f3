/*
 * Checks small behaviours one by one: the two animation helpers, each animal's animator speed and
 * the Alpha1 kill key, the shop panel toggle, the camera shake, the follow camera, menu effects,
 * and where tutorial and level monsters are placed. Most tests act on the single tiger from Tiger,
 * or call UIController and GameManager methods by name through Play. They then wait so frame
 * updates run before the asserts.
 */
using System.Collections.Generic;
using System.Linq;
using BehaviorDesigner.Runtime.Tactical;
using BeldaTo;
using DG.Tweening;
using UnityEngine;
using Xunit;

public class SmallBehaviourTests
{
    /// <summary>
    /// Empties the level's monster queue before spawning, so no queued level monster joins the
    /// tiger.
    /// </summary>
    static idleHuntMonsterController Tiger(Play play)
    {
        play.Manager.currMonsterLevelList.Clear();
        return play.Spawn(ENEMY_TYPE.TIGER, 20);
    }

    [Fact]
    public void TheAnimationHelpersKeepOneBoolOnAndPickADeath()
    {
        using (var play = new Play())
        {
            idleHuntMonsterController tiger = Tiger(play);
            Animator animator = tiger.animator;
            // AnimationControl and Common_AnimationControl go through the same checks. Each pair
            // of delegates is bound to the tiger's own component, so both drive the same animator.
            var helpers = new List<(System.Action<string>, System.Action, System.Action<int>)>
            {
                (tiger.GetComponent<AnimationControl>().SetAnimation, tiger.GetComponent<AnimationControl>().SetAnimationIdle, tiger.GetComponent<AnimationControl>().SetDeathAnimation),
                (tiger.GetComponent<Common_AnimationControl>().SetAnimation, tiger.GetComponent<Common_AnimationControl>().SetAnimationIdle, tiger.GetComponent<Common_AnimationControl>().SetDeathAnimation),
            };
            foreach (var (set, idle, death) in helpers)
            {
                set("sniff");
                set("roar");
                // Setting roar after sniff turns sniff back off, so each call leaves only the
                // named bool on.
                Assert.False(animator.GetBool("sniff"));
                Assert.True(animator.GetBool("roar"));
                // The idle call clears the last bool without setting another.
                idle();
                Assert.False(animator.GetBool("roar"));
                set("sniff");
                Assert.True(animator.GetBool("sniff"));
                // death(3) is drawn 30 times, and the distinct Death values must be exactly 0, 1
                // and 2. If each draw is uniform, the chance that one value never shows is about 3
                // × (2/3)^30, near 1.6 in 100000.
                var deaths = Enumerable.Range(0, 30).Select(i => { death(3); return animator.GetInteger("Death"); }).Distinct().OrderBy(d => d);
                Assert.Equal(new[] { 0, 1, 2 }, deaths);
            }
        }
    }

    [Fact]
    public void AnAnimalKeepsItsOwnSpeedAndKeyOneKillsIt()
    {
        using (var play = new Play())
        {
            idleHuntMonsterController tiger = Tiger(play);
            play.Do("wait 0.1");
            // The spawned animal gets its own speed between 0.85 and 1.25. Setting 3 by hand is
            // undone within the next 0.1 s, so the stored speed is put back rather than read from
            // the animator.
            float speed = tiger.animator.speed;
            Assert.InRange(speed, 0.85f, 1.25f);
            tiger.animator.speed = 3;
            play.Do("wait 0.1");
            Assert.Equal(speed, tiger.animator.speed);
            Assert.False(tiger.animator.GetBool("isDead"));
            // The Alpha1 key kills the tiger by setting isDead on its animator.
            play.Do("key Alpha1");
            Assert.True(tiger.animator.GetBool("isDead"));
        }
    }

    [Fact]
    public void TheShopOpensWithItsToggleAndClosesBackToTheStatusBar()
    {
        using (var play = new Play())
        {
            play.Do("call Canvas/shopMenuGrp PanelToggle");
            Assert.True(play.UI.shopMenuGrp.activeSelf);
            // Two more toggles after the first leave the panel open, so each call flips it.
            play.Do("call Canvas/shopMenuGrp PanelToggle", "call Canvas/shopMenuGrp PanelToggle");
            Assert.True(play.UI.shopMenuGrp.activeSelf);
            // The close button shuts the shop and brings the status bar group back.
            play.Do("call UIController clickShopCloseMenu");
            Assert.False(play.UI.shopMenuGrp.activeSelf);
            Assert.True(play.UI.gamestateGrp.activeSelf);
        }
    }

    [Fact]
    public void TheShakeMovesTheCameraAroundItsPlaceAndPutsItBack()
    {
        using (var play = new Play())
        {
            Transform camera = Camera.main.transform;
            Vector3 place = camera.position;
            // The test flag starts a shake. Mid-shake the camera is displaced by under 0.15, and
            // 0.6 s after the start it sits exactly at its old place again.
            camera.GetComponent<PeriodicShake>().test = true;
            play.Do("wait 0.2");
            Assert.NotEqual(place, camera.position);
            Assert.InRange(Vector3.Distance(place, camera.position), 0f, 0.15f);
            play.Do("wait 0.4");
            Assert.Equal(place, camera.position);

            // The second PlayShake starts while the first is still moving the camera. The exact
            // return checks that the rest position is not read from a shaken camera.
            play.Do("call MainCamera PlayShake", "wait 0.2", "call MainCamera PlayShake", "wait 0.6");
            Assert.Equal(place, camera.position);
        }
    }

    [Fact]
    public void TheFollowCameraKeepsItsOffsetToItsTarget()
    {
        using (var play = new Play())
        {
            Transform camera = play.Find("FollowCamera").transform, hero = play.Manager.currArcherHero.transform;
            Vector3 offset = camera.position - hero.position;
            hero.localPosition = new Vector3(1, 0, 0);
            play.Do("wait 1");
            Assert.True(Vector3.Distance(hero.position + offset, camera.position) < 0.01f);
            Transform other = play.Area(7);
            // After setTarget the camera stays where it was, so the new offset is taken from the
            // current positions. Moving the new target 2 along z then moves the camera by the same
            // 2.
            camera.GetComponent<idlePlayerFollowCamera>().setTarget(other);
            Vector3 kept = camera.position;
            play.Do("wait 0.5");
            Assert.True(Vector3.Distance(kept, camera.position) < 0.01f);
            other.position += new Vector3(0, 0, 2);
            play.Do("wait 1");
            Assert.True(Vector3.Distance(kept + new Vector3(0, 0, 2), camera.position) < 0.01f);
        }
    }

    [Fact]
    public void TheMenusSmallEffectsShowAndHide()
    {
        using (var play = new Play())
        {
            play.Do("call UIController showScrach");
            Vector3 turn = play.UI.scratchEffect.transform.localEulerAngles;
            Assert.True(play.UI.scratchEffect.activeSelf && play.UI.lowBloodEffect.activeSelf);
            // A second showScrach keeps the same rotation, so the angle is not chosen again while
            // the effect is shown.
            play.Do("call UIController showScrach");
            Assert.Equal(turn, play.UI.scratchEffect.transform.localEulerAngles);
            // The scratch hides by itself within 0.6 s once the status bar group is active, while
            // lowBloodEffect stays until resetUI.
            play.Do("call Canvas/gamestateGrp SetActive true", "wait 0.6");
            Assert.False(play.UI.scratchEffect.activeSelf);
            play.Do("call UIController resetUI");
            Assert.False(play.UI.lowBloodEffect.activeSelf);

            // Passing true plays the diamond counter's tween and leaves the money counter's still.
            play.Do("call UIController showMoneyEffect true");
            Assert.True(play.Find("Canvas/gamestateGrp/diamondTxtGrp/diamondNum").GetComponent<DOTweenAnimation>().tween.IsPlaying());
            Assert.False(play.Find("Canvas/gamestateGrp/coinTxtGrp/moneyNum").GetComponent<DOTweenAnimation>().tween.IsPlaying());

            play.Find("Canvas/mainMunGrp/heroLevelInforGrp").SetActive(true);
            play.Do("call UIController closeHeroLevelInfor");
            Assert.False(play.Find("Canvas/mainMunGrp/heroLevelInforGrp").activeSelf);
            // startRefreshUI rebuilds the level label from gameLevel, so it shows 3 here.
            play.Data.gameLevel = 3;
            play.Do("call GameManager startRefreshUI");
            Assert.Equal("关卡 3", play.Find("Canvas/mainMunGrp/LvelNum").GetComponent<TMPro.TextMeshProUGUI>().text);
        }
    }

    [Fact]
    public void TheTutorialAndShowMonstersComeWhereTheyAreAsked()
    {
        using (var play = new Play())
        {
            // The tutorial wolf is spawned under MoveBg with its shooting hint shown.
            play.Do("call GameManager showTutorialMonster");
            Assert.True(play.Find("MoveBg/wolf(Clone)/shotTutorialTxt").activeSelf);

            Vector3 stack = new Vector3(HuntScene.RoadCenter + 2, 0, 4);
            // Index 0 spawns one monster beyond the stack, pushed away from mapCenter by half
            // their distance. With mapCenter at (0,0,0) and stack at (2,0,4), it would land at
            // (3,0,6).
            play.Manager.showLevelTutorialMonster(0, stack);
            idleHuntMonsterController first = Assert.Single(play.Manager.currMonsterList);
            Assert.Equal(stack - (play.Manager.mapCenter.position - stack) * 0.5f, first.oriBurnPos);
            // Asking again for the same index adds nothing. Index 1 adds a second monster no
            // nearer than spawn point pos1 along z.
            play.Manager.showLevelTutorialMonster(0, stack);
            Assert.Single(play.Manager.currMonsterList);
            play.Manager.showLevelTutorialMonster(1, stack);
            Vector3 from = play.Find("MonsterSpawnGrp/spawnPosGrp/pos1").transform.position;
            Assert.Equal(2, play.Manager.currMonsterList.Count);
            Assert.True(play.Manager.currMonsterList[1].oriBurnPos.z >= from.z);

            // Level monster 4 is made a boss, so showLevelMonster is checked for the boss crown,
            // scale 1.3, speed 1.5 and health 6.
            play.Manager.levelShowMonsterAtrribDic[4] = new idleHeroGameManager.enemyConfig { enemyType = ENEMY_TYPE.BOAR_1, isBoss = true };
            play.UI.gamestateGrp.SetActive(true);
            play.Do("call GameManager showLevelMonster 4");
            idleHuntMonsterController boss = play.Manager.currMonsterList[2];
            Assert.Equal(ENEMY_TYPE.BOAR_1, boss.enemyType);
            Assert.True(boss.isBoss && boss.boosCrown.activeSelf);
            Assert.Equal((1.3f, 1.5f, 6f), (boss.transform.localScale.x, boss.navMeshAgent.speed, boss.currentHealth));
            Assert.Equal(0, play.Find("Canvas/gamestateGrp/bossInfor").GetComponent<TextFx.TextFxUGUI>().AnimationManager.playing);
        }
    }
}
