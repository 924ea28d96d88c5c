/*
 * Animator state behaviour for the player whose only effect comes on leaving the UmbrellaEnd
 * state, where it clears the level player controller's isShooting flag; the constructor and the
 * enter and update hooks do nothing.
 */
using UnityEngine;

public class PlayerStateMachine : StateMachineBehaviour {

    public PlayerStateMachine()
    {
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {

    }

    //OnStateExit is called when a transition ends and the state machine finishes evaluating this state
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Jump, pistol and the other umbrella states return early, so leaving them keeps
        // isShooting as it is.
        if (stateInfo.IsName("JumpAnticipation"))
            return;

        if (stateInfo.IsName("JumpStart") || stateInfo.IsName("JumpAscending") || stateInfo.IsName("JumpDescending") ||
            stateInfo.IsName("JumpAttackWithShoeKnife") || stateInfo.IsName("JumpAttackWithoutShoeKnife") ||
            stateInfo.IsName("JumpEnd") || stateInfo.IsName("PistolShoot") || stateInfo.IsName("UmbrellaStart") 
            || stateInfo.IsName("UmbrellaShoot"))
            return;

        if (stateInfo.IsName("UmbrellaEnd"))
        {
            LevelManager.Instance.playerController.isShooting = false;  
        }
    }
}
