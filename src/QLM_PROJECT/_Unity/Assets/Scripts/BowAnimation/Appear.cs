/*
 * Animator state behaviour whose exit callback does nothing, so leaving the state has no effect.
 */
using UnityEngine;

public class Appear : StateMachineBehaviour
{
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
    }
}
