/*
 * When the animator enters this state, it destroys the animated object's parent GameObject, along
 * with everything under it.
 */
using UnityEngine;

public class DisappearExit : StateMachineBehaviour
{
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        Destroy(animator.transform.parent.gameObject);
    }
}
