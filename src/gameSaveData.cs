using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The saved game, written and read whole through ES3.
/// </summary>
public class gameSaveData : MonoBehaviour
{
    /// <summary>
    /// One army on the merge board: the area it stands in, its level and its unit type.
    /// </summary>
    [System.Serializable]
    public class heroAreaAttribute
    {
        public int areaID;
        public int heroAreaLevel;
        public int heroType;
    }

    [System.Serializable]
    public class gameDataAttrib
    {
        public int gameLevel;
        public int heroLevel;
        public int unlockedAreaNum;
        public List<heroAreaAttribute> heroAreaList;
        public int gameMoney;
        public int gameDiamond;
        public int bloodLevel;
        public int spearNumLevel;
        public int runSpeedLevel;
        public int spearPowerLevel;
        public int heroAttackLevel;
        public int heroMoveLevel;
        public int heroAimRangeLevel;
        public int heroLifeLevel;
        public int dizzyLevel;
        public bool isMusicOn;
        public bool isSoundOn;
        public bool isVibrateOn;
        public string currGameOffTime;
    }

    public gameDataAttrib gameData;

    public void initGameSaveData()
    {
        gameData = new gameDataAttrib();
        gameData.gameLevel = 1;
        // 0 until the first unit is bought, which getNewHero and clickClaimHeroBtn read as level 1.
        gameData.heroLevel = 0;
        gameData.unlockedAreaNum = 3;
        gameData.heroAreaList = new List<heroAreaAttribute>();
        // Enough for the first unit.
        gameData.gameMoney = 100;
        gameData.gameDiamond = 0;
        // Upgrade levels count from 1, and a skill level of 0 hides its slot.
        gameData.bloodLevel = 1;
        gameData.spearNumLevel = 1;
        gameData.runSpeedLevel = 1;
        gameData.spearPowerLevel = 1;
        gameData.heroAttackLevel = 0;
        gameData.heroMoveLevel = 0;
        gameData.heroAimRangeLevel = 0;
        gameData.heroLifeLevel = 0;
        gameData.dizzyLevel = 0;
        gameData.isMusicOn = true;
        gameData.isSoundOn = true;
        gameData.isVibrateOn = true;
        // An empty time tells saveGame that the game has never been saved.
        gameData.currGameOffTime = "";
    }
}
