/*
 * Covers how a fight ends and what the buttons do afterwards. ResultTests checks each death cause
 * and its loss text, shields, the branch jump, winning, the skill draw and the coin roll.
 * AfterResultTests checks next level, restart, back to menu, revive, and a scene reload that reads
 * the save back. AtHero puts a queued monster straight onto the hunter's path, so contact happens
 * on the next frames without waiting for movement.
 */
using System.Linq;
using BehaviorDesigner.Runtime.Tactical;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ResultTests
{
    /// <summary>A monster of the queue moved onto the hunter's path, its agent off.</summary>
    static idleHuntMonsterController AtHero(Play play, ENEMY_TYPE type, float ahead)
    {
        idleHuntMonsterController monster = play.Spawn(type, 30);
        if (monster.navMeshAgent != null) monster.navMeshAgent.enabled = false;
        monster.transform.position = new Vector3(HuntScene.RoadCenter, HuntScene.Ground, ahead);
        return monster;
    }

    /// <summary>
    /// Reads legacy UI Text under the result menu by relative path.
    /// </summary>
    static string Text(Play play, string path) { return play.Find("Canvas/resultMenu/" + path).GetComponent<Text>().text; }

    [Fact]
    public void AWolfKillsAnUnshieldedHunterAndTheLossMenuSaysWhy()
    {
        // With no shields, a 1000-health wolf centred on the road kills the hunter within 1.5 s,
        // using the die2 state, and stops the game. 1.5 s later the loss menu shows the animal
        // reason and the fight HUD is hidden.
        using (var play = Play.Fight(0))
        {
            idleHuntMonsterController wolf = play.Spawn(ENEMY_TYPE.WOLF, 20);
            wolf.currentHealth = 1000;
            wolf.transform.position = new Vector3(HuntScene.RoadCenter, HuntScene.Ground, wolf.transform.position.z);
            play.Do("wait 1.5");
            idleHuntHeroController hero = play.Manager.currArcherHero;
            Assert.True(hero.heroAnimatior.GetBool("isDead"));
            Assert.True(hero.heroAnimatior.GetCurrentAnimatorStateInfo(0).IsName("die2"));
            Assert.False(play.Manager.isGameStarted);
            play.Do("wait 1.5");
            Assert.True(play.Find("Canvas/resultMenu/looseGrp").activeSelf);
            Assert.Equal("Caught by an animal", Text(play, "looseGrp/failResultGrp/Text"));
            Assert.False(play.UI.gamestateGrp.activeSelf);
        }
    }

    [Fact]
    public void AShieldTakesTheLethalHitIgnoresHitsWhileItShowsAndThenEnds()
    {
        using (var play = Play.Fight(0))
        {
            // heroLifeLevel 1 plus resetHeroPos yields one shield. The first torch uses it and
            // shows ShieldLife. A second torch while the shield shows changes nothing, and after 2
            // s the game still runs with the shield visual gone. A third torch then kills with the
            // torch reason.
            play.Data.heroLifeLevel = 1;
            play.Manager.resetHeroPos();
            Assert.Equal(1, play.Manager.currHeroShieldNum);
            play.Manager.isGameStarted = true;
            AtHero(play, ENEMY_TYPE.TORCH, 0);
            play.Do("wait 0.1");
            Assert.Equal(0, play.Manager.currHeroShieldNum);
            Assert.True(play.Find("HeroGrp/hero/ShieldLife").activeSelf);
            AtHero(play, ENEMY_TYPE.TORCH, 0);
            play.Do("wait 2");
            Assert.True(play.Manager.isGameStarted);
            Assert.False(play.UI.resultMenu.activeSelf);
            Assert.False(play.Find("HeroGrp/hero/ShieldLife").activeSelf);

            AtHero(play, ENEMY_TYPE.TORCH, 0);
            play.Do("wait 0.1");
            Assert.False(play.Manager.isGameStarted);
            Assert.Equal("Burned by a torch", play.UI.currFailReasongStr);
        }
    }

    [Fact]
    public void TorchesRedRoadsAndBlastsKillForTheirOwnReasons()
    {
        using (var play = Play.Fight(0))
        {
            // A bare trigger tagged animals at the hunter's position counts as an animal. Later
            // hits overwrite currFailReasongStr even after the loss: torch, then an active red
            // road as an animal, then the hive blast 0.7 s after its fall. The loss menu shows the
            // last reason.
            var beast = new GameObject("beast") { tag = "animals" };
            beast.AddComponent<BoxCollider>().isTrigger = true;
            beast.transform.position = play.Manager.currArcherHero.transform.position;
            play.Do("wait 0.1");
            Assert.Equal("Caught by an animal", play.UI.currFailReasongStr);
            AtHero(play, ENEMY_TYPE.TORCH, 0);
            play.Do("wait 0.1");
            Assert.Equal("Burned by a torch", play.UI.currFailReasongStr);
            play.Find("HeroGrp/thirdRedRoadGrp/RedRoad").SetActive(true);
            play.Do("wait 0.1");
            Assert.Equal("Caught by an animal", play.UI.currFailReasongStr);
            idleHuntMonsterController hive = AtHero(play, ENEMY_TYPE.BEEHAVIE, 0);
            hive.GetComponent<DG.Tweening.DOTweenAnimation>().DORestart();
            play.Do("wait 0.7");
            Assert.Equal("Caught in the blast", play.UI.currFailReasongStr);
            play.Do("wait 2");
            Assert.Equal("Caught in the blast", Text(play, "looseGrp/failResultGrp/Text"));
        }
    }

    [Fact]
    public void ABranchMakesTheHunterJump()
    {
        using (var play = Play.Fight(0))
        {
            // A branch lifts the hunter above y 0.5 at 0.3 s. It is back at 0 by 0.7 s while the
            // fight goes on.
            AtHero(play, ENEMY_TYPE.BRANCH, 0);
            play.Do("wait 0.3");
            Assert.True(play.Manager.currArcherHero.transform.localPosition.y > 0.5f);
            play.Do("wait 0.4");
            Assert.Equal(0f, play.Manager.currArcherHero.transform.localPosition.y, 3);
            Assert.True(play.Manager.isGameStarted);
        }
    }

    [Fact]
    public void TheEndPointWinsAndTheWinMenuRollsSkillsAndCoins()
    {
        // One shield, with a wolf queued far off at 40 and the endpoint at the hunter. By 0.3 s
        // the win effect and victory play, spears are cleared and the touch pad is off. By 2.3 s
        // the win menu shows, the monster and upper item lists are empty, and the two offered
        // skills differ.
        using (var play = Play.Fight(1))
        {
            play.Spawn(ENEMY_TYPE.WOLF, 40);
            AtHero(play, ENEMY_TYPE.ENDPOINT, 0);
            play.Do("wait 0.3");
            idleHuntMonsterController end = play.Manager.currMonsterList.Single(m => m.enemyType == ENEMY_TYPE.ENDPOINT);
            Assert.True(end.transform.Find("winEffect").gameObject.activeSelf);
            Assert.True(play.Manager.currArcherHero.heroAnimatior.GetBool("victory"));
            Assert.Empty(play.Manager.spearList);
            Assert.False(play.Manager.touchPadController.activated);
            play.Do("wait 2");
            Assert.True(play.Find("Canvas/resultMenu/winGrp").activeSelf);
            Assert.Empty(play.Manager.currMonsterList);
            Assert.False(end.gameObject.activeSelf);
            Assert.Empty(play.Manager.moveBgController.upItemsList);
            Assert.NotEqual(Text(play, "winGrp/chooseSkillBg/skill0/name"), Text(play, "winGrp/chooseSkillBg/skill1/name"));

            // Picking slot 1 grays slot 0, shows its fly icon and raises exactly one skill level
            // by one. levels follows the index order attack, move, aim range, life, so
            // levels[chosen] is the raised one.
            int chosen = play.UI.skillChooseIndex[1];
            play.Do("call UIController setSkillFlyEffect 1", "call GameManager updateHeroSkill 1");
            Assert.Equal(Color.gray, play.Find("Canvas/resultMenu/winGrp/chooseSkillBg/skill0").GetComponent<Image>().color);
            Assert.True(play.Find("Canvas/resultMenu/winGrp/chooseSkillBg/skill1/iconFly").activeSelf);
            int[] levels = { play.Data.heroAttackLevel, play.Data.heroMoveLevel, play.Data.heroAimRangeLevel, play.Data.heroLifeLevel };
            Assert.Equal(1, levels[chosen]);
            Assert.Equal(1, levels.Sum());

            // Rates {1, 1.1, 1.1} show +300, but money stays at 100 until uiAddMoneyEffect adds
            // the 300, giving 400.
            play.Manager.coinBonusRate = new[] { 1f, 1.1f, 1.1f };
            play.Do("call UIController getScoreMultiResult");
            Assert.Equal("+300", play.Find("Canvas/resultMenu/winGrp/moneyNum").GetComponent<TextMeshProUGUI>().text);
            Assert.Equal(100, play.Data.gameMoney);
            play.Do("call UIController uiAddMoneyEffect");
            Assert.Equal(400, play.Data.gameMoney);
        }
    }

    [Fact]
    public void TheSkillDrawSkipsSkillsAtTheirMaximum()
    {
        // Seed 7 makes the draw repeatable. With attack and life at 3, ten draws all offer indices
        // 1 and 2 (move and aim range). Once all four skills are at 3, updateHeroSkill leaves them
        // at 3.
        using (var play = new Play(7))
        {
            play.Data.heroAttackLevel = 3;
            play.Data.heroLifeLevel = 3;
            for (int i = 0; i < 10; i++)
            {
                play.UI.getSkillResult();
                Assert.Equal(new[] { 1, 2 }, play.UI.skillChooseIndex.OrderBy(k => k));
            }
            play.Manager.updateHeroSkill(0);
            play.Data.heroAimRangeLevel = 3;
            play.Data.heroMoveLevel = 3;
            play.Manager.updateHeroSkill(0);
            play.Manager.updateHeroSkill(1);
            Assert.Equal((3, 3), (play.Data.heroAimRangeLevel, play.Data.heroMoveLevel));
        }
    }

    [Fact]
    public void TheCoinRollAndTheLevelRewardFollowTheirRates()
    {
        using (var play = new Play())
        {
            // At gameLevel 3, rates {1, 1.1, -1} roll 280, and {1, -1, -1} roll 140 with reel
            // score1 resting at y 0, so the second rate doubles the amount.
            play.Data.gameLevel = 3;
            play.Manager.coinBonusRate = new[] { 1f, 1.1f, -1f };
            play.UI.getScoreMultiResult();
            Assert.Equal(280, play.UI.currUIResultMoney);
            play.Manager.coinBonusRate = new[] { 1f, -1f, -1f };
            play.UI.getScoreMultiResult();
            Assert.Equal(140, play.UI.currUIResultMoney);
            Assert.Equal(0f, play.Find("Canvas/resultMenu/winGrp/scoreSlotGrp/slotBg/score1").transform.localPosition.y);

            // With levelCurrReward 10 the plain reward brings money to 110, and the boosted one
            // adds a further 30, three times the reward.
            play.Manager.levelCurrReward = 10;
            play.Do("call GameManager getLevelReward false");
            Assert.Equal(110, play.Data.gameMoney);
            play.Do("call GameManager getLevelReward true");
            Assert.Equal(140, play.Data.gameMoney);
        }
    }
}

