// The start's scene, built in code as the engine would load the game's scene: every object that a
// script finds by path or reads from a field, with placeholder values and no art. Prefabs are
// inactive objects outside the scene's roots, as assets are.
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tactical;
using BehaviorDesigner.Runtime.Tasks.Movement;
using BeldaTo;
using DG.Tweening;
using EnergyBarToolkit;
using TextFx;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds the hunt scene from code: a manager, a UI controller, cameras, the hero group, the
/// scrolling road, the merge board and the canvas, plus unparented inactive objects that serve as
/// prefabs. Build wires each object into the manager's or UI controller's fields while everything
/// is still inactive, and only then activates the roots, so a component that reads a field when it
/// wakes finds it already set.
/// </summary>
public static class HuntScene
{
    public const string Name = "huntMerge";
    /// <summary>
    /// The road runs along z, centred on x = RoadCenter; RoadWidth sizes the end-point trigger, the
    /// red-road skill strips and idleHeroMoveBg.roadMonsterWidth, and Ground is the y at which
    /// monsters, terrain tiles and spawn points stand.
    /// </summary>
    public const float RoadCenter = -2.915f, RoadWidth = 3.287f, Ground = -0.388f;
    /// <summary>
    /// The main camera starts at MenuCameraPos, and the tween built in Build moves it to
    /// FightCameraPos over 1.5 seconds.
    /// </summary>
    public static readonly Vector3 MenuCameraPos = new Vector3(RoadCenter, 7f, -19f), FightCameraPos = new Vector3(RoadCenter, 4f, -3.5f);
    /// <summary>
    /// Touch pad rectangle in Rect order: x 0, y 900, 720 wide and 380 high.
    /// </summary>
    public static readonly Rect TouchPadArea = new Rect(0, 900, 720, 380);
    /// <summary>
    /// Every object made with a null parent lands here, inactive, in creation order; Build resets
    /// the list on each call and activates its contents at the end.
    /// </summary>
    static List<GameObject> roots;
    /// <summary>
    /// Set in BuildPrefabs before any Hunter call, because Hunter copies these into each hunter it
    /// makes; a hunter built before them would get nulls.
    /// </summary>
    static GameObject spearPrefab, arrowPrefab;

    /// <summary>Builds the scene, then wakes its roots in order, as the engine does when it loads it.</summary>
    public static void Build(string sceneName)
    {
        // Reset first so that a second Build does not reactivate roots from an earlier one.
        roots = new List<GameObject>();
        // The manager is the first root made, so it is also the first one activated by the loop at
        // the end.
        GameObject managerObject = Node("GameManager", null, Vector3.zero);
        var manager = managerObject.AddComponent<idleHeroGameManager>();
        var ui = Node("UIController", null, Vector3.zero).AddComponent<UIController>();
        manager.uiController = ui;
        // Must come before BuildBase, which paints each area with areaMode[0], and before the
        // loops that read these arrays.
        SetNumbers(manager);

        GameObject cameraObject = Node("MainCamera", null, MenuCameraPos);
        cameraObject.tag = "MainCamera";
        // Pitched 45 degrees down.
        cameraObject.transform.rotation = Quaternion.Euler(45, 0, 0);
        cameraObject.AddComponent<Camera>();
        manager.bgmController = cameraObject.AddComponent<AudioSource>();
        // When the move to the fight position completes, the tween sends finishedCameraFight to
        // the GameManager object, which holds idleHeroGameManager.
        DOTweenAnimation cameraTween = Tween(cameraObject, DOTweenAnimation.Kind.LocalMove, FightCameraPos, 1.5f);
        cameraTween.onCompleteTarget = managerObject;
        cameraTween.onCompleteMessage = "finishedCameraFight";
        cameraObject.AddComponent<PeriodicShake>();
        manager.heroMainCamera = cameraObject.transform;

        // Order matters here: BuildPrefabs sets the bullet prefabs that Hunter reads in BuildHero,
        // BuildHero sets currArcherHero for the follow camera and touch pad below, and BuildRoad
        // sets moveBgController whose handlers the touch pad takes.
        BuildPrefabs(manager);
        BuildHero(manager);
        BuildRoad(manager);
        BuildBase(manager);
        BuildUI(manager, ui);

        GameObject followCamera = Node("FollowCamera", null, new Vector3(RoadCenter, 3f, -4f));
        followCamera.AddComponent<Camera>();
        followCamera.AddComponent<idlePlayerFollowCamera>().PlayerTransform = manager.currArcherHero.transform;

        var pad = Node("TouchPad", null, Vector3.zero).AddComponent<ETCTouchPad>();
        pad.area = TouchPadArea;
        // Pressing the pad calls touchHandSetSpeed on the road mover and lifting calls
        // releaseHandSetSpeed; the pad's axis drives the hero's transform.
        pad.onTouchStart = manager.moveBgController.touchHandSetSpeed;
        pad.onTouchUp = manager.moveBgController.releaseHandSetSpeed;
        pad.axisTarget = manager.currArcherHero.transform;
        manager.touchPadController = pad;
        Node("EventSystem", null, Vector3.zero).AddComponent<EventSystem>();

        // Activates each root in creation order: GameManager, UIController, MainCamera, HeroGrp,
        // MoveBg, MonsterSpawnGrp, SceneGrp, Canvas, FollowCamera, TouchPad, EventSystem. Prefabs
        // are not in the list and stay inactive, and NewHeroCamera was taken out of it in BuildUI.
        foreach (GameObject root in roots) root.SetActive(true);
    }

