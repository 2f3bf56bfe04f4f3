/*
 * Drives one pooled hunt target, which is either a moving animal (wolf, boar, bear, tiger,
 * elephant) or a static object (ROCK, BEEHAVIE, DOOR, TRACKDOOR, TORCH, BRANCH, ENDPOINT),
 * switching behaviour almost everywhere on enemyType. Instances come from and return to PoolBoss,
 * so OnEnable and OnDisable act as the spawn and despawn hooks that reset health, flags, tweens,
 * colliders and agent speed for the next reuse. While alive and the game has started, Update
 * routes each frame to a per-type routine: wolves and boars chase the archer, bears run at a
 * hostage hero, and elephants loop lane attacks through named Invoke calls. Damage lowers health,
 * feeds the manager's fury meter and updates the health bar, and at zero calls dead. dead stops
 * movement, counts the kill and schedules deadOut three seconds later, which despawns stuck arrows
 * and the object itself; all game-wide state lives on the idleHeroGameManager singleton.
 */
using DarkTonic.CoreGameKit;
using DG.Tweening;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BehaviorDesigner.Runtime.Tactical
{
    public class idleHuntMonsterController : MonoBehaviour
    {
        /// <summary>
        /// Chooses the branch of nearly every method; the seven static types are skipped by Awake,
        /// so for them navMeshAgent and the speed fields are never filled.
        /// </summary>
        public ENEMY_TYPE enemyType;
        public Animator animator;
        /// <summary>
        /// Health is restored from this value in Awake, OnEnable and ResetHealth, and the bar shows
        /// currentHealth / startHealth, so a zero here would make that ratio 0/0.
        /// </summary>
        public float startHealth = 1000000f;
        public float baseAttkNum;
        /// <summary>
        /// Base stun length in seconds, scaled by the player's dizzyLevel in dizzyStart.
        /// </summary>
        public float baseDizzyTime;
        public bool isDizzy = false;
        public bool isDamaged = false;
        public bool isBoss = false;
        /// <summary>
        /// isChasing and isPassed form the chase state of findAtkHero, isChasing alone gates
        /// bearChasingMan, and isSkillStart gates findSkillAtkHero; OnDisable clears all three so a
        /// reused instance starts over.
        /// </summary>
        public bool isChasing = false;
        public bool isPassed = false;
        public bool isSkillStart = false;
        public float currentHealth;
        public Rigidbody[] bodyParts;
        public List<Transform> bodyHitPosList;
        public UnityEngine.AI.NavMeshAgent navMeshAgent;
        public GameObject boosCrown;
        public GameObject dizzyEffect;
        /// <summary>
        /// Scale, speed and acceleration captured once in Awake and written back on despawn or stun
        /// end, because startPounce multiplies speed and acceleration by 9 and dizzyStart sets
        /// acceleration to 1000.
        /// </summary>
        public Vector3 oriScale;
        public float oriSpeed;
        public float oriAccelration;
        public Renderer _renderer;
        private MaterialPropertyBlock _propBlock;
        /// <summary>
        /// Filled in Start with the renderer's original property block and written back by dizzyEnd
        /// and damageEffectIntervalEnd to undo any per-renderer overrides.
        /// </summary>
        private MaterialPropertyBlock _Ori_propBlock;
        /// <summary>
        /// For bears, the hostage hero spawned in OnEnable, the target of startMoveToBarrior;
        /// cleared on despawn.
        /// </summary>
        public GameObject currAtkHero;
        /// <summary>
        /// Point dizzyEnd sends the agent toward when a stun ends.
        /// </summary>
        public Vector3 currDestinationPos;
        public Vector3 oriBurnPos;
        float lerpT;
        /// <summary>
        /// Marks that the elephant has already made its one low-health lane attack this spawn;
        /// reset in OnEnable.
        /// </summary>
        bool elephantLowBlood = false;

        private void Awake()
        {
            currentHealth = startHealth;
            oriScale = transform.localScale;
            // Only moving types fetch an agent and animator; the static ones have neither read
            // here, so code touching navMeshAgent must be reached only for moving types.
            if (enemyType != ENEMY_TYPE.ROCK && enemyType != ENEMY_TYPE.BEEHAVIE && enemyType != ENEMY_TYPE.DOOR && enemyType != ENEMY_TYPE.TRACKDOOR
                    && enemyType != ENEMY_TYPE.TORCH && enemyType != ENEMY_TYPE.BRANCH && enemyType != ENEMY_TYPE.ENDPOINT)
            {
                navMeshAgent = GetComponent<UnityEngine.AI.NavMeshAgent>();
                oriSpeed = navMeshAgent.speed;
                animator = GetComponent<Animator>();
                oriAccelration = navMeshAgent.acceleration;
            }
            // Created here rather than in Start because Start reads into _Ori_propBlock.
            _propBlock = new MaterialPropertyBlock();
            _Ori_propBlock = new MaterialPropertyBlock();
        }

        /// <summary>
        /// Runs on every spawn from the pool, after Awake on the first one, so per-life state is
        /// reset here and not in Awake.
        /// </summary>
        private void OnEnable()
        {
            currentHealth = startHealth;
            elephantLowBlood = false;
            if (enemyType != ENEMY_TYPE.ROCK && enemyType != ENEMY_TYPE.BEEHAVIE && enemyType != ENEMY_TYPE.DOOR && enemyType != ENEMY_TYPE.TRACKDOOR
                    && enemyType != ENEMY_TYPE.TORCH && enemyType != ENEMY_TYPE.BRANCH && enemyType != ENEMY_TYPE.ENDPOINT)
            {
                // dead disables the agent, so a reused animal must switch it back on.
                navMeshAgent.enabled = true;
                // The bar value, tutorial marker, boar offset and bear hostage all sit inside this
                // check, so none of them happen while the spawner has no bar instance yet.
                if (GetComponent<EnergyBarToolkit.EnergyBarSpawnerUGUI>() != null && GetComponent<EnergyBarToolkit.EnergyBarSpawnerUGUI>().instance != null)
                {
                    GetComponent<EnergyBarToolkit.EnergyBarSpawnerUGUI>().instance.GetComponent<EnergyBar>().ValueF = currentHealth / startHealth;
                    // The aim marker shows until this enemy type's tutorial is finished, which
                    // monstersDespawnArrowsAction records.
                    if (idleHeroGameManager.Instance != null && !idleHeroGameManager.Instance.isTutorialFinished((int)enemyType) && transform.Find("tutorialAimInfor") != null)
                    {
                        transform.Find("tutorialAimInfor").gameObject.SetActive(true);
                    }

                    if (enemyType == ENEMY_TYPE.BOAR_1 || enemyType == ENEMY_TYPE.BOAR_2 || enemyType == ENEMY_TYPE.BOAR_3)
                    {
                        // Puts the Boar/CG child back at its fixed local offset for the new life.
                        transform.Find("Boar/CG").localPosition = new Vector3(0.0f, 0.8091245f, 0.0f);
                    }

                    if (enemyType == ENEMY_TYPE.BEAR || enemyType == ENEMY_TYPE.BEAR_2)
                    {
                        // Spawns the hostage 1.5 units further along z than the bear, under the
                        // moveBgController transform, the same parent dead uses for the end point.
                        currAtkHero = PoolBoss.Spawn(idleHeroGameManager.Instance.hostageHeroPrefab.transform, new Vector3(transform.position.x,
                                transform.position.y, transform.position.z + 1.5f), idleHeroGameManager.Instance.hostageHeroPrefab.transform.rotation, idleHeroGameManager.Instance.moveBgController.transform).gameObject;
                    }
                }
            }
            // Beehives and doors get the tutorial marker without depending on a health bar.
            if (enemyType == ENEMY_TYPE.BEEHAVIE || enemyType == ENEMY_TYPE.DOOR || enemyType == ENEMY_TYPE.TRACKDOOR)
            {
                if (idleHeroGameManager.Instance != null && !idleHeroGameManager.Instance.isTutorialFinished((int)enemyType) && transform.Find("tutorialAimInfor") != null)
                {
                    transform.Find("tutorialAimInfor").gameObject.SetActive(true);
                }

                if (enemyType == ENEMY_TYPE.TRACKDOOR)
                {
                    // Hits on a track door are taken by the stick child's collider instead of the
                    // root's; OnDisable rewinds the stick's tween.
                    GetComponent<BoxCollider>().enabled = false;
                    transform.Find("stick").gameObject.GetComponent<BoxCollider>().enabled = true;
                }

                if (enemyType == ENEMY_TYPE.BEEHAVIE)
                {
                    // The beehive's capsule collider starts each spawn disabled; nothing in this
                    // class re-enables it.
                    GetComponent<CapsuleCollider>().enabled = false;
                }
            }
        }

        /// <summary>
        /// Despawn hook: undoes everything a life may have changed so the next PoolBoss spawn
        /// starts from prefab state.
        /// </summary>
        private void OnDisable()
        {
            transform.localScale = oriScale;
            if (enemyType != ENEMY_TYPE.ROCK && enemyType != ENEMY_TYPE.BEEHAVIE && enemyType != ENEMY_TYPE.DOOR && enemyType != ENEMY_TYPE.TRACKDOOR
                    && enemyType != ENEMY_TYPE.TORCH && enemyType != ENEMY_TYPE.BRANCH && enemyType != ENEMY_TYPE.ENDPOINT)
            {
                boosCrown.SetActive(false);

                lerpT = 0;
                if (navMeshAgent != null)
                {
                    navMeshAgent.speed = oriSpeed;
                }
                dizzyEffect.SetActive(false);
                // A monster despawned mid-stun and still alive has its agent halted rather than
                // left moving.
                if (isDizzy)
                {
                    dizzyEffect.SetActive(false);
                    if (currentHealth > 0 && navMeshAgent != null)
                    {
                        navMeshAgent.isStopped = true;
                    }
                }
                if (isDamaged)
                {
                    isDamaged = false;
                }
                // Undoes the 1000 set by dizzyStart or the 9x from startPounce.
                if (navMeshAgent.acceleration > 0)
                {
                    navMeshAgent.acceleration = oriAccelration;
                }


                if (enemyType == ENEMY_TYPE.BEAR || enemyType == ENEMY_TYPE.BEAR_2)
                {
                    // A live bear takes its hostage back to the pool with it; after a kill the
                    // hostage stays and cheers (see dead).
                    if (IsAlive() && currAtkHero != null)
                    {
                        PoolBoss.Despawn(currAtkHero.transform);
                    }
                }

                // Cancels every pending Invoke on this component (startPounce, dizzyEnd, deadOut,
                // startSkillAttack), so a timer from the old life cannot fire on the reused
                // instance.
                CancelInvoke();
                currAtkHero = null;
                isBoss = false;
                isChasing = false;
                isPassed = false;
                isSkillStart = false;

                if (enemyType == ENEMY_TYPE.TIGER || enemyType == ENEMY_TYPE.TIGER_2)
                {
                    // Tigers are forced back to Idle and their CG child to its fixed offset.
                    animator.Play("Idle");
                    transform.Find("TigerCasual/CG").localPosition = new Vector3(0.0f, 0.8549313f, 0.0f);
                }

                if (enemyType == ENEMY_TYPE.ELEPHANT || enemyType == ENEMY_TYPE.ELEPHANT_2)
                {
                    // Stops any running lane-move tween and any queued lane attack from the old
                    // life.
                    transform.DOKill();
                    CancelInvoke("startSkillAttack");
                }
                // Clears run, walk, attack and dead bools so the next spawn starts at rest.
                runstop();
            }
            else if (enemyType == ENEMY_TYPE.TRACKDOOR)
            {
                // DORestart then DOPause rewinds each tween to its start pose and holds it there
                // for the next spawn.
                transform.Find("trackDoor").gameObject.GetComponent<DOTweenAnimation>().DORestart();
                transform.Find("trackDoor").gameObject.GetComponent<DOTweenAnimation>().DOPause();

                transform.Find("stick").gameObject.GetComponent<DOTweenAnimation>().DORestart();
                transform.Find("stick").gameObject.GetComponent<DOTweenAnimation>().DOPause();
            }
            else if (enemyType == ENEMY_TYPE.DOOR)
            {
                // The door is rewound the same way, and its collider and the door child's
                // NavMeshObstacle are switched back on for the next spawn.
                gameObject.GetComponent<DOTweenAnimation>().DORestart();
                gameObject.GetComponent<DOTweenAnimation>().DOPause();
                gameObject.GetComponent<BoxCollider>().enabled = true;
                transform.Find("door").gameObject.GetComponent<UnityEngine.AI.NavMeshObstacle>().enabled = true;
            }
            // The tutorial marker is hidden for every type on despawn, moving or static.
            if (transform.Find("tutorialAimInfor") != null)
            {
                transform.Find("tutorialAimInfor").gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Returns arrows stuck in this monster to the pool, removing each from the manager's
        /// spearList first so the list keeps no despawned transforms.
        /// </summary>
        public void monstersDespawnArrowsAction()
        {
            Bullets[] bullets = GetComponentsInChildren<Bullets>();
            for (int i = 0; i < bullets.Length; i++)
            {
                if (idleHeroGameManager.Instance.spearList.Contains(bullets[i].transform))
                {
                    idleHeroGameManager.Instance.spearList.Remove(bullets[i].transform);
                }
                PoolBoss.Despawn(bullets[i].transform);
            }
            // The first time a monster with a tutorial marker is cleared, that enemy type's
            // tutorial is marked finished, so later spawns of the type no longer show the marker.
            if (!idleHeroGameManager.Instance.isTutorialFinished((int)enemyType) && transform.Find("tutorialAimInfor") != null)
            {
                transform.Find("tutorialAimInfor").gameObject.SetActive(false);
                idleHeroGameManager.Instance.tutorialSetFinished((int)enemyType);
            }
        }

        /// <summary>
        /// Bear charge: runs toward the hostage, makes the hostage run, and 7 seconds later
        /// startPounce unless OnDisable's CancelInvoke clears it first.
        /// </summary>
        public void startMoveToBarrior()
        {
            runStart();
            navMeshAgent.SetDestination(currAtkHero.transform.position);
            if (currAtkHero != null)
            {
                currAtkHero.GetComponent<idleHuntHeroController>().startHostageRun();
            }
            Invoke("startPounce", 7.0f);
        }

        /// <summary>
        /// Multiplies speed and acceleration by 9, e.g. oriSpeed 3.5 becomes 31.5, and halts the
        /// hostage so the bear closes in; OnDisable restores both values.
        /// </summary>
        public void startPounce()
        {
            navMeshAgent.speed = oriSpeed * 9.0f;
            navMeshAgent.acceleration = oriAccelration * 9.0f;
            if (currAtkHero != null)
            {
                currAtkHero.GetComponent<idleHuntHeroController>().stopHostageRun();
            }
        }

        public List<float> rabbitRunDistList;
        public Dictionary<float, idleHuntHeroController> rabbitRunDistDic;

        /// <summary>
        /// Collects the rigidbodies tagged animalsBody or animalsHead as hit positions and
        /// snapshots the renderer; unlike Awake this does not exclude ENDPOINT, so an end point
        /// needs _renderer assigned too.
        /// </summary>
        void Start()
        {
            if (enemyType != ENEMY_TYPE.ROCK && enemyType != ENEMY_TYPE.BEEHAVIE && enemyType != ENEMY_TYPE.DOOR && enemyType != ENEMY_TYPE.TRACKDOOR
                    && enemyType != ENEMY_TYPE.TORCH && enemyType != ENEMY_TYPE.BRANCH)
            {
                bodyParts = GetComponentsInChildren<Rigidbody>();
                bodyHitPosList = new List<Transform>();
                for (int i = 0; i < bodyParts.Length; i++)
                {
                    if (bodyParts[i].gameObject.tag == "animalsBody" || bodyParts[i].gameObject.tag == "animalsHead")
                    {
                        bodyHitPosList.Add(bodyParts[i].gameObject.transform);
                    }
                }
                _renderer.GetPropertyBlock(_Ori_propBlock);
            }
            rabbitRunDistDic = new Dictionary<float, idleHuntHeroController>();
            rabbitRunDistList = new List<float>();
        }

        void Update()
        {
            // Dead monsters and those in a round not yet started do nothing; tigers and static
            // types have no per-frame branch.
            if (!IsAlive() || !idleHeroGameManager.Instance.isGameStarted)
            {
                return;
            }
            if (enemyType == ENEMY_TYPE.WOLF || enemyType == ENEMY_TYPE.BOAR_1 || enemyType == ENEMY_TYPE.BOAR_2 || enemyType == ENEMY_TYPE.BOAR_3)
            {
                findAtkHero();
            }
            else if (enemyType == ENEMY_TYPE.BEAR || enemyType == ENEMY_TYPE.BEAR_2)
            {
                bearChasingMan();
            }
            else if (enemyType == ENEMY_TYPE.ELEPHANT || enemyType == ENEMY_TYPE.ELEPHANT_2)
            {
                findSkillAtkHero();
            }
        }

        /// <summary>
        /// One-shot trigger: once the archer is within 1.5 road widths (15 units when
        /// roadMonsterWidth is 10), isChasing blocks further checks and the charge starts.
        /// </summary>
        public void bearChasingMan()
        {
            if (isChasing)
            {
                return;
            }

            if (Vector3.Distance(transform.position, idleHeroGameManager.Instance.currArcherHero.transform.position) <= idleHeroGameManager.Instance.moveBgController.roadMonsterWidth * 1.5f)
            {
                isChasing = true;
                startMoveToBarrior();
            }
        }

        /// <summary>
        /// Clears the path, halts the agent and stops the run animation.
        /// </summary>
        public void bearStop()
        {
            if (GetComponent<UnityEngine.AI.NavMeshAgent>().hasPath)
            {
                navMeshAgent.ResetPath();
                navMeshAgent.isStopped = true;
            }
            runstop();
        }

        /// <summary>
        /// Wolf and boar chase logic built on isChasing and isPassed: wait, chase once close, jump
        /// when very close, and give up for good once behind the archer.
        /// </summary>
        public void findAtkHero()
        {
            // On level 1, wolves stay put until tutorial 999 is finished, which deadOut records
            // when such a wolf dies.
            if (idleHeroGameManager.Instance.gameStutasData.gameData.gameLevel == 1 && enemyType == ENEMY_TYPE.WOLF && !idleHeroGameManager.Instance.isTutorialFinished(999))
            {
                return;
            }

            // A smaller z than the archer means the monster has gone past; isPassed then keeps it
            // from chasing again this life.
            if (transform.position.z < idleHeroGameManager.Instance.currArcherHero.transform.position.z)
            {
                if (isChasing && !isPassed)
                {
                    isChasing = false;
                    isPassed = true;
                    if (GetComponent<UnityEngine.AI.NavMeshAgent>().hasPath)
                    {
                        navMeshAgent.ResetPath();
                        navMeshAgent.isStopped = true;
                    }
                    runstop();
                }

            }
            else
            {
                if (isChasing && !isPassed)
                {
                    // With roadMonsterWidth 10, a chasing monster jumps within 5 units of the
                    // archer; the state check stops the jump from being retriggered while Jump is
                    // playing.
                    if (Vector3.Distance(transform.position, idleHeroGameManager.Instance.currArcherHero.transform.position) <= idleHeroGameManager.Instance.moveBgController.roadMonsterWidth / 2)
                    {
                        if (!animator.GetCurrentAnimatorStateInfo(0).IsName("Jump"))
                        {
                            animator.SetBool("isJumping", true);
                        }
                    }
                }
                else
                {
                    // The chase starts within 1.5 widths; the destination is the archer's position
                    // at that moment and is not refreshed each frame.
                    if (!isPassed && Vector3.Distance(transform.position, idleHeroGameManager.Instance.currArcherHero.transform.position) <= idleHeroGameManager.Instance.moveBgController.roadMonsterWidth * 1.5f)
                    {
                        navMeshAgent.SetDestination(idleHeroGameManager.Instance.currArcherHero.transform.position);
                        runStart();
                        isChasing = true;
                    }
                }
            }
        }

        /// <summary>
        /// When the archer comes within 1.5 road widths, the elephant is moved under heroGrp so its
        /// later local moves are measured in that group's space, and the first lane attack is
        /// queued once.
        /// </summary>
        public void findSkillAtkHero()
        {
            if (!isSkillStart && Vector3.Distance(transform.position, idleHeroGameManager.Instance.currArcherHero.transform.position) <= idleHeroGameManager.Instance.moveBgController.roadMonsterWidth * 1.5f)
            {
                transform.SetParent(null);
                transform.SetParent(idleHeroGameManager.Instance.heroGrp.transform);
                // Goes through a named Invoke so the same attack can be cancelled by
                // CancelInvoke("startSkillAttack") from dead, Damage or attackFinished.
                Invoke("startSkillAttack", 0.0f);
                isSkillStart = true;
            }
        }

        /// <summary>
        /// Slides sideways to a random local x within two fifths of a road width of the map centre,
        /// e.g. centre 0 and width 10 gives x in [-4, 4], over 3 to 4 seconds, and plays the attack
        /// animation.
        /// </summary>
        public void startSkillAttack()
        {
            transform.DOKill();
            float mv_x = Random.Range(idleHeroGameManager.Instance.mapCenter.transform.localPosition.x - idleHeroGameManager.Instance.moveBgController.roadMonsterWidth * 2.0f / 5.0f, idleHeroGameManager.Instance.mapCenter.transform.localPosition.x + idleHeroGameManager.Instance.moveBgController.roadMonsterWidth * 2.0f / 5.0f);
            float duration = Random.Range(3.0f, 4.0f);
            transform.DOLocalMove(new Vector3(mv_x, transform.localPosition.y, transform.localPosition.z), duration, false).SetEase(Ease.Linear);
            attackStart();
        }

        /// <summary>
        /// Only objects tagged animals die on entering an exploreArea trigger.
        /// </summary>
        private void OnTriggerEnter(Collider c)
        {
            if (c.tag == "exploreArea" && gameObject.tag == "animals")
            {
                dead();
            }
        }

        /// <summary>
        /// Stuns the monster: stops animation and path, shows the effect and schedules dizzyEnd;
        /// the first CancelInvoke makes a repeat stun restart the timer instead of queueing two
        /// ends.
        /// </summary>
        public void dizzyStart()
        {
            CancelInvoke("dizzyEnd");
            animator.SetBool("isRunning", false);
            animator.SetBool("isWalking", false);
            animator.SetBool("isAttacking", false);
            if (GetComponent<UnityEngine.AI.NavMeshAgent>().hasPath)
            {
                GetComponent<UnityEngine.AI.NavMeshAgent>().ResetPath();
                GetComponent<UnityEngine.AI.NavMeshAgent>().isStopped = true;
            }
            dizzyEffect.SetActive(true);
            isDizzy = true;

            // Each dizzyLevel adds 2 percent: baseDizzyTime 2 at level 5 gives 2 * 1100 / 1000 =
            // 2.2 seconds.
            float dizzyTime = baseDizzyTime * (1000.0f + idleHeroGameManager.Instance.gameStutasData.gameData.dizzyLevel * 20) / 1000.0f;
            Invoke("dizzyEnd", dizzyTime);

            // A very high acceleration makes the agent brake almost at once; dizzyEnd restores the
            // original value.
            navMeshAgent.acceleration = 1000.0f;
        }

        /// <summary>
        /// Ends a stun: resumes running and, only if still alive, heads back to currDestinationPos,
        /// then restores the renderer's original block and acceleration.
        /// </summary>
        public void dizzyEnd()
        {
            CancelInvoke("dizzyEnd");
            dizzyEffect.SetActive(false);
            runStart();
            if (currentHealth > 0 && navMeshAgent != null)
            {
                navMeshAgent.isStopped = false;
                navMeshAgent.SetDestination(currDestinationPos);
            }
            _renderer.SetPropertyBlock(_Ori_propBlock);

            navMeshAgent.acceleration = oriAccelration;
        }

        /// <summary>
        /// Clears the damaged flag and restores the renderer's original property block.
        /// </summary>
        public void damageEffectIntervalEnd()
        {
            isDamaged = false;
            _renderer.SetPropertyBlock(_Ori_propBlock);
        }

        /// <summary>
        /// Animation state helpers: each sets the full set of bools so only one of run, walk or
        /// attack is on; isJumping is only touched for boars.
        /// </summary>
        public void runstop()
        {
            animator.SetBool("isRunning", false);
            animator.SetBool("isWalking", false);
            animator.SetBool("isAttacking", false);
            // runstop and runStart also clear isDead, so calling either after dead removes the
            // death flag.
            animator.SetBool("isDead", false);

            if (enemyType == ENEMY_TYPE.BOAR_1 || enemyType == ENEMY_TYPE.BOAR_2 || enemyType == ENEMY_TYPE.BOAR_3)
            {
                animator.SetBool("isJumping", false);
            }
        }

        public void runStart()
        {
            animator.SetBool("isRunning", true);
            animator.SetBool("isWalking", false);
            animator.SetBool("isAttacking", false);
            animator.SetBool("isDead", false);

            if (enemyType == ENEMY_TYPE.BOAR_1 || enemyType == ENEMY_TYPE.BOAR_2 || enemyType == ENEMY_TYPE.BOAR_3)
            {
                animator.SetBool("isJumping", false);
            }
        }

        /// <summary>
        /// Unlike runstop and runStart, walkStart and attackStart leave isDead as it is.
        /// </summary>
        public void walkStart()
        {
            animator.SetBool("isWalking", true);
            animator.SetBool("isRunning", false);
            animator.SetBool("isAttacking", false);

            if (enemyType == ENEMY_TYPE.BOAR_1 || enemyType == ENEMY_TYPE.BOAR_2 || enemyType == ENEMY_TYPE.BOAR_3)
            {
                animator.SetBool("isJumping", false);
            }
        }

        public void attackStart()
        {
            animator.SetBool("isRunning", false);
            animator.SetBool("isWalking", false);
            animator.SetBool("isAttacking", true);

            if (enemyType == ENEMY_TYPE.BOAR_1 || enemyType == ENEMY_TYPE.BOAR_2 || enemyType == ENEMY_TYPE.BOAR_3)
            {
                animator.SetBool("isJumping", false);
            }
        }

        /// <summary>
        /// Applies a hit of amount; at zero health further hits are ignored, and health is clamped
        /// so it never goes below 0.
        /// </summary>
        public void Damage(float amount, float multiPower)
        {
            if (currentHealth == 0)
            {
                return;
            }

            currentHealth = Mathf.Max(currentHealth - amount, 0);
            // Always shows normal-style text, since isHead is passed as 0.
            spawnTxtEffect(amount, 0, multiPower);

            // Outside fury mode the raw damage fills the fury meter, capped at its maximum: fury
            // 90, max 100, hit 25 gives 100.
            if (!idleHeroGameManager.Instance.isFuryStart)
            {
                idleHeroGameManager.Instance.currentFuryValue = idleHeroGameManager.Instance.currentFuryValue + amount;
                if (idleHeroGameManager.Instance.currentFuryValue > (idleHeroGameManager.Instance.baseFuryMaxValue))
                {
                    idleHeroGameManager.Instance.currentFuryValue = (idleHeroGameManager.Instance.baseFuryMaxValue);
                }
            }

            // dead runs before the bar update below, so a killing hit still writes a 0 ratio to
            // the bar dead has just hidden.
            if (currentHealth == 0)
            {
                dead();
            }

            if (enemyType == ENEMY_TYPE.ELEPHANT || enemyType == ENEMY_TYPE.ELEPHANT_2)
            {
                // Crossing a third of health alive triggers one immediate lane attack. The flag
                // keeps this to once per spawn, and OnEnable clears it.
                if (!elephantLowBlood && currentHealth > 0 && currentHealth < startHealth * 1.0f / 3.0f)
                {
                    elephantLowBlood = true;
                    CancelInvoke("startSkillAttack");
                    Invoke("startSkillAttack", 0.0f);
                }
            }

            // Bar fill is the health fraction, e.g. 250000 of 1000000 gives 0.25.
            GetComponent<EnergyBarToolkit.EnergyBarSpawnerUGUI>().instance.GetComponent<EnergyBar>().ValueF = currentHealth / startHealth;
            idleHeroGameManager.Instance.uiController.refreshGameStatusUI();
        }

        /// <summary>
        /// Spawns floating damage text 1.2 units above the pivot with no parent, so it stays where
        /// the hit happened; isHead above 1 picks the critical style.
        /// </summary>
        public void spawnTxtEffect(float num, float isHead, float multiPower)
        {
            float headY = 1.2f;

            Vector3 dmgPos = new Vector3(transform.position.x, transform.position.y + headY, transform.position.z);
            Transform id_clone = null;
            if (isHead > 1)
            {
                id_clone = PoolBoss.Spawn(idleHeroGameManager.Instance.monsterDmgCriticalTxtEffect, dmgPos, idleHeroGameManager.Instance.monsterDmgCriticalTxtEffect.rotation, null);
            }
            else
            {
                id_clone = PoolBoss.Spawn(idleHeroGameManager.Instance.monsterDmgNormalTxtEffect, dmgPos, idleHeroGameManager.Instance.monsterDmgNormalTxtEffect.rotation, null);
            }
            id_clone.position = dmgPos;
            id_clone.gameObject.GetComponent<TextMeshPro>().color = UnityEngine.Color.white;
            // The shown number is ten times the value with thousands grouping: 1234.5 becomes
            // 12,345.
            id_clone.gameObject.GetComponent<TextMeshPro>().text = string.Format("{0:N0}", num * 10.0f);
        }

        public bool IsAlive()
        {
            return currentHealth > 0;
        }

        /// <summary>
        /// Restores full health and activates the object; if it was inactive, OnEnable resets
        /// health again as well.
        /// </summary>
        public void ResetHealth()
        {
            currentHealth = startHealth;
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Handles death: stops animation and movement, hides the bar and schedules deadOut after 3
        /// seconds so the death animation can play.
        /// </summary>
        public void dead()
        {
            currentHealth = 0;
            // A pending stun end would set the corpse running again.
            CancelInvoke("dizzyEnd");
            GetComponent<Animator>().SetBool("isAttacking", false);
            GetComponent<Animator>().SetBool("isRunning", false);
            GetComponent<Animator>().SetBool("isDead", true);
            
            // Only moving animal types count toward killedLevelAnimals and have their agent
            // disabled; OnEnable re-enables it on the next spawn.
            if (enemyType == ENEMY_TYPE.BEAR || enemyType == ENEMY_TYPE.BEAR_2 || enemyType == ENEMY_TYPE.WOLF || enemyType == ENEMY_TYPE.BOAR_1
                || enemyType == ENEMY_TYPE.BOAR_2 || enemyType == ENEMY_TYPE.BOAR_3 || enemyType == ENEMY_TYPE.ELEPHANT || enemyType == ENEMY_TYPE.ELEPHANT_2)
            {
               
                if (GetComponent<UnityEngine.AI.NavMeshAgent>().hasPath)
                {
                    GetComponent<UnityEngine.AI.NavMeshAgent>().ResetPath();
                    GetComponent<UnityEngine.AI.NavMeshAgent>().isStopped = true;
                }
                idleHeroGameManager.Instance.killedLevelAnimals = idleHeroGameManager.Instance.killedLevelAnimals + 1;
                navMeshAgent.enabled = false;
            }
            GetComponent<EnergyBarToolkit.EnergyBarSpawnerUGUI>().instance.gameObject.SetActive(false);
            Invoke("deadOut", 3.0f);

            // Hides the level 1 wolf's shooting hint while tutorial 999 is still open.
            if (idleHeroGameManager.Instance.gameStutasData.gameData.gameLevel == 1 && enemyType == ENEMY_TYPE.WOLF
                && !idleHeroGameManager.Instance.isTutorialFinished(999) && transform.Find("shotTutorialTxt").gameObject.activeSelf)
            {
                transform.Find("shotTutorialTxt").gameObject.SetActive(false);
            }

            // A freed hostage celebrates instead of being despawned with the bear.
            if (enemyType == ENEMY_TYPE.BEAR || enemyType == ENEMY_TYPE.BEAR_2)
            {
                if(currAtkHero != null)
                {
                    currAtkHero.GetComponent<idleHuntHeroController>().startHostageCheering();
                }
            }

            if (enemyType == ENEMY_TYPE.ELEPHANT || enemyType == ENEMY_TYPE.ELEPHANT_2)
            {
                transform.DOKill();
                // A dead elephant makes no further lane attacks.
                CancelInvoke("startSkillAttack");
                // Only the last elephant in the list spawns the end point 2.5 road widths
                // ahead.
                if (idleHeroGameManager.Instance.currMonsterList.Contains(this) && idleHeroGameManager.Instance.currMonsterList.IndexOf(this) == idleHeroGameManager.Instance.currMonsterList.Count - 1)
                {
                    Vector3 monsterPos = new Vector3(idleHeroGameManager.Instance.mapCenter.position.x,
                            idleHeroGameManager.Instance.monsterPrefabs[(int)ENEMY_TYPE.ENDPOINT].transform.position.y,
                            transform.position.z + idleHeroGameManager.Instance.moveBgController.roadMonsterWidth * 2.5f);
                    Transform id_monster = PoolBoss.Spawn(idleHeroGameManager.Instance.monsterPrefabs[(int)ENEMY_TYPE.ENDPOINT].transform, monsterPos,
                    idleHeroGameManager.Instance.monsterPrefabs[(int)ENEMY_TYPE.ENDPOINT].transform.rotation, idleHeroGameManager.Instance.moveBgController.transform);
                    idleHeroGameManager.Instance.currMonsterList.Add(id_monster.gameObject.GetComponent<idleHuntMonsterController>());
                }
                // Removing and re-adding moves this elephant to the end of the list, after any end
                // point just added, and reparenting to sceneGrp with world position kept stops it
                // following heroGrp.
                if (idleHeroGameManager.Instance.currMonsterList.Contains(this))
                {
                    idleHeroGameManager.Instance.currMonsterList.Remove(this);
                }
                gameObject.transform.SetParent(idleHeroGameManager.Instance.sceneGrp.transform, true);
                idleHeroGameManager.Instance.currMonsterList.Add(this);
            }

            // The manager re-evaluates the monster list after every death.
            idleHeroGameManager.Instance.judgeAllMonsterDeath();
        }

        /// <summary>
        /// Runs 3 seconds after dead: clears stuck arrows, closes the level 1 wolf tutorial so
        /// later wolves may chase, then returns the object to the pool, which triggers OnDisable.
        /// </summary>
        public void deadOut()
        {
            monstersDespawnArrowsAction();
            if (idleHeroGameManager.Instance.gameStutasData.gameData.gameLevel == 1 && enemyType == ENEMY_TYPE.WOLF
                && !idleHeroGameManager.Instance.isTutorialFinished(999))
            {
                idleHeroGameManager.Instance.tutorialSetFinished(999);
            }
            PoolBoss.Despawn(transform);
        }

        /// <summary>
        /// Clears the death flag and moves the object far out of view without despawning it.
        /// </summary>
        public void wolfSpecialDeathBugFix()
        {
            animator.SetBool("isDead", false);
            transform.position = new Vector3(9999.0f, 9999.0f, 9999.0f);
        }

        /// <summary>
        /// Once an attack ends, a living elephant walks and queues its next lane attack after
        /// bossAtkInterval; cancelling first keeps at most one pending.
        /// </summary>
        public void attackFinished()
        {
            if (IsAlive())
            {
                CancelInvoke("startSkillAttack");
                Invoke("startSkillAttack", idleHeroGameManager.Instance.bossAtkInterval);
                walkStart();
            }
        }

        /// <summary>
        /// Marks elephant danger lanes relative to the map centre; at or above a third of health
        /// one of three lanes lights up, below it two of four.
        /// </summary>
        public void attackHero()
        {
            if (IsAlive())
            {
                if (enemyType == ENEMY_TYPE.ELEPHANT || enemyType == ENEMY_TYPE.ELEPHANT_2)
                {
                    if (currentHealth >= startHealth * 1.0f / 3.0f)
                    {
                        int currRandom = Random.Range(0, 3);
                        idleHeroGameManager.Instance.heroGrp.transform.Find("thirdRedRoadGrp/RedRoad").gameObject.SetActive(true);

                        // Lane k of three is centred at centre - w/2 + w/6 + k*w/3; with centre 0
                        // and width 12 that gives -4, 0 or 4.
                        float mv_x = idleHeroGameManager.Instance.mapCenter.transform.localPosition.x - idleHeroGameManager.Instance.moveBgController.roadMonsterWidth / 2 + idleHeroGameManager.Instance.moveBgController.roadMonsterWidth / 6 + currRandom * idleHeroGameManager.Instance.moveBgController.roadMonsterWidth / 3;
                        idleHeroGameManager.Instance.heroGrp.transform.Find("thirdRedRoadGrp").localPosition = new Vector3(mv_x, idleHeroGameManager.Instance.heroGrp.transform.Find("thirdRedRoadGrp").localPosition.y, idleHeroGameManager.Instance.heroGrp.transform.Find("thirdRedRoadGrp").localPosition.z);
                    }
                    else
                    {
                        List<int> m_randomList = new List<int>();
                        List<int> m_optionList = new List<int>();
                        int m_randNum = 0;
                        for (int i = 0; i < 4; i++)
                        {
                            m_optionList.Add(i);
                        }
                        // Draws two distinct lanes out of 0 to 3 by removing each pick from the
                        // options, so both red roads never land on the same lane.
                        for (int i = 0; i < 2; i++)
                        {
                            m_randNum = Random.Range(0, m_optionList.Count);
                            m_randomList.Add(m_optionList[m_randNum]);
                            m_optionList.Remove(m_optionList[m_randNum]);
                        }
                        for (int i = 0; i < m_randomList.Count; i++)
                        {
                            idleHeroGameManager.Instance.heroGrp.transform.Find("fourthRedRoadGrp" + (i + 1).ToString() + "/RedRoad").gameObject.SetActive(true);
                            // Lane k of four is centred at centre - w/2 + w/8 + k*w/4; with centre
                            // 0 and width 12 that gives -4.5, -1.5, 1.5 or 4.5, placed on groups 1
                            // and 2 in draw order.
                            float mv_x = idleHeroGameManager.Instance.mapCenter.transform.localPosition.x - idleHeroGameManager.Instance.moveBgController.roadMonsterWidth / 2 + idleHeroGameManager.Instance.moveBgController.roadMonsterWidth / 8 + m_randomList[i] * idleHeroGameManager.Instance.moveBgController.roadMonsterWidth / 4;
                            idleHeroGameManager.Instance.heroGrp.transform.Find("fourthRedRoadGrp" + (i + 1).ToString()).localPosition = new Vector3(mv_x, idleHeroGameManager.Instance.heroGrp.transform.Find("fourthRedRoadGrp" + (i + 1).ToString()).localPosition.y, idleHeroGameManager.Instance.heroGrp.transform.Find("fourthRedRoadGrp" + (i + 1).ToString()).localPosition.z);
                        }
                    }
                }
            }
        }
    }
}
