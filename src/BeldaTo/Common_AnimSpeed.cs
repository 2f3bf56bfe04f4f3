using UnityEngine;

namespace BeldaTo
{
    public class Common_AnimSpeed : MonoBehaviour
    {

        Animator anim;
        float Speed;

        // Use this for initialization
        void Start()
        {

            // Each instance picks its own speed from 0.85 to 1.25, so copies do not animate in
            // step.
            Speed = Random.Range(0.85f, 1.25f);
            anim = GetComponent<Animator>();

        }

        // Update is called once per frame
        void Update()
        {

            // Reapplied every frame, overriding any other write to anim.speed.
            anim.speed = Speed;


        }
    }

}