    static void SetNumbers(idleHeroGameManager manager)
    {
        manager.basePower = 2f;
        manager.baseMaxPower = 10f;
        manager.basePowerUpdatePercent = 0.1f;
        manager.currMaxPower = 10f;
        manager.heroBaseBlood = 100;
        manager.heroBaseBloodUpdateAdd = 20;
        manager.heroBaseSpearNum = 5;
        manager.heroBaseSpearNumUpdateAdd = 1;
        manager.heroBaseRunSpeed = 4f;
        manager.heroBaseRunSpeedUpdatePercent = 0.1f;
        manager.levelAdsBonus = 3;
        manager.baseFuryMaxValue = 30f;
        manager.furyDurationTime = 5f;
        manager.aimRadius = 6f;
        manager.aimBaseAngle = 50f;
        // Both arrays hold three entries, ordered from largest to smallest.
        manager.coinBonusRate = new[] { 1f, 0.6f, 0.2f };
        manager.PowerMultiNum = new[] { 2f, 1.5f, 1f };
        // Three board materials, named normal, held and match; BuildBase paints every area with
        // the first.
        manager.areaMode = new[] { new Material { name = "areaNormal" }, new Material { name = "areaHeld" }, new Material { name = "areaMatch" } };
        // Four fail messages, one per reason.
        manager.failReasonStr = new[] { "Caught by an animal", "The hostage was caught", "Burned by a torch", "Caught in the blast" };
        string[] skillNames = { "Attack", "Run speed", "Aim range", "Shield" };
        manager.skillAttribs = new idleHeroGameManager.skillAttrib[4];
        // Four skills; skillIndex equals the slot index, showRate runs 1 to 4, and icon names
        // follow the same index, skillIcon0 to skillIcon3.
        for (int i = 0; i < 4; i++)
        {
            manager.skillAttribs[i] = new idleHeroGameManager.skillAttrib
            {
                skillIcon = new Sprite { name = "skillIcon" + i }, skillColor = Color.white, skillName = skillNames[i], showRate = i + 1, skillIndex = i
            };
        }
        // Three levels; Enemy takes the type, then spawnZ, then spawnX, and any enemies after the
        // first array become the level's bosses. Level 2 has one boss, TIGER_2 at z 220; levels 1
        // and 3 pass none, which yields an empty boss array, not null.
        manager.levelConfigs = new[]
        {
            Level(new[] { Enemy(ENEMY_TYPE.WOLF, 20, 0), Enemy(ENEMY_TYPE.WOLF, 35, 2.5f) }),
            // Past the first door row, levels 2 and 3 go on beyond the spawn horizon (about 90 spawnZ ahead).
            Level(new[] { Enemy(ENEMY_TYPE.BOAR_1, 20, 0), Enemy(ENEMY_TYPE.BRANCH, 30, 0), Enemy(ENEMY_TYPE.DOOR, 40, 0), Enemy(ENEMY_TYPE.ROCK, 150, -2),
                Enemy(ENEMY_TYPE.BEEHAVIE, 160, 0), Enemy(ENEMY_TYPE.TRACKDOOR, 175, -2), Enemy(ENEMY_TYPE.BOAR, 190, 0), Enemy(ENEMY_TYPE.ELEPHANT_2, 200, 0),
                Enemy(ENEMY_TYPE.BOAR_2, 210, 3) },
                Enemy(ENEMY_TYPE.TIGER_2, 220, 0)),
            Level(new[] { Enemy(ENEMY_TYPE.BEAR, 20, 0), Enemy(ENEMY_TYPE.DOOR, 35, 3), Enemy(ENEMY_TYPE.TIGER, 140, 0), Enemy(ENEMY_TYPE.BEAR_2, 150, -3),
                Enemy(ENEMY_TYPE.BOAR_3, 160, 0), Enemy(ENEMY_TYPE.ELEPHANT, 175, 0) }),
        };
        // Army takes heroType, level and showRate, where heroType 0, 1 and 2 are the HERO_TYPE
        // values NORMAL, BOW and CROSSBOW. The first config offers a level-1 unit at rate 60 and a
        // level-2 unit at rate 10; the other two offer one level-1 unit each.
        manager.heroArmyConfigs = new[]
        {
            new idleHeroGameManager.heroArmyConfig { armyAttribs = new[] { Army(0, 1, 60), Army(0, 2, 10) } },
            new idleHeroGameManager.heroArmyConfig { armyAttribs = new[] { Army(1, 1, 20) } },
            new idleHeroGameManager.heroArmyConfig { armyAttribs = new[] { Army(2, 1, 10) } },
        };
    }

    /// <summary>
    /// params lets callers list bosses after the enemy array; with none given, bossEnemyConfigs is
    /// an empty array.
    /// </summary>
    static idleHeroGameManager.levelConfig Level(idleHeroGameManager.enemyConfig[] enemies, params idleHeroGameManager.enemyConfig[] bosses)
    {
        return new idleHeroGameManager.levelConfig { enemyConfigs = enemies, bossEnemyConfigs = bosses };
    }

    static idleHeroGameManager.enemyConfig Enemy(ENEMY_TYPE type, float z, float x)
    {
        return new idleHeroGameManager.enemyConfig { enemyType = type, spawnZ = z, spawnX = x };
    }

    static idleHeroGameManager.heroArmyAttrib Army(int type, int level, float rate)
    {
        // Atk is set equal to level, so a level-2 army attacks with 2.
        return new idleHeroGameManager.heroArmyAttrib { heroType = type, level = level, Atk = level, showRate = rate };
    }

