/*
 * Drives the merge menu through Play's command strings and mouse helpers, then checks the save
 * data, the scene tree and the UI that each action leaves behind. Every test builds its own Play
 * in a using block, so the temporary save folder and engine state are discarded afterwards.
 * Dispose also fails the test if the engine logged any error. MainMenuTests walks the player path:
 * buy, claim, buy an area, drag-merge. MergeRuleTests pins prices, the draw, moves past locked
 * areas and merges that must be refused.
 */
using BehaviorDesigner.Runtime.Tactical;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MainMenuTests
{
    /// <summary>
    /// Builds an army record with only type and level set. Tests pass it to addNewHero to place
    /// armies directly, skipping the buy-and-claim flow.
    /// </summary>
    internal static idleHeroGameManager.heroArmyAttrib Unit(int type, int level)
    {
        return new idleHeroGameManager.heroArmyAttrib { heroType = type, level = level };
    }

    [Fact]
    public void BuyingAUnitShowsItAndClaimingPutsItInTheFirstEmptyArea()
    {
        using (var play = new Play())
        {
            // clickUpdateBtn 0 buys a unit, getNewHero opens the reveal, and the short wait lets
            // it settle. After one purchase the save shows 5 money and heroLevel 1, and the buy
            // tutorial hint is hidden.
            play.Do("call UIController clickUpdateBtn 0", "call UIController getNewHero", "wait 0.2");
            Assert.Equal(5, play.Data.gameMoney);
            Assert.Equal(1, play.Data.heroLevel);
            Assert.False(play.Find("Canvas/mainMunGrp/tutorialUpdateGrp").activeSelf);
            Assert.Equal("Spearman", play.Find("Canvas/newArmyMenu/panel_bg/heroInforGrp/heroName").GetComponent<Text>().text);
            Assert.Equal("x1", play.Find("Canvas/newArmyMenu/panel_bg/heroInforGrp/heroNum").GetComponent<Text>().text);
            // Until it is claimed, the revealed unit lives under NewHeroCamera rather than on the
            // board.
            Assert.NotNull(play.Find("NewHeroCamera/newHeroArmyGrp").GetComponentInChildren<idleHuntHeroController>());

            // Claiming empties the preview group. The one-second wait lets placement finish before
            // area 0 is checked for one copy at slot 0 of the level-1 layout.
            play.Do("call UIController clickClaimHeroBtn", "wait 1");
            Assert.Null(play.Find("NewHeroCamera/newHeroArmyGrp").GetComponentInChildren<idleHuntHeroController>());
            play.AssertInSlots(0, 1);
            var army = Assert.Single(play.Data.heroAreaList);
            // One tuple assert checks the saved army: area 0, level 1, type 0 (the Spearman shown
            // above).
            Assert.Equal((0, 1, 0), (army.areaID, army.heroAreaLevel, army.heroType));
            Assert.True(play.Find("Canvas/mainMunGrp/tutorialMergeGrp").activeSelf);
            // The area's hero group sits at local y 0 after the claim, so it is not left raised as
            // during a drag.
            Assert.Equal(0f, play.Area(0).Find("heroGrp").localPosition.y);
        }
    }

    [Fact]
    public void BuyingAnAreaUnlocksTheNextOne()
    {
        using (var play = new Play())
        {
            // Buying an area with the starting money moves unlockedAreaNum from 3 to 4 and leaves
            // 0 money. The new area 3 gets a black outline and area 4, next for sale, a gray one.
            // The unlock effect is spawned at area 3's position.
            play.Do("call UIController clickUpdateBtn 1");
            Assert.Equal(4, play.Data.unlockedAreaNum);
            Assert.Equal(0, play.Data.gameMoney);
            Assert.Equal(Color.black, play.Area(3).Find("areaOutline").GetComponent<SpriteRenderer>().color);
            Assert.Equal(Color.gray, play.Area(4).Find("areaOutline").GetComponent<SpriteRenderer>().color);
            Assert.Equal(play.Area(3).position, play.Spawned("newAreaEffect").transform.position);
        }
    }

    [Fact]
    public void DraggingAnArmyOntoTheSameKindMergesThem()
    {
        using (var play = new Play())
        {
            // With 300 money BuyAndClaim can afford a unit in area 0. A second level-1 Spearman
            // added directly takes the first empty area, area 1.
            play.Data.gameMoney = 300;
            play.BuyAndClaim();
            play.Manager.addNewHero(Unit(0, 1));
            play.Do("wait 1");
            // Pressing on area 1 gives the held area the areaHeld material and the same-kind area
            // 0 the areaMatch one. It also lights the first level star.
            play.Mouse("down", 1);
            Assert.Equal("areaHeld", play.Area(1).Find("areaBg").GetComponent<MeshRenderer>().material.name);
            Assert.Equal("areaMatch", play.Area(0).Find("areaBg").GetComponent<MeshRenderer>().material.name);
            Assert.True(play.Find("Canvas/mainMunGrp/heroLevelInforGrp/levelBg/star0/star").activeSelf);
            // Releasing over area 0 merges the two armies into one level-2 army in area 0, with
            // two copies in the level-2 slots. Area 1 is left empty. Tutorial step 0 counts as
            // finished and its hint hides.
            play.Mouse("move", 0);
            play.Mouse("up", 0);
            play.Do("wait 0.5");

            var army = Assert.Single(play.Data.heroAreaList);
            Assert.Equal((0, 2), (army.areaID, army.heroAreaLevel));
            play.AssertInSlots(0, 2);
            Assert.Equal(0, play.UnitsIn(1));
            Assert.True(play.Manager.isTutorialFinished(0));
            Assert.False(play.Find("Canvas/mainMunGrp/tutorialMergeGrp").activeSelf);
        }
    }
}

