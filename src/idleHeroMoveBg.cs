/*
 * Scrolls a running-game background and recycles two terrain tiles in leapfrog fashion. Each
 * frame, once the game manager reports that the game has started and the first-level tutorial is
 * finished, the object moves toward negative local z at BgSpeed. collidViewCheck then moves
 * whichever tile the view has passed to just beyond the other tile, and refills it with pooled
 * scenery through changeSceneRandomItems. A touch sets full speed and starts the game on the first
 * touch, while a release schedules half speed for half a second later. setNewSceneParm switches to
 * the current scene's tiles and measures their lengths, which the recycling depends on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using DarkTonic.CoreGameKit;
using DG.Tweening;

public class idleHeroMoveBg : MonoBehaviour {


  private float moveSpeed;

  /// <summary>
  /// World units per second that the object moves along negative local z. It is set by
  /// touchHandSetSpeed and speedSlow.
  /// </summary>
  public float BgSpeed;

  public Transform terrain_mesh_up;
  public Transform terrain_mesh_down;

  public Vector3 min;
  public Vector3 max;
  /// <summary>
  /// Tile z sizes taken from MeshCollider bounds in setNewSceneParm. They are used to place rows of
  /// items and to decide when, and where, a tile is moved.
  /// </summary>
  public float upLength;
  public float downLength;
  int currentSceneElementNumber;

  /// <summary>
  /// Pooled items spawned under the up tile. They are despawned whenever that tile is refilled or
  /// clearAllTrees runs.
  /// </summary>
  public List<Transform> upItemsList;

  public List<Transform> downItemsList;

  public float roadMonsterWidth;

  public Transform anchorHeroPos;

  /// <summary>
  /// Captured in Awake and restored by setNewSceneParm before a new scene's tiles are taken.
  /// </summary>
  public Vector3 oriBgPos;

  public Vector3 localOriUpPos;

  public Vector3 localOriDownPos;

  public float baseBgMoveSpeed = 1.5f;
  /// <summary>
  /// Number of z rows that each tile's items are spread over.
  /// </summary>
  public float rowNum = 16;
  void Awake() {

    upItemsList = new List<Transform>();
    downItemsList = new List<Transform>();

    oriBgPos = transform.position;
    // Reads the singleton game manager, so the manager and its current scene entry must exist
    // before this Awake runs.
    terrain_mesh_up = idleHeroGameManager.Instance.gameScenes[idleHeroGameManager.Instance.currSceneIndex].terrainUp;
    terrain_mesh_down = idleHeroGameManager.Instance.gameScenes[idleHeroGameManager.Instance.currSceneIndex].terrainDown;

    localOriUpPos = terrain_mesh_up.localPosition;
    localOriDownPos = terrain_mesh_down.localPosition;
  }



  void Start() {
    moveSpeed = 0.0f;
  }

  public void clearAllTrees() {

    for (int i = 0; i < upItemsList.Count; i++) {

      PoolBoss.Despawn(upItemsList[i]);
    }

    upItemsList.Clear();

    for (int i = 0; i < downItemsList.Count; i++) {
      PoolBoss.Despawn(downItemsList[i]);
    }

    downItemsList.Clear();


  }

  public void setNewSceneParm() {

    // Resets this object, and the tiles it still holds from the previous scene, to their Awake
    // positions before it swaps to the current scene's tiles.
    transform.position = oriBgPos;
    terrain_mesh_up.localPosition = localOriUpPos;
    terrain_mesh_down.localPosition = localOriDownPos;

    terrain_mesh_up = idleHeroGameManager.Instance.gameScenes[idleHeroGameManager.Instance.currSceneIndex].terrainUp;
    terrain_mesh_down = idleHeroGameManager.Instance.gameScenes[idleHeroGameManager.Instance.currSceneIndex].terrainDown;

    // Collider bounds are in world space, so these lengths include the tiles' scale.
    upLength = terrain_mesh_up.gameObject.GetComponent<MeshCollider>().bounds.size.z;
    downLength = terrain_mesh_down.gameObject.GetComponent<MeshCollider>().bounds.size.z;

    changeSceneRandomItems(false);
    changeSceneRandomItems(true);

  }

  void Update() {


    if (idleHeroGameManager.Instance.isGameStarted && idleHeroGameManager.Instance.isFirstLevelTutorialFinished) {

      // Translate works in local space by default. smoothDeltaTime softens a single slow frame.
      transform.Translate(Vector3.forward * -BgSpeed * Time.smoothDeltaTime);
      // The manager receives the distance scrolled this frame.
      idleHeroGameManager.Instance.checkWildLevelMonsterShow(BgSpeed * Time.smoothDeltaTime);
      idleHeroGameManager.Instance.checkInvisibleMonsters();

      collidViewCheck();
    }


  }



  public void releaseHandSetSpeed() {

    // Called by method name, so renaming speedSlow breaks both this call and the CancelInvoke in
    // touchHandSetSpeed. A touch within 0.5 s cancels the slowdown, and full speed stays.
    Invoke("speedSlow", 0.5f);
  }

  public void speedSlow() {

    // Half of full speed. With base 1.5, baseMoveLevelUpAdd 0.2 and heroMoveLevel 5, the result is
    // 1.5 + 1.5 × (0.2 × 5 / 10) = 1.65, halved to 0.825. Dividing by 10f keeps the value in
    // floating point.
    BgSpeed = (baseBgMoveSpeed + baseBgMoveSpeed * (idleHeroGameManager.Instance.baseMoveLevelUpAdd * idleHeroGameManager.Instance.gameStutasData.gameData.heroMoveLevel / 10f)) * 0.5f;


  }

  public void touchHandSetSpeed() {



    // Only the first touch starts the run: it enables the hero's "aim" child, starts the hero
    // running and shows the fight menu.
    if (!idleHeroGameManager.Instance.isGameStarted) {

      idleHeroGameManager.Instance.isGameStarted = true;

      idleHeroGameManager.Instance.currArcherHero.transform.Find("aim").gameObject.SetActive(true);
      idleHeroGameManager.Instance.currArcherHero.runStart();

      idleHeroGameManager.Instance.uiController.showFightStartMenu();

      if (idleHeroGameManager.Instance.gameStutasData.gameData.gameLevel == 1 && !idleHeroGameManager.Instance.isTutorialFinished(999)) {
        idleHeroGameManager.Instance.showTutorialMonster();

      }


    }

    CancelInvoke("speedSlow");

    // Same formula as speedSlow without the halving, so the example above gives 1.65.
    BgSpeed = (baseBgMoveSpeed + baseBgMoveSpeed * (idleHeroGameManager.Instance.baseMoveLevelUpAdd * idleHeroGameManager.Instance.gameStutasData.gameData.heroMoveLevel / 10f));
  }








  public void changeSceneRandomItems(bool isUp) {

    Transform meshTransForm;

    // The chosen tile's old items are despawned first, so a refilled tile never keeps items from
    // its previous pass.
    if (isUp) {
      meshTransForm = terrain_mesh_up;

      for (int i = 0; i < upItemsList.Count; i++) {

        PoolBoss.Despawn(upItemsList[i]);
      }

      upItemsList.Clear();


    } else {
      meshTransForm = terrain_mesh_down;
      for (int i = 0; i < downItemsList.Count; i++) {

        PoolBoss.Despawn(downItemsList[i]);
      }

      downItemsList.Clear();
    }


    float x, y, z;



    Transform spawnItem = null;
    float scale;
    int randomIndex;

    // Local z span for items: the filled tile's length over its z scale. With length 40 and
    // localScale.z 2 it is 20; with rowNum 16 each row is 1.25 deep, so row 0 covers -5 to -3.75.
    scale = (isUp ? upLength : downLength) / meshTransForm.localScale.z;

    // Each row gets one obstacle at negative x and one at positive x from itemsPrefabs[0]. Each of
    // those two passes also has a 30% chance to add a flower from itemsPrefabs[1], so a row holds
    // two obstacles and up to two flowers.
    for (int col = 0; col < rowNum; col++) {
      for (int i = 0; i < 2; i++) {

        //随机生成障碍物
        if (i == 0) {
          x = UnityEngine.Random.Range(-1f, -1.7f);
          z = UnityEngine.Random.Range(-5 + col * scale / rowNum, -5 + (col + 1) * scale / rowNum);
          y = UnityEngine.Random.Range(-0.02f, 0f);
          randomIndex = UnityEngine.Random.Range(0, idleHeroGameManager.Instance.gameScenes[idleHeroGameManager.Instance.currSceneIndex].itemsPrefabs[0].itemsPrefab.Length);
          // The tile is passed as the parent and the item then gets a local position, so items
          // travel with the tile when collidViewCheck moves it.
          spawnItem = PoolBoss.Spawn(idleHeroGameManager.Instance.gameScenes[idleHeroGameManager.Instance.currSceneIndex].itemsPrefabs[0].itemsPrefab[randomIndex].transform, Vector3.zero
                     , idleHeroGameManager.Instance.gameScenes[idleHeroGameManager.Instance.currSceneIndex].itemsPrefabs[0].itemsPrefab[randomIndex].transform.rotation, meshTransForm);



          if (spawnItem != null) {
            spawnItem.localPosition = new Vector3(x, y, z);
          }



        } else {

          x = UnityEngine.Random.Range(1f, 1.7f);
          z = UnityEngine.Random.Range(-5 + col * scale / rowNum, -5 + (col + 1) * scale / rowNum);
          y = UnityEngine.Random.Range(-0.02f, 0f);
          randomIndex = UnityEngine.Random.Range(0, idleHeroGameManager.Instance.gameScenes[idleHeroGameManager.Instance.currSceneIndex].itemsPrefabs[0].itemsPrefab.Length);
          spawnItem = PoolBoss.Spawn(idleHeroGameManager.Instance.gameScenes[idleHeroGameManager.Instance.currSceneIndex].itemsPrefabs[0].itemsPrefab[randomIndex].transform, Vector3.zero
                     , idleHeroGameManager.Instance.gameScenes[idleHeroGameManager.Instance.currSceneIndex].itemsPrefabs[0].itemsPrefab[randomIndex].transform.rotation, meshTransForm);


          if (spawnItem != null) {
            spawnItem.localPosition = new Vector3(x, y, z);
          }



        }

        // The Contains check keeps the same pooled Transform from being listed twice.
        if (spawnItem != null) {

          if (isUp) {
            if (!upItemsList.Contains(spawnItem)) {
              upItemsList.Add(spawnItem);
            }
          } else {
            if (!downItemsList.Contains(spawnItem)) {
              downItemsList.Add(spawnItem);
            }

          }
        }


        //随机生成道路花朵
        if (UnityEngine.Random.Range(0, 1.0f) < 0.3f) {
          x = UnityEngine.Random.Range(-1.1f, 0.9f);
          z = UnityEngine.Random.Range(-5 + col * scale / rowNum, -5 + (col + 1) * scale / rowNum);
          y = UnityEngine.Random.Range(-0.05f, 0f);
          randomIndex = UnityEngine.Random.Range(0, idleHeroGameManager.Instance.gameScenes[idleHeroGameManager.Instance.currSceneIndex].itemsPrefabs[1].itemsPrefab.Length);
          spawnItem = PoolBoss.Spawn(idleHeroGameManager.Instance.gameScenes[idleHeroGameManager.Instance.currSceneIndex].itemsPrefabs[1].itemsPrefab[randomIndex].transform, Vector3.zero
                     , idleHeroGameManager.Instance.gameScenes[idleHeroGameManager.Instance.currSceneIndex].itemsPrefabs[1].itemsPrefab[randomIndex].transform.rotation, meshTransForm);


          if (spawnItem != null) {
            spawnItem.localPosition = new Vector3(x, y, z);
            // Integer Random.Range gives a yaw from -40 to 39 degrees.
            spawnItem.localEulerAngles = new Vector3(spawnItem.localEulerAngles.x, UnityEngine.Random.Range(-40, 40), spawnItem.localEulerAngles.z);
          }




          if (spawnItem != null) {
            if (isUp) {
              if (!upItemsList.Contains(spawnItem)) {
                upItemsList.Add(spawnItem);
              }
            } else {
              if (!downItemsList.Contains(spawnItem)) {
                downItemsList.Add(spawnItem);
              }

            }


          }
        }


      }

    }




  }

  public void collidViewCheck() {

    // The manager's screen corners are projected into world space and written back to the manager
    // as well as kept here.
    idleHeroGameManager.Instance.min = Camera.main.ScreenToWorldPoint(idleHeroGameManager.Instance.VIEW_PORT_LEFT_BOTTOM);
    idleHeroGameManager.Instance.max = Camera.main.ScreenToWorldPoint(idleHeroGameManager.Instance.VIEW_PORT_RIGHT_TOP);

    min = idleHeroGameManager.Instance.min;
    max = idleHeroGameManager.Instance.max;

    if (terrain_mesh_up != null && terrain_mesh_down != null) {


      float dis = 1f;



      // One unit short of the tile's far end, taking position.z as the tile's centre. For example,
      // an up tile at z 0 with length 40 gives 19.
      float upDivPos = terrain_mesh_up.position.z + upLength / 2 - dis;

      float downDivPos = terrain_mesh_down.position.z + downLength / 2 - dis;


      // When the lower-left view corner's world z passes that point, the tile is moved to the
      // other tile's far end, overlapping it by dis. Continuing the example with the down tile at
      // z 40 and length 40, the up tile moves to 40 + 40 − 1 = 79 and is refilled. Only one tile
      // moves per call.
      if (min.z > upDivPos) {

        terrain_mesh_up.position = new Vector3(terrain_mesh_up.position.x, terrain_mesh_up.position.y, terrain_mesh_down.position.z + downLength - dis);
        changeSceneRandomItems(true);

      } else if (min.z > downDivPos) {

        terrain_mesh_down.position = new Vector3(terrain_mesh_down.position.x, terrain_mesh_down.position.y, terrain_mesh_up.position.z + upLength - dis);
        changeSceneRandomItems(false);

      }

    }
  }






}
