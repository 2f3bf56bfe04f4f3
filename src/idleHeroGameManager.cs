/*
 * Runs the core of an idle hunting game as a singleton MonoBehaviour. It loads and saves one
 * progress record (gameStutasData) through Easy Save. Between fights it rebuilds the merge-area
 * armies and turns pointer drags into moves or merges of those armies. It expands each level's
 * config into a queue that checkWildLevelMonsterShow spawns as the scrolling background brings
 * entries near the archer hero, and it settles results and rewards. Awake must set Instance, and
 * Start must call loadGame before creatAreaHeros and creatLevel, because both read the loaded
 * record; Update then polls input every frame.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks.Movement;
using BehaviorDesigner.Runtime.Tactical;
using DarkTonic.CoreGameKit;
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using System.Collections.Generic;
using TextFx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

#region GameCore
public class idleHeroGameManager : MonoBehaviour
{
    /// <summary>
    /// Set only by the first instance to reach Awake; later instances leave it unchanged.
    /// updateHerosStatus reads its own fields back through this property.
    /// </summary>
    public static idleHeroGameManager Instance { get; private set; }

    /// <summary>
    /// loadGame reads gameDataTag from this file and saveGame writes the same pair. If the file
    /// name changes, loadGame finds no file and starts fresh data through creatGameData.
    /// </summary>
    private string gameDataFile = "idleheroBigHunterMergeTribeGameDataFile202011.es3";
    private string gameDataTag = "idleheroBigHunterMergeTribeGameData2020";

    /// <summary>
    /// Start copies this into currFullPowrTime, so a change after Start has no effect on the
    /// current run.
    /// </summary>
    public float baseFullPowerTime = 2;
    public float baseMinPitchPower = 3f;

    /// <summary>
    /// Holds the last stamp made by saveCurrentTimeToString; the initial value is replaced on the
    /// first save.
    /// </summary>
    private string gameCurrentTimeStr = "2017";

    public bool isPhoneVibrate = true;

    public double heroCash;
	public int heroDiamond;

	public float baseHeroAttack = 3f;

    public int maxUpdateLevel = 100;

    public float heroRandomRadius = 1f;

    public float heroMaxLifeNum = 500;

    public float baseInkWallNum = 14;

    public float baseWallInkCost = 1;

    public int baseCoinNum = 100;

    /// <summary>
    /// Its world position at Start is stored in heroMainCameraOriPos and restored whenever the main
    /// menu returns.
    /// </summary>
    public Transform heroMainCamera;

    public Vector3 heroMainCameraOriPos;

    public UIController uiController;

    /// <summary>
    /// Target of the revive, spear and run wrappers further down; none of them checks it for null.
    /// </summary>
    public idleHuntHeroController currHero;

    /// <summary>
    /// Its z position is the reference for both the spawn horizon in checkWildLevelMonsterShow and
    /// the despawn line in checkInvisibleMonsters.
    /// </summary>
    public idleHuntHeroController currArcherHero;

    public GameObject heroGrp;

    /// <summary>
    /// Live monsters spawned by the level and tutorial code. Start recreates it, and creatLevel and
    /// showResultMenu clear it.
    /// </summary>
    public List<idleHuntMonsterController> currMonsterList;

    /// <summary>
    /// Every pooled merge-area hero that was spawned. Spawns add to it and despawns remove from it,
    /// and judgeAllHeroDeath treats an empty list as a lost army.
    /// </summary>
    public List<idleHuntHeroController> currHeroList;

    public GameObject monsterSpawenGrp;

    public GameObject sceneGrp;

    public GameObject currScene;

    /// <summary>
    /// Spears still in flight; showLevelResult detaches and despawns all of them and then empties
    /// the list.
    /// </summary>
    public List<Transform> spearList;

    public Transform monsterDmgNormalTxtEffect;

    public Transform monsterDmgCriticalTxtEffect;

    public GameObject rabbitConinBlastPrefab;

    public GameObject[] diamondBlastPrefab;

    public float basePower;

    public float baseMaxPower;

    /// <summary>
    /// Starts as baseFullPowerTime in Start.
    /// </summary>
    public float currFullPowrTime;

    /// <summary>
    /// Derived in updateHerosStatus from baseMaxPower, the saved spearPowerLevel and
    /// basePowerUpdatePercent.
    /// </summary>
    public float currMaxPower;

    public float basePowerUpdatePercent;

    /// <summary>
    /// This and the next four fields are base values and per-level increments that
    /// updateHerosStatus combines with the saved upgrade levels.
    /// </summary>
    public int heroBaseBlood;

    public int heroBaseBloodUpdateAdd;

    public int heroBaseSpearNum;

    public int heroBaseSpearNumUpdateAdd;

    public float heroBaseRunSpeed;

    public float heroBaseRunSpeedUpdatePercent;

    /// <summary>
    /// Splits input handling. When true, a touch Began can shoot. When false, Moved and Ended drive
    /// the merge-area drag instead.
    /// </summary>
    public bool isGameStarted;

    public bool currLevelSucceed;

    public bool isRevived;

    /// <summary>
    /// Either deserialized from gameDataFile or, when no file exists, added as a component to this
    /// object by creatGameData.
    /// </summary>
    public gameSaveData gameStutasData;

    /// <summary>
    /// When the saved offline time is already set, saveGame refreshes it only while this flag is
    /// true.
    /// </summary>
    public bool haveGotOfflineGoldNow;

    #region GameAttribution
    /// <summary>
    /// Serializable so it shows in the inspector; updateHerosStatus fills these fields from the
    /// saved upgrade levels.
    /// </summary>
    [System.Serializable]
    public class heroAttrib{

        public HERO_TYPE type;
        public int MaxSpearNum;
        public float MaxLife;
        public float currLife;
        public int currSpearNum;
        public float runSpeed;
        public float currShotSpeed;

    }

    /// <summary>
    /// Serializable per-monster tuning data; no method in this class reads its fields.
    /// </summary>
    [System.Serializable]
    public class monsterAttrib
    {

        public ANIMALL_TYPE monsterType;
        public bool isCanJump;
        public bool isCanTurn;
        public bool isMoving;
        public bool isJumping;
        public bool isTurning;
        public float minAtkDistance;
        public float minWalkDistance;
        public float MaxWalkSpeed;
        public float MaxRunSpeed;
        public float MaxJumpHight;
        public float MaxLife;
        public float currLife;
        public float currWalkSpeed;
        public float currRunSpeed;


        public string walkingState;
        public string runingState;
        public string closingAnimBoolPar;
        public string runingBoolPar;

        public float atk;

    }

    [System.Serializable]
    public class spearAttrib {

        public float baseAttack;

        public float MaxAttack;
        public float currAttack;

        public float MaxSpeed;
        public float currSpeed;

    }

    [System.Serializable]
    public class heroSkinConfig
    {
        public GameObject prefab;
        public int unLockMoney;
    }

    [System.Serializable]
    public class skillAttrib
    {
        public Sprite skillIcon;
        public Color skillColor;
        public string skillName;
        public float showRate;
        public int skillIndex;
    }
    /// <summary>
    /// The single attribute set that updateHerosStatus writes.
    /// </summary>
    public heroAttrib attrib;

    /// <summary>
    /// Serializable skin list pairing each prefab with its unlock price.
    /// </summary>
    public heroSkinConfig[] heroSkinConfigs;

    #endregion

    #region GameLevel



    /// <summary>
    /// One queued spawn. spawnZ is scaled by roadMonsterWidth / 10 into a world z offset from
    /// sceneCenter. A spawnX of 0 means a random x, and other values from -5 to 5 map across the
    /// type's x range.
    /// </summary>
    [System.Serializable]
    public class enemyConfig {
        public ENEMY_TYPE enemyType;
        public float spawnZ;
        public float spawnX;
        public bool isBoss;
    }

    /// <summary>
    /// One level's regular spawns plus boss spawns; creatLevel queues regular entries first and
    /// boss entries after them.
    /// </summary>
    [System.Serializable]
    public class levelConfig
    {
        public LEVEL_TYPE levelType;
        public SCENE_TYPE sceneType;
        public enemyConfig[] enemyConfigs;
        public enemyConfig[] bossEnemyConfigs;
    }

    /// <summary>
    /// Indexed by level - 1, so gameLevel runs from 1 to levelConfigs.Length; loadGame and
    /// nextLevel wrap values beyond that back to 1.
    /// </summary>
    public levelConfig[] levelConfigs;

    /// <summary>
    /// Pending spawns of the current level. checkWildLevelMonsterShow removes each entry as it
    /// spawns it.
    /// </summary>
    public List<enemyConfig> currMonsterLevelList;

    /// <summary>
    /// levelAdsBonus is the multiplier getLevelReward applies instead of 1 when the reward is
    /// doubled by an ad.
    /// </summary>
    public int levelConstantBonus;

    public int levelAdsBonus;

    public int levelUpBase;

    public int levelUpAdd;

    /// <summary>
    /// creatLevel resets both totals to zero; addTreasureLevelReward adds into levelTreasureReward.
    /// </summary>
    public float levelTreasureReward;

    public int levelCurrReward;

    public int levelFailMinReward;

    /// <summary>
    /// countFury drains currentFuryValue by baseFuryMaxValue spread evenly over furyDurationTime.
    /// </summary>
    public float baseFuryMaxValue;
    public float currentFuryValue;

    public int furySpearBonusMaxNum;
    public int furySpearBonusCurrNum;
    public bool isFuryStart;
    public float furyDurationTime;
    #endregion

    #region Render

    /// <summary>
    /// Cleared by creatLevel and set by finishLevelDelay.
    /// </summary>
    public bool levelDelayFinished;

    public AudioSource bgmController;

    public AudioListener gameAudioListerner;

    public AudioClip bgmFightScene;

    public Transform mapCenter;

    public GameObject wallBrickModle;

    public float drawMinRadius;

    public GameObject currAttackMonster;

    /// <summary>
    /// Indexed by casting ENEMY_TYPE to int, so the array order must follow the enum order.
    /// </summary>
    public GameObject[] monsterPrefabs;

    [System.Serializable]
    public class heroPrefabAttrib
    {
        public GameObject[] heroPrefab;
    }
    /// <summary>
    /// Indexed as heroPrefabs[heroType].heroPrefab[level - 1], so every hero type needs one prefab
    /// per reachable army level.
    /// </summary>
    public heroPrefabAttrib[] heroPrefabs;

    [System.Serializable]
    public class heroPosAttrib
    {
        public GameObject[] heroPos;
    }
    /// <summary>
    /// heroPosAttribs[L - 1].heroPos[j] gives the local slot of the j-th copy in a level-L army, so
    /// entry L - 1 needs at least L slots.
    /// </summary>
    public heroPosAttrib[] heroPosAttribs;

    /// <summary>
    /// One buyable army. showRate is its weight in getNewHero, and level sets both the prefab and
    /// the number of copies spawned.
    /// </summary>
    [System.Serializable]
    public class heroArmyAttrib {
        public int heroType;
        public int level;
        public float Atk;
        public float showRate;
    }

    [System.Serializable]
    public class heroArmyConfig
    {
        public heroArmyAttrib[] armyAttribs;
    }
    /// <summary>
    /// Every armyAttribs entry across these configs joins the weighted draw in getNewHero.
    /// heroArmyConfigs[0].armyAttribs[0] is the forced pick while heroLevel is 1.
    /// </summary>
    public heroArmyConfig[] heroArmyConfigs;
    #endregion

    #region GameScene
    [System.Serializable]
    public class gameSceneItemsAttrib {

        public GameObject[] itemsPrefab;

    }

    [System.Serializable]
    public class gameSceneAttrib
    {
        public GameObject currScene;
        public gameSceneItemsAttrib[] itemsPrefabs;
        public Transform terrainUp;
        public Transform terrainDown;
    }

    /// <summary>
    /// Rebuilt from heroArmyConfigs on every getNewHero call.
    /// </summary>
    public List<heroArmyAttrib> heroBuyRandomList;

    /// <summary>
    /// creatLevel shows only one of these scenes: index 0 while gameLevel is below 3 and index 1
    /// from level 3 on.
    /// </summary>
    public gameSceneAttrib[] gameScenes;

    public int currSceneIndex;

    public GameObject boosCrownEffectPrefab;

    public float currInkWallNum;
    public float currMaxInkNum;

    public float reloadInterval = 1.5f;

    public float aimRadius = 4f;

    public float aimBaseAngle = 5f;

    public float bossAtkInterval = 2f;

    public float baseAtkLevelUpAdd = 1f;

    public float baseMoveLevelUpAdd = 2f;

    public float baseAimLevelUpAdd = 2f;

    public float baseLifeLevelUpAdd = 1f;

    public float[] coinBonusRate;

    /// <summary>
    /// Set by showLevelResult and cleared by creatLevel and reviveHero. While set,
    /// getPowerMultiNumShot and showLevelResult return at once.
    /// </summary>
    public bool isWaitingForResult;

    Ray ray;

    bool isHit;

    /// <summary>
    /// Screen-pixel bounds that Start fills; touch points are clamped into them before a ray is
    /// cast.
    /// </summary>
    public Vector3 VIEW_PORT_LEFT_BOTTOM;
    public Vector3 VIEW_PORT_RIGHT_TOP;
    Vector3 clampPos;

    public GameObject wallPrefab;

    public GameObject wallCrashEffectPrefab;

    public GameObject heroUpdateEffectPrefab;

    public List<float> rabbitRunDistList;

    public Dictionary<float, idleHuntMonsterController> rabbitRunDistDic;

    /// <summary>
    /// showLevelMonster looks up its spawn entry here by id. Start creates it empty.
    /// </summary>
    public Dictionary<int, enemyConfig> levelShowMonsterAtrribDic;

    Vector3 lastWallHitPos = new Vector3(999f, 999f, 999f);

    Quaternion wallRot = Quaternion.identity;

    /// <summary>
    /// Number of area objects named area0 upward under BaseTribeGrp/mergeArea. Only the first
    /// unlockedAreaNum of them accept heroes.
    /// </summary>
    public int maxMergeAreaNum = 15;

    /// <summary>
    /// Area backgrounds switch between these materials: 0 for the normal state, 1 for the area
    /// under the pointer, and 2 for areas holding an army of the same type and level as the dragged
    /// one.
    /// </summary>
    public Material[] areaMode;

    public float[] PowerMultiNum;

    public float currPowerMultiNum;

    public Vector3[] mainMenuCameraPos;

    public idleHeroMoveBg moveBgController;

    public GameObject hostageHeroPrefab;

    public GameObject skillRockPrefab;

    public float totalLevelAnimals = 1f;

    public float killedLevelAnimals;

    public int currHeroShieldNum;

    public skillAttrib[] skillAttribs;

    public string[] failReasonStr;

    public Transform sceneCenter;

    public ETCTouchPad touchPadController;

    /// <summary>
    /// Cleared at the start of every checkInvisibleMonsters call.
    /// </summary>
    public List<int> moveItemList;

    /// <summary>
    /// Upper cap for each of the four skill levels that updateHeroSkill raises.
    /// </summary>
    public int maxHeroSkillLevel = 3;

    /// <summary>
    /// Starts a shot by asking the UI for a power multiplier. It does nothing while a level result
    /// is pending.
    /// </summary>
    public void getPowerMultiNumShot()
    {
        if (isWaitingForResult)
        {
            return;
        }
        isStartShot = true;
        getNearestMonster();
        uiController.getPowerMultiNum();
    }

    /// <summary>
    /// Called every frame from Update. Real touches are handled first, and the mouse stands in only
    /// when there are no touches.
    /// </summary>
    public void handleTouches()
    {
        foreach (Touch touch in Input.touches)
        {
            HandleTouch(touch.fingerId, touch.position, touch.phase);
        }

        // The mouse always uses finger id 10. On the frame the button goes down, both the Down and
        // the held checks are true, so Began and then Moved run in that one frame.
        if (Input.touchCount == 0) //Simulate touches with mouse:
        {
            if (Input.GetMouseButtonDown(0))
            {
                HandleTouch(10, Input.mousePosition, TouchPhase.Began);
            }
            if (Input.GetMouseButton(0))
            {
                HandleTouch(10, Input.mousePosition, TouchPhase.Moved);
            }
            if (Input.GetMouseButtonUp(0))
            {
                HandleTouch(10, Input.mousePosition, TouchPhase.Ended);
            }
        }
    }

    /// <summary>
    /// World-space corners of the screen, computed once in Start from the main camera.
    /// </summary>
    public Vector3 min;
    public Vector3 max;

    /// <summary>
    /// Save record of the army being dragged; it is null when no drag is active. Began sets it and
    /// the end of Ended clears it.
    /// </summary>
    public gameSaveData.heroAreaAttribute currHeroMoveAtrrib;

    /// <summary>
    /// The heroGrp transform that is lifted and moved during a drag; it is null when no drag is
    /// active.
    /// </summary>
    public Transform currHeroMoveGrp;

    /// <summary>
    /// Index of the area the pointer last rested on; Ended drops the dragged army there.
    /// </summary>
    public int currHeroLocateAreaIndex;

    /// <summary>
    /// Scratch array reused in Ended for the heroes about to be despawned.
    /// </summary>
    public idleHuntHeroController[] currHeroControllerArray;
    /// <summary>
    /// Drives the merge board between fights. Began picks up an army, Moved previews the drop and
    /// marks whether it is valid, and Ended moves the army into an empty area or merges it with a
    /// matching army. During a fight only Began acts, by firing a shot.
    /// </summary>
    void HandleTouch(int touchFingerId, Vector3 touch, TouchPhase touchPhase)
    {
        switch (touchPhase)
        {
            case TouchPhase.Began:

                // A tap shoots only during a started fight, once the camera has reached its fight
                // position and no reload is running. Otherwise it can pick up an army, but only
                // while the main menu is shown.
                if (isGameStarted && isCameraToFightPos && !isReloading)
                {
                    getPowerMultiNumShot();
                }
                else if(uiController.mainMunGrp.activeSelf) {

                    // Clamping keeps the ray origin on screen even when the pointer is outside the
                    // window.
                    clampPos.x = Mathf.Clamp(touch.x, VIEW_PORT_LEFT_BOTTOM.x, VIEW_PORT_RIGHT_TOP.x);
                    clampPos.y = Mathf.Clamp(touch.y, VIEW_PORT_LEFT_BOTTOM.y, VIEW_PORT_RIGHT_TOP.y);
                    ray = Camera.main.ScreenPointToRay(clampPos);
                    Debug.DrawRay(ray.origin, ray.direction * 10, Color.red);
                    isHit = Physics.Raycast(ray, out RaycastHit hit);
                    
                    // Only colliders tagged mergeArea start a drag; their parent is the areaN
                    // object.
                    if (isHit && hit.collider.tag == ("mergeArea"))
                    {
                        // An area with no hero under its heroGrp cannot be picked up.
                        if (hit.collider.transform.parent.Find("heroGrp").gameObject.GetComponentInChildren<idleHuntHeroController>() == null) {
                            return;
                        }
                        currHeroMoveGrp = hit.collider.transform.parent.Find("heroGrp");
                        // Kills any running tween before the position is reset, so an older lift
                        // cannot fight this one.
                        currHeroMoveGrp.DOKill();
                        currHeroMoveGrp.localPosition = Vector3.zero;
                        // Relative move from the reset position, so the group rises to local y 0.5
                        // over 0.2 seconds.
                        currHeroMoveGrp.DOLocalMoveY(0.5f, 0.2f).SetRelative().SetEase(Ease.Linear);

                        // Strips the four-character prefix from the parent's name; for example,
                        // area7 gives 7. A name whose suffix is not numeric makes int.Parse throw.
                        int areaID = int.Parse(hit.collider.transform.parent.name.Remove(0, 4));

                        currHeroLocateAreaIndex = areaID;

                        // The first save record with this areaID becomes the dragged army, and its
                        // level is shown above the group.
                        for (int i = 0; i < gameStutasData.gameData.heroAreaList.Count; i++) {
                            if (gameStutasData.gameData.heroAreaList[i].areaID == areaID) {
                                currHeroMoveAtrrib = gameStutasData.gameData.heroAreaList[i];
                                uiController.showHeroLevelInfor(currHeroMoveAtrrib.heroAreaLevel, currHeroMoveGrp);
                                break;
                            }
                        }

                        // Marks every other area holding the same type at the same level with
                        // material 2, showing where a merge would succeed.
                        for (int i = 0; i < gameStutasData.gameData.heroAreaList.Count; i++)
                        {
                            if (gameStutasData.gameData.heroAreaList[i].areaID != currHeroMoveAtrrib.areaID)
                            {
                                if (gameStutasData.gameData.heroAreaList[i].heroAreaLevel == currHeroMoveAtrrib.heroAreaLevel && gameStutasData.gameData.heroAreaList[i].heroType == currHeroMoveAtrrib.heroType)
                                {
                                    sceneGrp.transform.Find("BaseTribeGrp/mergeArea/area" + gameStutasData.gameData.heroAreaList[i].areaID.ToString() + "/areaBg").gameObject.GetComponent<MeshRenderer>().material = areaMode[2];
                                }
                                else
                                {
                                    sceneGrp.transform.Find("BaseTribeGrp/mergeArea/area" + gameStutasData.gameData.heroAreaList[i].areaID.ToString() + "/areaBg").gameObject.GetComponent<MeshRenderer>().material = areaMode[0];
                                }
                            }
                        }
                        hit.collider.gameObject.GetComponent<MeshRenderer>().material = areaMode[1];
                    }
                }

                break;

            // Moved repeats the raycast each frame and previews the drop on the area under the
            // pointer.
            case TouchPhase.Moved:

                if (!isGameStarted)
                {
                    clampPos.x = Mathf.Clamp(touch.x, VIEW_PORT_LEFT_BOTTOM.x, VIEW_PORT_RIGHT_TOP.x);
                    clampPos.y = Mathf.Clamp(touch.y, VIEW_PORT_LEFT_BOTTOM.y, VIEW_PORT_RIGHT_TOP.y);
                    ray = Camera.main.ScreenPointToRay(clampPos);
                    Debug.DrawRay(ray.origin, ray.direction * 10, Color.red);
                    isHit = Physics.Raycast(ray, out RaycastHit hit);

                    if (isHit && hit.collider.tag == ("mergeArea"))
                    {
                        // Areas at index unlockedAreaNum or higher are locked; for example, with 4
                        // unlocked, only area0 to area3 react.
                        int areaID = int.Parse(hit.collider.transform.parent.name.Remove(0, 4));

                        if (areaID >= gameStutasData.gameData.unlockedAreaNum) {
                            return;
                        }
                        currHeroLocateAreaIndex = areaID;

                        // Without a pickup from Began, hovering only records the area index.
                        if (currHeroMoveAtrrib != null && currHeroMoveGrp != null) {

                            if (areaID >= gameStutasData.gameData.unlockedAreaNum)
                            {
                                return;
                            }

                            Transform overHeroGrp = null;
                            currHeroMoveGrp.DOKill();
                            // Over the army's own area the group returns to its lifted spot. Over
                            // another area it is placed above that area's heroGrp at world y 0.5.
                            if (areaID == currHeroMoveAtrrib.areaID)
                            {
                                currHeroMoveGrp.localPosition = new Vector3(0f, 0.5f, 0f);
                            }
                            else
                            {
                                overHeroGrp = hit.collider.transform.parent.Find("heroGrp");

                                currHeroMoveGrp.position = new Vector3(overHeroGrp.position.x,0.5f, overHeroGrp.position.z);
                                
                            }

                            // Repaints from scratch each frame: all unlocked areas go back to
                            // normal, then the hovered area and the merge candidates are marked
                            // again.
                            for (int i = 0; i < gameStutasData.gameData.unlockedAreaNum; i++)
                            {
                                sceneGrp.transform.Find("BaseTribeGrp/mergeArea/area" + i.ToString() + "/areaBg").gameObject.GetComponent<MeshRenderer>().material = areaMode[0];
                            }
                            hit.collider.gameObject.GetComponent<MeshRenderer>().material = areaMode[1];

                            for (int i = 0; i < gameStutasData.gameData.heroAreaList.Count; i++)
                            {
                                if (gameStutasData.gameData.heroAreaList[i].areaID != currHeroMoveAtrrib.areaID)
                                {
                                    if (gameStutasData.gameData.heroAreaList[i].heroAreaLevel == currHeroMoveAtrrib.heroAreaLevel && gameStutasData.gameData.heroAreaList[i].heroType == currHeroMoveAtrrib.heroType)
                                    {
                                        sceneGrp.transform.Find("BaseTribeGrp/mergeArea/area" + gameStutasData.gameData.heroAreaList[i].areaID.ToString() + "/areaBg").gameObject.GetComponent<MeshRenderer>().material = areaMode[2];
                                    }
                                }
                            }

                            // The origin area loses its highlight when the pointer is over another
                            // area.
                            if (areaID != currHeroMoveAtrrib.areaID)
                            {
                                sceneGrp.transform.Find("BaseTribeGrp/mergeArea/area" + currHeroMoveAtrrib.areaID.ToString() + "/areaBg").gameObject.GetComponent<MeshRenderer>().material = areaMode[0];
                            }
                            
                            uiController.showHeroLevelInfor(currHeroMoveAtrrib.heroAreaLevel, currHeroMoveGrp);

                            // Checks whether the hovered area already holds heroes, to decide
                            // between valid and invalid feedback.
                            idleHuntHeroController[] overHeroController = sceneGrp.transform.Find("BaseTribeGrp/mergeArea/area" + currHeroLocateAreaIndex.ToString() + "/heroGrp").gameObject.GetComponentsInChildren<idleHuntHeroController>();
                            idleHuntHeroController[] currHeroController = currHeroMoveGrp.gameObject.GetComponentsInChildren<idleHuntHeroController>();
                            if (overHeroController.Length != 0)
                            {
                                for (int i = 0; i < gameStutasData.gameData.heroAreaList.Count; i++)
                                {

                                    if (gameStutasData.gameData.heroAreaList[i].areaID == currHeroLocateAreaIndex)
                                    {
                                        if (currHeroLocateAreaIndex != currHeroMoveAtrrib.areaID)
                                        {
                                            // An occupied area that is not the origin and holds a
                                            // different type or level cannot accept the drop. The
                                            // label shakes in its false state and every dragged
                                            // hero plays the no-put effect.
                                            if(gameStutasData.gameData.heroAreaList[i].heroType != currHeroMoveAtrrib.heroType || gameStutasData.gameData.heroAreaList[i].heroAreaLevel != currHeroMoveAtrrib.heroAreaLevel)
                                            {

                                                uiController.heroLevelInforShockEffect(false);

                                                for (int k = 0; k < currHeroController.Length; k++)
                                                {
                                                    currHeroController[k].showNoPutEffect();
                                                }
                                                return;
                                            }
                                        }

                                        // The origin area itself, or a matching army, counts as a
                                        // valid drop and clears the no-put effect.
                                        uiController.heroLevelInforShockEffect(true);

                                        for (int j = 0; j < currHeroController.Length; j++)
                                        {
                                            currHeroController[j].finishNoPutEffect();
                                        }
                                        return;
                                    }
                                }
                            }
                            else
                            {

                                // An empty area always accepts a move.
                                uiController.heroLevelInforShockEffect(true);

                                for (int j = 0; j < currHeroController.Length; j++)
                                {
                                    currHeroController[j].finishNoPutEffect();
                                }

                                return;
                            }
                        }
                    }
                }


                break;

            // Ended settles the drop. The group snaps back to its own area first, and then the
            // heroes are respawned where they belong.
            case TouchPhase.Ended:

                if (!isGameStarted)
                {
                    // Also rejects drops whose last hovered area is locked, so releasing over a
                    // locked area leaves everything in place.
                    if (currHeroMoveAtrrib != null && currHeroMoveGrp != null && currHeroLocateAreaIndex< gameStutasData.gameData.unlockedAreaNum)
                    {

                        idleHuntHeroController overHeroController = sceneGrp.transform.Find("BaseTribeGrp/mergeArea/area" + currHeroLocateAreaIndex.ToString() + "/heroGrp").gameObject.GetComponentInChildren<idleHuntHeroController>();
                        idleHuntHeroController[] currHeroController = currHeroMoveGrp.gameObject.GetComponentsInChildren<idleHuntHeroController>();
                        // The dragged group returns to local zero before any respawn, so a
                        // rejected drop looks like the army never moved.
                        currHeroMoveGrp.DOKill();
                        currHeroMoveGrp.localPosition = Vector3.zero;
                        uiController.closeHeroLevelInfor();

                        uiController.heroLevelInforShockEffect(true);

                        for (int j = 0; j < currHeroController.Length; j++)
                        {
                            currHeroController[j].finishNoPutEffect();
                        }

                        // The target area is empty, so the army moves: new copies spawn in the
                        // target and the originals are despawned.
                        if (overHeroController == null) {

                            // The loop resets every unlocked background and does the actual move
                            // only when i equals the target index.
                            for (int i = 0; i < gameStutasData.gameData.unlockedAreaNum; i++)
                            {
                                sceneGrp.transform.Find("BaseTribeGrp/mergeArea/area" + i.ToString() + "/areaBg").gameObject.GetComponent<MeshRenderer>().material = areaMode[0];
                                if (i == currHeroLocateAreaIndex)
                                {
                                    // A level-L army is L copies of prefab L - 1; for example, a
                                    // level-3 army spawns three copies into slots 0 to 2 of
                                    // heroPosAttribs[2].
                                    for (int j = 0; j < currHeroMoveAtrrib.heroAreaLevel; j++)
                                    {
                                        Transform currHero = PoolBoss.Spawn(
                                        heroPrefabs[currHeroMoveAtrrib.heroType].heroPrefab[currHeroMoveAtrrib.heroAreaLevel - 1].transform, 
                                        heroPrefabs[currHeroMoveAtrrib.heroType].heroPrefab[currHeroMoveAtrrib.heroAreaLevel - 1].transform.position, 
                                        heroPrefabs[currHeroMoveAtrrib.heroType].heroPrefab[currHeroMoveAtrrib.heroAreaLevel - 1].transform.rotation, 
                                        sceneGrp.transform.Find("BaseTribeGrp/mergeArea/area"+ i.ToString() +"/heroGrp"));
                                        // Each copy gets its slot, has navigation stopped and is
                                        // tagged with its new area before it joins currHeroList.
                                        currHero.gameObject.GetComponent<idleHuntHeroController>().oriLocalPostion = heroPosAttribs[currHeroMoveAtrrib.heroAreaLevel - 1].heroPos[j].transform.localPosition;
                                        currHero.gameObject.GetComponent<idleHuntHeroController>().stopNavFunc();
                                        currHero.gameObject.GetComponent<idleHuntHeroController>().belongedToAreaID = i;
                                        currHero.localScale = new Vector3(2.857143f, 0.2f, 2.857143f);
                                        currHeroList.Add(currHero.gameObject.GetComponent<idleHuntHeroController>());
                                    }

                                    // Moves the save record to the new area, so the next load
                                    // rebuilds the army there.
                                    if (gameStutasData.gameData.heroAreaList.Contains(currHeroMoveAtrrib))
                                    {
                                        currHeroMoveAtrrib.areaID = i;
                                    }
                                    // The originals are despawned only after the copies exist, and
                                    // they are removed from currHeroList so the count stays
                                    // correct.
                                    currHeroControllerArray = currHeroMoveGrp.GetComponentsInChildren<idleHuntHeroController>();
                                    if (currHeroControllerArray.Length != 0)
                                    {
                                        for (int j = 0; j < currHeroControllerArray.Length; j++)
                                        {
                                            PoolBoss.Despawn(currHeroControllerArray[j].transform, false);
                                            currHeroList.Remove(currHeroControllerArray[j]);
                                        }
                                    }

                                }
                            }
                        }
                        else
                        {
                            // The target is occupied, so a merge is attempted. isdespawnFlag
                            // records whether the dragged army was absorbed.
                            bool isdespawnFlag = false;
                            for (int i = 0; i < gameStutasData.gameData.heroAreaList.Count; i++)
                            {
                                if(gameStutasData.gameData.heroAreaList[i].areaID == currHeroLocateAreaIndex)
                                {
                                    // Releasing over the army's own area reaches the break in the
                                    // else branch, and nothing changes.
                                    if (currHeroLocateAreaIndex != currHeroMoveAtrrib.areaID)
                                    {
                                        if (gameStutasData.gameData.heroAreaList[i].heroType == currHeroMoveAtrrib.heroType)
                                        {
                                            // A target above level 4 never merges; two level-4
                                            // armies can still merge into level 5.
                                            if (gameStutasData.gameData.heroAreaList[i].heroAreaLevel > 4) {
                                                break;
                                            }
                                            // Same type and same level merge. The target's heroes
                                            // are despawned, its level rises by one, and level + 1
                                            // copies respawn in the target area.
                                            if (gameStutasData.gameData.heroAreaList[i].heroAreaLevel == currHeroMoveAtrrib.heroAreaLevel)
                                            {

                                                Transform currHero;
                                                currHeroControllerArray = sceneGrp.transform.Find("BaseTribeGrp/mergeArea/area" + gameStutasData.gameData.heroAreaList[i].areaID.ToString() + "/heroGrp").gameObject.GetComponentsInChildren<idleHuntHeroController>();
                                                if (currHeroControllerArray.Length != 0)
                                                {
                                                    for (int j = 0; j < currHeroControllerArray.Length; j++)
                                                    {
                                                        PoolBoss.Despawn(currHeroControllerArray[j].transform, false);
                                                        if (currHeroList.Contains(currHeroControllerArray[j]))
                                                        {
                                                            currHeroList.Remove(currHeroControllerArray[j]);
                                                        }
                                                    }
                                                }

                                                // The target record keeps its area and gains the
                                                // level; the dragged record is removed further down.
                                                gameStutasData.gameData.heroAreaList[i].heroAreaLevel++;
                                                gameStutasData.gameData.heroAreaList[i].areaID = currHeroLocateAreaIndex;
                                                // The first successful merge finishes tutorial step
                                                // 0 and hides its hint.
                                                if(!isTutorialFinished(0))
                                                {
                                                    tutorialSetFinished(0);
                                                    uiController.mainMunGrp.transform.Find("tutorialMergeGrp").gameObject.SetActive(false);
                                                }
                                                PoolBoss.Spawn(heroUpdateEffect.transform, sceneGrp.transform.Find("BaseTribeGrp/mergeArea/area" + gameStutasData.gameData.heroAreaList[i].areaID.ToString()).position, heroUpdateEffect.transform.rotation);
                                                
                                                // For example, merging two level-2 armies gives a
                                                // level-3 army of three copies, placed by
                                                // heroPosAttribs[2].
                                                for (int j = 0; j < gameStutasData.gameData.heroAreaList[i].heroAreaLevel; j++)
                                                {
                                                    currHero = PoolBoss.Spawn(
                                                    heroPrefabs[gameStutasData.gameData.heroAreaList[i].heroType].heroPrefab[gameStutasData.gameData.heroAreaList[i].heroAreaLevel - 1].transform, 
                                                    heroPrefabs[gameStutasData.gameData.heroAreaList[i].heroType].heroPrefab[gameStutasData.gameData.heroAreaList[i].heroAreaLevel - 1].transform.position, 
                                                    heroPrefabs[gameStutasData.gameData.heroAreaList[i].heroType].heroPrefab[gameStutasData.gameData.heroAreaList[i].heroAreaLevel - 1].transform.rotation, 
                                                    sceneGrp.transform.Find("BaseTribeGrp/mergeArea/area" + gameStutasData.gameData.heroAreaList[i].areaID.ToString() + "/heroGrp"));
                                                    currHero.gameObject.GetComponent<idleHuntHeroController>().oriLocalPostion = heroPosAttribs[gameStutasData.gameData.heroAreaList[i].heroAreaLevel - 1].heroPos[j].transform.localPosition;
                                                    currHero.gameObject.GetComponent<idleHuntHeroController>().stopNavFunc();
                                                    currHero.gameObject.GetComponent<idleHuntHeroController>().belongedToAreaID = currHeroLocateAreaIndex;
                                                    currHero.localScale = new Vector3(2.857143f, 0.2f, 2.857143f);
                                                    currHeroList.Add(currHero.gameObject.GetComponent<idleHuntHeroController>());
                                                }

                                                // The dragged army's heroes are despawned because
                                                // they now live inside the merged army.
                                                currHeroControllerArray = currHeroMoveGrp.GetComponentsInChildren<idleHuntHeroController>();
                                                if (currHeroControllerArray.Length != 0)
                                                {
                                                    for (int j = 0; j < currHeroControllerArray.Length; j++)
                                                    {
                                                        PoolBoss.Despawn(currHeroControllerArray[j].transform, false);
                                                        if (currHeroList.Contains(currHeroControllerArray[j]))
                                                        {
                                                            currHeroList.Remove(currHeroControllerArray[j]);
                                                        }
                                                    }
                                                }
                                                
                                                isdespawnFlag = true;

                                                sceneGrp.transform.Find("BaseTribeGrp/mergeArea/area" + gameStutasData.gameData.heroAreaList[i].areaID.ToString() + "/areaBg").gameObject.GetComponent<MeshRenderer>().material = areaMode[0];
                                            }
                                            else
                                            {
                                                // Same type but a different level does not merge,
                                                // and the highlights are cleared.
                                                for (int j = 0; j < gameStutasData.gameData.unlockedAreaNum; j++)
                                                {
                                                    sceneGrp.transform.Find("BaseTribeGrp/mergeArea/area" + j.ToString() + "/areaBg").gameObject.GetComponent<MeshRenderer>().material = areaMode[0];
                                                }
                                            }
                                            // Only the first record for the target area is
                                            // considered.
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                            }
                            // After a merge, the dragged army's record leaves the save list so it
                            // is not rebuilt on the next load.
                            if (gameStutasData.gameData.heroAreaList.Contains(currHeroMoveAtrrib))
                            {
                                if (isdespawnFlag) { 
                                    gameStutasData.gameData.heroAreaList.Remove(currHeroMoveAtrrib);
                                }
                            }
                            if (gameStutasData.gameData.heroAreaList.Contains(currHeroMoveAtrrib))
                            {
                                if (isdespawnFlag)
                                {
                                    gameStutasData.gameData.heroAreaList.Remove(currHeroMoveAtrrib);
                                }
                            }

                            // Every drop that reaches this point ends with all unlocked
                            // backgrounds back on the normal material.
                            for (int i = 0; i < gameStutasData.gameData.unlockedAreaNum; i++)
                            {
                                sceneGrp.transform.Find("BaseTribeGrp/mergeArea/area" + i.ToString() + "/areaBg").gameObject.GetComponent<MeshRenderer>().material = areaMode[0];
                            }
                        }

                        // Clears the drag, so later Moved and Ended events do nothing until Began
                        // picks up an army again.
                        currHeroMoveAtrrib = null;
                        currHeroMoveGrp = null;
                        
                    }
                    
                }
                break;
        }
    }

    public void getNearestMonster() {
    }

    #region TutorialController
    /// <summary>
    /// Spawns one wolf at a random x between -4.16 and -1.7, one road width ahead of sceneCenter,
    /// as a child of the scrolling background, and turns on its shot hint text.
    /// </summary>
    public void showTutorialMonster()
    {

        float minXpos = -4.16f;

        float maxXpos = -1.7f;
        float randPosX = UnityEngine.Random.Range(minXpos, maxXpos);
        Transform obj = PoolBoss.Spawn(monsterPrefabs[(int)ENEMY_TYPE.WOLF].transform, new Vector3(randPosX, monsterPrefabs[(int)ENEMY_TYPE.WOLF].transform.position.y, sceneCenter.position.z + moveBgController.roadMonsterWidth), monsterPrefabs[(int)ENEMY_TYPE.WOLF].transform.rotation, moveBgController.transform);
        obj.Find("shotTutorialTxt").gameObject.SetActive(true);
    }

    /// <summary>
    /// Tutorial progress lives in separate Easy Save keys per step in the default save file; a
    /// missing key reads as not finished.
    /// </summary>
    public bool isTutorialFinished(int step) {
        bool isFInished = false;
        if (ES3.KeyExists(("tutorialFinished" + step.ToString())))
        {
            isFInished = ES3.Load<bool>("tutorialFinished" + step.ToString());
        }
        return isFInished;
    }

    /// <summary>
    /// Step 999 also sets isFirstLevelTutorialFinished in memory, matching what loadGame restores
    /// at startup.
    /// </summary>
    public void tutorialSetFinished(int step)
    {
        ES3.Save<bool>("tutorialFinished" + step.ToString(), true);
        if (step == 999) {
            isFirstLevelTutorialFinished = true;
        }
    }

    /// <summary>
    /// Places tutorial wolves. Step 0 spawns beyond stackPos, away from mapCenter. Step 1 spawns on
    /// the line from pos1 toward pos2 or pos6.
    /// </summary>
    public void showLevelTutorialMonster(int step, Vector3 stackPos) {
        Vector3 spawPos1;
        if (step == 0)
        {
            // Pushes stackPos away from the centre by half its distance; for example, centre
            // (0,0,0) and stack (4,0,0) give (4,0,0) - (-4,0,0) * 0.5 = (6,0,0).
            spawPos1 = stackPos - (mapCenter.position - stackPos) * 0.5f;
            // Step 0 spawns only when no monster is alive, so repeated calls do not stack wolves.
            if (currMonsterList.Count <= 0)
            {
                Transform act1Monster = PoolBoss.Spawn(monsterPrefabs[(int)ENEMY_TYPE.WOLF].transform, spawPos1, monsterPrefabs[(int)ENEMY_TYPE.WOLF].transform.rotation, null);

                if (act1Monster != null)
                {
                    act1Monster.gameObject.GetComponent<idleHuntMonsterController>().oriBurnPos = spawPos1;
                    currMonsterList.Add(act1Monster.gameObject.GetComponent<idleHuntMonsterController>());
                }
            }
        }
        else if (step == 1) {
            int posIndex1 = 6;
            int posIndex2 = 2;
            Vector3 pos1 = monsterSpawenGrp.transform.Find("spawnPosGrp/pos" + posIndex1.ToString()).position;
            Vector3 pos2 = monsterSpawenGrp.transform.Find("spawnPosGrp/pos" + posIndex2.ToString()).position;
            Vector3 pos0 = monsterSpawenGrp.transform.Find("spawnPosGrp/pos1").position;

            // A coin flip picks pos2 or pos6, and the ratio stays below 0.95, so the wolf never
            // lands on the far end point.
            float randomFlag = UnityEngine.Random.Range(0f, 1f);
            float radio = UnityEngine.Random.Range(0f, 0.95f);
            if (randomFlag < 0.5f)
            {
                pos0 = pos0 + (pos2 - pos0) * radio;
            }
            else
            {
                pos0 = pos0 + (pos1 - pos0) * radio;
            }

            Transform act2Monster = PoolBoss.Spawn(monsterPrefabs[(int)ENEMY_TYPE.WOLF].transform, pos0, monsterPrefabs[(int)ENEMY_TYPE.WOLF].transform.rotation, null);

            if (act2Monster != null)
            {
                act2Monster.gameObject.GetComponent<idleHuntMonsterController>().oriBurnPos = pos0;
                currMonsterList.Add(act2Monster.gameObject.GetComponent<idleHuntMonsterController>());
            }
        }
    }
    #endregion

    /// <summary>
    /// Spawns at most one queued entry per call: the first one whose z, shifted back by deltaZ,
    /// lies before the horizon. It removes that entry from the queue. Each type has its own x
    /// range, and doors are laid out as a row of nine lanes.
    /// </summary>
    public void checkWildLevelMonsterShow(float deltaZ) {
        
        Transform spawMonsterTF = null;
        float horizon, spawPosZ, spawPosX;
        float minXpos = -4.16f;

        float maxXpos = -1.7f;
        for (int i = 0; i < currMonsterLevelList.Count; i++)
        {
            // The horizon sits three quarters of upLength ahead of the archer hero, so spawns
            // appear before they come into view.
            horizon = currArcherHero.transform.position.z + moveBgController.upLength * 0.75f;

            // For example, with roadMonsterWidth 10 and spawnZ 30, the entry sits 30 units past
            // sceneCenter, less deltaZ.
            spawPosZ = sceneCenter.position.z + moveBgController.roadMonsterWidth * currMonsterLevelList[i].spawnZ / 10f - deltaZ;

            if (spawPosZ < horizon)
            {
                // Every type except DOOR spawns one object; DOOR spawns a full row of nine.
                if (currMonsterLevelList[i].enemyType != ENEMY_TYPE.DOOR)
                {
                    // These ranges replace the default of -4.16 to -1.7. A range with equal ends
                    // pins BRANCH and ENDPOINT to x -2.95.
                    if (currMonsterLevelList[i].enemyType == ENEMY_TYPE.BRANCH || currMonsterLevelList[i].enemyType == ENEMY_TYPE.ENDPOINT)
                    {
                        minXpos = -2.95f;
                        maxXpos = -2.95f;
                    }
                    else if (currMonsterLevelList[i].enemyType == ENEMY_TYPE.TRACKDOOR)
                    {
                        minXpos = -3.96f;
                        maxXpos = -1.68f;
                    }
                    else if (currMonsterLevelList[i].enemyType == ENEMY_TYPE.BEEHAVIE)
                    {
                        minXpos = -4.52f;
                        maxXpos = -1.846f;
                    }
                    else if (currMonsterLevelList[i].enemyType == ENEMY_TYPE.BEAR || currMonsterLevelList[i].enemyType == ENEMY_TYPE.BEAR_2)
                    {
                        minXpos = -4.34f;
                        maxXpos = -1.54f;
                    }
                    else if (currMonsterLevelList[i].enemyType == ENEMY_TYPE.BOAR || currMonsterLevelList[i].enemyType == ENEMY_TYPE.BOAR_2 || currMonsterLevelList[i].enemyType == ENEMY_TYPE.BOAR_3)
                    {
                        minXpos = -4.413f;
                        maxXpos = -1.53f;
                    }
                    else if (currMonsterLevelList[i].enemyType == ENEMY_TYPE.ELEPHANT || currMonsterLevelList[i].enemyType == ENEMY_TYPE.ELEPHANT_2)
                    {
                        minXpos = -4.2f;
                        maxXpos = -1.631f;
                    }
                    
                    // A spawnX of 0 picks a random x inside the type's range.
                    if (currMonsterLevelList[i].spawnX == 0)
                    {
                        spawPosX = UnityEngine.Random.Range(minXpos, maxXpos);
                    }
                    else
                    {
                        // Maps spawnX from -5..5 onto the range. For the bear range, spawnX 5
                        // gives fraction 1 and x -1.54, and jitter of 0.8 to 1.2 times gives
                        // -1.232 to -1.848. The clamp then limits that to -1.848 to -1.54.
                        spawPosX = minXpos + (maxXpos - minXpos) * (currMonsterLevelList[i].spawnX + 5f) / 10f;
                        if (currMonsterLevelList[i].enemyType != ENEMY_TYPE.TRACKDOOR)
                        {
                            spawPosX = UnityEngine.Random.Range(spawPosX * 0.8f, spawPosX * 1.2f);
                        }
                        spawPosX = UnityEngine.Mathf.Clamp(spawPosX, minXpos, maxXpos);
                    }

                    
                    // ENDPOINT keeps its prefab's own height; every other type is placed at y
                    // -0.388.
                    if (currMonsterLevelList[i].enemyType != ENEMY_TYPE.ENDPOINT)
                    {
                        spawMonsterTF = PoolBoss.Spawn(monsterPrefabs[(int)currMonsterLevelList[i].enemyType].transform, new Vector3(spawPosX, -0.388f, spawPosZ), monsterPrefabs[(int)currMonsterLevelList[i].enemyType].transform.rotation, moveBgController.transform);
                    }
                    else {
                        spawMonsterTF = PoolBoss.Spawn(monsterPrefabs[(int)currMonsterLevelList[i].enemyType].transform, new Vector3(spawPosX, monsterPrefabs[(int)currMonsterLevelList[i].enemyType].transform.position.y, spawPosZ), monsterPrefabs[(int)currMonsterLevelList[i].enemyType].transform.rotation, moveBgController.transform);
                    }

                    
                    
                    if (spawMonsterTF != null)
                    {
                        currMonsterList.Add(spawMonsterTF.gameObject.GetComponent<idleHuntMonsterController>());
                    }
                }
                else {
                    // Doors use a nine-lane row. Lane k sits at minXpos + (k - 0.5) *
                    // roadMonsterWidth / 9; for example, with a width of 9, lane 1 is at minXpos +
                    // 0.5.
                    minXpos = -4.558f;
                    maxXpos = -1.271f;
                    if (currMonsterLevelList[i].spawnX == 0)
                    {
                        // Builds a random order of lanes 1 to 9 by drawing and removing one value
                        // at a time.
                        List<int> tempList = new List<int>();
                        List<int> sourceList = new List<int>();
                        int random_index = 0;
                        for (int j = 1; j < 10; j++)
                        {
                            sourceList.Add(j);
                        }
                        for (int j = 0; j < 9; j++)
                        {
                            random_index = UnityEngine.Random.Range(0, sourceList.Count);
                            tempList.Add(sourceList[random_index]);
                            sourceList.Remove(sourceList[random_index]);
                        }
                        // The first two lanes in the shuffled order get the level's own door
                        // prefab, and the other seven get a torch. That puts the two real doors
                        // in random lanes.
                        for (int j = 0; j < tempList.Count; j++) {
                            // The index j counts position in the shuffled order, while tempList[j]
                            // is the lane the object lands in.
                            if (j == 0 || j == 1)
                            {
                                spawPosX = minXpos + tempList[j] * moveBgController.roadMonsterWidth / 9 - moveBgController.roadMonsterWidth / 18;
                                spawMonsterTF = PoolBoss.Spawn(monsterPrefabs[(int)currMonsterLevelList[i].enemyType].transform, new Vector3(spawPosX, -0.388f, spawPosZ), monsterPrefabs[(int)currMonsterLevelList[i].enemyType].transform.rotation, moveBgController.transform);
                            }
                            else {
                                spawPosX = minXpos + tempList[j] * moveBgController.roadMonsterWidth / 9 - moveBgController.roadMonsterWidth / 18;
                                spawMonsterTF = PoolBoss.Spawn(monsterPrefabs[(int)ENEMY_TYPE.TORCH].transform, new Vector3(spawPosX, -0.388f, spawPosZ), monsterPrefabs[(int)currMonsterLevelList[i].enemyType].transform.rotation, moveBgController.transform);
                            }
                            if (spawMonsterTF != null)
                            {
                                currMonsterList.Add(spawMonsterTF.gameObject.GetComponent<idleHuntMonsterController>());
                            }
                        }
                        
                    }
                    else {
                        // Maps spawnX onto a lane. For example, spawnX 1 gives (int)(9 * 6 / 10) =
                        // 5, and spawnX -5 gives 0, which is then raised to 1.
                        int spawnIndex = (int)(9 * (currMonsterLevelList[i].spawnX + 5f) / 10f);

                        if (spawnIndex < 1) {
                            spawnIndex = 1;
                        }

                        List<int> tempList = new List<int>();
                        List<int> sourceList = new List<int>();
                        int random_index = 0;
                        for (int j = 1; j < 10; j++)
                        {
                            sourceList.Add(j);
                        }
                        for (int j = 0; j < 9; j++)
                        {
                            random_index = UnityEngine.Random.Range(0, sourceList.Count);
                            tempList.Add(sourceList[random_index]);
                            sourceList.Remove(sourceList[random_index]);
                        }
                        for (int j = 0; j < tempList.Count; j++) {
                            // This lane and the one below it get a door, and every other lane
                            // gets a torch. Lane 1 has no lane below it, so lane 2 is used as
                            // its partner. The shuffled order does not matter here, because the
                            // position depends only on the lane value.
                            if (spawnIndex == tempList[j])
                            {
                                spawPosX = minXpos + tempList[j] * moveBgController.roadMonsterWidth / 9 - moveBgController.roadMonsterWidth / 18;
                                spawMonsterTF = PoolBoss.Spawn(monsterPrefabs[(int)ENEMY_TYPE.DOOR].transform, new Vector3(spawPosX, -0.388f, spawPosZ), monsterPrefabs[(int)currMonsterLevelList[i].enemyType].transform.rotation, moveBgController.transform);
                            }
                            else if (spawnIndex == 1 && 2 == tempList[j] || spawnIndex == 9 && 8 == tempList[j] || (spawnIndex-1) == tempList[j])
                            {
                                spawPosX = minXpos + tempList[j] * moveBgController.roadMonsterWidth / 9 - moveBgController.roadMonsterWidth / 18;
                                spawMonsterTF = PoolBoss.Spawn(monsterPrefabs[(int)ENEMY_TYPE.DOOR].transform, new Vector3(spawPosX, -0.388f, spawPosZ), monsterPrefabs[(int)currMonsterLevelList[i].enemyType].transform.rotation, moveBgController.transform);
                            }
                            else
                            {
                                spawPosX = minXpos + tempList[j] * moveBgController.roadMonsterWidth / 9 - moveBgController.roadMonsterWidth / 18;
                                spawMonsterTF = PoolBoss.Spawn(monsterPrefabs[(int)ENEMY_TYPE.TORCH].transform, new Vector3(spawPosX, -0.388f, spawPosZ), monsterPrefabs[(int)currMonsterLevelList[i].enemyType].transform.rotation, moveBgController.transform);
                            }
                            if (spawMonsterTF != null)
                            {
                                currMonsterList.Add(spawMonsterTF.gameObject.GetComponent<idleHuntMonsterController>());
                            }
                        }

                    }
                }
                // RemoveAt followed by break keeps the index valid and limits each call to one
                // entry.
                currMonsterLevelList.RemoveAt(i);

                break;
            }
        }
    }

    /// <summary>
    /// Despawns at most one monster per call, the first found more than half of upLength behind the
    /// archer hero. It also turns off the navigation agent of monsters already behind the hero.
    /// </summary>
    public void checkInvisibleMonsters() {

        float spawnBehind = currArcherHero.transform.position.z - moveBgController.upLength * 0.5f;

        moveItemList.Clear();
       
        for (int i = 0; i < currMonsterList.Count; i++)
        {
            // Removing and then breaking avoids skipping the element that shifts into index i.
            if(currMonsterList[i].transform.position.z < spawnBehind)
            {
                PoolBoss.Despawn(currMonsterList[i].transform);
                currMonsterList.RemoveAt(i);
                break;
            }
            else
            {
                if (currMonsterList[i].transform.position.z < currArcherHero.transform.position.z)
                {
                    if (currMonsterList[i].navMeshAgent != null)
                    {
                        if (currMonsterList[i].navMeshAgent.enabled == true)
                        {
                            currMonsterList[i].navMeshAgent.enabled = false;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Spawns the entry stored under levelShowID at a random point on the line from pos1 to pos2. A
    /// boss entry is scaled up and strengthened, and the boss banner is shown.
    /// </summary>
    public void showLevelMonster(int levelShowID) {

        enemyConfig attributeConfig;
        levelShowMonsterAtrribDic.TryGetValue(levelShowID, out attributeConfig);

        Vector3 spawPos0 = monsterSpawenGrp.transform.Find("spawnPosGrp/pos1").position;
        Vector3 spawPos1 = monsterSpawenGrp.transform.Find("spawnPosGrp/pos2").position; 

        Vector3 spawnPointPos = Vector3.zero;

        float randomFlag = UnityEngine.Random.Range(0f, 1f);
        spawnPointPos = spawPos0 + (spawPos1 - spawPos0) * randomFlag;
        
        Transform burnMonster = PoolBoss.Spawn(monsterPrefabs[(int)attributeConfig.enemyType].transform, spawnPointPos, monsterPrefabs[(int)attributeConfig.enemyType].transform.rotation, null);
        
        if (burnMonster != null)
        {
            burnMonster.gameObject.GetComponent<idleHuntMonsterController>().oriBurnPos = spawnPointPos;
            // A boss is 1.3 times larger, moves at 0.75 times the agent speed, and has double
            // health; for example, 100 health becomes 200.
            if (attributeConfig.isBoss)
            {
                burnMonster.localScale *= 1.3f;
                burnMonster.gameObject.GetComponent<idleHuntMonsterController>().boosCrown.SetActive(true);
                burnMonster.gameObject.GetComponent<idleHuntMonsterController>().navMeshAgent.speed *= 0.75f;
                burnMonster.gameObject.GetComponent<idleHuntMonsterController>().currentHealth *= 2f;
                burnMonster.gameObject.GetComponent<idleHuntMonsterController>().isBoss = true;
                uiController.gamestateGrp.transform.Find("bossInfor").gameObject.SetActive(true);
                uiController.gamestateGrp.transform.Find("bossInfor").gameObject.GetComponent<TextFxUGUI>().AnimationManager.PlayAnimation(0, 0);
            }
            currMonsterList.Add(burnMonster.gameObject.GetComponent<idleHuntMonsterController>());
        }
        uiController.refreshGameStatusUI();
    }
    #endregion

    #region GameData

    /// <summary>
    /// The first instance claims Instance; a second one leaves it as it was.
    /// </summary>
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    /// <summary>
    /// Sets up lists and state, then restores progress before building anything from it. Armies and
    /// the level are created from the loaded record, and the main menu is shown last.
    /// </summary>
    void Start()
    {
        spearList = new List<Transform>();
        currMonsterList = new List<idleHuntMonsterController>();
        heroMainCameraOriPos = heroMainCamera.position;
        currFullPowrTime = baseFullPowerTime;
        currLevelSucceed = false;
        isRevived = false;
        // Must run before creatAreaHeros and creatLevel, because both read gameStutasData.
        loadGame();
        creatAreaHeros(true);
        // The screen never dims while the game runs.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // Screen bounds for touch clamping, plus their world-space corners as seen from the main
        // camera.
        VIEW_PORT_LEFT_BOTTOM = new Vector3(0, 0, 0);
        VIEW_PORT_RIGHT_TOP = new Vector3(Screen.width, Screen.height, 0);
        min = Camera.main.ScreenToWorldPoint(VIEW_PORT_LEFT_BOTTOM);
        max = Camera.main.ScreenToWorldPoint(VIEW_PORT_RIGHT_TOP);
        clampPos = Vector3.zero;

        currAttackMonster = null;
        rabbitRunDistDic = new Dictionary<float, idleHuntMonsterController>();
        rabbitRunDistList = new List<float>();

        levelShowMonsterAtrribDic = new Dictionary<int, enemyConfig>();
        nearestMonstersArray = new GameObject[15];
        heroBuyRandomList = new List<heroArmyAttrib>();
        moveItemList = new List<int>();
        
        // Builds the saved level; loadGame has already wrapped a level beyond levelConfigs.Length
        // back to 1.
        creatLevel(gameStutasData.gameData.gameLevel);

        setMainMenuCameraPos();
        isGameStarted = false;
        uiController.showMainMenu();
    }

    /// <summary>
    /// Restores the camera position captured in Start.
    /// </summary>
    public void setMainMenuCameraPos() {
        heroMainCamera.position = heroMainCameraOriPos;
    }

    public bool isCameraToFightPos;

    public bool isStartShot;

    public bool isReloading;

    public GameObject[] nearestMonstersArray;

    public GameObject heroUpdateEffect;

    public GameObject newAreaEffect;

    /// <summary>
    /// Sets the flag that HandleTouch requires before a tap can shoot, then shows the fight start
    /// menu.
    /// </summary>
    public void finishedCameraFight() {
        isCameraToFightPos = true;
        uiController.showFightStartMenu();
    }

    /// <summary>
    /// Derives current stats from saved upgrade levels, with level 1 meaning no bonus. For example,
    /// heroBaseBlood 100, an add of 20 and bloodLevel 3 give MaxLife 140. A run speed of 4 at level
    /// 3 with a 0.1 percent factor gives 4.8.
    /// </summary>
    public void updateHerosStatus(){
        attrib.currShotSpeed = Instance.basePower;

        attrib.MaxLife = Instance.heroBaseBlood + (Instance.gameStutasData.gameData.bloodLevel - 1) * Instance.heroBaseBloodUpdateAdd;
        attrib.currLife = attrib.MaxLife;

        attrib.MaxSpearNum = Instance.heroBaseSpearNum + (Instance.gameStutasData.gameData.spearNumLevel - 1) * Instance.heroBaseSpearNumUpdateAdd;
        attrib.currSpearNum = attrib.MaxSpearNum;

        attrib.runSpeed = Instance.heroBaseRunSpeed + Instance.heroBaseRunSpeed * (Instance.gameStutasData.gameData.runSpeedLevel - 1) * Instance.heroBaseRunSpeedUpdatePercent;

        // For example, baseMaxPower 10 with spearPowerLevel 3 and basePowerUpdatePercent 0.2 gives
        // 10 * 1.4 = 14.
        Instance.currMaxPower = Instance.baseMaxPower * (1 + (Instance.gameStutasData.gameData.spearPowerLevel - 1) * Instance.basePowerUpdatePercent);

    }

    /// <summary>
    /// Delegates to the archer hero's own reset.
    /// </summary>
    public void resetHeroPos() {
        currArcherHero.resetHero();
    }

    /// <summary>
    /// Rebuilds each saved army in its area, one copy per level, as addNewHero does.
    /// </summary>
    public void creatAreaHeros(bool isInit) {
        for (int i = 0; i < gameStutasData.gameData.heroAreaList.Count; i++)
        {
            gameSaveData.heroAreaAttribute army = gameStutasData.gameData.heroAreaList[i];
            // A level-L army spawns L copies of prefab L - 1, each placed by slot j of
            // heroPosAttribs[L - 1].
            for (int j = 0; j < army.heroAreaLevel; j++)
            {
                Transform currHero = PoolBoss.Spawn(heroPrefabs[army.heroType].heroPrefab[army.heroAreaLevel - 1].transform, heroPrefabs[army.heroType].heroPrefab[army.heroAreaLevel - 1].transform.position, heroPrefabs[army.heroType].heroPrefab[army.heroAreaLevel - 1].transform.rotation, sceneGrp.transform.Find("BaseTribeGrp/mergeArea/area" + army.areaID.ToString() + "/heroGrp"));

                currHero.gameObject.GetComponent<idleHuntHeroController>().oriLocalPostion = heroPosAttribs[army.heroAreaLevel - 1].heroPos[j].transform.localPosition;
                currHero.gameObject.GetComponent<idleHuntHeroController>().stopNavFunc();
                currHero.gameObject.GetComponent<idleHuntHeroController>().belongedToAreaID = army.areaID;
                currHero.localScale = new Vector3(2.857143f, 0.2f, 2.857143f);

                currHeroList.Add(currHero.gameObject.GetComponent<idleHuntHeroController>());
            }
        }
    }

    /// <summary>
    /// Used when no save file exists: a fresh record is added as a component on this object and
    /// initialized.
    /// </summary>
    public void creatGameData() {

        Debug.Log("Can't load from file " + gameDataFile + " file does not exist, then init all game data.");
        gameStutasData = this.gameObject.AddComponent<gameSaveData>();
        gameStutasData.initGameSaveData();
    }

    public bool isFirstLevelTutorialFinished;

    /// <summary>
    /// With no file, fresh data is created and nothing else runs. Otherwise the record is read, an
    /// out-of-range level is reset to 1, and the sound options are applied to the UI.
    /// </summary>
    public void loadGame()
    {
        if (!ES3.FileExists(gameDataFile))
        {
            creatGameData();
            return;
        }
        using (var reader = ES3Reader.Create(gameDataFile))
        {
            gameStutasData = reader.Read<gameSaveData>(gameDataTag);

            // Guards against a save from a build with more levels, since creatLevel indexes
            // levelConfigs[level - 1].
            if (gameStutasData.gameData.gameLevel > levelConfigs.Length)
            {
                gameStutasData.gameData.gameLevel = 1;
            }

            // Each option handler receives the inverse of the stored flag.
            uiController.musicOptionClick(!gameStutasData.gameData.isMusicOn);
            uiController.soundEffectOptionClick(!gameStutasData.gameData.isSoundOn);
            uiController.vibrateOptionClick(!gameStutasData.gameData.isVibrateOn);
        }
        // Restores the in-memory first-level tutorial flag from its own key.
        if (isTutorialFinished(999)) {
            isFirstLevelTutorialFinished = true;
        }
    }

    /// <summary>
    /// Writes the whole record under gameDataTag. An empty offline time is always stamped first,
    /// while an existing one is refreshed only when haveGotOfflineGoldNow is set.
    /// </summary>
    public void saveGame()
    {

        if (gameStutasData != null)
        {
            using (var writer = ES3Writer.Create(gameDataFile, new ES3Settings()))
            {
                if (gameStutasData.gameData.currGameOffTime != "")
                {
                    if (haveGotOfflineGoldNow)
                    {
                        gameStutasData.gameData.currGameOffTime = saveCurrentTimeToString();
                    }
                }
                else
                {
                    gameStutasData.gameData.currGameOffTime = saveCurrentTimeToString();
                }

                writer.Write<gameSaveData>(gameDataTag, gameStutasData);

                // The writer builds the data in memory, and Save commits it to the file.
                writer.Save();
            }
        }

    }

    /// <summary>
    /// DateTime.ToBinary packs the time and its kind into one long, which DateTime.FromBinary can
    /// turn back into the same time. The result is also kept in gameCurrentTimeStr.
    /// </summary>
    private string saveCurrentTimeToString()
    {
        return gameCurrentTimeStr = (System.DateTime.Now.ToBinary().ToString());
    }

    /// <summary>
    /// Quitting and pausing both set LeaveGameFlag in the default save file and then write the
    /// record.
    /// </summary>
    void OnApplicationQuit()
    {
        ES3.Save<bool>("LeaveGameFlag", true);
        saveGame();
    }

    void OnApplicationFocus(bool isFocus)
    {

    }

    void OnApplicationPause(bool isPause)
    {
        if (isPause)
        {
            ES3.Save<bool>("LeaveGameFlag", true);
            saveGame();
        }
    }

    public void startRefreshUI() {
        uiController.refreshGameStatusUI();
    }
    #endregion

    #region HeroController
    /// <summary>
    /// Input is polled every frame here.
    /// </summary>
    void Update()
    {
        handleTouches();
    }

    /// <summary>
    /// Changes only the in-memory record; nothing reaches disk until saveGame runs.
    /// </summary>
    public void gameAddMoney(int coinValue, bool isDiamond) {
        if (isDiamond)
        {
            gameStutasData.gameData.gameDiamond += coinValue * 1;
        }
        else
        {
            gameStutasData.gameData.gameMoney += coinValue * 1;
        }
    }

    /// <summary>
    /// Resets per-level state and queues the level's spawns. The ENDPOINT entry goes after the last
    /// regular entry unless that entry is an elephant, and boss entries go last. It then shows the
    /// scene and pre-spawns entries already inside the horizon.
    /// </summary>
    public void creatLevel(int level) {
        levelDelayFinished = false;
        isWaitingForResult = false;
        currLevelSucceed = false;
        isRevived = false;
        levelTreasureReward = 0;
        levelCurrReward = 0;
        currMonsterList.Clear();
        currMonsterLevelList.Clear();
        spearList.Clear();
        totalLevelAnimals = 0f;
        killedLevelAnimals = 0f;
        // Re-enables the touch pad that showLevelResult switches off.
        touchPadController.activated = true;

        for (int i = 0; i < levelConfigs[level - 1].enemyConfigs.Length; i++)
        {
            currMonsterLevelList.Add(levelConfigs[level - 1].enemyConfigs[i]);
            // The ENDPOINT sits 25 spawnZ units beyond the last regular entry; with
            // roadMonsterWidth 10, that is 25 world units further on.
            if (i == (levelConfigs[level - 1].enemyConfigs.Length - 1) && levelConfigs[level - 1].enemyConfigs[i].enemyType != ENEMY_TYPE.ELEPHANT && levelConfigs[level - 1].enemyConfigs[i].enemyType != ENEMY_TYPE.ELEPHANT_2)
            {
                enemyConfig actNode = new enemyConfig();
                actNode.enemyType = ENEMY_TYPE.ENDPOINT;
                actNode.spawnZ = levelConfigs[level - 1].enemyConfigs[i].spawnZ + 25f;
                actNode.spawnX = 0f;
                currMonsterLevelList.Add(actNode);
            }
            // Counts bears, boars and elephants into totalLevelAnimals; killedLevelAnimals starts
            // again from zero.
            if (levelConfigs[level - 1].enemyConfigs[i].enemyType == ENEMY_TYPE.BEAR || levelConfigs[level - 1].enemyConfigs[i].enemyType == ENEMY_TYPE.BEAR_2 || 
                levelConfigs[level - 1].enemyConfigs[i].enemyType == ENEMY_TYPE.BOAR || levelConfigs[level - 1].enemyConfigs[i].enemyType == ENEMY_TYPE.BOAR_2 || levelConfigs[level - 1].enemyConfigs[i].enemyType == ENEMY_TYPE.BOAR_3 ||
                levelConfigs[level - 1].enemyConfigs[i].enemyType == ENEMY_TYPE.ELEPHANT || levelConfigs[level - 1].enemyConfigs[i].enemyType == ENEMY_TYPE.ELEPHANT_2)
            {
                totalLevelAnimals++;
            }
        }
        for (int i = 0; i < levelConfigs[level - 1].bossEnemyConfigs.Length; i++)
        {
            currMonsterLevelList.Add(levelConfigs[level - 1].bossEnemyConfigs[i]);
        }

        for (int i = 0; i < gameScenes.Length; i++)
        {
            gameScenes[i].currScene.SetActive(false);
        }

        // The scene is chosen from the saved gameLevel rather than the level argument.
        if (gameStutasData.gameData.gameLevel < 3)
        {
            gameScenes[0].currScene.SetActive(true);
            currSceneIndex = 0;
        }
        else {
            gameScenes[1].currScene.SetActive(true);
            currSceneIndex = 1;
        }
        moveBgController.setNewSceneParm();

        // Pre-spawning happens only once tutorial step 999 is done.
        if (isTutorialFinished(999))
        {
            float horizon;
            int showtLimitIndex = 0;
            float deltaZ = 0;

            // Finds the last queue index in front of the horizon. It stops at the first entry at
            // or past the horizon, so it relies on the queue being ordered by spawnZ.
            horizon = currArcherHero.transform.position.z + moveBgController.upLength * 0.75f - deltaZ;
            for (int i = 0; i < currMonsterLevelList.Count; i++)
            {
                float spawPosZ = sceneCenter.position.z + moveBgController.roadMonsterWidth * currMonsterLevelList[i].spawnZ / 10f;
                if (spawPosZ >= horizon)
                {
                    break;
                }
                showtLimitIndex = i;
            }
            // Each call spawns at most one entry, so the loop calls it once per index below
            // showtLimitIndex.
            for (int i = 0; i < showtLimitIndex; i++)
            {
                checkWildLevelMonsterShow(moveBgController.BgSpeed * 0.01f);
            }
        }

    }

    /// <summary>
    /// The UI choice at this slot selects which of four levels to raise: 0 attack, 1 move, 2 aim
    /// range, 3 life. Each stops at maxHeroSkillLevel, and other values change nothing.
    /// </summary>
    public void updateHeroSkill(int index) { 
     
        if(uiController.skillChooseIndex[index] == 0)
        {
            if (gameStutasData.gameData.heroAttackLevel < maxHeroSkillLevel) {
                gameStutasData.gameData.heroAttackLevel++;
            }
           
        } else if (uiController.skillChooseIndex[index] == 1) {
            if (gameStutasData.gameData.heroMoveLevel < maxHeroSkillLevel)
            {
                gameStutasData.gameData.heroMoveLevel++;
            }
        }
        else if (uiController.skillChooseIndex[index] == 2)
        {
            if (gameStutasData.gameData.heroAimRangeLevel < maxHeroSkillLevel)
            {
                gameStutasData.gameData.heroAimRangeLevel++;
            }
        }
        else if (uiController.skillChooseIndex[index] == 3)
        {
            if (gameStutasData.gameData.heroLifeLevel < maxHeroSkillLevel)
            {
                gameStutasData.gameData.heroLifeLevel++;
            }
        }
    }

    /// <summary>
    /// Unlocks one more area and recolors every outline. For example, going from 3 to 4 makes areas
    /// 0 to 3 black, plays the new-area effect on area 3, and leaves areas 4 to 14 gray.
    /// </summary>
    public void buyMoreArea() {
        gameStutasData.gameData.unlockedAreaNum++;
        
        for (int i = 0; i < maxMergeAreaNum; i++) {
            if (i < gameStutasData.gameData.unlockedAreaNum)
            {
                sceneGrp.transform.Find("BaseTribeGrp/mergeArea/area" + i.ToString() + "/areaOutline").gameObject.GetComponent<SpriteRenderer>().color = Color.black;
                if (i == (gameStutasData.gameData.unlockedAreaNum - 1))
                {
                    PoolBoss.Spawn(newAreaEffect.transform, sceneGrp.transform.Find("BaseTribeGrp/mergeArea/area" + i.ToString()).position, newAreaEffect.transform.rotation);
                }
            }
            else {
                sceneGrp.transform.Find("BaseTribeGrp/mergeArea/area" + i.ToString() + "/areaOutline").gameObject.GetComponent<SpriteRenderer>().color = Color.gray;
            }
        }
    }

    /// <summary>
    /// Picks an army by weight. Each entry draws a number below the remaining total and wins if the
    /// draw is under its weight; otherwise its weight is subtracted. For example, weights 1 and 3
    /// give 1/4 and 3/4.
    /// </summary>
    public heroArmyAttrib getNewHero() {
        
        heroArmyAttrib heroAttrib = null;
        // The pool is rebuilt on every call, so config changes apply to the next draw.
        heroBuyRandomList.Clear();
        float totalRate = 0;
        int randomIndex = 0;

        for (int j = 0; j < heroArmyConfigs.Length; j++) {
            for (int i = 0; i < heroArmyConfigs[j].armyAttribs.Length; i++)
            {
                totalRate += heroArmyConfigs[j].armyAttribs[i].showRate;
                heroBuyRandomList.Add(heroArmyConfigs[j].armyAttribs[i]);
            }
        }
        
        for (int i = 0; i < heroBuyRandomList.Count; i++)
        {
            // If no entry wins, randomIndex stays 0 and the first entry is returned.
            if (UnityEngine.Random.Range(0, totalRate) < heroBuyRandomList[i].showRate)
            {
                randomIndex = i;
                break;
            }
            else {
                totalRate -= heroBuyRandomList[i].showRate;
            }
        }
        heroAttrib = heroBuyRandomList[randomIndex];
        // While heroLevel is 1, the draw is overridden with the first army of the first config.
        if (gameStutasData.gameData.heroLevel == 1)
        {
            heroAttrib = heroArmyConfigs[0].armyAttribs[0];
        }
        return heroAttrib;
    }

    /// <summary>
    /// Shared with showNewHeroPutEffect, which runs later as a tween callback and needs the same
    /// area.
    /// </summary>
    int lastNewHeroPutAreaID;

    /// <summary>
    /// Puts a bought army into the first empty unlocked area, saves its record, and drops its group
    /// from one unit above with a tween that ends in the landing effect.
    /// </summary>
    public void addNewHero(heroArmyAttrib heroAttrib) {
        Transform currHero = null;
        // If no unlocked area is empty, the area id from the previous call is kept.
        for (int i = 0; i < maxMergeAreaNum; i++)
        {
            if (i < gameStutasData.gameData.unlockedAreaNum)
            {
                if (sceneGrp.transform.Find("BaseTribeGrp/mergeArea/area" + i.ToString() + "/heroGrp").gameObject.GetComponentInChildren<idleHuntHeroController>() == null)
                {
                    lastNewHeroPutAreaID = i;
                    break;
                }
            }
        }

        gameSaveData.heroAreaAttribute newHero = null;
        // Same spawn pattern as creatAreaHeros: level copies of prefab level - 1, in slots of
        // heroPosAttribs[level - 1].
        for (int i = 0; i < heroAttrib.level; i++)
        {
            currHero = PoolBoss.Spawn(heroPrefabs[heroAttrib.heroType].heroPrefab[heroAttrib.level - 1].transform, heroPrefabs[heroAttrib.heroType].heroPrefab[heroAttrib.level - 1].transform.position, heroPrefabs[heroAttrib.heroType].heroPrefab[heroAttrib.level - 1].transform.rotation, sceneGrp.transform.Find("BaseTribeGrp/mergeArea/area" + lastNewHeroPutAreaID.ToString() + "/heroGrp"));

            currHero.gameObject.GetComponent<idleHuntHeroController>().oriLocalPostion = heroPosAttribs[heroAttrib.level - 1].heroPos[i].transform.localPosition;
            currHero.gameObject.GetComponent<idleHuntHeroController>().stopNavFunc();
            currHero.gameObject.GetComponent<idleHuntHeroController>().belongedToAreaID = lastNewHeroPutAreaID;
            currHero.localScale = new Vector3(2.857143f, 0.2f, 2.857143f);

            currHeroList.Add(currHero.gameObject.GetComponent<idleHuntHeroController>());
        }
        

        // The army is saved in heroAreaList, so the next load rebuilds it.
        newHero = new gameSaveData.heroAreaAttribute();
        newHero.areaID = lastNewHeroPutAreaID;
        newHero.heroAreaLevel = heroAttrib.level;
        newHero.heroType = heroAttrib.heroType;
        gameStutasData.gameData.heroAreaList.Add(newHero);

        // The group is raised one unit, then after 0.4 seconds falls to local y 0 over 0.3
        // seconds.
        Vector3 heroPos = sceneGrp.transform.Find("BaseTribeGrp/mergeArea/area" + lastNewHeroPutAreaID.ToString() + "/heroGrp").localPosition;
        sceneGrp.transform.Find("BaseTribeGrp/mergeArea/area" + lastNewHeroPutAreaID.ToString() + "/heroGrp").localPosition = new Vector3(heroPos.x, heroPos.y +1f, heroPos.z);
        sceneGrp.transform.Find("BaseTribeGrp/mergeArea/area" + lastNewHeroPutAreaID.ToString() + "/heroGrp").DOLocalMoveY(0f, 0.3f).SetDelay(0.4f).SetEase(Ease.InExpo).OnComplete(showNewHeroPutEffect);
    }

    /// <summary>
    /// Plays the upgrade effect on the area that addNewHero filled last.
    /// </summary>
    public void showNewHeroPutEffect()
    {
        PoolBoss.Spawn(heroUpdateEffect.transform, sceneGrp.transform.Find("BaseTribeGrp/mergeArea/area" + lastNewHeroPutAreaID.ToString()).position, heroUpdateEffect.transform.rotation);
    }

    /// <summary>
    /// Raises heroLevel, which also raises the index 0 price in currLevelUpMoney.
    /// </summary>
    public void buyMoreHeros() {
        gameStutasData.gameData.heroLevel++;
        uiController.showGetArmyMenu();
    }

    /// <summary>
    /// True when any unlocked area has no hero under its heroGrp.
    /// </summary>
    public bool isHasEmptyArea() {
        bool isEmpty = false;
        for (int i = 0; i < maxMergeAreaNum; i++)
        {
            if (i < gameStutasData.gameData.unlockedAreaNum)
            {
                if (sceneGrp.transform.Find("BaseTribeGrp/mergeArea/area" + i.ToString() + "/heroGrp").gameObject.GetComponentInChildren<idleHuntHeroController>() == null)
                {
                    isEmpty = true;
                    break;
                }
            }
        }
        return isEmpty;
    }

    public void finishLevelDelay()
    {
        levelDelayFinished = true;
    }

    /// <summary>
    /// Starts the fight: input switches to shooting, the camera plays its tween, and the main menu
    /// hides.
    /// </summary>
    public void startCurrGame()
    {
        isGameStarted = true;
        heroMainCamera.gameObject.GetComponent<DOTweenAnimation>().DOPlay();
        uiController.mainMunGrp.SetActive(false);
    }

    /// <summary>
    /// Advances the level, wrapping past the last config to 1, then rebuilds it and returns to the
    /// main menu.
    /// </summary>
    public void nextLevel()
    {
        gameStutasData.gameData.gameLevel++;

        if (gameStutasData.gameData.gameLevel > levelConfigs.Length)
        {
            gameStutasData.gameData.gameLevel = 1;
        }

        resetHeroPos();

        creatLevel(gameStutasData.gameData.gameLevel);

        isGameStarted = false;
        isCameraToFightPos = false;
        isReloading = false;
        setMainMenuCameraPos();

        uiController.resetUI();
        uiController.showMainMenu();
    }

    /// <summary>
    /// Rebuilds the current level and returns to the main menu without advancing.
    /// </summary>
    public void backToMenuLevel()
    {
        if (gameStutasData.gameData.gameLevel > levelConfigs.Length)
        {
            gameStutasData.gameData.gameLevel = 1;
        }

        resetHeroPos();

        creatLevel(gameStutasData.gameData.gameLevel);

        isGameStarted = false;
        isCameraToFightPos = false;
        setMainMenuCameraPos();

        uiController.resetUI();
        uiController.showMainMenu();
    }

    /// <summary>
    /// Rebuilds the current level and goes straight to the fight start menu with the camera flag
    /// already set.
    /// </summary>
    public void restartLevel() {
        if (gameStutasData.gameData.gameLevel > levelConfigs.Length)
        {
            gameStutasData.gameData.gameLevel = 1;
        }

        resetHeroPos();

        creatLevel(gameStutasData.gameData.gameLevel);
        
        // Each hero's victory pose is stopped before the fight restarts.
        for (int i = 0; i< currHeroList.Count; i++) {
            currHeroList[i].victoryStop();
        }
        isGameStarted = true;
        isCameraToFightPos = true;
        uiController.resetUI();
        uiController.showFightStartMenu();
    }

    /// <summary>
    /// Saves, returns every pooled object to its pool, and reloads the active scene from scratch.
    /// </summary>
    public void restartScene()
    {
        saveGame();
        PoolBoss.DespawnAllPrefabs();
       
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// Brings the hero back and resumes the fight, then hides the result menu and the game state
    /// panel.
    /// </summary>
    public void reviveHero() {
        isRevived = true;
        currHero.heroRecovery();
        isGameStarted = true;
        // The death's pending result and its switched-off touch pad end with the revive.
        isWaitingForResult = false;
        touchPadController.activated = true;
        
        uiController.resultMenu.SetActive(false);
        uiController.gamestateGrp.SetActive(false);

        // The aim icon is re-centred and left hidden.
        uiController.aimIcon.SetActive(true);
        uiController.aimIcon.transform.localPosition = Vector3.zero;
        uiController.aimIcon.SetActive(false);

        uiController.lowBloodEffect.SetActive(false);

        uiController.refreshGameStatusUI();
    }

    /// <summary>
    /// These wrappers each forward to currHero.
    /// </summary>
    public void heroShowSpear() {
        currHero.showSpear();
    }

    public void heroRunbackStart(){

        currHero.backwardStart();
    }

    public void heroRunbackStop()
    {

        currHero.backwardStop();
    }

    public void heroRunforwardStart()
    {

        currHero.forwardStart();
    }

    public void heroRunforwardStop()
    {
        currHero.forwardStop();
    }

    /// <summary>
    /// Shots are ignored while fury is active.
    /// </summary>
    public void heroShotSpear() {
        if (!isFuryStart)
        {
            currHero.shotSpear();
        }
    }

    /// <summary>
    /// Ends the fight once. A second call while a result is pending or shown returns early. Input
    /// stops and flying spears are removed. A win plays the victory and shows the menu after 2
    /// seconds, and a loss shows it after 0.5 seconds.
    /// </summary>
    public void showLevelResult(bool isSucceed){
        if (isWaitingForResult){
            return;
        }
        if (uiController.resultMenu.activeSelf)
        {
            return;
        }
        currLevelSucceed = isSucceed;
        isWaitingForResult = true;
        isGameStarted = false;
        // Cancels a result menu already scheduled, so only this call's timing applies.
        CancelInvoke("showResultMenu");
        
        currAttackMonster = null;
        touchPadController.activated = false;
        // Each spear is detached from its parent before it returns to the pool.
        for (int i = 0; i < spearList.Count; i++)
        {
            if (spearList.Contains(spearList[i]))
            {
                spearList[i].SetParent(null);
                PoolBoss.Despawn(spearList[i]);
            }
        }
        spearList.Clear();
        if (currLevelSucceed)
        {
            allHuntsVictory();
            Invoke("showResultMenu",2f);
        }
        else
        {
            Invoke("showResultMenu",0.5f);
        }
    }

    /// <summary>
    /// Runs from the delayed Invoke. It despawns every live monster, clears the background trees,
    /// and shows the result for the stored outcome.
    /// </summary>
    public void showResultMenu() {
        isGameStarted = false;
        foreach(idleHuntMonsterController actMonster in currMonsterList) {
            PoolBoss.Despawn(actMonster.transform);
        }

        moveBgController.clearAllTrees();

        currMonsterList.Clear();
        uiController.showBattleResultMenu(currLevelSucceed);
    }

    public bool judgeAllMonsterDeath()
    {
        return false;
    }

    /// <summary>
    /// True only when currHeroList is empty.
    /// </summary>
    public bool judgeAllHeroDeath()
    {
        bool isDeath = false;
        if (currHeroList.Count == 0)
        {
            isDeath = true;
        }
        return isDeath;
    }

    /// <summary>
    /// Index 0 prices a new army at 100 + (heroLevel - 1) * 5, so heroLevel 5 costs 120. Index 1
    /// prices an area at 100 + (unlockedAreaNum - 3) * 10, so 5 areas cost 120. Any other index
    /// costs 0.
    /// </summary>
    public int currLevelUpMoney(int index)
    {
        int currCost = 0;
        if (index == 0)
        {
            currCost = 100 + (gameStutasData.gameData.heroLevel - 1)*5;
        }
        else if (index == 1)
        {
            currCost = 100 + (gameStutasData.gameData.unlockedAreaNum - 3) * 10;
        }
        return currCost;
    }

    /// <summary>
    /// Accumulates into levelTreasureReward, which creatLevel resets.
    /// </summary>
    public void addTreasureLevelReward(float hitMoney) {
        levelTreasureReward += hitMoney;
    }

    /// <summary>
    /// Pays levelCurrReward times 1, or times levelAdsBonus for the ad option; for example, 50 with
    /// a bonus of 3 pays 150.
    /// </summary>
    public void getLevelReward(bool isAdsBonus){
        int bonus = 1;
        if (isAdsBonus) {
            bonus = levelAdsBonus;
        }
        this.gameAddMoney(levelCurrReward * bonus, false);
        uiController.refreshGameStatusUI();
    }

    public void allHuntsRun() {
    }


    public void leaderRun()
    {
    }

    public void leaderStop() {
    }

    /// <summary>
    /// Goes through the Behavior Designer LeaderFollow task on heroGrp. Each follower agent gets
    /// its own behavior tree enabled and shows its spear.
    /// </summary>
    public void allFollowHuntsAttack()
    {

        if(heroGrp.GetComponent<BehaviorTree>().FindTaskWithName("Leader Follow") != null)
        {
            if(heroGrp.GetComponent<BehaviorTree>().FindTask<LeaderFollow>().agents.Length != 0)
            {
                for(int i=0;i < heroGrp.GetComponent<BehaviorTree>().FindTask<LeaderFollow>().agents.Length; i++)
                {
                    heroGrp.GetComponent<BehaviorTree>().FindTask<LeaderFollow>().agents[i].Value.GetComponent<BehaviorTree>().enabled = true;
                    heroGrp.GetComponent<BehaviorTree>().FindTask<LeaderFollow>().agents[i].Value.GetComponent<idleHuntHeroController>().showSpear();
                }
            }
        }
    }

    public void allFollowHuntsAttackStop() {

    }

    public void allHuntsStop(){
    }

    /// <summary>
    /// Starts the death of every hero in currHeroList.
    /// </summary>
    public void allHuntsFailed(){
        
        currAttackMonster = null;
        for (int i = 0; i < currHeroList.Count; i++)
        {
            currHeroList[i].deadStart();
        }
    }

    /// <summary>
    /// Only the archer hero plays the victory.
    /// </summary>
    public void allHuntsVictory()
    {
        currAttackMonster = null;

        currArcherHero.victoryStart();
    }

    /// <summary>
    /// Turns on the fury effect and doubles the animator speed for the leader and every follower.
    /// It then starts draining fury every 0.1 seconds.
    /// </summary>
    public void allHuntsFuryStart() {
        if (heroGrp.GetComponent<BehaviorTree>().FindTaskWithName("Leader Follow") != null)
        {
            if (heroGrp.GetComponent<BehaviorTree>().FindTask<LeaderFollow>().leader.Value != null)
            {
                heroGrp.GetComponent<BehaviorTree>().FindTask<LeaderFollow>().leader.Value.transform.Find("Stickman_01.c/furyEffect").gameObject.SetActive(true);
                heroGrp.GetComponent<BehaviorTree>().FindTask<LeaderFollow>().leader.Value.GetComponent<idleHuntHeroController>().heroAnimatior.speed = 2;
            }
            if (heroGrp.GetComponent<BehaviorTree>().FindTask<LeaderFollow>().agents.Length != 0)
            {
                for (int i = 0; i < heroGrp.GetComponent<BehaviorTree>().FindTask<LeaderFollow>().agents.Length; i++)
                {
                    heroGrp.GetComponent<BehaviorTree>().FindTask<LeaderFollow>().agents[i].Value.transform.Find("Stickman_01.c/furyEffect").gameObject.SetActive(true);
                    heroGrp.GetComponent<BehaviorTree>().FindTask<LeaderFollow>().agents[i].Value.GetComponent<idleHuntHeroController>().heroAnimatior.speed = 2;
                }
            }
        }
        InvokeRepeating("countFury", 0.1f, 0.1f);
    }

    /// <summary>
    /// Runs every 0.1 seconds. It stops repeating when fury reaches zero but does not call
    /// allHuntsFuryStop.
    /// </summary>
    public void countFury() {
        // For example, a max of 100 over 5 seconds gives 50 ticks of 2 each, so a full bar empties
        // in 5 seconds.
        currentFuryValue -= baseFuryMaxValue / (furyDurationTime / 0.1f);
        if (currentFuryValue <= 0) {
            currentFuryValue = 0;
            CancelInvoke("countFury");
        }
        uiController.refreshGameStatusUI();
    }

    /// <summary>
    /// Turns off the fury effects and sets the animator speed back to 1 for the leader and every
    /// follower.
    /// </summary>
    public void allHuntsFuryStop() {
        if (heroGrp.GetComponent<BehaviorTree>().FindTaskWithName("Leader Follow") != null)
        {
            if (heroGrp.GetComponent<BehaviorTree>().FindTask<LeaderFollow>().leader.Value != null)
            {
                heroGrp.GetComponent<BehaviorTree>().FindTask<LeaderFollow>().leader.Value.transform.Find("Stickman_01.c/furyEffect").gameObject.SetActive(false);
                heroGrp.GetComponent<BehaviorTree>().FindTask<LeaderFollow>().leader.Value.GetComponent<idleHuntHeroController>().heroAnimatior.speed = 1;
            }
            if (heroGrp.GetComponent<BehaviorTree>().FindTask<LeaderFollow>().agents.Length != 0)
            {
                for (int i = 0; i < heroGrp.GetComponent<BehaviorTree>().FindTask<LeaderFollow>().agents.Length; i++)
                {
                    heroGrp.GetComponent<BehaviorTree>().FindTask<LeaderFollow>().agents[i].Value.transform.Find("Stickman_01.c/furyEffect").gameObject.SetActive(false);
                    heroGrp.GetComponent<BehaviorTree>().FindTask<LeaderFollow>().agents[i].Value.GetComponent<idleHuntHeroController>().heroAnimatior.speed = 1;
                }
            }
        }
    }
    #endregion
}
#endregion