public class MergeRuleTests
{
    [Fact]
    public void PurchasesArePricedByLevelAndRefusedWithoutMoneyOrRoom()
    {
        using (var play = new Play())
        {
            // At heroLevel 11 a unit costs 150: 149 money is refused with nothing changed, while
            // 150 buys it, leaving 0 money and heroLevel 12.
            play.Data.heroLevel = 11;
            play.Data.gameMoney = 149;
            play.Do("call UIController clickUpdateBtn 0");
            Assert.Equal((11, 149), (play.Data.heroLevel, play.Data.gameMoney));
            play.Data.gameMoney = 150;
            play.Do("call UIController clickUpdateBtn 0");
            Assert.Equal((12, 0), (play.Data.heroLevel, play.Data.gameMoney));

            // Three directly added armies fill the three areas open at start, so even with 1000
            // money the purchase is refused for lack of room.
            for (int i = 0; i < 3; i++) play.Manager.addNewHero(MainMenuTests.Unit(0, 1));
            play.Data.gameMoney = 1000;
            play.Do("wait 0.1", "call UIController clickUpdateBtn 0");
            Assert.Equal((12, 1000), (play.Data.heroLevel, play.Data.gameMoney));

            // With 5 areas unlocked the next area costs 120: 119 is refused, and 120 opens area 6
            // and spends everything. With 15 unlocked, the button changes neither the count nor
            // the 1000 money.
            play.Data.unlockedAreaNum = 5;
            play.Data.gameMoney = 119;
            play.Do("call UIController clickUpdateBtn 1");
            Assert.Equal(5, play.Data.unlockedAreaNum);
            play.Data.gameMoney = 120;
            play.Do("call UIController clickUpdateBtn 1");
            Assert.Equal((6, 0), (play.Data.unlockedAreaNum, play.Data.gameMoney));
            play.Data.unlockedAreaNum = 15;
            play.Data.gameMoney = 1000;
            play.Do("call UIController clickUpdateBtn 1");
            Assert.Equal((15, 1000), (play.Data.unlockedAreaNum, play.Data.gameMoney));
        }
    }

