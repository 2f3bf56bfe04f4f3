/*
 * Checks the state a fresh game opens in: main menu at level 1, BGM stopped, only the first of the
 * two scenes active, and level 1's monster queue filled.
 */
using TMPro;
using Xunit;

public class StartTests
{
    [Fact]
    public void NewGameOpensOnTheMainMenuAtLevelOne()
    {
        using (var play = new Play())
        {
            Assert.True(play.UI.mainMunGrp.activeSelf);
            Assert.Equal("关卡 1", play.Find("Canvas/mainMunGrp/LvelNum").GetComponent<TextMeshProUGUI>().text);
            Assert.Equal(1, play.Data.gameLevel);
            // Music stays off on the main menu, and the settings tests show it starts once a fight
            // begins.
            Assert.False(play.Manager.bgmController.isPlaying);
            Assert.True(play.Manager.gameScenes[0].currScene.activeSelf && !play.Manager.gameScenes[1].currScene.activeSelf);
            // Level 1's two wolves are queued, then the end marker 25 past the last one.
            Assert.Equal(3, play.Manager.currMonsterLevelList.Count);
            Assert.Equal(ENEMY_TYPE.ENDPOINT, play.Manager.currMonsterLevelList[2].enemyType);
            Assert.Equal(60f, play.Manager.currMonsterLevelList[2].spawnZ);
        }
    }
}
