/*
 * On entering a state, sets the named Animator integer to a random value between minMax.x and
 * minMax.y, truncated by the int cast.
 */
using UnityEngine;

public class Common_RandomInt : StateMachineBehaviour
{

    public string intparameterName;  //动画参数
    public Vector2 minMax;
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {



      animator.SetInteger(intparameterName, 0);


      animator.SetInteger(intparameterName, (int)UnityEngine.Random.Range(minMax.x,minMax.y));


    }

    
}
