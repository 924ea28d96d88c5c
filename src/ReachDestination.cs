/*
 * Counts a reach-destination objective once when the player enters this trigger, then checks
 * whether the level is finished and shows a tutorial step.
 */
using UnityEngine;

public class ReachDestination : MonoBehaviour
{
    bool reached=false;
    void Start()
    {
        
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.GetComponentInParent<PlayerControl>() != null && reached==false)
        {
            // Set first so that the player entering again does not count twice.
            reached = true;
            LevelManager.Instance.objectiveController.UpdateObjective(ObjectiveType.ReachSpecificPlace, 1);
            LevelManager.Instance.CheckIfLevelFinished();            
            LevelManager.Instance.tutorialController.ShowTutorialStep("NarrativeL8", ViewType.Dailouge);
        }
    }
}