public class AfterResultTests
{
    [Fact]
    public void NextLevelGoesBackToTheMenuAndWrapsAfterTheLast()
    {
        using (var play = new Play())
        {
            // nextLevel returns to the main menu labelled level 2, with a queue starting at
            // BOAR_1. Two more calls wrap gameLevel back to 1 and reactivate the first scene.
            play.Do("call GameManager nextLevel");
            Assert.True(play.UI.mainMunGrp.activeSelf);
            Assert.Equal("关卡 2", play.Find("Canvas/mainMunGrp/LvelNum").GetComponent<TextMeshProUGUI>().text);
            Assert.Equal(ENEMY_TYPE.BOAR_1, play.Manager.currMonsterLevelList[0].enemyType);
            play.Do("call GameManager nextLevel", "call GameManager nextLevel");
            Assert.Equal(1, play.Data.gameLevel);
            Assert.True(play.Manager.gameScenes[0].currScene.activeSelf);
        }
    }

    [Fact]
    public void AfterAWinTheNextLevelsMenuLooksAtTheBoardAgain()
    {
        using (var play = new Play())
        {
            // An army sits in area 0 before a won fight. After nextLevel the camera is back at
            // MenuCameraPos, and a press at screen point 197,414 holds area 0, so the board takes
            // input again. The next fight moves the camera to FightCameraPos.
            play.Manager.addNewHero(MainMenuTests.Unit(0, 1));
            play.StartFight();
            play.Manager.showLevelResult(true);
            play.Do("wait 2.1", "call GameManager nextLevel");
            Assert.Equal(HuntScene.MenuCameraPos, Camera.main.transform.position);
            play.Do("down 197 414");
            Assert.Equal("areaHeld", play.Area(0).Find("areaBg").GetComponent<MeshRenderer>().material.name);
            play.Do("up 197 414");
            play.StartFight();
            Assert.True(play.Manager.isCameraToFightPos);
            Assert.Equal(HuntScene.FightCameraPos, Camera.main.transform.position);
        }
    }

