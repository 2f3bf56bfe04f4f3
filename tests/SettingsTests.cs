/*
 * Drives the game through Play and checks the settings menu, saving and restoring progress, the
 * stored offline time, and the lines sent to the Android activity. Each test makes its own Play in
 * a using block. The save tests first quit or pause, then call Restart or read the save file, so
 * what they assert is what came back from the save. Output returns the text a command printed, and
 * the tests search it for lines that start with android:.
 */
using System.IO;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SettingsTests
{
    [Fact]
    public void TheTogglesShowTheNegatedFlagsAndEachClickSavesItsOption()
    {
        using (var play = new Play())
        {
            Toggle music = play.UI.musicOptionBtn.GetComponent<Toggle>(), sound = play.UI.soundOptionBtn.GetComponent<Toggle>();
            // Vibrate is set off before the menu opens, so the vibrate toggle is checked against a
            // known flag: it reads on while the flag is off.
            play.Data.isVibrateOn = false;
            play.Do("call UIController openSettingMenu");
            // The first music click below turns isMusicOn false, so the flag starts on here while
            // its toggle reads off.
            Assert.False(music.isOn || sound.isOn);
            Assert.True(play.UI.vibrateOptionBtn.GetComponent<Toggle>().isOn);
            Assert.False(play.Manager.isPhoneVibrate);

            Assert.Contains("android: chaping", play.Output("call Canvas/settingMenu/musicOption OnPointerClick"));
            Assert.False(play.Data.isMusicOn);
            play.Do("call Canvas/settingMenu/soundOption OnPointerClick");
            Assert.False(play.Data.isSoundOn);
            // Turning sound off pauses the whole AudioListener and hides the toggle's on-state
            // background.
            Assert.True(AudioListener.pause);
            Assert.False(play.Find("Canvas/settingMenu/soundOption/Background_on").activeSelf);
            play.Do("call Canvas/settingMenu/vibrateOption OnPointerClick");
            Assert.True(play.Data.isVibrateOn && play.Manager.isPhoneVibrate);

            // Switching music back on outside a fight still leaves the BGM stopped.
            play.Do("call Canvas/settingMenu/musicOption OnPointerClick");
            Assert.True(play.Data.isMusicOn);
            Assert.False(play.Manager.bgmController.isPlaying);
            // Music goes off again before StartFight, so no BGM plays in the fight until the next
            // click turns it on.
            play.Do("call Canvas/settingMenu/musicOption OnPointerClick");
            play.StartFight();
            Assert.False(play.Manager.bgmController.isPlaying);
            play.Do("call Canvas/settingMenu/musicOption OnPointerClick");
            Assert.True(play.Manager.bgmController.isPlaying);
        }
    }

    [Fact]
    public void TheGameComesBackAfterAQuitWithItsArmiesAndOptions()
    {
        using (var play = new Play())
        {
            // The 205 asserted after Restart is 95 below this, spent by the steps before the quit.
            play.Data.gameMoney = 300;
            play.BuyAndClaim();
            play.Manager.addNewHero(MainMenuTests.Unit(0, 1));
            play.Do("wait 1");
            // The drag from area 1 to area 0 happens before the save, so AssertInSlots below
            // checks its result after Restart.
            play.Mouse("down", 1);
            play.Mouse("move", 0);
            play.Mouse("up", 0);
            play.Manager.addNewHero(MainMenuTests.Unit(2, 3));
            play.Data.gameLevel = 2;
            // Both option clicks pass true and leave music and sound off after Restart, so true
            // here means switched off.
            play.Do("call UIController musicOptionClick true", "call UIController soundEffectOptionClick true", "quit");

            play.Restart();
            Assert.Equal((2, 205), (play.Data.gameLevel, play.Data.gameMoney));
            Assert.Equal(2, play.Data.heroAreaList.Count);
            play.AssertInSlots(0, 2);
            play.AssertInSlots(1, 3);
            Assert.Equal(0, play.UnitsIn(2));
            Assert.True(play.Manager.isTutorialFinished(0) && play.Manager.isTutorialFinished(1));
            Assert.False(play.Data.isMusicOn || play.Data.isSoundOn);
            Assert.True(AudioListener.pause);
            // After the restore, an upgrade and a new hero add a third area with areaID 2, so IDs
            // carry on after the two restored areas.
            play.Do("call UIController clickUpdateBtn 0", "call UIController getNewHero", "call UIController clickClaimHeroBtn");
            Assert.Equal(3, play.Data.heroAreaList.Count);
            Assert.Equal(2, play.Data.heroAreaList[2].areaID);
        }
    }

    [Fact]
    public void TheOfflineTimeIsWrittenOnceUntilOfflineGoldIsCollected()
    {
        using (var play = new Play())
        {
            // Reads the save file from ES3's folder to check that the offline time is on disk as
            // JSON, not only in memory.
            string file = Path.Combine(ES3Settings.folder, "idleheroBigHunterMergeTribeGameDataFile202011.es3");
            play.Do("pause");
            Assert.True(ES3.Load<bool>("LeaveGameFlag"));
            string first = play.Data.currGameOffTime;
            Assert.NotEqual("", first);
            Assert.Equal(first, (string)JsonNode.Parse(File.ReadAllText(file))["idleheroBigHunterMergeTribeGameData2020"]["gameData"]["currGameOffTime"]);
            // A second pause before offline gold is collected keeps the first timestamp.
            play.Do("wait 0.1", "pause");
            Assert.Equal(first, play.Data.currGameOffTime);
            // Once haveGotOfflineGoldNow is set, the next pause writes a new time, and the 0.1 s
            // wait gives the clock time to move.
            play.Manager.haveGotOfflineGoldNow = true;
            play.Do("wait 0.1", "pause");
            Assert.NotEqual(first, play.Data.currGameOffTime);
        }
    }

    [Fact]
    public void ASavedLevelPastTheLastWrapsToTheFirst()
    {
        using (var play = new Play())
        {
            play.Data.gameLevel = 4;
            play.Do("quit");
            play.Restart();
            Assert.Equal(1, play.Data.gameLevel);
            Assert.Equal(ENEMY_TYPE.WOLF, play.Manager.currMonsterLevelList[0].enemyType);
        }
    }

    [Fact]
    public void ThePhonesPagesAndTheMenusInterstitialReachTheActivity()
    {
        using (var play = new Play())
        {
            // Carriage returns are stripped so the two captured lines compare equal whatever line
            // ending the output uses.
            Assert.Equal("android: moreGame\nandroid: YinSi\n", play.Output("call Canvas moreGame", "call Canvas YinSi").Replace("\r", ""));
            Assert.Contains("android: chaping", play.Output("call UIController clickShopCloseMenu"));
        }
    }
}