    static void BuildPrefabs(idleHeroGameManager manager)
    {
        // Sized to the 18 ENEMY_TYPE values and indexed by the enum's int value, so a new enemy
        // type needs a larger array or the store below throws IndexOutOfRangeException.
        manager.monsterPrefabs = new GameObject[18];
        foreach (ENEMY_TYPE type in System.Enum.GetValues(typeof(ENEMY_TYPE)))
        {
            manager.monsterPrefabs[(int)type] = MonsterPrefab(type);
        }
        // These must exist before the Hunter calls in the unit loop below, which copy them into
        // each unit.
        spearPrefab = Bullet("spear");
        arrowPrefab = Bullet("arrow");
        // The hostage gets an Animator, a slow agent, a solid box and a NORMALMAN controller, but
        // none of the aim and spear nodes that Hunter adds; its happy and cry children start
        // hidden.
        manager.hostageHeroPrefab = Prefab("hostage");
        Animator hostageAnimator = manager.hostageHeroPrefab.AddComponent<Animator>();
        manager.hostageHeroPrefab.AddComponent<NavMeshAgent>().speed = 1.2f;
        Box(manager.hostageHeroPrefab, new Vector3(0.4f, 1.6f, 0.4f), false);
        var hostage = manager.hostageHeroPrefab.AddComponent<idleHuntHeroController>();
        hostage.attrib.type = HERO_TYPE.NORMALMAN;
        hostage.heroAnimatior = hostageAnimator;
        Node("happy", manager.hostageHeroPrefab.transform, Vector3.zero, false);
        Node("cry", manager.hostageHeroPrefab.transform, Vector3.zero, false);

        // Two floating damage-number templates, normal and critical, each carrying a TextMeshPro.
        manager.monsterDmgNormalTxtEffect = Prefab("damageNumber").transform;
        manager.monsterDmgNormalTxtEffect.gameObject.AddComponent<TextMeshPro>();
        manager.monsterDmgCriticalTxtEffect = Prefab("damageNumberCritical").transform;
        manager.monsterDmgCriticalTxtEffect.gameObject.AddComponent<TextMeshPro>();
        manager.heroUpdateEffect = Prefab("heroUpdateEffect");
        manager.newAreaEffect = Prefab("newAreaEffect");

        // heroPrefabs[type].heroPrefab[level - 1] holds the unit of that HERO_TYPE and level,
        // named by the unit word plus the level: BOW at level 3 is archer3, stored at
        // heroPrefabs[1].heroPrefab[2].
        manager.heroPrefabs = new idleHeroGameManager.heroPrefabAttrib[3];
        string[] unitNames = { "spearman", "archer", "crossbowman" };
        for (int type = 0; type < 3; type++)
        {
            manager.heroPrefabs[type] = new idleHeroGameManager.heroPrefabAttrib { heroPrefab = new GameObject[5] };
            for (int level = 1; level <= 5; level++)
            {
                GameObject unit = Prefab(unitNames[type] + level);
                idleHuntHeroController controller = Hunter(unit, (HERO_TYPE)type, manager);
                // Pool units get detectAccuacy 1, while the running hero built in BuildHero gets
                // 20.
                controller.detectAccuacy = 1;
                manager.heroPrefabs[type].heroPrefab[level - 1] = unit;
            }
        }
        GameObject positions = Prefab("heroPosGrp");
        manager.heroPosAttribs = new idleHeroGameManager.heroPosAttrib[5];
        for (int level = 1; level <= 5; level++)
        {
            manager.heroPosAttribs[level - 1] = new idleHeroGameManager.heroPosAttrib { heroPos = new GameObject[level] };
            for (int j = 0; j < level; j++)
            {
                // Level n gets n markers spread evenly on a circle of radius 0.3 around the group
                // centre, 6.2831855 being 2π. For level 4 the angles are 0, π/2, π and 3π/2,
                // giving (0.3, 0, 0), (0, 0, 0.3), (-0.3, 0, 0) and (0, 0, -0.3); level 1 sits at
                // the centre.
                float angle = j * 6.2831855f / level;
                manager.heroPosAttribs[level - 1].heroPos[j] = Node("level" + level + "pos" + j, positions.transform,
                    level == 1 ? Vector3.zero : new Vector3(0.3f * Mathf.Cos(angle), 0, 0.3f * Mathf.Sin(angle)));
            }
        }
    }

