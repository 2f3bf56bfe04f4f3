/*
 * Follows a target at the offset the camera had from it when Start or setTarget ran, easing toward
 * that point each frame and optionally turning to face the target.
 */
using UnityEngine;
 
public class idlePlayerFollowCamera : MonoBehaviour {
 
    public Transform PlayerTransform;
    private Vector3 _cameraOffset;
    [Range(0.01f, 1.0f)]
    public float SmoothFactor = 0.5f;
    public bool LookAtPlayer = false; 

    void Start() {
        _cameraOffset = transform.position - PlayerTransform.position;
    }

    public void setTarget(Transform hero) {

      PlayerTransform = hero;
      _cameraOffset = transform.position - PlayerTransform.position;


    }

    void Update() {



        if (PlayerTransform != null)
        {
            Vector3 newPos = PlayerTransform.position + _cameraOffset;
            // Slerp by SmoothFactor once per frame, so the easing speed depends on the frame rate.
            transform.position = Vector3.Slerp(transform.position, newPos, SmoothFactor);

            if (LookAtPlayer)
                transform.LookAt(PlayerTransform);

        }
    }
}
