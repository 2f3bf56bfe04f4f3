/*
 * Drives an Animator on this object through bool parameters, keeping at most one bool set true at
 * a time, and picks a random death clip by writing an index into the "Death" integer parameter.
 */
using UnityEngine;

public class AnimationControl : MonoBehaviour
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
		if (currentAnimation != "") {
			GetComponent<Animator> ().SetBool (currentAnimation, false);
		}

        GetComponent<Animator>().SetBool(animationName, true);

        currentAnimation = animationName;

    }


	public void SetAnimationIdle()
	{
		if (currentAnimation != "") {
			GetComponent<Animator> ().SetBool (currentAnimation, false);
		}

	}


    public void SetDeathAnimation(int numOfClips)
    {

        // Integer Random.Range excludes the upper bound, so 3 clips give 0, 1 or 2.
        int randomNum = Random.Range(0, numOfClips);

        string IntName = "Death";

        Debug.Log(randomNum);
        GetComponent<Animator>().SetInteger(IntName, randomNum);

    }

}