    static GameObject MonsterPrefab(ENEMY_TYPE type)
    {
        // Named by the lower-cased enum name, so BOAR_1 becomes boar_1, and placed at ground
        // height.
        GameObject go = Prefab(type.ToString().ToLower());
        go.transform.position = new Vector3(0, Ground, 0);
        // Obstacles, doors, the hive and the end point are built in the cases and fall through to
        // the controller below; every animal type goes to AnimalPrefab, which adds its own
        // controller and returns.
        switch (type)
        {
            // Torches and rocks share the tracks tag and differ only in trigger size.
            case ENEMY_TYPE.TORCH:
                go.tag = "tracks";
                Box(go, new Vector3(0.3f, 1.2f, 0.3f), true);
                break;
            case ENEMY_TYPE.ROCK:
                go.tag = "tracks";
                Box(go, new Vector3(0.8f, 0.6f, 0.8f), true);
                break;
            // The branch is a low, wide trigger tagged jumpable.
            case ENEMY_TYPE.BRANCH:
                go.tag = "jumpable";
                Box(go, new Vector3(1.6f, 0.6f, 0.4f), true);
                break;
            // The door is a solid, non-trigger box with a 0.5-second tween that turns it 90
            // degrees about x, a NavMeshObstacle child and a hidden tutorial marker above it.
            case ENEMY_TYPE.DOOR:
                go.tag = "doorObstacle";
                Box(go, new Vector3(0.36f, 1.6f, 0.2f), false);
                Tween(go, DOTweenAnimation.Kind.LocalRotate, new Vector3(90, 0, 0), 0.5f);
                Node("door", go.transform, Vector3.zero).AddComponent<NavMeshObstacle>();
                Node("tutorialAimInfor", go.transform, Vector3.up * 2, false);
                break;
            // The track door's panel turns 90 degrees about y; its stick, 0.9 to the side, is the
            // trigger tagged trackDoor and slides 1.5 down from its start over 0.4 seconds.
            case ENEMY_TYPE.TRACKDOOR:
                Box(go, new Vector3(1.6f, 1.6f, 0.2f), false);
                Tween(Node("trackDoor", go.transform, Vector3.zero), DOTweenAnimation.Kind.LocalRotate, new Vector3(0, 90, 0), 0.5f);
                GameObject stick = Node("stick", go.transform, new Vector3(0.9f, 0, 0));
                stick.tag = "trackDoor";
                Box(stick, new Vector3(0.2f, 1.2f, 0.2f), true);
                Tween(stick, DOTweenAnimation.Kind.LocalMove, new Vector3(0, -1.5f, 0), 0.4f).relative = true;
                Node("tutorialAimInfor", go.transform, Vector3.up * 2, false);
                break;
            // The hive has its own capsule, a trigger tagged trackBeehive on its hive group, and a
            // blast trigger tagged exploreArea 6 units above it.
            case ENEMY_TYPE.BEEHAVIE:
                go.AddComponent<CapsuleCollider>().height = 1.4f;
                GameObject hive = Node("beehiveGrp", go.transform, Vector3.zero);
                hive.tag = "trackBeehive";
                Box(hive, new Vector3(0.6f, 1.4f, 0.6f), true);
                GameObject blast = Node("exploreArea", go.transform, new Vector3(0, 6f, 0));
                blast.tag = "exploreArea";
                Box(blast, new Vector3(1.2f, 1.2f, 1.2f), true);
                // The move tween sits on the hive object, but its target is the blast area's
                // transform.
                Tween(go, DOTweenAnimation.Kind.LocalMove, new Vector3(0, 0.5f, 0), 0.6f).target = blast.transform;
                Node("tutorialAimInfor", go.transform, Vector3.up * 2, false);
                break;
            case ENEMY_TYPE.ENDPOINT:
                // The end trigger spans the full road width; its win effect starts hidden.
                go.tag = "endPoint";
                Box(go, new Vector3(RoadWidth, 2f, 0.5f), true);
                Node("winEffect", go.transform, Vector3.zero, false);
                break;
            default:
                return AnimalPrefab(go, type);
        }
        var controller = go.AddComponent<idleHuntMonsterController>();
        controller.enemyType = type;
        // Only the end point gets a renderer here; animals get theirs on the body in AnimalPrefab.
        if (type == ENEMY_TYPE.ENDPOINT) controller._renderer = go.AddComponent<MeshRenderer>();
        return go;
    }

    static GameObject AnimalPrefab(GameObject go, ENEMY_TYPE type)
    {
        // Bears and elephants move at speed 1 and other animals at 2; health is 30 for elephants,
        // 9 for bears, 6 for tigers and 3 for wolves and boars.
        bool bear = type == ENEMY_TYPE.BEAR || type == ENEMY_TYPE.BEAR_2, elephant = type == ENEMY_TYPE.ELEPHANT || type == ENEMY_TYPE.ELEPHANT_2;
        bool tiger = type == ENEMY_TYPE.TIGER || type == ENEMY_TYPE.TIGER_2;
        go.tag = "animals";
        // Turned 180 degrees about y, so its forward points toward negative z, down the road.
        go.transform.rotation = Quaternion.Euler(0, 180, 0);
        Animator animator = go.AddComponent<Animator>();
        go.AddComponent<NavMeshAgent>().speed = elephant || bear ? 1f : 2f;
        // Trigger sizes: elephant 1.6 x 2 x 2, bear 1 x 1.4 x 1.2, any other animal 0.6 x 1 x 1.
        Box(go, elephant ? new Vector3(1.6f, 2f, 2f) : bear ? new Vector3(1f, 1.4f, 1.2f) : new Vector3(0.6f, 1f, 1f), true);
        go.AddComponent<EnergyBarSpawnerUGUI>();
        var controller = go.AddComponent<idleHuntMonsterController>();
        controller.enemyType = type;
        controller.startHealth = elephant ? 30f : bear ? 9f : tiger ? 6f : 3f;
        controller.baseDizzyTime = 2f;
        // Body and head carry separate tags, animalsBody and animalsHead, each with its own
        // Rigidbody; the renderer the controller uses is on the body.
        GameObject body = Node("body", go.transform, Vector3.up * 0.5f);
        body.tag = "animalsBody";
        body.AddComponent<Rigidbody>();
        controller._renderer = body.AddComponent<MeshRenderer>();
        GameObject head = Node("head", go.transform, new Vector3(0, 0.8f, 0.4f));
        head.tag = "animalsHead";
        head.AddComponent<Rigidbody>();
        // The crown and the dizzy effect start hidden.
        controller.boosCrown = Node("boosCrown", go.transform, Vector3.up * 1.5f, false);
        controller.dizzyEffect = Node("dizzyEffect", go.transform, Vector3.up * 1.2f, false);
        // Every animal maps isJumping to the Jump state with no message.
        Clip(animator, "isJumping", "Jump", null, 0);
        if (type == ENEMY_TYPE.WOLF)
        {
            Node("shotTutorialTxt", go.transform, Vector3.up * 1.5f, false).AddComponent<TextMeshPro>().text = "Hold to run, the hunter throws by himself";
            // Only the wolf adds a message on isDead, at time 1.
            Clip(animator, "isDead", null, "wolfSpecialDeathBugFix", 1f);
        }
        // The three numbered boar variants get a Boar child holding a CG node; the plain BOAR does
        // not.
        if (type == ENEMY_TYPE.BOAR_1 || type == ENEMY_TYPE.BOAR_2 || type == ENEMY_TYPE.BOAR_3) Node("CG", Node("Boar", go.transform, Vector3.zero).transform, Vector3.zero);
        if (bear) Node("tutorialAimInfor", go.transform, Vector3.up * 2, false);
        if (elephant)
        {
            // Elephants send attackHero at 0.6 and attackFinished at 1.2 on isAttacking; the
            // second entry has no state because the first already names Attack.
            Clip(animator, "isAttacking", "Attack", "attackHero", 0.6f);
            Clip(animator, "isAttacking", null, "attackFinished", 1.2f);
        }
        if (tiger)
        {
            Node("CG", Node("TigerCasual", go.transform, Vector3.zero).transform, Vector3.zero);
            // The tiger's Idle state gets a Common_RandomInt behaviour that sets idleIndex within
            // 0 to 3.
            animator.stateBehaviours.Add(new KeyValuePair<string, StateMachineBehaviour>("Idle", new Common_RandomInt { intparameterName = "idleIndex", minMax = new Vector2(0, 3) }));
            go.AddComponent<AnimationControl>();
            go.AddComponent<Common_AnimationControl>();
            go.AddComponent<Common_AnimSpeed>();
            go.AddComponent<Common_KillSwitch>();
        }
        return go;
    }

