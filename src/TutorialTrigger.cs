/*
 * Marks a tutorial zone in a level, identified by its GameObject name. Start disables the zone
 * when tutorials are skipped or when level L1 is past campaign tutorial stage I. When the player
 * enters, the name picks a tutorial step and a view type, which is shown only if no tutorial is up
 * and the player is active. Unless tutorials are skipped, name-specific follow-ups then fire
 * analytics, rewire the joysticks or schedule delayed screens that destroy the trigger, and
 * OnTriggerStay2D re-checks the conditional zones while the player remains inside.
 */
using UnityEngine;

public class TutorialTrigger : MonoBehaviour {

    public GameObject glassWall;


    // Use this for initialization
    void Start () {
        if(GameConstants.SKIP_TUTORIAL || (GameManager.Instance.gameSessionHandler.currentLevel == "L1" && (GameManager.Instance.gameSessionHandler.CampaignTutorialLevel > GameConstants.CT_COMPLETED_STAGEI)))
            this.gameObject.SetActive(false);
	}

    void OnTriggerEnter2D(Collider2D other)
    {
        // Only colliders whose object carries PlayerControl count; all others are ignored.
        if (other.gameObject.GetComponent<PlayerControl>() != null)
        {
            TutorialController _tutorialController = LevelManager.Instance.tutorialController;
            string tutorialId = null;
            ViewType viewType = ViewType.Dailouge;
            switch (gameObject.name)
            {
                case "Health":
                    tutorialId = "Health";
                    break;
                case "WeaponMenu1":
                    // Weapon zones teach only a weapon that is unlocked in the armory; otherwise
                    // the id stays null and no step is shown.
                    if (GameManager.Instance.gameSessionHandler.gameSession.armoryData.IsArmoryUnlocked("Gun"))
                    {
                        tutorialId = "WeaponMenu1";
                        viewType = ViewType.Panel;
                    }
                    else
                    {
                        tutorialId = null;
                    }
                    break;
                case "Ar":
                    tutorialId = "ArTutorial";
                    viewType = ViewType.Panel;
                    break;
                case "ShoeKnife":
                    if (GameManager.Instance.gameSessionHandler.gameSession.armoryData.IsArmoryUnlocked("ShoesKnife"))
                    {
                        tutorialId = "ShoeKnife";
                        viewType = ViewType.Dailouge;
                    }
                    else
                    {
                        tutorialId = null;
                    }
                    break;
                case "UmbrellaGun":
                    if (GameManager.Instance.gameSessionHandler.gameSession.armoryData.IsArmoryUnlocked("UmbrellaGun"))
                    {
                        tutorialId = "UmbrellaGun";
                        viewType = ViewType.Panel;
                    }
                    else
                    {
                        tutorialId = null;
                    }
                    break;
                case "UnlockWeapon":
                    tutorialId = "SelectWeapon";
                    viewType = ViewType.Dailouge;
                    break;
                case "FindWay":
                    tutorialId = "FindWay";
                    break;
                // AllAction and ComputerHack leave the id null; AllAction is only destroyed in the
                // follow-up block below.
                case "AllAction":
                    break;
                case "ComputerHack":
                    break;
                case "RightJoystick":
                    viewType = ViewType.Dailouge;
                    tutorialId = "ArTutorial";
                    break;
                case "LeftJoystick":
                    viewType = ViewType.None;
                    // Deactivating the object does not end this call, so the follow-up checks
                    // below still run for this name.
                    this.gameObject.SetActive(false);
                    break;
                case "Jump":
                    viewType = ViewType.Dailouge;
                    tutorialId = "ArTutorial";
                    break;
            }

            if (tutorialId != null)
            {
                // A step is skipped, not queued, if another tutorial is already showing or the
                // player is inactive.
                if (!_tutorialController.isTutorialShowing && LevelManager.Instance.playerController.IsActive)
                {
                    _tutorialController.ShowTutorialStep(tutorialId, viewType);
                }
            }
            if (!GameConstants.SKIP_TUTORIAL)
            {
                // The right joystick zone moves on to the left joystick step: it shows the
                // joystick container and the left stick, hides the right stick, spawns the next
                // effect and destroys this trigger.
                if (this.name == "RightJoystick")
                {
                   AnalyticsManager.FireAnalyticsEvent("tutorial_v2Step_03", null);
                    _tutorialController.ShowTutorialStep("LeftJoyStick", ViewType.None);
                    _tutorialController.rightJoystickMovement.transform.parent.gameObject.SetActive(true);
                    _tutorialController.leftJoystickMovement.SetActive(true);
                    _tutorialController.rightJoystickMovement.SetActive(false);
                    LevelManager.Instance.CreateTutorialEffect(new Vector3(36.93f, -148f, 8), new Vector2(0, 10), new Vector2(2, 20), "LeftJoystick");
                    Destroy(this.gameObject);
                }
                else if (this.name == "LeftJoystick")
                {
                    AnalyticsManager.FireAnalyticsEvent("tutorial_v2Step_04", null);
                    // The next step is shown after a delay through a name-based Invoke; each of
                    // these helper methods shows its screen and then destroys the trigger.
                    Invoke("ShowKeyTutorialWithDelay", 0.5f);

                }
                else if (this.name == "JumpFinish")
                {
                    AnalyticsManager.FireAnalyticsEvent("tutorial_v2Step_07", null);
                    Invoke("ShowCrateOpenTutorialWithDelay", 1.5f);
                }
                else if (name == "AllAction")
                {
                    Destroy(this.gameObject);
                }
                else if (name == "Jump2")
                {
                    AnalyticsManager.FireAnalyticsEvent("tutorial_v2Step_17", null);
                    Destroy(this.gameObject);
                }
                else if (gameObject.name == "StairCaseUp")
                {
                    // Staircase help waits until enemy 2 is dead, the player is not jumping and
                    // the step is not yet completed.
                    if (!LevelManager.Instance.tutorialController.isTutorialShowing && !LevelManager.Instance.tutorialController.IsTutorialStepCompleted("StairCaseUp") && !LevelManager.Instance.playerController.IsJumping && LevelManager.Instance.enemyController.IsEnemyDead(2))
                    {
                        Invoke("ShowStairCaseUpTutorialWithDelay", 1.0f);
                    }
                }
                else if (name == "GlassBreak")
                {
                    // Glass help is offered only while the wall's GlassScattering still reports it
                    // unbroken.
                    if (!LevelManager.Instance.tutorialController.isTutorialShowing && !LevelManager.Instance.tutorialController.IsTutorialStepCompleted("GlassWallBreak") && !LevelManager.Instance.playerController.IsJumping && !glassWall.GetComponent<GlassScattering>().glassBreaked)
                    {
                        Invoke("ShowGlassBreakingTutorialWithDelay", 0.5f);
                    }
                }
            }
        }
    }