    [Fact]
    public void RestartGoesStraightBackIntoTheFightAndTheMenuButtonDoesNot()
    {
        using (var play = new Play())
        {
            // After a loss, restartLevel resumes the fight directly with the HUD shown, the menu
            // hidden and the queue refilled to three enemies. backToMenuLevel stops it and returns
            // camera and menu.
            play.StartFight();
            play.Manager.showLevelResult(false);
            play.Do("wait 0.6", "call GameManager restartLevel");
            Assert.True(play.Manager.isGameStarted && play.Manager.isCameraToFightPos);
            Assert.True(play.UI.gamestateGrp.activeSelf);
            Assert.False(play.UI.resultMenu.activeSelf);
            Assert.Equal(3, play.Manager.currMonsterLevelList.Count);

            play.Do("call GameManager backToMenuLevel");
            Assert.False(play.Manager.isGameStarted || play.Manager.isCameraToFightPos);
            Assert.Equal(HuntScene.MenuCameraPos, Camera.main.transform.position);
            Assert.True(play.UI.mainMunGrp.activeSelf);
        }
    }

    [Fact]
    public void ReviveStandsTheHunterUpAndTheFightGoesOnToItsNextResult()
    {
        using (var play = new Play())
        {
            // Zero life plus deadStart brings up the result menu after 1.6 s. reviveHero resumes
            // the game with isRevived set, running animation, no shot in progress, full life and
            // the touch pad on. A second death still reaches the result menu.
            play.StartFight();
            idleHuntHeroController hero = play.Manager.currHero;
            hero.Attack(Vector3.zero);
            hero.attrib.currLife = 0;
            hero.deadStart();
            play.Do("wait 1.6");
            Assert.True(play.UI.resultMenu.activeSelf);
            play.Do("call GameManager reviveHero");
            Assert.True(play.Manager.isGameStarted && play.Manager.isRevived);
            Assert.False(hero.heroAnimatior.GetBool("isDead"));
            Assert.True(hero.heroAnimatior.GetBool("forwardRun"));
            Assert.False(hero.isHeroStartShot);
            Assert.Equal(hero.attrib.MaxLife, hero.attrib.currLife);
            Assert.False(play.UI.resultMenu.activeSelf);
            Assert.True(play.Manager.touchPadController.activated);

            hero.deadStart();
            play.Do("wait 1.6");
            Assert.True(play.UI.resultMenu.activeSelf);
        }
    }

    [Fact]
    public void ReloadingTheSceneSavesAndComesBackFromTheSave()
    {
        using (var play = new Play())
        {
            // restartScene builds a new manager that reads the save back: level 2, 777 money and
            // the level-2 label.
            idleHeroGameManager before = play.Manager;
            play.Data.gameLevel = 2;
            play.Data.gameMoney = 777;
            play.Do("call GameManager restartScene", "wait 0.1");
            Assert.NotSame(before, play.Manager);
            Assert.Equal((2, 777), (play.Data.gameLevel, play.Data.gameMoney));
            Assert.Equal("关卡 2", play.Find("Canvas/mainMunGrp/LvelNum").GetComponent<TextMeshProUGUI>().text);
        }
    }
}