    static idleHuntHeroController Hunter(GameObject go, HERO_TYPE type, idleHeroGameManager manager)
    {
        Animator animator = go.AddComponent<Animator>();
        // The throw sends startShotSpear at 0.2 and finishShot at 0.5 on attackThrow, so the first
        // message always comes before the second.
        Clip(animator, "attackThrow", "Throw", "startShotSpear", 0.2f);
        Clip(animator, "attackThrow", null, "finishShot", 0.5f);
        var hunter = go.AddComponent<idleHuntHeroController>();
        hunter.attrib.type = type;
        hunter.heroAnimatior = animator;
        hunter.spearPrefab = spearPrefab;
        hunter.arrowPrefab = arrowPrefab;
        // aimCenter and aimIcon share height 0.3, with the icon 5 ahead.
        hunter.aimCenter = Node("aimCenter", go.transform, new Vector3(0, 0.3f, 0)).transform;
        Node("aim", go.transform, new Vector3(0, 0.3f, 0), false).AddComponent<SpriteRenderer>();
        hunter.aimIcon = Node("aimIcon", go.transform, new Vector3(0, 0.3f, 5f)).transform;
        hunter.shotPos = Node("shotPos", go.transform, new Vector3(0.2f, 1.2f, 0.3f)).transform;
        hunter.handSpear = Node("handSpear", go.transform, new Vector3(0.2f, 1.2f, 0f));
        hunter.shieldBack = Node("shieldBack", go.transform, new Vector3(0, 1f, -0.2f));
        // shieldBack starts shown and shieldHand hidden; ShieldLife is a hidden 2-second particle
        // system.
        hunter.shieldHand = Node("shieldHand", go.transform, new Vector3(-0.2f, 1f, 0.2f), false);
        Node("ShieldLife", go.transform, Vector3.up, false).AddComponent<ParticleSystem>().duration = 2f;
        GameObject body = Node("Stickman_01.c", go.transform, Vector3.zero);
        hunter._renderer = body.AddComponent<MeshRenderer>();
        Node("furyEffect", body.transform, Vector3.up, false);
        // 330 and 30 lie 30 degrees either side of 0.
        hunter.leftMaxAngle = 330f;
        hunter.rightMaxAngle = 30f;
        return hunter;
    }

    static GameObject Bullet(string name)
    {
        GameObject go = Prefab(name);
        // A thin trigger 0.8 long on z, the forward axis.
        Box(go, new Vector3(0.1f, 0.1f, 0.8f), true);
        go.AddComponent<Bullets>();
        Node("trail", go.transform, Vector3.zero).AddComponent<TrailRenderer>();
        return go;
    }

    static void BuildHero(idleHeroGameManager manager)
    {
        // HeroGrp stands at the road centre; the hero, mapCenter and the follower are placed
        // relative to it.
        GameObject group = Node("HeroGrp", null, new Vector3(RoadCenter, 0, 0));
        manager.heroGrp = group;
        manager.mapCenter = Node("mapCenter", group.transform, Vector3.zero).transform;
        GameObject hero = Node("hero", group.transform, Vector3.zero);
        Box(hero, new Vector3(0.5f, 1.8f, 0.5f), false);
        manager.currArcherHero = Hunter(hero, HERO_TYPE.NORMAL, manager);
        // currHero and currArcherHero refer to the same controller.
        manager.currArcherHero.detectAccuacy = 20f;
        manager.currHero = manager.currArcherHero;

        // The follower stands 0.8 to the right and 1 behind the hero; its own controller and
        // BehaviorTree are disabled, and the group's tree runs a LeaderFollow task with the hero
        // as leader and the follower as its one agent.
        GameObject follower = Node("follower", group.transform, new Vector3(0.8f, 0, -1f));
        Animator followerAnimator = follower.AddComponent<Animator>();
        var followerHunter = follower.AddComponent<idleHuntHeroController>();
        followerHunter.enabled = false;
        followerHunter.heroAnimatior = followerAnimator;
        followerHunter.handSpear = Node("handSpear", follower.transform, new Vector3(0.2f, 1.2f, 0f), false);
        Node("furyEffect", Node("Stickman_01.c", follower.transform, Vector3.zero).transform, Vector3.up, false);
        follower.AddComponent<BehaviorTree>().enabled = false;

        var tree = group.AddComponent<BehaviorTree>();
        tree.tasks.Add(new LeaderFollow
        {
            FriendlyName = "Leader Follow",
            leader = new SharedGameObject { Value = hero },
            agents = new[] { new SharedGameObject { Value = follower } }
        });

        // Strip widths are a third of the road, about 1.096, and a quarter, about 0.822, for each
        // of the two fourth groups.
        RedRoad(group, "thirdRedRoadGrp", RoadWidth / 3);
        RedRoad(group, "fourthRedRoadGrp1", RoadWidth / 4);
        RedRoad(group, "fourthRedRoadGrp2", RoadWidth / 4);
    }

