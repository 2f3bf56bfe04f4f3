/*
 * A pooled projectile that flies toward a target, lodges in the first valid thing it hits and
 * despawns itself after a timeout. startSpearFly sets the flight time, starting tilt and
 * direction. Update then moves it each frame until one of the hit flags is set. OnTriggerEnter
 * handles a contact: it plays obstacle tweens, damages a live monster, then parents the projectile
 * to the hit object and disables its collider and trail. OnEnable and OnDisable reset the flags
 * and the despawn timer so a pooled instance can be reused.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tactical;
using BehaviorDesigner.Runtime;
using DarkTonic.CoreGameKit;
using DG.Tweening;

public class Bullets : MonoBehaviour
{
    public float speed = 10.0f;
    public const float g = 9.8f; //重力加速度：速度的增量

    public Vector3 target;
    /// <summary>
    /// currAttack is written by startSpearFly and read as the base damage on a monster hit.
    /// </summary>
    public idleHeroGameManager.spearAttrib attrib;
    public Transform targetTransform;

    public bool isHited = false;         //是否击中障碍物
    public bool isHitGround = false;     //是否击中地面
    public bool isPitched = false;       //是否击中目标

    private float verticalSpeed;
    private Vector3 moveDirection;
    private float angleSpeed = 90.0f;
    private float angle;            //运动角度
    private float time = 0.0f;      //运动时间

    /// <summary>
    /// Passed unchanged to the monster's Damage call as its second argument.
    /// </summary>
    public float multiPower = 1f;

    void Start()
    {
    }

    void OnDisable()
    {
        // Clears all hit flags when the instance goes back to the pool, so its next flight starts
        // moving again in Update.
        isHited = false;
        isHitGround = false;
        isPitched = false;
        // Drops a pending despawn from the previous flight so it cannot fire on the reused
        // instance.
        CancelInvoke("autoDisappear");
    }

    void OnEnable()
    {
        Invoke("autoDisappear", 5.0f);
        isPitched = false;
        // Re-enables the collider and trail that a hit switched off.
        transform.GetComponent<BoxCollider>().enabled = true;
        transform.Find("trail").GetComponent<TrailRenderer>().enabled = true;
    }

    void OnTriggerEnter(Collider c)
    {
        if (c.gameObject.tag == "animalsBody" || c.gameObject.tag == "animalsHead" || c.gameObject.tag == "animalShield" || c.gameObject.tag == "animals" ||
            c.gameObject.tag == "tracks" || c.gameObject.tag == "trackBeehive" || c.gameObject.tag == "doorObstacle" || c.gameObject.tag == "trackDoor")
        {
            // Once any hit flag is set, later contacts are ignored, so the projectile lodges only
            // once.
            if (isPitched || isHited || isHitGround)
            {
                return;
            }

            if (c.gameObject.tag == "tracks")
            {
                // Monsters of type ROCK or TORCH on "tracks" objects are skipped, and the
                // projectile flies on through them.
                if (c.gameObject.GetComponent<idleHuntMonsterController>() != null)
                {
                    if (c.gameObject.GetComponent<idleHuntMonsterController>().enemyType == ENEMY_TYPE.ROCK || c.gameObject.GetComponent<idleHuntMonsterController>().enemyType== ENEMY_TYPE.TORCH)
                    {
                        return;
                    }
                }
                
            }

            if (c.gameObject.tag == "trackBeehive") {
                c.transform.parent.gameObject.GetComponent<DOTweenAnimation>().DORestart();
            }

            if (c.gameObject.tag == "trackDoor")
            {
                c.gameObject.GetComponent<DOTweenAnimation>().DORestart();
                // A door hit also restarts the tween on the sibling named "trackDoor" under the
                // same parent.
                c.transform.parent.Find("trackDoor").gameObject.GetComponent<DOTweenAnimation>().DORestart();
            } else if (c.gameObject.tag == "doorObstacle")
            {
                c.gameObject.GetComponent<DOTweenAnimation>().DORestart();
            }

            if (c.gameObject.tag == "animalsBody" || c.gameObject.tag == "animalsHead" || c.gameObject.tag == "animalShield" || c.gameObject.tag == "animals")
            {
                float damageMulti = 1;
                if (c.gameObject.tag == "animalsHead")
                {
                    damageMulti = 1;
                }
                // The controller is looked up through the parents, so tagged child colliders such
                // as head or shield reach the monster. A dead monster returns early and the
                // projectile keeps flying. If there is no controller, it still lodges.
                if (c.gameObject.GetComponentInParent<idleHuntMonsterController>() != null)
                {
                    if (c.gameObject.GetComponentInParent<idleHuntMonsterController>().IsAlive())
                    {
                        c.gameObject.GetComponentInParent<idleHuntMonsterController>().Damage(attrib.currAttack * damageMulti, multiPower);
                    }
                    else
                    {
                        return;
                    }
                }
            }

            transform.Find("trail").GetComponent<TrailRenderer>().enabled = false;
            isHited = true;
            // Restarts the 5-second lifetime from the moment of impact.
            CancelInvoke("autoDisappear");
            Invoke("autoDisappear", 5);
            transform.SetParent(null);
            // Parenting to the hit object makes the lodged projectile follow it.
            transform.SetParent(c.gameObject.transform);
            isPitched = true;
            transform.GetComponent<BoxCollider>().enabled = false;
        }
    }

    public void autoDisappear()
    {
        // Despawns only while still listed in spearList. Removing the entry first keeps that list
        // in step with what is live.
        if (idleHeroGameManager.Instance.spearList.Contains(transform))
        {
            idleHeroGameManager.Instance.spearList.Remove(transform);
            PoolBoss.Despawn(transform);
        }

    }
    //发射起始位置，起始目标位置，攻击力，目标transform
    public void startSpearFly(Vector3 targetPos, float attack, Transform partTransform)
    {
        time = 0.0f; 
        // d is the flight time. For example, a distance of 20 at speed 10 gives 2 seconds, so
        // fallenTime is 1.
        float d = Vector3.Distance(transform.position, targetPos) / speed;    //飞行距离/速度，即为飞行时间
        float v = 0.0f;         
        double radian;
        float fallenTime;
        if (targetTransform == null)
        {
            v = 0;
        }
        targetTransform = partTransform;
        attrib.currAttack = attack;
        fallenTime = d / 2;

        if (speed < idleHeroGameManager.Instance.baseMinPitchPower) //如果飞行速度小于固定值，则
        {
            verticalSpeed = v * 0.3f;
        } else
        {   //实测速度过快时，d值会趋于0，需要控制速度……
            verticalSpeed = v * fallenTime;
        }

        //初始目标
        transform.LookAt(targetPos);      //transform.forward = target - transform.position;
        radian = System.Math.Atan(verticalSpeed / speed);    //角度 = 反正切（竖直初速度 / 水平速度）
        angle = (float)(180.0 / System.Math.PI * radian);    //弧度换算成角度
        transform.eulerAngles = new Vector3(-angle, transform.eulerAngles.y, transform.eulerAngles.z);         //初始角度
        // The nose turns from -angle back to 0 over fallenTime. Update's euler = -angle +
        // angleSpeed * time reaches 0 when time equals fallenTime.
        angleSpeed = angle / fallenTime;

        moveDirection = targetPos - transform.position;
    }
    
    void Update()
    {
        if (!isHited && !isHitGround && !isPitched)
        {
            float d = Vector3.Distance(transform.position, target);
            float v = 0;
            if (targetTransform != null)
            {
                // With a target transform, the direction is re-aimed every frame, so the
                // projectile follows a moving target.
                moveDirection = targetTransform.position - transform.position;
            }
            else
            {
                v = 0;
            }
            time += Time.deltaTime; //计算运动时间
            float y = verticalSpeed - v * time; //此时竖直速度 = 初速度 - 重力加速度 * 运动时间
            // The horizontal step and the vertical step are applied separately in world space,
            // each scaled by the frame time.
            transform.Translate(moveDirection.normalized * speed * Time.deltaTime, Space.World);
            transform.Translate(Vector3.up * y * Time.deltaTime, Space.World);
            float euler = -angle + angleSpeed * time;   //此时角度 = - 开始的角度 + 角度变换速度 * 运动时间，使箭的角度有Y的变化，箭头朝下
            transform.eulerAngles = new Vector3(euler, transform.eulerAngles.y, transform.eulerAngles.z);
        }



    }
}
