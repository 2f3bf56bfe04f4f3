using UnityEngine;

namespace BeldaTo
{
    /// <summary>
    /// Test helper that puts the Animator into its dead state from the keyboard.
    /// </summary>
    public class Common_KillSwitch : MonoBehaviour
    {

        Animator anim;

        // Use this for initialization
        void Start()
        {

            anim = GetComponent<Animator>();

        }

        // Update is called once per frame
        void Update()
        {

            // FYI - This isn't a hitcast, this just simple kills the unit if you hit 1 on the keyboard

            if (Input.GetKeyDown(KeyCode.Alpha1))
            {

                // Nothing here sets isDead back to false, so the state stays after one press.
                anim.SetBool("isDead", true);
            }


        }
    }
}