    static void RedRoad(GameObject group, string name, float width)
    {
        // RedRoad starts hidden under its named group.
        GameObject road = Node("RedRoad", Node(name, group.transform, Vector3.zero).transform, Vector3.zero, false);
        road.tag = "skillAtk";
        road.AddComponent<ParticleSystem>().duration = 1f;
        // Box puts the centre at half the height; moving it 4 forward makes the 9-long strip run
        // from z -0.5 to 8.5 in its own space.
        Box(road, new Vector3(width, 1f, 9f), true).center = new Vector3(0, 0.5f, 4f);
    }

    static void BuildRoad(idleHeroGameManager manager)
    {
        GameObject road = Node("MoveBg", null, Vector3.zero);
        manager.sceneCenter = Node("sceneCenter", road.transform, Vector3.zero).transform;
        // Two road scenes, each with its own roadside and flower prefab names.
        manager.gameScenes = new[] { GameScene(road, 0, "tree", "flower"), GameScene(road, 1, "pine", "stone") };
        manager.moveBgController = road.AddComponent<idleHeroMoveBg>();
        manager.moveBgController.roadMonsterWidth = RoadWidth;

        GameObject spawn = Node("MonsterSpawnGrp", null, Vector3.zero);
        manager.monsterSpawenGrp = spawn;
        GameObject positions = Node("spawnPosGrp", spawn.transform, Vector3.zero);
        // Six spawn points across the road: x from RoadCenter - 1.25 to RoadCenter + 1.25 in steps
        // of 0.5, z rising from 9 to 14, so pos1 is at (-4.165, Ground, 9) and pos6 at (-1.665,
        // Ground, 14).
        for (int i = 1; i <= 6; i++)
        {
            Node("pos" + i, positions.transform, new Vector3(RoadCenter - 1.25f + (i - 1) * 0.5f, Ground, 8f + i));
        }
    }

    static idleHeroGameManager.gameSceneAttrib GameScene(GameObject road, int index, string roadside, string flower)
    {
        GameObject scene = Node("scene" + index, road.transform, Vector3.zero);
        var attrib = new idleHeroGameManager.gameSceneAttrib { currScene = scene };
        // The two terrain tiles stand at z 0 and 39 in the scene's space.
        attrib.terrainUp = Terrain(scene, "terrainUp", 0f);
        attrib.terrainDown = Terrain(scene, "terrainDown", 39f);
        // itemsPrefabs[0] holds the roadside pair and itemsPrefabs[1] the flower pair, each named
        // base plus 0 or 1, such as tree0 and tree1.
        attrib.itemsPrefabs = new[]
        {
            new idleHeroGameManager.gameSceneItemsAttrib { itemsPrefab = new[] { Prefab(roadside + "0"), Prefab(roadside + "1") } },
            new idleHeroGameManager.gameSceneItemsAttrib { itemsPrefab = new[] { Prefab(flower + "0"), Prefab(flower + "1") } },
        };
        return attrib;
    }

    static Transform Terrain(GameObject scene, string name, float z)
    {
        GameObject tile = Node(name, scene.transform, new Vector3(RoadCenter, Ground, z));
        // The 10 by 10 collider is scaled 1.65 on x and 4 on z, giving a tile 16.5 wide and 40
        // long.
        tile.transform.localScale = new Vector3(1.65f, 1f, 4f);
        tile.AddComponent<MeshCollider>().meshSize = new Vector3(10f, 0f, 10f);
        return tile.transform;
    }

    /// <summary>The merge board: 15 areas in five rows of three, area0 nearest the camera.</summary>
    static void BuildBase(idleHeroGameManager manager)
    {
        GameObject sceneGrp = Node("SceneGrp", null, Vector3.zero);
        manager.sceneGrp = sceneGrp;
        Transform board = Node("mergeArea", Node("BaseTribeGrp", sceneGrp.transform, Vector3.zero).transform, Vector3.zero).transform;
        // The area count comes from the manager. Column is i % 3 and row is i / 3 in integer
        // division, each step 1.2: area 4 is in column 1, x = RoadCenter, and row 1, z = -13.2.
        for (int i = 0; i < manager.maxMergeAreaNum; i++)
        {
            GameObject area = Node("area" + i, board, new Vector3(RoadCenter + (i % 3 - 1) * 1.2f, 0, -14.4f + i / 3 * 1.2f));
            GameObject bg = Node("areaBg", area.transform, Vector3.zero);
            bg.tag = "mergeArea";
            Box(bg, new Vector3(1f, 0.1f, 1f), false);
            bg.AddComponent<MeshRenderer>().material = manager.areaMode[0];
            // The first three outlines are black and the rest gray, matching the three areas a new
            // save unlocks.
            Node("areaOutline", area.transform, Vector3.zero).AddComponent<SpriteRenderer>().color = i < 3 ? Color.black : Color.gray;
            Node("heroGrp", area.transform, Vector3.zero);
        }
    }

