/*
 * Destroys the animated object as soon as its animator enters this state.
 */
using UnityEngine;

public class ExitStateScore : StateMachineBehaviour
{
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {        
        Object.Destroy(animator.gameObject);
    }
}