    void ShowKeyTutorialWithDelay()
    {
        LevelManager.Instance.tutorialController.ShowTutorialStep("RoomExit", ViewType.Dailouge);
        Destroy(gameObject);
    }

    void ShowCrateOpenTutorialWithDelay()
    {
        LevelManager.Instance.tutorialController.ShowTutorialScreen(TutorialScreenType.CrateOpen, "CrateOpen");
        Destroy(gameObject);
    }

    void ShowStairCaseUpTutorialWithDelay()
    {
        LevelManager.Instance.tutorialController.ShowTutorialScreen(TutorialScreenType.StairCaseUp, "StairCaseUp");
        Destroy(this.gameObject);
    }

    void ShowGlassBreakingTutorialWithDelay()
    {
        LevelManager.Instance.tutorialController.ShowTutorialScreen(TutorialScreenType.GlassWallBreaking, "GlassWallBreak");
        Destroy(gameObject);
    }

    void OnTriggerStay2D(Collider2D other)
    {
        // These checks run on every physics step the player stays inside, so a zone whose
        // conditions failed on entry can still trigger later, for example the staircase once enemy
        // 2 dies.
        if(other.gameObject.GetComponent<PlayerControl>() != null)
        {
            // The Ar zone keeps offering the AR step as a ViewType.Dailouge whenever no tutorial
            // is showing.
            if (gameObject.name == "Ar" && !LevelManager.Instance.tutorialController.isTutorialShowing && LevelManager.Instance.playerController.IsActive)
            {
                LevelManager.Instance.tutorialController.ShowTutorialStep("ArTutorial", ViewType.Dailouge);
            }
            
            if (gameObject.name == "StairCaseUp")
            {
                if (!LevelManager.Instance.tutorialController.isTutorialShowing && !LevelManager.Instance.tutorialController.IsTutorialStepCompleted("StairCaseUp") && !LevelManager.Instance.playerController.IsJumping && LevelManager.Instance.enemyController.IsEnemyDead(2))
                {
                    Invoke("ShowStairCaseUpTutorialWithDelay", 1.0f);
                }
            }
            // Jump2 is removed as soon as the player stands in it without jumping.
            if (gameObject.name == "Jump2" && !LevelManager.Instance.playerController.IsJumping)
            {
                Destroy(this.gameObject);
            }
            if (this.name == "GlassBreak")
            {
                if (!LevelManager.Instance.tutorialController.isTutorialShowing && !LevelManager.Instance.tutorialController.IsTutorialStepCompleted("GlassWallBreak") && !LevelManager.Instance.playerController.IsJumping && !glassWall.GetComponent<GlassScattering>().glassBreaked) {
                    // While staying, the glass screen is delayed by 1.0 s, against 0.5 s on entry.
                    Invoke("ShowGlassBreakingTutorialWithDelay", 1.0f);
                }
            }
        }
    }
}