    static void BuildUI(idleHeroGameManager manager, UIController ui)
    {
        // The canvas is a root built with a RectTransform.
        GameObject canvas = Node("Canvas", null, Vector3.zero, true, true);
        canvas.AddComponent<Canvas>();
        canvas.AddComponent<liusu>();
        ui.canvasGrp = canvas;
        Transform c = canvas.transform;
        ui.normalUpdateColor = Color.white;
        ui.disableUpdateColor = Color.gray;
        // Two slots, one per skill button in chooseSkillBg.
        ui.skillChooseIndex = new int[2];

        GameObject menu = UI("mainMunGrp", c);
        ui.mainMunGrp = menu;
        UI("LvelNum", menu.transform).AddComponent<TextMeshProUGUI>();
        GameObject info = UI("heroLevelInforGrp", menu.transform, false);
        GameObject levelBg = UI("levelBg", info.transform);
        // The level badge rocks 8 degrees about z for 0.1 seconds, four loops back and forth.
        DOTweenAnimation shake = Tween(levelBg, DOTweenAnimation.Kind.LocalRotate, new Vector3(0, 0, 8f), 0.1f);
        shake.loops = 4;
        shake.yoyo = true;
        // Five star slots, each holding a hidden inner star.
        for (int i = 0; i < 5; i++) UI("star", UI("star" + i, levelBg.transform).transform, false);
        UI("tutorialMergeGrp", menu.transform, false).AddComponent<Text>().text = "Drag a unit onto one of the same kind and level";
        UI("tutorialUpdateGrp", menu.transform).AddComponent<Text>().text = "Buy a unit";

        GameObject state = UI("gamestateGrp", c, false);
        ui.gamestateGrp = state;
        // Both fields refer to the same object.
        ui.fightStateGrp = state;
        // Each path is group/child: coinTxtGrp gets a moneyNum text and diamondTxtGrp a diamondNum
        // text, each with a pulse.
        foreach (string money in new[] { "coinTxtGrp/moneyNum", "diamondTxtGrp/diamondNum" })
        {
            GameObject text = UI(money.Split('/')[1], UI(money.Split('/')[0], state.transform).transform);
            text.AddComponent<TextMeshProUGUI>();
            Pulse(text);
        }
        GameObject power = UI("powerGrp", state.transform);
        UI("Des", power.transform).AddComponent<Text>().text = "Tap when the arrow is in the red";
        GameObject arrow = UI("arrow", power.transform);
        ((RectTransform)arrow.transform).anchoredPosition = new Vector2(-150, 0);
        // The arrow starts at x -150 and sweeps to 150 and back, 1.2 seconds each way, looping
        // forever and starting by itself; the red zone is 60 wide and orange1 50.
        DOTweenAnimation swing = Tween(arrow, DOTweenAnimation.Kind.AnchorPosX, new Vector3(150, 0, 0), 1.2f);
        swing.loops = -1;
        swing.yoyo = true;
        swing.autoPlay = true;
        ((RectTransform)UI("red", power.transform).transform).size = new Vector2(60, 20);
        ((RectTransform)UI("orange1", power.transform).transform).size = new Vector2(50, 20);
        // The three hidden labels read Perfect, Good and Miss, each name with Infor removed.
        foreach (string label in new[] { "PerfectInfor", "GoodInfor", "MissInfor" }) UI(label, power.transform, false).AddComponent<Text>().text = label.Replace("Infor", "");
        UI("powerIntervalMask", power.transform, false);
        GameObject progress = UI("progressGrp", state.transform);
        UI("progrssBg", progress.transform).AddComponent<EnergyBar>();
        UI("killedNum", progress.transform).AddComponent<TextMeshProUGUI>();
        UI("bossInfor", state.transform, false).AddComponent<TextFxUGUI>();
        ui.powerIcon = UI("powerIcon", state.transform);
        // The power icon and fury bar fills start empty.
        ui.powerIcon.AddComponent<Image>().fillAmount = 0f;
        ui.furyBtn = UI("furyBtn", state.transform);
        GameObject furyBar = UI("furyBar", ui.furyBtn.transform);
        furyBar.AddComponent<Image>().fillAmount = 0f;
        DOTweenAnimation pulse = Pulse(furyBar);
        // Loops of -1 replace Pulse's two, so the fury bar pulses without end.
        pulse.loops = -1;
        UI("furyEffect", ui.furyBtn.transform, false);
        UI("hand", ui.furyBtn.transform, false);
        ui.skillGrp = UI("skillGrp", state.transform);
        // Four skill slots, one per skillAttribs entry, each with a level number.
        for (int i = 0; i < 4; i++) UI("levelNum", UI("skill" + i, ui.skillGrp.transform).transform).AddComponent<TextMeshProUGUI>();
        ui.lowBloodEffect = UI("lowBloodEffect", state.transform, false);
        ui.scratchEffect = UI("scratchEffect", state.transform, false);
        ui.scratchEffect.AddComponent<ParticleSystem>().duration = 0.5f;

        GameObject result = UI("resultMenu", c, false);
        ui.resultMenu = result;
        // The fail text sits three deep: looseGrp, failResultGrp, Text.
        UI("Text", UI("failResultGrp", UI("looseGrp", result.transform).transform).transform).AddComponent<Text>();
        GameObject win = UI("winGrp", result.transform);
        GameObject choose = UI("chooseSkillBg", win.transform);
        // Two skill choices, each a button with icon, name and level texts plus a hidden iconFly
        // image.
        for (int i = 0; i < 2; i++)
        {
            GameObject skill = UI("skill" + i, choose.transform);
            skill.AddComponent<Button>();
            skill.AddComponent<Image>();
            UI("iconFly", skill.transform, false).AddComponent<Image>();
            UI("icon", skill.transform).AddComponent<Image>();
            UI("name", skill.transform).AddComponent<Text>();
            UI("level", skill.transform).AddComponent<Text>();
        }
        UI("continueButton", win.transform, false).AddComponent<Button>();
        GameObject slot = UI("slotBg", UI("scoreSlotGrp", win.transform).transform);
        // Reels score1 to score3 start at y -102.5, 0 and 102.5, one 102.5 step apart, and each
        // tween moves its reel down by 307.5, three steps, over 0.3 seconds.
        for (int i = 1; i <= 3; i++)
        {
            GameObject reel = UI("score" + i, slot.transform);
            reel.transform.localPosition = new Vector3(0, (i - 2) * 102.5f, 0);
            Tween(reel, DOTweenAnimation.Kind.LocalMove, new Vector3(0, -307.5f, 0), 0.3f).relative = true;
            UI("x" + i, reel.transform).AddComponent<Text>().text = "x" + i;
        }
        GameObject won = UI("moneyNum", win.transform);
        won.AddComponent<TextMeshProUGUI>();
        Pulse(won);

        GameObject army = UI("newArmyMenu", c, false);
        GameObject panel = UI("panel_bg", army.transform);
        GameObject heroInfo = UI("heroInforGrp", panel.transform, false);
        // The hidden heroInforGrp holds name, level and count texts.
        foreach (string text in new[] { "heroName", "LvlNum", "heroNum" }) UI(text, heroInfo.transform).AddComponent<Text>();
        UI("questionMark1", panel.transform);
        UI("claimButton", army.transform, false).AddComponent<Button>();

        ui.shopMenuGrp = UI("shopMenuGrp", c, false);
        ui.shopMenuGrp.AddComponent<PanelControl>();
        ui.settingMenuObj = UI("settingMenu", c, false);
        ui.musicOptionBtn = UI("musicOption", ui.settingMenuObj.transform);
        ui.musicOptionBtn.AddComponent<Toggle>();
        ui.soundOptionBtn = UI("soundOption", ui.settingMenuObj.transform);
        ui.soundOptionBtn.AddComponent<Toggle>();
        UI("Background_on", ui.soundOptionBtn.transform);
        ui.vibrateOptionBtn = UI("vibrateOption", ui.settingMenuObj.transform);
        ui.vibrateOptionBtn.AddComponent<Toggle>();
        ui.aimIcon = UI("aimIcon", c, false);
        ui.joystick = UI("joystick", c);

        // Made as a root and set far to the side at x 20, then removed from roots so the loop at
        // the end of Build leaves it inactive.
        ui.newHeroCameraUI = Node("NewHeroCamera", null, new Vector3(20f, 1f, -3f));
        ui.newHeroCameraUI.AddComponent<Camera>();
        Node("newHeroArmyGrp", ui.newHeroCameraUI.transform, new Vector3(0, -1f, 3f));
        roots.Remove(ui.newHeroCameraUI);
        ui.newHeroCameraUI.SetActive(false);
    }

