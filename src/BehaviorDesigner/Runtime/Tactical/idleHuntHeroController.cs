/*
 * Drives one pooled character that is either a hero or, when its type is NORMALMAN, a hostage. For
 * a hero, each Update casts a fan of rays to pick a target, and TryAttack then schedules a throw.
 * startShotSpear spawns the projectile with a speed, an aim point and a damage value. LateUpdate
 * clamps the facing and drifts the hero sideways with the scrolling background. Trigger contacts
 * lead to death through deadStart, which may spend a shield first, and deadOut then shows the
 * result. A hostage instead moves with its NavMeshAgent, cries, cheers and despawns. Shared state
 * lives on idleHeroGameManager.Instance: isGameStarted, the shield count, fury and the spear list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using DG.Tweening;
using DarkTonic.CoreGameKit;


namespace BehaviorDesigner.Runtime.Tactical {
    public class idleHuntHeroController : MonoBehaviour {
        /// <summary>
        /// type splits hero from hostage in nearly every method; MaxLife comes from the manager in
        /// Start, and currLife is lowered by Damage and refilled by heroRecovery.
        /// </summary>
        public idleHeroGameManager.heroAttrib attrib;
        public GameObject bullet;
        /// <summary>
        /// Only returned by AttackDistance; the aim sweep measures range with the manager's
        /// aimRadius instead.
        /// </summary>
        public float attackDistance;
        public float attackAngle;
        /// <summary>
        /// Minimum seconds between two Attack calls, checked by CanAttack.
        /// </summary>
        public float repeatAttackDelay = 0.5f;
        /// <summary>
        /// Awake starts this at -repeatAttackDelay, so with a 0.5 delay CanAttack compares 0 &lt;
        /// Time.time and allows the first attack at once.
        /// </summary>
        float lastAttackTime;
        /// <summary>
        /// World point the latest projectile flies to, written by startShotSpear.
        /// </summary>
        public Vector3 hitPointPos;
        public GameObject spearPrefab;
        public GameObject arrowPrefab;
        public GameObject rabbitSpearPrefab;
        /// <summary>
        /// Latest projectile taken from the pool; startShotSpear also registers it in the manager's
        /// spearList.
        /// </summary>
        public Transform currSpear;
        public Animator heroAnimatior;
        public Transform shotPos;
        public GameObject handSpear;
        public float currShotSpeed;
        public int heroLevel;
        public GameObject shieldBack;
        public GameObject shieldHand;
        public Vector3 oriLocalPostion;
        /// <summary>
        /// Cleared and chosen again by UmbrellaAttact every hero frame; TryAttack fires only while
        /// it is non-null.
        /// </summary>
        public GameObject currHeroAtkMonster;

        public int belongedToAreaID;
        /// <summary>
        /// Set by Attack and cleared by finishShot, runStop, backwardStop and victoryStop; while it
        /// is true, TryAttack starts no new throw.
        /// </summary>
        public bool isHeroStartShot;
        public Renderer _renderer;
        /// <summary>
        /// _Ori_propBlock is never filled, so finishNoPutEffect applies an empty block and the
        /// renderer falls back to its material values, removing the red tint.
        /// </summary>
        MaterialPropertyBlock _propBlock, _Ori_propBlock;
        GameObject go;
        MeshFilter mf;
        MeshRenderer mr;
        Shader shader;

        /// <summary>
        /// Allocates the property blocks and the detection list before OnEnable and Start run,
        /// because Update fills the list on the first hero frame.
        /// </summary>
        void Awake() {
            lastAttackTime = -repeatAttackDelay;
            _propBlock = new MaterialPropertyBlock();
            _Ori_propBlock = new MaterialPropertyBlock();
            aimDetectList = new List<GameObject>();
        }
        
        void Start() {
            currHeroAtkMonster = null;
            heroAnimatior = GetComponent<Animator>();
            
            attrib.MaxLife = idleHeroGameManager.Instance.heroMaxLifeNum;
            
            if (this.attrib.type != HERO_TYPE.NORMALMAN)
            {
                // Cached before resetHero, which widens the aim sprite by multiplying this stored
                // scale rather than the current one, so repeated resets do not compound.
                oriAimLocalScale = this.transform.Find("aim").localScale;
            }
            
            // For a hero, resetHero places it at the map centre, and the stopNavFunc call below
            // then overrides that with oriLocalPostion.
            resetHero();
            // A fresh copy of a merge area's army stands at the slot its spawner gave it.
            if (this.attrib.type != HERO_TYPE.NORMALMAN)
            {
                stopNavFunc();
            }
        }


        public float AttackDistance() {
            return this.attackDistance;
        }
        /// <summary>
        /// Reads the renderer's current block first so other per-renderer values survive, then
        /// overrides only _Color with red.
        /// </summary>
        public void showNoPutEffect() {
            _renderer.GetPropertyBlock(_propBlock);
            _propBlock.SetColor("_Color", Color.red);
            _renderer.SetPropertyBlock(_propBlock);
        }
        public void finishNoPutEffect() {
            _renderer.SetPropertyBlock(_Ori_propBlock);
        }

        /// <summary>
        /// Fires only when all four checks hold: a target exists, the delay has passed, the camera
        /// is at the fight position, and no throw is already in progress.
        /// </summary>
        public bool TryAttack() {
            if (this.currHeroAtkMonster != null && CanAttack() && idleHeroGameManager.Instance.isCameraToFightPos
                && !this.isHeroStartShot) {
                this.Attack(this.currHeroAtkMonster.transform.position);

                return true;
            }
            return false;
        }
        /// <summary>
        /// Strict comparison: with a 0.5 delay and the last attack at 10.0, this turns true only
        /// once Time.time is past 10.5.
        /// </summary>
        public bool CanAttack() {
            return lastAttackTime + repeatAttackDelay < Time.time;
        }
        void OnDisable() {
            // Cancels every pending Invoke on this behaviour, including shotSpear, deadOut and
            // startHostageDespawn, so a pooled object disabled mid-delay does not act later.
            CancelInvoke();
            if (this.attrib.type == HERO_TYPE.NORMALMAN)
            {
                this.transform.Find("happy").gameObject.SetActive(false);
                this.transform.Find("cry").gameObject.SetActive(false);
                
                // Clears the hostage's animator flags, shot flag and target so a respawned copy
                // starts idle.
                this.victoryStop();
            }
        }
        /// <summary>
        /// A hostage's yaw snaps back to zero with a zero-duration tween, undoing the 180 degree
        /// cheering turn; the shields go back to the carried pose that finishShot also restores.
        /// </summary>
        void OnEnable() {
            if (this.attrib.type == HERO_TYPE.NORMALMAN)
            {
                this.heroAnimatior = GetComponent<Animator>();
                this.transform.DOLocalRotate(new Vector3(0, 0, 0), 0f);
            }

            if (this.shieldBack != null && !this.shieldBack.activeSelf) {
                this.shieldBack.SetActive(true);
            }
            if (this.shieldHand != null && this.shieldHand.activeSelf) {
                this.shieldHand.SetActive(false);
            }
        }

        /// <summary>
        /// Only snaps the local position back to oriLocalPostion; no NavMeshAgent is touched.
        /// </summary>
        public void stopNavFunc() {
            this.transform.localPosition = oriLocalPostion;
        }

        /// <summary>
        /// Hostages keep their state. For heroes the aim width follows the range level: with
        /// aimBaseAngle 30, level 1 gives 33/30 = 1.1, level 3 gives 36/30 = 1.2, and level 0 gives
        /// 1.
        /// </summary>
        public void resetHero() {
            if (this.attrib.type == HERO_TYPE.NORMALMAN)
            {
                return;
            }
            float rate = 1;
            if (idleHeroGameManager.Instance.gameStutasData.gameData.heroAimRangeLevel == 1)
            {
                rate = (idleHeroGameManager.Instance.aimBaseAngle + 3f) / idleHeroGameManager.Instance.aimBaseAngle;
            }
            else
            {
                rate = (idleHeroGameManager.Instance.aimBaseAngle + 2f * (idleHeroGameManager.Instance.gameStutasData.gameData.heroAimRangeLevel)) / idleHeroGameManager.Instance.aimBaseAngle;
            }
            // Only the x scale widens, matching the horizontal fan that UmbrellaAttact sweeps.
            this.transform.Find("aim").localScale = new Vector3(this.oriAimLocalScale.x * rate, this.oriAimLocalScale.y, this.oriAimLocalScale.z);

            this.transform.Find("aim").gameObject.SetActive(false);
            // Refills the shield charges from the life level; deadStart spends one charge per
            // lethal hit.
            idleHeroGameManager.Instance.currHeroShieldNum = idleHeroGameManager.Instance.gameStutasData.gameData.heroLifeLevel;


            this.transform.localPosition = idleHeroGameManager.Instance.mapCenter.localPosition;
            // Clears run, throw and death flags and the shot flag, so the hero stands idle at the
            // centre.
            this.runStop();

        }

        /// <summary>
        /// Fallback aim point for a projectile when no target with an idleHuntMonsterController is
        /// held.
        /// </summary>
        public Transform aimIcon;
        /// <summary>
        /// Origin and forward direction of every ray in the aim sweep.
        /// </summary>
        public Transform aimCenter;
        public Vector3 oriAimLocalScale;
        /// <summary>
        /// Number of ray pairs per side, used as a float loop bound; more pairs make the angular
        /// gaps between rays smaller.
        /// </summary>
        public float detectAccuacy = 20f;
        /// <summary>
        /// Distinct objects hit by the latest sweep, in the order they were first hit.
        /// </summary>
        public List<GameObject> aimDetectList;
        /// <summary>
        /// The sweep runs before TryAttack because TryAttack reads the target that the sweep has
        /// just chosen.
        /// </summary>
        void Update() {
            if (this.attrib.type != HERO_TYPE.NORMALMAN)
            {
                UmbrellaAttact(this.aimCenter);
                TryAttack();
            }
        }
        /// <summary>
        /// Yaw limits in Unity's 0 to 360 range: left is checked against angles above 180 and right
        /// against angles up to 180, for example 300 and 60.
        /// </summary>
        public float leftMaxAngle; public float rightMaxAngle;
        void LateUpdate() {
            // Stops once the game stops, which deadStart triggers, so a dead hero neither turns
            // nor drifts.
            if (this.attrib.type == HERO_TYPE.NORMALMAN || !idleHeroGameManager.Instance.isGameStarted) {return;}
            float yAngle = this.transform.localEulerAngles.y;
            // With limits 300 and 60, a yaw of 250 clamps to 300 and a yaw of 100 clamps to 60,
            // while 10 and 330 stay as they are.
            if (yAngle < leftMaxAngle && yAngle > 180) {
                yAngle = leftMaxAngle;
            }
            else if (yAngle > rightMaxAngle &&  yAngle <= 180) {
                yAngle = rightMaxAngle;
            }
            this.transform.localEulerAngles = new Vector3(this.transform.localEulerAngles.x, yAngle, this.transform.localEulerAngles.z);
            
            // The sideways drift follows the facing angle, turned into radians before Atan. For a
            // 10 degree right turn that gives Atan(0.1745) ≈ 0.173, times BgSpeed and the frame
            // time. The move is relative with zero duration, so the offset is applied at once
            // each frame.
            if (yAngle >= leftMaxAngle && yAngle < 360) {
                // On the left side the angle past north is 360 minus the yaw, for example 10 for a
                // yaw of 350, and the sign is flipped so the drift goes toward negative x.
                this.transform.DOLocalMoveX(Mathf.Atan(Mathf.Deg2Rad * (360 - (yAngle))) * -idleHeroGameManager.Instance.moveBgController.BgSpeed * Time.smoothDeltaTime, 0).SetRelative();
            }
            else if (yAngle >= 0 && yAngle <= rightMaxAngle) {
                this.transform.DOLocalMoveX(Mathf.Atan(Mathf.Deg2Rad * (yAngle)) * idleHeroGameManager.Instance.moveBgController.BgSpeed * Time.smoothDeltaTime, 0).SetRelative();
            }
        }
        /// <summary>
        /// A hostage (NORMALMAN) dies only on touching a live bear, and that bear is stopped.
        /// Heroes die on live animals (and on animals with no controller, which are never dead) and
        /// on skill attacks with fail reason 0, and on explore areas with fail reason 3.
        /// </summary>
        void OnTriggerEnter(Collider c) {
            if (c.tag == "exploreArea" || c.tag == "animals" || c.tag == "skillAtk") {
                if (this.attrib.type == HERO_TYPE.NORMALMAN) {
                    // A hostage dies only from a bear or second-stage bear that still has a
                    // controller and is alive; anything else it touches is ignored.
                    if (c.tag == "animals" && c.gameObject.GetComponent<idleHuntMonsterController>() != null && c.gameObject.GetComponent<idleHuntMonsterController>().IsAlive() && (c.gameObject.GetComponent<idleHuntMonsterController>().enemyType == ENEMY_TYPE.BEAR || c.gameObject.GetComponent<idleHuntMonsterController>().enemyType == ENEMY_TYPE.BEAR_2)) {
                        // The reason string is written before deadStart, which may still absorb
                        // the hit with a shield.
                        idleHeroGameManager.Instance.uiController.currFailReasongStr = idleHeroGameManager.Instance.failReasonStr[1];
                        c.gameObject.GetComponent<idleHuntMonsterController>().bearStop();
                        this.deadStart();
                    }
                }else if (c.tag == "animals" || c.tag == "skillAtk") {
                    // An animal without a controller counts as alive here, so touching it is
                    // fatal.
                    if (c.tag == "animals" && (c.gameObject.GetComponent<idleHuntMonsterController>() == null || c.gameObject.GetComponent<idleHuntMonsterController>().IsAlive())) {
                        idleHeroGameManager.Instance.uiController.currFailReasongStr = idleHeroGameManager.Instance.failReasonStr[0];
                        this.deadStart();
                    }else if (c.tag == "skillAtk") {
                        idleHeroGameManager.Instance.uiController.currFailReasongStr = idleHeroGameManager.Instance.failReasonStr[0];
                        this.deadStart();
                    }
                }
                else {
                    idleHeroGameManager.Instance.uiController.currFailReasongStr = idleHeroGameManager.Instance.failReasonStr[3];
                    this.deadStart();
                }
            }
            // Hostages ignore tracks, jump zones and the end point.
            if (this.attrib.type == HERO_TYPE.NORMALMAN) {
                return;
            }
            // Tracks are fatal only when their controller is the TORCH type.
            if (c.tag == "tracks" && c.gameObject.GetComponent<idleHuntMonsterController>() != null && c.gameObject.GetComponent<idleHuntMonsterController>().enemyType == ENEMY_TYPE.TORCH)
            {
                idleHeroGameManager.Instance.uiController.currFailReasongStr = idleHeroGameManager.Instance.failReasonStr[2];
                this.deadStart();
            }

            if (c.tag == "jumpable")
            {
                // Jumps in place: 0.8 units high, one hop lasting 0.5 seconds.
                this.transform.DOLocalJump(this.transform.localPosition, 0.8f, 1, 0.5f);
            }

            if (c.tag == "endPoint")
            {
                // Reaching the end point lights the child win effect and reports a won level.
                c.transform.Find("winEffect").gameObject.SetActive(true);
                idleHeroGameManager.Instance.showLevelResult(true);
            }
        }


        public float AttackAngle() {
            return attackAngle;
        }

        /// <summary>
        /// Records the time for CanAttack, moves the shield from back to hand, and schedules
        /// shotSpear after a random 0 to 0.5 s. It cancels any earlier pending shotSpear first, so
        /// only one throw is ever queued.
        /// </summary>
        public void Attack(Vector3 targetPosition) {
            lastAttackTime = Time.time;
            if (this.shieldBack != null && this.shieldBack.activeSelf) {
                this.shieldBack.SetActive(false);
            }
            if (this.shieldHand != null && !this.shieldHand.activeSelf) {
                this.shieldHand.SetActive(true);
            }
            float attackDelay = Random.Range(0f, 0.5f);
            CancelInvoke("shotSpear");
            Invoke("shotSpear", attackDelay);
            isHeroStartShot = true;
        }
        /// <summary>
        /// Life is clamped at zero, so with 3 life a hit of 5 leaves 0 and calls deadStart; the
        /// status UI refreshes in every case.
        /// </summary>
        public void Damage(float amount) {
            attrib.currLife = Mathf.Max(attrib.currLife - amount, 0);
            if (attrib.currLife == 0) {
                this.deadStart();
            }
            idleHeroGameManager.Instance.uiController.refreshGameStatusUI();
        }
        public void victoryStart() {
            heroAnimatior.SetBool("attackThrow", false);
            heroAnimatior.SetBool("forwardRun", false);
            heroAnimatior.SetBool("victory", true);
        }
        public void victoryStop() {
            heroAnimatior.SetBool("attackThrow", false);
            heroAnimatior.SetBool("forwardRun", false);
            heroAnimatior.SetBool("victory", false);
            heroAnimatior.SetBool("isDead", false);
            this.isHeroStartShot = false;
            currHeroAtkMonster = null;
        }
        public void runStart() {
            heroAnimatior.SetBool("victory", false);
            heroAnimatior.SetBool("attackThrow", false);
            heroAnimatior.SetBool("forwardRun", true);
        }
        /// <summary>
        /// Also clears isDead and the shot flag, which is why heroRecovery calls it before
        /// runStart.
        /// </summary>
        public void runStop() {
            this.isHeroStartShot = false;
            heroAnimatior.SetBool("victory", false);
            heroAnimatior.SetBool("attackThrow", false);
            heroAnimatior.SetBool("forwardRun", false);
            heroAnimatior.SetBool("isDead", false);
        }
        public void forwardStart() {
            this.runStart();
        }
        public void forwardStop() {
            this.runStop();
        }
        public void backwardStart() {
            heroAnimatior.SetBool("victory", false);
            heroAnimatior.SetBool("attackThrow", false);
            heroAnimatior.SetBool("backwardRun", true);
        }
        public void backwardStop() {
            this.isHeroStartShot = false;
            heroAnimatior.SetBool("victory", false);
            heroAnimatior.SetBool("attackThrow", false);
            heroAnimatior.SetBool("backwardRun", false);
            heroAnimatior.SetBool("isDead", false);
        }
        /// <summary>
        /// The hero stands up again with full life, drops a throw the death cut short, and runs on.
        /// </summary>
        public void heroRecovery() {
            // Runs runStop before runStart so isDead and attackThrow are cleared before forwardRun
            // is set.
            attrib.currLife = attrib.MaxLife;
            this.runStop();
            this.runStart();
        }

        /// <summary>
        /// For a hero, a lit ShieldLife child swallows the hit completely. Otherwise, one stored
        /// charge is spent and the child is lit. With one charge, the first lethal hit only uses it
        /// up, and a later hit with the child hidden kills.
        /// </summary>
        public void deadStart() {
            if (this.attrib.type != HERO_TYPE.NORMALMAN)
            {
                if (this.transform.Find("ShieldLife").gameObject.activeSelf)
                {
                    return;
                }
                if (idleHeroGameManager.Instance.currHeroShieldNum > 0)
                {
                    idleHeroGameManager.Instance.currHeroShieldNum--;
                    this.transform.Find("ShieldLife").gameObject.SetActive(true);
                    return;
                }
            }
            heroAnimatior.SetBool("victory", false);
            heroAnimatior.SetBool("attackThrow", false);
            heroAnimatior.SetBool("forwardRun", false);
            heroAnimatior.SetBool("isDead", true);
            // die2 is played directly rather than waiting for the isDead transition.
            heroAnimatior.Play("die2");
            if (this.attrib.type == HERO_TYPE.NORMALMAN) {
                if (this.GetComponent<NavMeshAgent>().hasPath)
                {
                    this.GetComponent<NavMeshAgent>().ResetPath();
                    this.GetComponent<NavMeshAgent>().isStopped = true;
                }
            }
            // Stopping the game halts LateUpdate steering and makes any queued shotSpear do
            // nothing.
            idleHeroGameManager.Instance.isGameStarted = false;
            // Cancelling first means several fatal contacts within the second still produce a
            // single result screen.
            CancelInvoke("deadOut");
            Invoke("deadOut", 1f);
        }
        public void deadOut() {
            // Shows a failed result; a hostage is also returned to the pool, and a hero stays in
            // place.
            idleHeroGameManager.Instance.showLevelResult(false);
            if (this.attrib.type == HERO_TYPE.NORMALMAN) {
                PoolBoss.Despawn(this.transform);
            }
        }
        /// <summary>
        /// Clearing forwardRun lets the throw play instead of the run; nothing changes once the
        /// game has stopped.
        /// </summary>
        public void shotSpear() {
            if (idleHeroGameManager.Instance.isGameStarted) {
                heroAnimatior.SetBool("attackThrow", false);
                heroAnimatior.SetBool("forwardRun", false);
                heroAnimatior.SetBool("attackThrow", true);
            }
        }

        /// <summary>
        /// aimAngle uses the same level rule as resetHero. With base 30 at level 2 it is 34 and
        /// angleStep is 34/2/20 = 0.85, so rays go out at ±0.85 up to ±17 degrees. No ray is cast
        /// straight ahead, because i+1 starts at 1.
        /// </summary>
        public void UmbrellaAttact(Transform attacker) {
            currHeroAtkMonster = null;
            float aimAngle = 0;
            if (idleHeroGameManager.Instance.gameStutasData.gameData.heroAimRangeLevel == 1)
            {
                aimAngle = idleHeroGameManager.Instance.aimBaseAngle + 3f;
            }
            else
            {
                aimAngle = (idleHeroGameManager.Instance.aimBaseAngle + 2f * (idleHeroGameManager.Instance.gameStutasData.gameData.heroAimRangeLevel));
            }

            float angleStep = aimAngle / 2f / detectAccuacy;
            this.transform.Find("aim").gameObject.GetComponent<SpriteRenderer>().color = Color.yellow;
            aimDetectList.Clear();
            for (int i = 0; i < detectAccuacy; i++)
            {
                // The || short-circuits, so the right-hand ray of a pair is cast only when the
                // left one misses; any hit turns the aim sprite red.
                if (LookAround(attacker, Quaternion.Euler(0, -angleStep * (i + 1), 0), Color.green)|| LookAround(attacker, Quaternion.Euler(0, angleStep * (i + 1), 0), Color.green))
                {
                    
                    this.transform.Find("aim").gameObject.GetComponent<SpriteRenderer>().color = Color.red;
                }
            }
            // A beehive or door entry wins at once and aims at its parent. Otherwise each entry
            // overwrites the last, so the entry added last becomes the target.
            for (int i = 0; i < aimDetectList.Count; i++)
            {
                if (aimDetectList[i].tag == "trackBeehive" || aimDetectList[i].tag == "trackDoor")
                {
                    currHeroAtkMonster = aimDetectList[i].transform.parent.gameObject;
                    return;
                }
                currHeroAtkMonster = aimDetectList[i];
            }
        }
        /// <summary>
        /// Casts one ray of aimRadius length along attacker.forward turned by the given rotation,
        /// and records each relevant object once. Raycast returns only the nearest hit, so anything
        /// behind it stays hidden.
        /// </summary>
        public bool LookAround(Transform attacker, Quaternion eulerAnger, Color DebugColor)
        {
            RaycastHit hit;
            if (Physics.Raycast(attacker.position, eulerAnger * attacker.forward, out hit, idleHeroGameManager.Instance.aimRadius))
            {
                if (hit.collider.CompareTag("animals") || 
                    hit.collider.CompareTag("tracks") || 
                    hit.collider.CompareTag("trackBeehive") ||
                    hit.collider.CompareTag("doorObstacle") || 
                    hit.collider.CompareTag("trackDoor") 
                    )
                {
                    if (hit.collider.CompareTag("trackBeehive") || hit.collider.CompareTag("trackDoor"))
                    {
                        if (!aimDetectList.Contains(hit.collider.gameObject))
                        {
                            aimDetectList.Add(hit.collider.gameObject);
                        }
                    }
                    else
                        if (hit.collider.CompareTag("animals"))
                    {
                        // A dead animal makes the ray report false, while an animal without a
                        // controller reports true but is not recorded.
                        if (hit.collider.gameObject.GetComponent<idleHuntMonsterController>() != null) {
                            if (hit.collider.gameObject.GetComponent<idleHuntMonsterController>().IsAlive())
                            {
                                if (!aimDetectList.Contains(hit.collider.gameObject))
                                {
                                    aimDetectList.Add(hit.collider.gameObject);
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        
                    } else
                    if (!aimDetectList.Contains(hit.collider.gameObject)) {
                        aimDetectList.Add(hit.collider.gameObject);
                    }
                    return true;
                }
            }
            return false;
        }

        public void startShotSpear() {
            // NORMAL throws a spear, and BOW and CROSSBOW shoot an arrow, each from the pool at
            // shotPos.
            if (this.attrib.type == HERO_TYPE.NORMAL) {
                currSpear = PoolBoss.Spawn(spearPrefab.transform, shotPos.position, spearPrefab.transform.rotation, null);
            }
            else if (this.attrib.type == HERO_TYPE.BOW || this.attrib.type == HERO_TYPE.CROSSBOW) {
                currSpear = PoolBoss.Spawn(arrowPrefab.transform, shotPos.position, arrowPrefab.transform.rotation, null);
            }

            // Both branches use baseMaxPower for speed; during fury, the only extra step is
            // lifting a negative fury value back to zero.
            if (!idleHeroGameManager.Instance.isFuryStart)
            {
                currShotSpeed = idleHeroGameManager.Instance.baseMaxPower;
            }
            else {
                currShotSpeed = idleHeroGameManager.Instance.baseMaxPower;
                if (idleHeroGameManager.Instance.currentFuryValue < 0)
                {
                    idleHeroGameManager.Instance.currentFuryValue = 0;
                }
            }
            currSpear.position = shotPos.position;
            currSpear.rotation = shotPos.rotation;
            currSpear.gameObject.GetComponent<Bullets>().speed = currShotSpeed;
            Transform pa = null;
            if (currHeroAtkMonster != null) {
                if (currHeroAtkMonster.GetComponent<idleHuntMonsterController>() != null)
                {
                    // Doors are aimed at their stick child and beehives at their beehiveGrp child,
                    // and that child is also passed on as pa; other controlled targets use their
                    // root transform.
                    if (currHeroAtkMonster.GetComponent<idleHuntMonsterController>().enemyType == ENEMY_TYPE.TRACKDOOR)
                    {
                        hitPointPos = currHeroAtkMonster.transform.Find("stick").position;
                        pa = currHeroAtkMonster.transform.Find("stick");
                    }
                    else
                        if (currHeroAtkMonster.GetComponent<idleHuntMonsterController>().enemyType == ENEMY_TYPE.BEEHAVIE)
                    {
                        hitPointPos = currHeroAtkMonster.transform.Find("beehiveGrp").position;
                        pa = currHeroAtkMonster.transform.Find("beehiveGrp");
                    }
                    else
                    {
                        hitPointPos = currHeroAtkMonster.transform.position;
                        pa = currHeroAtkMonster.transform;
                    }
                }
                else
                {
                    // A target without a controller, or no target, aims at aimIcon and passes a
                    // null pa.
                    hitPointPos = this.aimIcon.position;
                }
            }
            else
            {
                hitPointPos = this.aimIcon.position;
            }
            // Damage is base plus per-level bonus times the attack level: base 10, bonus 2, level
            // 3 gives 16.
            currSpear.gameObject.GetComponent<Bullets>().startSpearFly(hitPointPos , idleHeroGameManager.Instance.baseHeroAttack + (idleHeroGameManager.Instance.baseAtkLevelUpAdd * idleHeroGameManager.Instance.gameStutasData.gameData.heroAttackLevel) , pa);
            // The hand spear stays hidden until showSpear or finishShot shows it again.
            handSpear.SetActive(false);
            idleHeroGameManager.Instance.spearList.Add(currSpear);
        }

        public void showSpear() {
            if (!handSpear.activeSelf) {
                handSpear.SetActive(true);
            }
        }

        public void startHostageRun() {
            // Destination is 10 units ahead along world z from the current position.
            this.GetComponent<NavMeshAgent>().SetDestination(new Vector3(this.transform.position.x, this.transform.position.y, this.transform.position.z + 10));
            this.runStart();
            this.transform.Find("cry").gameObject.SetActive(true);
        }
        public void stopHostageRun() {
            if (this.GetComponent<NavMeshAgent>().hasPath)
            {
                this.GetComponent<NavMeshAgent>().ResetPath();
                this.GetComponent<NavMeshAgent>().isStopped = true;
            }
        }
        /// <summary>
        /// Stops the agent path, turns the hostage round over 1 s, and despawns it 3 s later unless
        /// OnDisable cancels that first.
        /// </summary>
        public void startHostageCheering() {
            if (this.attrib.type == HERO_TYPE.NORMALMAN) {
                if (this.GetComponent<NavMeshAgent>().hasPath)
                {
                    this.GetComponent<NavMeshAgent>().ResetPath();
                    this.GetComponent<NavMeshAgent>().isStopped = true;
                }
            }
            this.transform.DOLocalRotate(new Vector3(0, 180, 0), 1f);
            this.victoryStart();
            Invoke("startHostageDespawn", 3f);
            this.transform.Find("happy").gameObject.SetActive(true);
            this.transform.Find("cry").gameObject.SetActive(false);
        }
        public void startHostageDespawn() {
            PoolBoss.Despawn(this.transform);
        }
        /// <summary>
        /// Reverses Attack: the shield returns to the back and the hand spear shows again. It
        /// clears the target and the shot flag so TryAttack can fire again, then resumes running.
        /// </summary>
        public void finishShot() {
            heroAnimatior.SetBool("attackThrow", false);
            handSpear.SetActive(true);
            if (this.shieldBack != null && !this.shieldBack.activeSelf) {
                this.shieldBack.SetActive(true);
            }
            if (this.shieldHand != null && this.shieldHand.activeSelf) {
                this.shieldHand.SetActive(false);
            }
            this.isHeroStartShot = false;
            currHeroAtkMonster = null;
            this.runStart();
        }
    }
}
