/*
 * Drives the game's on-screen interface from the shared idleHeroGameManager singleton. It shows
 * and hides the menu groups (main menu, fight HUD, shop, result, settings), reads and writes game
 * state such as money, fury, hero and skill levels and settings flags, and pushes that state into
 * texts, images and DOTween animations found by child path. The charge meter is a repeating Invoke
 * that startRaisePower starts and that stopRaisePower, or reaching the maximum, cancels. The
 * aim-arrow multiplier runs getPowerMultiNum, then startReloadPower, then finishReloadPower
 * through delayed Invokes, with isReloading covering the gap. After a win, getSkillResult stores
 * two weighted-random skill offers in skillChooseIndex for setSkillFlyEffect, and
 * getScoreMultiResult stores a coin reward in currUIResultMoney for uiAddMoneyEffect to pay out.
 */
using DarkTonic.CoreGameKit;
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;
using BehaviorDesigner.Runtime.Tactical;
using UnityEngine.EventSystems;
/// <summary>
/// Most widgets are reached with Transform.Find and fixed child paths. Renaming or moving a child
/// in the scene hierarchy therefore breaks the matching lookup at runtime, not at compile time.
/// </summary>
public class UIController : MonoBehaviour
{
    /// <summary>
    /// Its Image fillAmount is both the meter display and the idle marker: startRaisePower only
    /// begins charging while the fill is exactly 0, and stopRaisePower sets it back to 0.
    /// </summary>
    public GameObject powerIcon;
    public GameObject heroLifeTxt;
    public GameObject spearNumTxt;
    public GameObject levleNumTxt;
    public GameObject monsterBloodBar;
    public GameObject lowBloodEffect;
    public GameObject scratchEffect;
    public GameObject resultMenu;
    public GameObject furyBtn;
    public GameObject canvasGrp;
    public GameObject gamestateGrp;
    public GameObject fightStateGrp;
    public GameObject mainMunGrp;
    public GameObject shopMenuGrp;
    public GameObject skillGrp;
    public GameObject settingMenuObj;
    public GameObject aimIcon;
    public GameObject joystick;
    public GameObject newHeroCameraUI;
    public GameObject musicOptionBtn;
    public GameObject soundOptionBtn;
    public GameObject vibrateOptionBtn;
    /// <summary>
    /// Set true by startRaisePower and false by stopRaisePower. It stays true after the meter
    /// reaches its cap, because increaseShotPower only cancels the repeat.
    /// </summary>
    public bool isRaisingPower;
    /// <summary>
    /// Seconds between increaseShotPower ticks. startRaisePower also divides the full-power time by
    /// it to get the number of ticks.
    /// </summary>
    private float powerInterval=0.03f;
    /// <summary>
    /// Shot-speed step added on each tick, computed fresh in startRaisePower from the manager's
    /// current power values.
    /// </summary>
    private float powerAdd;
    /// <summary>
    /// Tint given to both skill offer buttons when the win panel opens.
    /// </summary>
    public Color normalUpdateColor;
    /// <summary>
    /// Tint setSkillFlyEffect gives the skill button that was not picked.
    /// </summary>
    public Color disableUpdateColor;
    /// <summary>
    /// Coin reward rolled by getScoreMultiResult and held until uiAddMoneyEffect passes it to the
    /// manager.
    /// </summary>
    public int currUIResultMoney;
    /// <summary>
    /// Attributes of the previewed hero, kept from getNewHero until clickClaimHeroBtn hands them to
    /// addNewHero.
    /// </summary>
    private idleHeroGameManager.heroArmyAttrib newHeroAttribUI;
    /// <summary>
    /// getSkillResult writes entries 0 and 1 here, so the array needs at least two slots. Each
    /// value indexes skillAttribs, and setSkillFlyEffect reads it back by button index.
    /// </summary>
    public int[] skillChooseIndex;
    /// <summary>
    /// Text placed in the loss panel by showBattleResultMenu(false). It must be set before that
    /// call to show the current reason.
    /// </summary>
    public string currFailReasongStr;
    /// <summary>
    /// Registers the three settings toggles and pauses background music, so music stays silent
    /// until showFightStartMenu applies the saved music flag.
    /// </summary>
    private void Start()
    {
        isRaisingPower = false;
        musicOptionBtn.GetComponent<Toggle>().onValueChanged.AddListener(musicOptionClick);
        soundOptionBtn.GetComponent<Toggle>().onValueChanged.AddListener(soundEffectOptionClick);
        vibrateOptionBtn.GetComponent<Toggle>().onValueChanged.AddListener(vibrateOptionClick);
        idleHeroGameManager.Instance.bgmController.Pause();
    }
    private void Update()
    {

    }
    public void showFightStartMenu()
    {
        mainMunGrp.SetActive(false);
        resultMenu.SetActive(false);
        gamestateGrp.SetActive(true);
        // Follows the saved music setting. Play is only called when the player is not already
        // playing, so a track already running is not restarted.
        if (idleHeroGameManager.Instance.gameStutasData.gameData.isMusicOn==true) 
        {
            if (idleHeroGameManager.Instance.bgmController.isPlaying == false)
            {
                idleHeroGameManager.Instance.bgmController.Play();
            }
        }
        else 
        {
            idleHeroGameManager.Instance.bgmController.Pause();
        }
        this.refreshGameStatusUI();
        // Passes a fixed command string to the Android bridge. The same call is repeated after
        // many of the handlers below.
        CallAndroidUtil.GetInstance.CallAndroid("chaping");
    }
    public void showAimIcon()
    {
    }
    /// <summary>
    /// Returns true if any touch that began this frame lies over a UI object of the current
    /// EventSystem. Touches in other phases, or over the scene only, give false.
    /// </summary>
    public bool getMobileTouched() 
    {
        for (int i = 0; i < Input.touchCount; i++)
        {
            var touch = Input.GetTouch(i);
            if (touch.phase == TouchPhase.Began && EventSystem.current.IsPointerOverGameObject(touch.fingerId))
            {
                return true;
            }
        }
        return false;
    }
    public void startRaisePower()
    {
        // Starts only from an empty meter. Once ticking has raised the fill, further calls are
        // ignored until stopRaisePower clears it.
        if (powerIcon.GetComponent<Image>().fillAmount == 0f) 
        {
            isRaisingPower = true;
            // The first tick comes one powerInterval after this call, so powerAdd is already set
            // on the next line by then.
            InvokeRepeating("increaseShotPower", powerInterval, powerInterval);
            // The step spreads the gap between base and maximum power over currFullPowrTime /
            // powerInterval ticks. For example, with max 10, base 4 and full time 0.6 s there are
            // 20 ticks, so the step is 6 / 20 = 0.3 and speed reaches 10 after about 0.6 s.
            powerAdd = (idleHeroGameManager.Instance.currMaxPower- idleHeroGameManager.Instance.basePower) / (idleHeroGameManager.Instance.currFullPowrTime / powerInterval);
            // Each charge starts from base power, not from the speed left by the previous shot.
            idleHeroGameManager.Instance.currHero.currShotSpeed = idleHeroGameManager.Instance.basePower;
        }
    }
    public void increaseShotPower() 
    {
        idleHeroGameManager.Instance.currHero.currShotSpeed += powerAdd;
        // Clamps the speed to the maximum and stops the repeat, so the meter holds full until
        // stopRaisePower.
        if (idleHeroGameManager.Instance.currHero.currShotSpeed > idleHeroGameManager.Instance.currMaxPower) 
        {
            idleHeroGameManager.Instance.currHero.currShotSpeed = idleHeroGameManager.Instance.currMaxPower;
            CancelInvoke("increaseShotPower");
        }
        // Fill is speed as a fraction of the maximum, so at the start it shows base/max, not zero.
        this.powerIcon.GetComponent<Image>().fillAmount = idleHeroGameManager.Instance.currHero.currShotSpeed/ idleHeroGameManager.Instance.currMaxPower;
        // Three colour bands over the maximum: up to 1/3 is red, up to 2/3 is yellow, above that
        // is green. With max 9, speeds 0–3 are red, above 3 up to 6 are yellow, and above 6 are
        // green.
        if (idleHeroGameManager.Instance.currHero.currShotSpeed <= idleHeroGameManager.Instance.currMaxPower/3f) 
        {
            this.powerIcon.GetComponent<Image>().color = Color.red;
        }
        else if (idleHeroGameManager.Instance.currHero.currShotSpeed <= idleHeroGameManager.Instance.currMaxPower*2/ 3f&& idleHeroGameManager.Instance.currHero.currShotSpeed > idleHeroGameManager.Instance.currMaxPower *1/ 3f) 
        {
            this.powerIcon.GetComponent<Image>().color = Color.yellow;
        }
        else if (idleHeroGameManager.Instance.currHero.currShotSpeed > idleHeroGameManager.Instance.currMaxPower * 2 / 3f && idleHeroGameManager.Instance.currHero.currShotSpeed <= idleHeroGameManager.Instance.currMaxPower)
        {
            this.powerIcon.GetComponent<Image>().color = Color.green;
        }
    }
    /// <summary>
    /// Cancels charging and empties the meter so the next startRaisePower passes its gate.
    /// currShotSpeed keeps whatever value it had reached.
    /// </summary>
    public void stopRaisePower() 
    {
        CancelInvoke("increaseShotPower");
        this.powerIcon.GetComponent<Image>().fillAmount =0f ;
        isRaisingPower = false;
    }
    /// <summary>
    /// Music is paused whenever the main menu opens, whatever the saved music flag says.
    /// </summary>
    public void showMainMenu() 
    {
        resultMenu.SetActive(false);
        mainMunGrp.SetActive(true);
        idleHeroGameManager.Instance.bgmController.Pause();
        this.refreshGameStatusUI();
        CallAndroidUtil.GetInstance.CallAndroid("chaping");

    }
    public void refreshFuryUI() 
    {
        // Bar fill is current fury over the fury maximum.
        this.furyBtn.transform.Find("furyBar").GetComponent<Image>().fillAmount = idleHeroGameManager.Instance.currentFuryValue / idleHeroGameManager.Instance.baseFuryMaxValue;
        // While fury is active, it is ended here once the value drains to 0 or below, so this
        // refresh must keep running during fury for it to stop.
        if (idleHeroGameManager.Instance.isFuryStart)
        {
            if (idleHeroGameManager.Instance.currentFuryValue <= 0)
            {
                //停止狂暴
                idleHeroGameManager.Instance.isFuryStart = false;
                this.furyBtn.transform.Find("furyEffect").gameObject.SetActive(false);
                idleHeroGameManager.Instance.allHuntsFuryStop();
            }
        }
        else
        {
            // When the bar is full and fury is not running, this starts the bar tween and shows
            // the hand hint. The furyEffect check keeps that from happening while the effect
            // object is still showing.
            if (idleHeroGameManager.Instance.currentFuryValue >= idleHeroGameManager.Instance.baseFuryMaxValue)
            {
                if (this.furyBtn.transform.Find("furyEffect").gameObject.activeSelf == false)
                {
                    this.furyBtn.transform.Find("furyBar").GetComponent<DOTweenAnimation>().DOPlay();
                    this.furyBtn.transform.Find("hand").gameObject.SetActive(true);

                }

            }
        }


        // Coin and diamond counters are tinted red while fury runs and white otherwise.
        if (idleHeroGameManager.Instance.isFuryStart)
        {
            this.gamestateGrp.transform.Find("coinTxtGrp/moneyNum").gameObject.GetComponent<TextMeshProUGUI>().color = Color.red;
            this.gamestateGrp.transform.Find("diamondTxtGrp/diamondNum").gameObject.GetComponent<TextMeshProUGUI>().color = Color.red;
        }
        else
        {
            this.gamestateGrp.transform.Find("coinTxtGrp/moneyNum").gameObject.GetComponent<TextMeshProUGUI>().color = Color.white;
            this.gamestateGrp.transform.Find("diamondTxtGrp/diamondNum").gameObject.GetComponent<TextMeshProUGUI>().color = Color.white;

        }

    }
    public void clickFuryBtn() 
    {
        // Fury starts only from a full bar and only if it is not already running. The tap still
        // reaches the Android call either way.
        if (idleHeroGameManager.Instance.currentFuryValue >= idleHeroGameManager.Instance.baseFuryMaxValue) 
        {
            if (idleHeroGameManager.Instance.isFuryStart == false) 
            {
                this.furyBtn.transform.Find("hand").gameObject.SetActive(false);
                idleHeroGameManager.Instance.isFuryStart = true;
                idleHeroGameManager.Instance.allHuntsFuryStart();
                this.furyBtn.transform.Find("furyEffect").gameObject.SetActive(true);
                // Pausing the bar tween stops the full-bar animation begun in refreshFuryUI while
                // fury is active.
                this.furyBtn.transform.Find("furyBar").GetComponent<DOTweenAnimation>().DOPause();
            }
        }
        CallAndroidUtil.GetInstance.CallAndroid("chaping");
    }
    public void showMoneyEffect(bool isDiamond) 
    {
        // Restarts the chosen counter's tween from its beginning, so a new gain replays the effect
        // even mid-animation.
        if (isDiamond)
        {
            this.gamestateGrp.transform.Find("diamondTxtGrp/diamondNum").gameObject.GetComponent<DOTweenAnimation>().DORestart();

        }
        else
        {
            this.gamestateGrp.transform.Find("coinTxtGrp/moneyNum").gameObject.GetComponent<DOTweenAnimation>().DORestart();
        }

    }
    public void closeHeroLevelInfor() 
    {
        this.mainMunGrp.transform.Find("heroLevelInforGrp").gameObject.SetActive(false);
    }
    public void heroLevelInforShockEffect(bool isStop) 
    {
        // Restart then pause snaps the tween back to its first frame and holds it there, which
        // leaves the panel in its starting pose.
        if (isStop)
        {
            this.mainMunGrp.transform.Find("heroLevelInforGrp/levelBg").gameObject.GetComponent<DOTweenAnimation>().DORestart();
            this.mainMunGrp.transform.Find("heroLevelInforGrp/levelBg").gameObject.GetComponent<DOTweenAnimation>().DOPause();
        }
        else
        {
            // Only restarts when idle, so calling this every frame does not keep resetting the
            // animation.
            if (this.mainMunGrp.transform.Find("heroLevelInforGrp/levelBg").gameObject.GetComponent<DOTweenAnimation>().tween.IsPlaying() == false) 
            {
                this.mainMunGrp.transform.Find("heroLevelInforGrp/levelBg").gameObject.GetComponent<DOTweenAnimation>().DORestart();
            }
        }

    }
    public void showHeroLevelInfor(int heroLevel,Transform heroGrp) 
    {
        this.mainMunGrp.transform.Find("heroLevelInforGrp").gameObject.SetActive(true);
        // Places the panel at the hero's screen point, raised 120 canvas units. Multiplying by the
        // canvas scaleFactor turns units into pixels, so with a scale of 2 the offset is 240
        // pixels.
        Vector3 heroLevelInforPos= Camera.main.WorldToScreenPoint(heroGrp.position);
        this.mainMunGrp.transform.Find("heroLevelInforGrp").position=new Vector3(heroLevelInforPos.x, heroLevelInforPos.y+120* canvasGrp.GetComponent<Canvas>().scaleFactor, heroLevelInforPos.z);
        // There are five star slots, and the first heroLevel of them are lit. Level 3 lights star0
        // to star2 and hides star3 and star4; a level of 5 or more lights all five, and 0 or less
        // lights none.
        for (int i = 0; i < 5; i++) 
        {
            if (i < heroLevel)
            {
                this.mainMunGrp.transform.Find("heroLevelInforGrp/levelBg/star"+i+"/star").gameObject.SetActive(true);
            }
            else 
            {
                this.mainMunGrp.transform.Find("heroLevelInforGrp/levelBg/star" + i + "/star").gameObject.SetActive(false);
            }

        }
    }
    public void getNewHero()
    {
        this.canvasGrp.transform.Find("newArmyMenu/panel_bg/heroInforGrp").gameObject.SetActive(true);
        this.canvasGrp.transform.Find("newArmyMenu/panel_bg/questionMark1").gameObject.SetActive(false);
        this.canvasGrp.transform.Find("newArmyMenu/claimButton").gameObject.SetActive(true);
        newHeroCameraUI.SetActive(true);
        newHeroAttribUI=    idleHeroGameManager.Instance.getNewHero();
        // Only types 0, 1 and 2 set a name. Any other type leaves the text from the previous
        // preview.
        if (newHeroAttribUI.heroType == 0)
        {
            this.canvasGrp.transform.Find("newArmyMenu/panel_bg/heroInforGrp/heroName").gameObject.GetComponent<Text>().text = "Spearman"; 
        }
        else if (newHeroAttribUI.heroType == 1)
        {
            this.canvasGrp.transform.Find("newArmyMenu/panel_bg/heroInforGrp/heroName").gameObject.GetComponent<Text>().text = "Archer";
        }
        else if (newHeroAttribUI.heroType == 2)
        {
            this.canvasGrp.transform.Find("newArmyMenu/panel_bg/heroInforGrp/heroName").gameObject.GetComponent<Text>().text = "Crossbowman";
        }
        this.canvasGrp.transform.Find("newArmyMenu/panel_bg/heroInforGrp/LvlNum").gameObject.GetComponent<Text>().text = "关卡" + newHeroAttribUI.level;
        this.canvasGrp.transform.Find("newArmyMenu/panel_bg/heroInforGrp/heroNum").gameObject.GetComponent<Text>().text ="x" +newHeroAttribUI.level;

        // Spawns the preview model from PoolBoss under the preview camera's group. The prefab
        // index is level - 1, so level must be at least 1 and within that type's prefab array.
        Transform heroObj = PoolBoss.Spawn(idleHeroGameManager.Instance.heroPrefabs[newHeroAttribUI.heroType].heroPrefab[newHeroAttribUI.level - 1].transform, Vector3.zero,
           idleHeroGameManager.Instance.heroPrefabs[newHeroAttribUI.heroType].heroPrefab[newHeroAttribUI.level - 1].transform.rotation, newHeroCameraUI.transform.Find("newHeroArmyGrp"));
        heroObj.localPosition = Vector3.zero;
        // Zeroes both the local position and the controller's stored original position, so the
        // model stays centred in the preview.
        heroObj.gameObject.GetComponent<idleHuntHeroController>().oriLocalPostion = Vector3.zero;
        // Copies the prefab's local scale onto the spawned instance.
        heroObj.localScale = idleHeroGameManager.Instance.heroPrefabs[newHeroAttribUI.heroType].heroPrefab[newHeroAttribUI.level - 1].transform.localScale;
    }
    public void clickClaimHeroBtn()
    {
        this.canvasGrp.transform.Find("newArmyMenu/panel_bg/heroInforGrp").gameObject.SetActive(false);
        this.canvasGrp.transform.Find("newArmyMenu/panel_bg/questionMark1").gameObject.SetActive(true);
        // Returns the preview model to the pool if one is present, before the preview camera is
        // switched off.
        idleHuntHeroController idleObjcontroller = newHeroCameraUI.transform.Find("newHeroArmyGrp").gameObject.GetComponentInChildren<idleHuntHeroController>();
        if (idleObjcontroller != null) 
        {
            PoolBoss.Despawn(idleObjcontroller.transform);
        }
        newHeroCameraUI.SetActive(false);
        // Hands over the attributes stored by getNewHero. Claiming without a preceding getNewHero
        // would pass whatever attributes are still held.
        idleHeroGameManager.Instance.addNewHero(newHeroAttribUI);
        this.canvasGrp.transform.Find("newArmyMenu/claimButton").gameObject.SetActive(false);
        this.canvasGrp.transform.Find("newArmyMenu").gameObject.SetActive(false);
        // Shows the merge tutorial only at hero level 1 while tutorial 0 is unfinished.
        if (idleHeroGameManager.Instance.gameStutasData.gameData.heroLevel == 1&&idleHeroGameManager.Instance.isTutorialFinished(0)==false) 
        {
            this.mainMunGrp.transform.Find("tutorialMergeGrp").gameObject.SetActive(true);
        }
        CallAndroidUtil.GetInstance.CallAndroid("chaping");

    }
    public void showGetArmyMenu() 
    {
        this.canvasGrp.transform.Find("newArmyMenu").gameObject.SetActive(true);
    }
    public void getPowerMultiNum() 
    {
        // Hides the hint text on the first press.
        if (gamestateGrp.transform.Find("powerGrp/Des").gameObject.activeSelf) 
        {
            gamestateGrp.transform.Find("powerGrp/Des").gameObject.SetActive(false);
        }
        gamestateGrp.transform.Find("powerGrp/arrow").gameObject.GetComponent<DOTweenAnimation>().DOPause();


        // Reload begins 0.2 s later, but isReloading is set at once, so the flag covers that delay
        // as well.
        Invoke("startReloadPower",0.2f);
        idleHeroGameManager.Instance.isReloading = true;
        Vector2 currArrawPos = gamestateGrp.transform.Find("powerGrp/arrow").gameObject.GetComponent<RectTransform>().anchoredPosition;
        float widthPerfect = gamestateGrp.transform.Find("powerGrp/red").gameObject.GetComponent<RectTransform>().rect.width;
        float widthGood = gamestateGrp.transform.Find("powerGrp/orange1").gameObject.GetComponent<RectTransform>().rect.width;
        // Zones are centred on arrow x = 0: a perfect band widthPerfect wide, with good bands
        // widthGood wide on each side. With widthPerfect 40 and widthGood 30, |x| < 20 picks
        // PowerMultiNum[0], 20 ≤ |x| < 50 picks [1], and anything farther picks [2].
        if (currArrawPos.x < widthPerfect / 2 && currArrawPos.x > -widthPerfect / 2)
        {
            idleHeroGameManager.Instance.currPowerMultiNum = idleHeroGameManager.Instance.PowerMultiNum[0];
            // Each outcome shows its own info object. finishReloadPower does not hide these
            // objects.
            gamestateGrp.transform.Find("powerGrp/PerfectInfor").gameObject.SetActive(true);
        }
        else if ((currArrawPos.x < widthPerfect / 2 + widthGood && currArrawPos.x >= widthPerfect / 2) || (currArrawPos.x > -(widthPerfect / 2 + widthGood) && currArrawPos.x <= -widthPerfect / 2))
        {
            idleHeroGameManager.Instance.currPowerMultiNum = idleHeroGameManager.Instance.PowerMultiNum[1];
            gamestateGrp.transform.Find("powerGrp/GoodInfor").gameObject.SetActive(true);
        }
        else 
        {
            idleHeroGameManager.Instance.currPowerMultiNum = idleHeroGameManager.Instance.PowerMultiNum[2];
            gamestateGrp.transform.Find("powerGrp/MissInfor").gameObject.SetActive(true);
        }
    }
    public void startReloadPower() 
    {
        gamestateGrp.transform.Find("powerGrp/powerIntervalMask").gameObject.SetActive(true);
        // The whole reload lasts 0.2 s plus reloadInterval from the arrow press.
        Invoke("finishReloadPower", idleHeroGameManager.Instance.reloadInterval);
    }
    /// <summary>
    /// Ends the reload: clears isReloading and isStartShot, restarts the arrow sweep from its
    /// start, and removes the mask.
    /// </summary>
    public void finishReloadPower()
    {
        idleHeroGameManager.Instance.isReloading = false;
        gamestateGrp.transform.Find("powerGrp/arrow").gameObject.GetComponent<DOTweenAnimation>().DORestart();
        gamestateGrp.transform.Find("powerGrp/powerIntervalMask").gameObject.SetActive(false);
        idleHeroGameManager.Instance.isStartShot = false;
    }
    public void refreshGameStatusUI() 
    {
        // Fury's bar refreshes, and ends fury once drained, every time. Each other part refreshes
        // only while its group is active, so calling this from anywhere is cheap and has no effect
        // on hidden groups.
        this.refreshFuryUI();

        if (skillGrp.activeSelf)
        {
            if (idleHeroGameManager.Instance.gameStutasData.gameData.heroAttackLevel > 0)
            {
                skillGrp.transform.Find("skill0").gameObject.SetActive(true);
                skillGrp.transform.Find("skill0/levelNum").gameObject.GetComponent<TextMeshProUGUI>().text = "等级. " + idleHeroGameManager.Instance.gameStutasData.gameData.heroAttackLevel.ToString();
            }
            else
            {
                skillGrp.transform.Find("skill0").gameObject.SetActive(false);
            }


            if (idleHeroGameManager.Instance.gameStutasData.gameData.heroMoveLevel > 0)
            {
                skillGrp.transform.Find("skill1").gameObject.SetActive(true);
                skillGrp.transform.Find("skill1/levelNum").gameObject.GetComponent<TextMeshProUGUI>().text = "等级. " + idleHeroGameManager.Instance.gameStutasData.gameData.heroMoveLevel.ToString();
            }
            else
            {
                skillGrp.transform.Find("skill1").gameObject.SetActive(false);
            }

            if (idleHeroGameManager.Instance.gameStutasData.gameData.heroAimRangeLevel > 0)
            {
                skillGrp.transform.Find("skill2").gameObject.SetActive(true);
                skillGrp.transform.Find("skill2/levelNum").gameObject.GetComponent<TextMeshProUGUI>().text = "等级. " + idleHeroGameManager.Instance.gameStutasData.gameData.heroAimRangeLevel.ToString();
            }
            else
            {
                skillGrp.transform.Find("skill2").gameObject.SetActive(false);
            }

            if (idleHeroGameManager.Instance.gameStutasData.gameData.heroLifeLevel > 0)
            {
                skillGrp.transform.Find("skill3").gameObject.SetActive(true);
                skillGrp.transform.Find("skill3/levelNum").gameObject.GetComponent<TextMeshProUGUI>().text = "等级. " + idleHeroGameManager.Instance.gameStutasData.gameData.heroLifeLevel.ToString();
            }
            else
            {

                skillGrp.transform.Find("skill3").gameObject.SetActive(false);
            }
        }
        if (gamestateGrp.activeSelf)
        {
            // Progress is killed over total animals for the level; 12 of 40 gives 0.3.
            gamestateGrp.transform.Find("progressGrp/progrssBg").gameObject.GetComponent<EnergyBar>().ValueF = idleHeroGameManager.Instance.killedLevelAnimals / idleHeroGameManager.Instance.totalLevelAnimals;
            gamestateGrp.transform.Find("progressGrp/killedNum").gameObject.GetComponent<TextMeshProUGUI>().text = idleHeroGameManager.Instance.killedLevelAnimals.ToString();

        }
        if (mainMunGrp.activeSelf)
        {
            mainMunGrp.transform.Find("LvelNum").gameObject.GetComponent<TextMeshProUGUI>().text = "关卡 " + idleHeroGameManager.Instance.gameStutasData.gameData.gameLevel.ToString();
        }

    }
    public void refreshResultMenu() 
    {
    }
    public void clickAdsBonusBtn() 
    {
    }
    //更新UI的回调函数
    public void clickUpdateBtn(int index) 
    {
        // The cost comes from the manager for this index. Money is only deducted after both the
        // funds check and the room check pass; if either fails, nothing changes except the Android
        // call at the end.
        int updateMoney = idleHeroGameManager.Instance.currLevelUpMoney(index);


        if (index == 0)
        {
            if (idleHeroGameManager.Instance.gameStutasData.gameData.gameMoney >= updateMoney)
            {
                // Index 0 buys a hero only when a free area exists. Money is taken before
                // buyMoreHeros and the main menu is closed afterwards.
                if (idleHeroGameManager.Instance.isHasEmptyArea() == true)
                {
                    idleHeroGameManager.Instance.gameStutasData.gameData.gameMoney -= updateMoney;
                    idleHeroGameManager.Instance.buyMoreHeros();
                    refreshGameStatusUI();
                    this.mainMunGrp.SetActive(false);

                    // The first successful hero purchase marks tutorial 1 finished and hides its
                    // prompt.
                    if (idleHeroGameManager.Instance.isTutorialFinished(1) == false) 
                    {
                        this.mainMunGrp.transform.Find("tutorialUpdateGrp").gameObject.SetActive(false);
                        idleHeroGameManager.Instance.tutorialSetFinished(1);
                    }
                }
            }
        }
        else if (index == 1)
        {
            if (idleHeroGameManager.Instance.gameStutasData.gameData.gameMoney >= updateMoney)
            {
                // Index 1 buys an area only while the unlocked count is below maxMergeAreaNum.
                if (idleHeroGameManager.Instance.gameStutasData.gameData.unlockedAreaNum < idleHeroGameManager.Instance.maxMergeAreaNum)
                {
                    idleHeroGameManager.Instance.gameStutasData.gameData.gameMoney -= updateMoney;

                    idleHeroGameManager.Instance.buyMoreArea();
                    refreshGameStatusUI();

                }
            }

        }
        CallAndroidUtil.GetInstance.CallAndroid("chaping");
    }
    //怪物快死亡UI提示
    public void showScrach()
    {
        // Acts only while the scratch is hidden, so repeated calls keep the first random rotation
        // until the object is turned off. It also turns on the low-blood overlay, which resetUI
        // clears.
        if (scratchEffect.activeSelf == false) 
        {
            float rotZ = UnityEngine.Random.Range(0f, 360);
            scratchEffect.SetActive(true);
            scratchEffect.transform.localEulerAngles = new Vector3(0, 0, rotZ);
            idleHeroGameManager.Instance.uiController.lowBloodEffect.SetActive(true);
        }
    }
    //点击商店菜单的关闭UI回调函数
    public void clickShopCloseMenu()
    {
        // Brings the status HUD back only when the fight group is not showing.
        if (fightStateGrp.activeSelf==false) 
        {
            gamestateGrp.SetActive(true);
        }
        shopMenuGrp.SetActive(false);
        CallAndroidUtil.GetInstance.CallAndroid("chaping");
    }
    //显示胜利或者失败的UI
    public void showBattleResultMenu(bool isSucceed) 
    {
        // Hides both outcome panels before showing one, so a panel left from the previous result
        // does not stay visible.
        resultMenu.SetActive(true);
        gamestateGrp.SetActive(false);
        resultMenu.transform.Find("looseGrp").gameObject.SetActive(false);
        resultMenu.transform.Find("winGrp").gameObject.SetActive(false);
        idleHeroGameManager.Instance.bgmController.Pause();
        if (isSucceed)
        {
            resultMenu.transform.Find("winGrp").gameObject.SetActive(true);
            // Re-enables both skill offers in the normal tint and locks the continue button.
            // getSkillResult then fills the offers.
            resultMenu.transform.Find("winGrp/chooseSkillBg/skill0").GetComponent<Button>().interactable = true;
            resultMenu.transform.Find("winGrp/chooseSkillBg/skill1").GetComponent<Button>().interactable = true;
            resultMenu.transform.Find("winGrp/chooseSkillBg/skill1").GetComponent<Image>().color = this.normalUpdateColor;
            resultMenu.transform.Find("winGrp/chooseSkillBg/skill0").GetComponent<Image>().color = this.normalUpdateColor;
            resultMenu.transform.Find("winGrp/continueButton").GetComponent<Button>().interactable = false;
            getSkillResult();

        }
        else
        {
            resultMenu.transform.Find("looseGrp").gameObject.SetActive(true);
            resultMenu.transform.Find("looseGrp/failResultGrp/Text").gameObject.GetComponent<Text>().text = this.currFailReasongStr;
        }
    }
    public void setSkillFlyEffect(int index) 
    {
        // index is 0 or 1 and must have been filled by getSkillResult. The other button gets the
        // disabled tint.
        resultMenu.transform.Find("winGrp/chooseSkillBg/skill" + index + "/iconFly").gameObject.SetActive(true);
        resultMenu.transform.Find("winGrp/chooseSkillBg/skill" + index + "/iconFly").gameObject.GetComponent<Image>().sprite = idleHeroGameManager.Instance.skillAttribs[skillChooseIndex[index]].skillIcon;
        resultMenu.transform.Find("winGrp/chooseSkillBg/skill" + index + "/iconFly").gameObject.GetComponent<Image>().color = idleHeroGameManager.Instance.skillAttribs[skillChooseIndex[index]].skillColor;
        if (index == 0)
        {
            resultMenu.transform.Find("winGrp/chooseSkillBg/skill1").GetComponent<Image>().color = this.disableUpdateColor;
        }
        else
        {
            resultMenu.transform.Find("winGrp/chooseSkillBg/skill0").GetComponent<Image>().color = this.disableUpdateColor;
        }
    }
    public void getSkillResult()
    {
        // This local list shares the field's name. Plain skillChooseIndex means the list here, and
        // this.skillChooseIndex means the field.
        List<int> skillChooseIndex=new List<int>();
        List<idleHeroGameManager.skillAttrib> currShowSkillAttribs = new List<idleHeroGameManager.skillAttrib>();
        float currShowRateSum = 0;
        int currMinusIndex = 0;
        // Only skillAttribs entries 0 to 3 can enter the pool, and each only while its level
        // (attack, move, aim range, life) is below maxHeroSkillLevel.
        for (int i = 0; i < idleHeroGameManager.Instance.skillAttribs.Length; i++)
        {
            if (i == 0)
            {
                if (idleHeroGameManager.Instance.gameStutasData.gameData.heroAttackLevel < idleHeroGameManager.Instance.maxHeroSkillLevel)
                {                         
                    currShowSkillAttribs.Add(idleHeroGameManager.Instance.skillAttribs[i]);
                }

            }
            else if (i == 1)
            {
                if (idleHeroGameManager.Instance.gameStutasData.gameData.heroMoveLevel < idleHeroGameManager.Instance.maxHeroSkillLevel)
                {
                    currShowSkillAttribs.Add(idleHeroGameManager.Instance.skillAttribs[i]);
                }
            }
            else if (i == 2)
            {
                if (idleHeroGameManager.Instance.gameStutasData.gameData.heroAimRangeLevel < idleHeroGameManager.Instance.maxHeroSkillLevel)
                {
                    currShowSkillAttribs.Add(idleHeroGameManager.Instance.skillAttribs[i]);
                }

            }
            else if (i == 3)
            {
                if (idleHeroGameManager.Instance.gameStutasData.gameData.heroLifeLevel < idleHeroGameManager.Instance.maxHeroSkillLevel)
                {
                    currShowSkillAttribs.Add(idleHeroGameManager.Instance.skillAttribs[i]);
                }

            }

        }
        // Two rounds of weighted picking. The chosen entry is removed after each round, so the two
        // offers differ.
        for (int i = 0; i < 2; i++)
        {
            currShowRateSum = 0f;
            for (int j = 0; j < currShowSkillAttribs.Count; j++)
            {
                currShowRateSum = currShowRateSum + currShowSkillAttribs[j].showRate;

            }
            // Each entry draws a fresh number below the remaining weight and wins if it falls
            // under its own weight; otherwise its weight is removed from the sum. With weights 5,
            // 3 and 2, the first wins with chance 5/10, the second 5/10 × 3/5 = 0.3, and the third
            // 0.2, the same as picking in proportion to weight.
            for (int j = 0; j < currShowSkillAttribs.Count; j++)
            {
                if (UnityEngine.Random.Range(0f, currShowRateSum) < currShowSkillAttribs[j].showRate)
                {
                    currMinusIndex = j;
                    skillChooseIndex.Add(currShowSkillAttribs[j].skillIndex);
                    break;
                }
                else
                {
                    currShowRateSum -= currShowSkillAttribs[j].showRate;
                }
            }
            // When the pool has run dry, nothing is removed. With fewer than two eligible skills,
            // fewer offers are written.
            if(currShowSkillAttribs.Count> currMinusIndex)
                currShowSkillAttribs.RemoveAt(currMinusIndex);
        }
        // Copies the picks into the field and fills icon, tint and name for each offer button.
        for (int i = 0; i < skillChooseIndex.Count; i++)
        {
            this.skillChooseIndex[i] = skillChooseIndex[i];
            this.resultMenu.transform.Find("winGrp/chooseSkillBg/skill" + i + "/icon").gameObject.GetComponent<Image>().sprite= idleHeroGameManager.Instance.skillAttribs[this.skillChooseIndex[i]].skillIcon;
            this.resultMenu.transform.Find("winGrp/chooseSkillBg/skill" + i + "/icon").gameObject.GetComponent<Image>().color = idleHeroGameManager.Instance.skillAttribs[this.skillChooseIndex[i]].skillColor;
            this.resultMenu.transform.Find("winGrp/chooseSkillBg/skill" + i + "/name").gameObject.GetComponent<Text>().text = idleHeroGameManager.Instance.skillAttribs[this.skillChooseIndex[i]].skillName;
            // The level shown is the skill's current level plus one, which is the level it reaches
            // if chosen.
            if (this.skillChooseIndex[i] == 0)
            {
                this.resultMenu.transform.Find("winGrp/chooseSkillBg/skill" + i + "/level").gameObject.GetComponent<Text>().text = (idleHeroGameManager.Instance.gameStutasData.gameData.heroAttackLevel + 1).ToString();

            }
            else if (this.skillChooseIndex[i] == 1)
            {
                this.resultMenu.transform.Find("winGrp/chooseSkillBg/skill" + i + "/level").gameObject.GetComponent<Text>().text = (idleHeroGameManager.Instance.gameStutasData.gameData.heroMoveLevel + 1).ToString();

            }
            else if (this.skillChooseIndex[i] == 2)
            {
                this.resultMenu.transform.Find("winGrp/chooseSkillBg/skill" + i + "/level").gameObject.GetComponent<Text>().text = (idleHeroGameManager.Instance.gameStutasData.gameData.heroAimRangeLevel + 1).ToString();

            }
            else if (this.skillChooseIndex[i] == 3)
            {
                this.resultMenu.transform.Find("winGrp/chooseSkillBg/skill" + i + "/level").gameObject.GetComponent<Text>().text = (idleHeroGameManager.Instance.gameStutasData.gameData.heroLifeLevel + 1).ToString();

            }

        }
    }
    public void getScoreMultiResult() 
    {
        // Restarting then pausing the three reel tweens stops the spin at their start frames
        // before the reels are placed by hand below.
        resultMenu.transform.Find("winGrp/scoreSlotGrp/slotBg/score1").gameObject.GetComponent<DOTweenAnimation>().DORestart();
        resultMenu.transform.Find("winGrp/scoreSlotGrp/slotBg/score2").gameObject.GetComponent<DOTweenAnimation>().DORestart();
        resultMenu.transform.Find("winGrp/scoreSlotGrp/slotBg/score3").gameObject.GetComponent<DOTweenAnimation>().DORestart();

        resultMenu.transform.Find("winGrp/scoreSlotGrp/slotBg/score1").gameObject.GetComponent<DOTweenAnimation>().DOPause();
        resultMenu.transform.Find("winGrp/scoreSlotGrp/slotBg/score2").gameObject.GetComponent<DOTweenAnimation>().DOPause();
        resultMenu.transform.Find("winGrp/scoreSlotGrp/slotBg/score3").gameObject.GetComponent<DOTweenAnimation>().DOPause();
        float rate = UnityEngine.Random.Range(0, 1f);
        // Base coins grow by 20 per level past the first. With baseCoinNum 50 at level 4, that is
        // 50 + 3 × 20 = 110.
        int baseNum=idleHeroGameManager.Instance.baseCoinNum+ (idleHeroGameManager.Instance.gameStutasData.gameData.gameLevel - 1)* 20;
        // Thresholds are tested from [2] to [1]. With [2] = 0.1 and [1] = 0.3, rolls below 0.1
        // triple the coins, rolls from 0.1 to 0.3 double them, and the remaining 70% give the base
        // amount.
        if (rate<idleHeroGameManager.Instance.coinBonusRate[2]) 
        {
            // The winning reel sits at y = 0, and the other two are placed 102.5 above and below
            // it.
            this.resultMenu.transform.Find("winGrp/scoreSlotGrp/slotBg/score3").localPosition=new Vector3(0,0,0);
            this.resultMenu.transform.Find("winGrp/scoreSlotGrp/slotBg/score2").localPosition = new Vector3(0, 102.5f, 0);
            this.resultMenu.transform.Find("winGrp/scoreSlotGrp/slotBg/score1").localPosition = new Vector3(0, -102.5f, 0);
            currUIResultMoney =3* baseNum;
        }
        else if (rate< idleHeroGameManager.Instance.coinBonusRate[1])
        {
            this.resultMenu.transform.Find("winGrp/scoreSlotGrp/slotBg/score2").localPosition = new Vector3(0, 0, 0);
            this.resultMenu.transform.Find("winGrp/scoreSlotGrp/slotBg/score1").localPosition = new Vector3(0, 102.5f, 0);
            this.resultMenu.transform.Find("winGrp/scoreSlotGrp/slotBg/score3").localPosition = new Vector3(0, -102.5f, 0);
            currUIResultMoney = 2*baseNum;
        }
        else 
        {
            this.resultMenu.transform.Find("winGrp/scoreSlotGrp/slotBg/score1").localPosition = new Vector3(0, 0, 0);
            this.resultMenu.transform.Find("winGrp/scoreSlotGrp/slotBg/score2").localPosition = new Vector3(0, 102.5f, 0);
            this.resultMenu.transform.Find("winGrp/scoreSlotGrp/slotBg/score3").localPosition = new Vector3(0, -102.5f, 0);
            currUIResultMoney = baseNum;
        }
        // The continue button is activated only once a reward is rolled.
        this.resultMenu.transform.Find("winGrp/continueButton").gameObject.SetActive(true);
        this.resultMenu.transform.Find("winGrp/moneyNum").gameObject.GetComponent<TextMeshProUGUI>().text ="+"+ currUIResultMoney.ToString();
        this.resultMenu.transform.Find("winGrp/moneyNum").gameObject.GetComponent<DOTweenAnimation>().DOPlay();
        refreshGameStatusUI();
    }
    public void uiAddMoneyEffect()
    {
        // Pays the amount rolled in getScoreMultiResult. A repeat call pays it again, since the
        // value is not cleared here.
        idleHeroGameManager.Instance.gameAddMoney(currUIResultMoney,false);
        refreshGameStatusUI();
    }
    public void resetUI() 
    {
        idleHeroGameManager.Instance.uiController.lowBloodEffect.SetActive(false);

    }
    public void openSettingMenu()
    {
        // The menu is activated first because refreshSettingUI does nothing while it is inactive.
        this.settingMenuObj.SetActive(true);
        this.refreshSettingUI();
        CallAndroidUtil.GetInstance.CallAndroid("chaping");
    }
    public void refreshSettingUI() 
    {
        if (settingMenuObj.activeSelf)
        {
            // The toggles are inverted: isOn is true when the option is off. Setting isOn fires
            // onValueChanged if the value changes, so the click handlers run and save the same
            // flag again.
            this.musicOptionBtn.GetComponent<Toggle>().isOn = !idleHeroGameManager.Instance.gameStutasData.gameData.isMusicOn;
            this.soundOptionBtn.GetComponent<Toggle>().isOn = !idleHeroGameManager.Instance.gameStutasData.gameData.isSoundOn;
            this.vibrateOptionBtn.GetComponent<Toggle>().isOn = !idleHeroGameManager.Instance.gameStutasData.gameData.isVibrateOn;
        }
    }
    public void musicOptionClick(bool isOn) 
    {
        // A toggle that is off means music is on. Playback resumes only while the fight group is
        // active; otherwise only the saved flag changes.
        if (isOn==false)
        {
            if (idleHeroGameManager.Instance.bgmController.isPlaying == false && fightStateGrp.activeSelf == true) 
            {
                idleHeroGameManager.Instance.bgmController.Play();
            }
            idleHeroGameManager.Instance.gameStutasData.gameData.isMusicOn = true;
        }
        else
        {
            idleHeroGameManager.Instance.bgmController.Pause();
            idleHeroGameManager.Instance.gameStutasData.gameData.isMusicOn = false;
        }
        CallAndroidUtil.GetInstance.CallAndroid("chaping");
    }
    public void soundEffectOptionClick(bool isOn) 
    {
        if (isOn == false)
        {
            // AudioListener.pause pauses or resumes all audio at once. The Background_on child
            // follows the on state.
            AudioListener.pause = false;
            this.soundOptionBtn.transform.Find("Background_on").gameObject.SetActive(true);
            idleHeroGameManager.Instance.gameStutasData.gameData.isSoundOn = true;
        }
        else
        {
            AudioListener.pause = true;
            this.soundOptionBtn.transform.Find("Background_on").gameObject.SetActive(false);

            idleHeroGameManager.Instance.gameStutasData.gameData.isSoundOn = false;
        }
        CallAndroidUtil.GetInstance.CallAndroid("chaping");
    }
    public void vibrateOptionClick(bool isOn) 
    {
        // Updates both the manager's runtime vibrate flag and the saved setting, in the same
        // inverted sense as the other toggles.
        if (isOn == false)
        {
            idleHeroGameManager.Instance.isPhoneVibrate = true;
            
            idleHeroGameManager.Instance.gameStutasData.gameData.isVibrateOn = true;
        }
        else
        {
            idleHeroGameManager.Instance.isPhoneVibrate = false;

            idleHeroGameManager.Instance.gameStutasData.gameData.isVibrateOn = false;
        }
        CallAndroidUtil.GetInstance.CallAndroid("chaping");
    }
}
