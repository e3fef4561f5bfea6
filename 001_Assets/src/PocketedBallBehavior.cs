/*
 * State-machine behaviour that calls a Ball's callbacks on every update of its state.
 * OnAnimationInMiddle is called once normalizedTime passes 0.35 and OnAnimationComplete once it
 * passes 0.95; callers unsubscribe to run only once.
 */
using UnityEngine;

public class PocketedBallBehavior : StateMachineBehaviour
{
    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (stateInfo.normalizedTime > 0.95f)
        {
            Ball b = animator.gameObject.GetComponent<Ball>();
            if (b.OnAnimationComplete != null)
            {
                b.OnAnimationComplete(b);
            }
        }

        if (stateInfo.normalizedTime > 0.35f)
        {
            Ball b = animator.gameObject.GetComponent<Ball>();
            if (b.OnAnimationInMiddle != null)
            {
                b.OnAnimationInMiddle(b);
            }
        }
    }
}
