using UnityEngine;
using DarkTonic.CoreGameKit;

/// <summary>
/// Holds a thrown spear's attributes, hit flags and flight values.
/// </summary>
public class spear : MonoBehaviour
{
  public idleHeroGameManager.spearAttrib attrib;

  public bool isHited;

  public bool isHitGround;

  public float speed = 10;

  public bool isPitched;

  /// <summary>
  /// Gravity in units per second squared, for use with verticalSpeed.
  /// </summary>
  public const float g = 9.8f;
  float verticalSpeed;//速度的竖直分量
  Vector3 moveDirection;
  float angleSpeed;
  float angle;
  float time;

  public Vector3 target;//最高点位置









  // Start is called before the first frame update
  void Start()
  {

  }

  void OnDisable()
  {

  }

  void OnEnable()
  {
  }

  void OnCollisionEnter(Collision c)
  {
  }

  // Update is called once per frame
  void Update()
  {
  }
}