    [Fact]
    public void TheDrawFollowsShowRateAndTheFirstUnitIsFixed()
    {
        using (var play = new Play())
        {
            // Three entries get showRate 0. At heroLevel 1 the draw still returns
            // heroArmyConfigs[0].armyAttribs[0] despite its zero rate. At heroLevel 2, twenty
            // draws all return heroArmyConfigs[2].armyAttribs[0], so zero-rate entries are not
            // drawn there.
            play.Manager.heroArmyConfigs[0].armyAttribs[0].showRate = 0;
            play.Manager.heroArmyConfigs[0].armyAttribs[1].showRate = 0;
            play.Manager.heroArmyConfigs[1].armyAttribs[0].showRate = 0;
            play.Data.heroLevel = 1;
            Assert.Same(play.Manager.heroArmyConfigs[0].armyAttribs[0], play.Manager.getNewHero());
            play.Data.heroLevel = 2;
            for (int i = 0; i < 20; i++) Assert.Same(play.Manager.heroArmyConfigs[2].armyAttribs[0], play.Manager.getNewHero());
        }
    }

    [Fact]
    public void AnArmyMovesToAnEmptyAreaAndIgnoresLockedOnes()
    {
        using (var play = new Play())
        {
            // A type-1 level-2 army lands in area 0 with two copies. Dragging it over area 5
            // (locked, since 3 are open) and releasing on area 2 moves the army there.
            // currHeroList keeps both copies active.
            play.Manager.addNewHero(MainMenuTests.Unit(1, 2));
            play.Do("wait 1");
            play.Mouse("down", 0);
            play.Mouse("move", 5);
            play.Mouse("move", 2);
            play.Mouse("up", 2);
            Assert.Equal(2, Assert.Single(play.Data.heroAreaList).areaID);
            Assert.Equal((0, 2), (play.UnitsIn(0), play.UnitsIn(2)));
            Assert.Equal(2, play.Manager.currHeroList.Count);
            Assert.All(play.Manager.currHeroList, hero => Assert.True(hero.gameObject.activeSelf));

            // Releasing on locked area 5 leaves the army and both copies in area 2.
            play.Mouse("down", 2);
            play.Mouse("move", 5);
            play.Mouse("up", 5);
            Assert.Equal(2, Assert.Single(play.Data.heroAreaList).areaID);
            Assert.Equal(2, play.UnitsIn(2));
        }
    }

    [Fact]
    public void MismatchedAndTopLevelArmiesDoNotMerge()
    {
        using (var play = new Play())
        {
            // Types 0 and 1, both level 1, fill areas 0 and 1. Hovering the held group over a
            // different kind lifts it to y 0.5 above the target, tints its body red through the
            // property block, and plays the level panel tween.
            play.Manager.addNewHero(MainMenuTests.Unit(0, 1));
            play.Manager.addNewHero(MainMenuTests.Unit(1, 1));
            play.Do("wait 1");
            play.Mouse("down", 0);
            play.Mouse("move", 1);
            Vector3 over = play.Area(1).Find("heroGrp").position;
            Assert.Equal(new Vector3(over.x, 0.5f, over.z), play.Area(0).Find("heroGrp").position);
            MeshRenderer body = play.Area(0).Find("heroGrp").GetComponentInChildren<idleHuntHeroController>()._renderer as MeshRenderer;
            Assert.Equal(Color.red, body.block.colors["_Color"]);
            Assert.True(play.Find("Canvas/mainMunGrp/heroLevelInforGrp/levelBg").GetComponent<DG.Tweening.DOTweenAnimation>().tween.IsPlaying());
            // Releasing on the mismatch keeps both armies, returns the group to local zero and
            // empties the color block.
            play.Mouse("up", 1);
            Assert.Equal(2, play.Data.heroAreaList.Count);
            Assert.Equal(Vector3.zero, play.Area(0).Find("heroGrp").localPosition);
            Assert.Empty(body.block.colors);

            // Raising unlockedAreaNum between the two adds puts the second level-5 type-2 army in
            // area 3 beside the first in area 2. Dropping one on the other keeps all four armies
            // and five copies in each area, so level-5 armies do not merge.
            play.Manager.addNewHero(MainMenuTests.Unit(2, 5));
            play.Data.unlockedAreaNum = 4;
            play.Manager.addNewHero(MainMenuTests.Unit(2, 5));
            play.Do("wait 1");
            play.Mouse("down", 3);
            play.Mouse("move", 2);
            play.Mouse("up", 2);
            Assert.Equal(4, play.Data.heroAreaList.Count);
            Assert.Equal((5, 5), (play.UnitsIn(2), play.UnitsIn(3)));
        }
    }
}