    static DOTweenAnimation Pulse(GameObject go)
    {
        // Scales to 1.2 on x and y over 0.25 seconds; two yoyo loops grow it and bring it back
        // once.
        DOTweenAnimation pulse = Tween(go, DOTweenAnimation.Kind.Scale, new Vector3(1.2f, 1.2f, 1f), 0.25f);
        pulse.loops = 2;
        pulse.yoyo = true;
        return pulse;
    }

    static GameObject Node(string name, Transform parent, Vector3 position, bool active = true, bool ui = false)
    {
        // UI nodes get a RectTransform from the start, as canvas children need.
        GameObject go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        // A root is made inactive and listed so Build can wake it later; the active argument does
        // not apply to roots.
        if (parent == null)
        {
            go.SetActive(false);
            roots.Add(go);
        }
        else
        {
            // With worldPositionStays false the child keeps its local values, and the position set
            // afterwards is local to the parent; for a root it is the world position.
            go.transform.SetParent(parent, false);
            go.SetActive(active);
        }
        go.transform.localPosition = position;
        return go;
    }

    static GameObject UI(string name, Transform parent, bool active = true)
    {
        // Every UI node starts at its parent's origin.
        return Node(name, parent, Vector3.zero, active, true);
    }

    /// <summary>An asset: an inactive object that is not one of the scene's roots.</summary>
    static GameObject Prefab(string name)
    {
        // Not added to roots, so Build never activates it; children added with Node are active
        // themselves but hidden under it.
        var go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    static BoxCollider Box(GameObject go, Vector3 size, bool trigger)
    {
        var box = go.AddComponent<BoxCollider>();
        box.size = size;
        // Centred at half the height so the box rests on the object's origin: size y 1.6 gives
        // centre y 0.8, spanning 0 to 1.6.
        box.center = new Vector3(0, size.y / 2, 0);
        box.isTrigger = trigger;
        return box;
    }

    static DOTweenAnimation Tween(GameObject go, DOTweenAnimation.Kind kind, Vector3 endValue, float duration)
    {
        // Returned so callers can set loops, yoyo, relative, target or autoPlay afterwards.
        var tween = go.AddComponent<DOTweenAnimation>();
        tween.kind = kind;
        tween.endValue = endValue;
        tween.duration = duration;
        return tween;
    }

    static void Clip(Animator animator, string parameter, string state, string message, float time)
    {
        // Adds one entry per call to the Animator's clips list; callers pass a null state for a
        // second message on a parameter whose first entry names the state.
        animator.clips.Add(new Animator.Clip { parameter = parameter, state = state, message = message, time = time });
    }
}
