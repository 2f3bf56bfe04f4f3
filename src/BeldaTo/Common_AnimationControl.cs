/*
 * Controls an Animator on this object in the same way as the global AnimationControl. SetAnimation
 * clears the bool it set last, sets the new one and remembers its name. SetDeathAnimation writes a
 * random clip index into the "Death" integer.
 */
using UnityEngine;

namespace BeldaTo
{
    public class Common_AnimationControl : MonoBehaviour
    {

        string currentAnimation = "";

        void Start()
        {
            // Use this for initialization



        }

        void Update()
        {
            // Use this for update
        }

        public void SetAnimation(string animationName)
        {
            if (currentAnimation != "")
            {
                GetComponent<Animator>().SetBool(currentAnimation, false);
            }

            GetComponent<Animator>().SetBool(animationName, true);

            currentAnimation = animationName;

        }


        public void SetAnimationIdle()
        {
            // Only the bool is cleared. currentAnimation keeps its name, so a later SetAnimation
            // sets that bool false again before it sets the new one.
            if (currentAnimation != "")
            {
                GetComponent<Animator>().SetBool(currentAnimation, false);
            }

        }


        public void SetDeathAnimation(int numOfClips)
        {

            int randomNum = Random.Range(0, numOfClips);

            string IntName = "Death";

            Debug.Log(randomNum);
            GetComponent<Animator>().SetInteger(IntName, randomNum);

        }

    }

}
