/*
 * Runs the in-game tutorial: it loads saved tutorial step records under the "Steps" key and shows
 * a step only when a record matches both the requested location and the level chosen in Start and
 * is not yet completed. Showing a step pauses the game, blocks input and opens a dialogue view,
 * panel view or full tutorial screen. Every dismissal path ends in DismissView, which resumes the
 * game, restores the UI, marks and saves the step, and for some locations chains the next step
 * through coroutines, name-based Invoke calls or camera callbacks. isTutorialShowing blocks a
 * second step while one is open, and currentTutorialStep decides which follow-up DismissView runs.
 * TutorialEvents tells listeners when a step becomes visible or is dismissed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.EventSystems;

public class TutorialController : MonoBehaviour
{
    /// <summary>
    /// Stays null when GameConstants.SKIP_TUTORIAL is set; then no step can be found, so
    /// ShowTutorialStep only fires Dismiss and IsTutorialStepCompleted reports every step as done.
    /// </summary>
    TutorialData tutorialData;
    /// <summary>
    /// Set by ShowTutorialStep and ShowTutorialScreen and read by DismissView to choose its
    /// follow-up. ShowTouchInfoControlScreen sets it back to null, so a later DismissView stops
    /// after its first block.
    /// </summary>
    public TutorialStep currentTutorialStep;
    /// <summary>
    /// Created in Start even when the tutorial is skipped, so other components can subscribe to it.
    /// </summary>
    public TutorialEvents events;

    /// <summary>
    /// Each full-screen tutorial is turned on by ShowTutorialScreen according to its type and
    /// turned off by DismissTutorialScreens through the object passed to it.
    /// </summary>
    public GameObject TSGunAttack;
    public GameObject TSCrateOpen;
    public GameObject TSStealthKill;
    public GameObject TSStairCaseUp;
    public GameObject TSGlassWallBreaking;
    public GameObject panelView;
    public GameObject panelTextBg;
    public GameObject leftControlsPanel;
    public GameObject rightControlsPanel;
    public GameObject leftJoystickMovement;
    public GameObject rightJoystickMovement;
    public GameObject dailougeView;
    public GameObject dailougeTextBg;
    public GameObject dailougeSlider;
    public GameObject dailougeIcon;
    public Text dailougeText;
    public Text dailougeTapText;
    public Text panelText;
    public GameObject TapToContinueText;
    /// <summary>
    /// Matched against each record's level when looking a step up. It is 1 to 3 for manual campaign
    /// levels L1 to L3 and 0 otherwise.
    /// </summary>
    int level = 0;

    public GameObject hand;
    public GameObject line;
    public GameObject curvedLine;
    public GameObject joystick;
    public GameObject arrow;
    public GameObject text;
    public Button dismissButton;

    public GameObject TouchInfoScreen;

    /// <summary>
    /// Guard that drops, rather than queues, any ShowTutorialStep call made while a step or
    /// touch-info screen is open.
    /// </summary>
    [HideInInspector]
    public bool isTutorialShowing = false;

    /// <summary>
    /// Read by ShowTutorialStep right after the per-location setup, to turn input back on for steps
    /// where the player must move a joystick while the dialogue is up.
    /// </summary>
    [HideInInspector]
    public bool enableJoystickInTutorial = false;
    /// <summary>
    /// True only when PauseTheGame did the pausing itself, so ResumeTheGame never lifts a pause
    /// that something else owns.
    /// </summary>
    bool isGamePausedManually = false;
    /// <summary>
    /// Camera position saved before a scripted pan, so ResetCamera and ResetCameraMovement can
    /// return the camera to it.
    /// </summary>
    Vector3 camDefaultPosition;
    // Start is called before the first frame update
    void Start()
    {
        // Both views and the arrow start hidden; ShowPanelView, ShowDailougeView and the
        // per-location setup turn them on when needed.
        panelView.SetActive(false);
        dailougeView.SetActive(false);
        arrow.SetActive(false);
        // Uses the same "Steps" key as LoadData, SaveData and DeleteTutorialData, and runs even
        // when the tutorial is skipped.
        TutorialData.MoveDataToDocumentsPath("Steps");

        if (!GameConstants.SKIP_TUTORIAL)
        {
            // Without this load every lookup below fails, so a skipped tutorial shows nothing.
            tutorialData = TutorialData.LoadData("Steps");
        }
        events = new TutorialEvents();

        string currentLevel = GameManager.Instance.gameSessionHandler.currentLevel;
        // level stays 0 when there are no level states or when the level is not L1 to L3. For
        // example, "L2" in a manual campaign gives level 2, so only records with level 2 can
        // match.
        if (GameManager.Instance.levelStates != null)
        {
            if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL)
            {
                if (currentLevel == "L1")
                {
                    level = 1;
                }
                else if (currentLevel == "L2")
                {
                    level = 2;
                }
                else if (currentLevel == "L3")
                {
                    level = 3;
                }
            }
            else
            {
                level = 0;
            }
        }
    }

    void Awake()
    {
    }

    /// <summary>
    /// Changes the default view for one location after ShowTutorialStep has reset the tap texts;
    /// unknown locations change nothing. Turning off the dismiss button's Button component stops
    /// taps from closing the step, so those steps need another way to close, such as DisableArrow.
    /// </summary>
    void SetTutorialStepSpecificViews(string location)
    {
        if (location == "Joystick")
        {
            // The Joystick step leaves input disabled, unlike the LeftJoyStick and RightJoyStick
            // steps below.
            enableJoystickInTutorial = false;
        }
        else if (location == "PVP")
        {
            dismissButton.enabled = false;
            dailougeTapText.gameObject.SetActive(false);
        }
        else if (location == "CombatTutorial1")
        {
            dismissButton.enabled = true;
            dismissButton.interactable = true;
        }
        else if (location == "SelectWeapon")
        {
            dailougeTapText.gameObject.SetActive(false);
            dismissButton.interactable = false;
            LevelManager.Instance.mainDriver.weaponTutorial = true;
            arrow.SetActive(true);
            // Anchors the arrow at the bottom-right corner; it is then placed in world space on
            // the second entry of the weapon list.
            arrow.transform.GetComponent<RectTransform>().anchorMax = new Vector2(1, 0);
            arrow.transform.GetComponent<RectTransform>().anchorMin = new Vector2(1, 0);
            Vector2 weaponWheelPositionanchored = LevelManager.Instance.mainDriver.weaponSelectionScript.CircularView.GetComponent<RectTransform>().anchoredPosition;
            Vector2 weaponWheelSiqe = LevelManager.Instance.mainDriver.weaponSelectionScript.CircularView.GetComponent<RectTransform>().rect.size;
            arrow.transform.position = LevelManager.Instance.mainDriver.weaponSelectionScript.weaponsList[1].transform.position;
            AnimateArrow();
            LevelManager.Instance.mainDriver.weaponSelectionScript.EnableAllWeapons(true);
        }
        else if (location == "AllAction")
        {
            // Turns on the action button first, so the arrow placed by EnableAllActionButtonArrow
            // points at a visible control.
            LevelManager.Instance.mainDriver.EnableAllActionButton();

            dismissButton.enabled = false;
            dailougeTapText.gameObject.SetActive(false);
            LevelManager.Instance.mainDriver.weaponTutorial = true;

            EnableAllActionButtonArrow();
        }
        else if (location == "ComputerHack")
        {
            dismissButton.interactable = false;
            dailougeTapText.gameObject.SetActive(false);
            dismissButton.enabled = false;
            arrow.SetActive(true);
            LevelManager.Instance.mainDriver.weaponTutorial = true;
            arrow.transform.GetComponent<RectTransform>().anchorMax = new Vector2(1, 0);
            arrow.transform.GetComponent<RectTransform>().anchorMin = new Vector2(1, 0);

            Vector2 pos = LevelManager.Instance.mainDriver.allInOneButton.gameObject.GetComponent<RectTransform>().anchoredPosition;
            Vector2 size = LevelManager.Instance.mainDriver.allInOneButton.gameObject.GetComponent<RectTransform>().rect.size;
            // The arrow is placed on the weapon wheel's world position, the same spot used by
            // EnableAllActionButtonArrow and the ArHack branch.
            arrow.transform.position = LevelManager.Instance.mainDriver.weaponSelectionScript.wheel.transform.position;
            AnimateArrow();
        }
        else if (location == "UnlockWeapon")
        {
            dismissButton.interactable = false;
            TapToContinueText.SetActive(false);
        }
        else if (location == "ArTutorial")
        {
            // This analytics event fires when the step is shown, not when it is dismissed like
            // those in GetAnalyticsTrigger.
            AnalyticsManager.FireAnalyticsEvent("tutorial_v2Step_30", null);
        }
        else if (location == "ArGlassUse")
        {
            dismissButton.enabled = false;
            // The arrow is placed relative to the AR button before that button is enabled for the
            // tutorial.
            ShowArButtonArrow();
            dailougeTapText.gameObject.SetActive(false);
            dismissButton.interactable = false;
            LevelManager.Instance.mainDriver.EnableArButtonInTutorial();
        }
        else if (location == "ArHack")
        {
            TapToContinueText.gameObject.SetActive(false);
            dismissButton.enabled = false;
            arrow.SetActive(true);
            LevelManager.Instance.mainDriver.weaponTutorial = true;
            arrow.transform.GetComponent<RectTransform>().anchorMax = new Vector2(1, 0);
            arrow.transform.GetComponent<RectTransform>().anchorMin = new Vector2(1, 0);

            Vector2 pos = LevelManager.Instance.mainDriver.allInOneButton.gameObject.GetComponent<RectTransform>().anchoredPosition;
            Vector2 size = LevelManager.Instance.mainDriver.allInOneButton.gameObject.GetComponent<RectTransform>().rect.size;
            arrow.transform.position = LevelManager.Instance.mainDriver.weaponSelectionScript.wheel.transform.position;
            AnimateArrow();
        }else if (location == "LeftJoyStick")
        {
            dismissButton.enabled = false;
            dismissButton.interactable = false;
            // Setting this makes ShowTutorialStep turn input back on, so the player can use the
            // joystick while the dialogue stays open.
            enableJoystickInTutorial = true;
            dailougeTapText.gameObject.SetActive(false);
        }else if(location == "RightJoyStick")
        {
            dismissButton.enabled = false;
            dismissButton.interactable = false;
            enableJoystickInTutorial = true;
            dailougeTapText.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the arrow bottom-right anchored on the weapon wheel's world position, the same
    /// placement the ComputerHack and ArHack steps use.
    /// </summary>
    public void EnableAllActionButtonArrow()
    {
        arrow.SetActive(true);
        arrow.transform.GetComponent<RectTransform>().anchorMax = new Vector2(1, 0);
        arrow.transform.GetComponent<RectTransform>().anchorMin = new Vector2(1, 0);

        Vector2 pos = LevelManager.Instance.mainDriver.allInOneButton.gameObject.GetComponent<RectTransform>().anchoredPosition;
        Vector2 size = LevelManager.Instance.mainDriver.allInOneButton.gameObject.GetComponent<RectTransform>().rect.size;
        arrow.transform.position = LevelManager.Instance.mainDriver.weaponSelectionScript.wheel.transform.position;
        AnimateArrow();
    }

    /// <summary>
    /// Marks every stored step as completed and saves the data; it does nothing when no data was
    /// loaded. completeAllSteps changes the flags without saving.
    /// </summary>
    public void ChangeTutorialStepsStatus()
    {
        if (tutorialData != null)
        {
            for (int i = 0; i < tutorialData.tutorialSteps.Length;i++)
            {
                tutorialData.tutorialSteps[i].completed = true;
            }
            TutorialData.SaveData(tutorialData, "Steps");
        }
    }

    /// <summary>
    /// Shows one step. It checks the guard, maps a generic mission location to one for the current
    /// level, looks up the record, applies the PvP filter, and only then disables input, applies
    /// the per-location setup, opens the view and pauses the game.
    /// </summary>
    public void ShowTutorialStep(string location, ViewType type = ViewType.Dailouge)
    {
        // A request made while another step is open is dropped and not retried.
        if (isTutorialShowing)
        {
            return;
        }
        LevelManager.Instance.mainDriver.DisablePlayerDetectedText();
        if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler != null && MainCanvas.MainCanvasInstance.baseBuilderUiHandler.breifCaseMenu!=null)
        {
            MainCanvas.MainCanvasInstance.baseBuilderUiHandler.breifCaseMenu.gameObject.SetActive(false);
        }
        
        // Turns the generic "LevelMission" into a level-specific location. For example, level 3
        // gives "Level3Mission"; with level 0 the name stays "LevelMission".
        if (location =="LevelMission")
        {
            if (level == 1)
            {
                location = "Level1Mission";
            }
            else if (level == 2)
            {
                location = "Level2Mission";
            }
            else if (level == 3)
            {
                location = "Level3Mission";
            }
            else if (level == 4)
            {
                location = "Level4Mission";
            }
            else if (level == 5)
            {
                location = "Level5Mission";
            }
            else if (level == 6)
            {
                location = "Level6Mission";
            }
        }
        TutorialStep step = null;
        if (tutorialData != null)
        {
           // Both location and level must match, so a record stored for level 1 is never found
           // while level is 0.
           step = Array.Find(tutorialData.tutorialSteps, data => (data.location == location) && data.level == level);
        }

        // A missing or completed step still fires Dismiss, so listeners waiting for the panel to
        // close carry on as if it had been shown and closed.
        if (step == null || step.completed)
        {
            if (events != null)
            {
                events.TriggerPanel("Dismiss");
                return;
            }
        }
        // In PvP levels only the "PVP" location may show; any other step returns here without
        // firing an event.
        if(GameManager.Instance.levelStates!=null && GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP)
        {
            if(location!="PVP")
            {
                return;
            }            
        }
        // Defaults are set before SetTutorialStepSpecificViews so that a location can override
        // them, for example by hiding the tap texts.
        isTutorialShowing = true;
        LevelManager.Instance.inputController.IsEnabled = false;
        joystick.GetComponent<CanvasGroup>().alpha = 0.0f;
        joystick.GetComponent<Joystick>().IsVisible = false;
        TapToContinueText.SetActive(true);
        dailougeTapText.gameObject.SetActive(true);
        SetTutorialStepSpecificViews(location);

        if (enableJoystickInTutorial)
        {
            LevelManager.Instance.inputController.IsEnabled = true;
        }

        // Audio source 2 is stopped so it does not keep playing under the paused tutorial.
        if (AudioSources.Instance.audioSources[2].isPlaying)
        {
            SoundManager.Instance.Stop(AudioSources.Instance.audioSources[2]);
        }
        // Must be assigned before the view methods run, because they read the step's description.
        currentTutorialStep = step;
        if (events != null)
        {
            events.TriggerPanel("Visible");
        }

        // Any ViewType other than Panel and Dailouge opens no view but still pauses the game.
        switch (type)
        {
            case ViewType.Panel:
                {
                    ShowPanelView(location);
                    break;
                }
            case ViewType.Dailouge:
                {
                    ShowDailougeView(location);
                    break;
                }
        }
        PauseTheGame();
    }

    /// <summary>
    /// A coroutine that must be started with StartCoroutine. WaitForSeconds counts scaled game
    /// time, then the normal ShowTutorialStep checks apply.
    /// </summary>
    public IEnumerator ShowTutorialWithDelay(string location, ViewType type = ViewType.Dailouge)
    {
        yield return new WaitForSeconds(0.5f);
        ShowTutorialStep(location,type);
    }

    /// <summary>
    /// Pauses only if the game is not already paused, and records whether it did the pausing
    /// itself.
    /// </summary>
    void PauseTheGame()
    {
        if (LevelManager.Instance.timeManager.IsPaused)
        {
            isGamePausedManually = false;
            return;
        }
        else
        {
            isGamePausedManually = true;
            LevelManager.Instance.timeManager.Pause();
        }
    }

    /// <summary>
    /// Resumes only a pause that PauseTheGame made. For example, if the time manager was already
    /// paused when the step appeared, the flag is false and the game stays paused after dismissal.
    /// </summary>
    void ResumeTheGame()
    {
        if (isGamePausedManually)
        {
            LevelManager.Instance.timeManager.Resume();
        }
    }

    void ShowPanelView(string location)
    {
        panelView.SetActive(true);
        // These locations hide the panel's background image; DismissView turns it back on.
        if (location == "TaptoInteract" || location == "ArHack")
        {
            panelView.GetComponent<Image>().enabled = false;
        }
        // The description is used as a localization key, and the result is shown in upper case.
        panelText.text = LocalizationManager.Instance.GetText(currentTutorialStep.description).ToUpper();
        Color textColor = panelText.color;
        // Tweens only the alpha to an absolute 1 over 0.8 seconds and keeps the text's RGB;
        // autoRemoveOnComplete lets Go drop the tween when it ends.
        GoTween tweenAlpha = Go.to(panelText, 0.8f, new GoTweenConfig().colorProp("color", new Color(textColor.r, textColor.g, textColor.b, 1.0f), false));
        tweenAlpha.autoRemoveOnComplete = true;
    }

    void ShowDailougeView(string location)
    {
        dailougeView.SetActive(true);
        if (currentTutorialStep != null)
        {
            dailougeText.text = currentTutorialStep.description;
        }

        // For these locations the dialogue background is hidden, leaving the game controls visible
        // under the text; DismissView turns the image back on.
        if (location == "PVP" || location== "TaptoInteract" || location== "ComputerHack"|| location=="SelectWeapon" || location == "ArGlassUse" || location == "AllAction"|| location=="LeftJoyStick"|| location=="RightJoyStick")
        {
            dailougeView.GetComponent<Image>().enabled = false;
        }
        // Replaces the raw description set above with its localized upper-case text.
        dailougeText.text = LocalizationManager.Instance.GetText(currentTutorialStep.description).ToUpper();
        // The animator on the tap text is turned on each time a dialogue opens.
        dailougeTapText.GetComponent<Animator>().enabled = true;
        Color textColor = dailougeText.color;
        GoTween tweenAlpha = Go.to(dailougeText, 0.8f, new GoTweenConfig().colorProp("color", new Color(textColor.r, textColor.g, textColor.b, 1.0f), false));
        tweenAlpha.autoRemoveOnComplete = true;
    }

    /// <summary>
    /// Shared teardown for every dismissal path. It restores input, views and the dismiss button,
    /// fires analytics and the Dismiss event, then either marks the step completed and saves, or
    /// chains the next tutorial for its location.
    /// </summary>
    void DismissView()
    {
        // Ends the right-joystick demo shown by EnableRightJoystick. This runs before the null
        // check, so it works even after ShowTouchInfoControlScreen has cleared the current step.
        if(rightJoystickMovement.activeInHierarchy)
        {
            rightJoystickMovement.transform.gameObject.SetActive(false);
            rightJoystickMovement.SetActive(false);
            isTutorialShowing = false;
        }
        // With no current step, no other state is changed.
        if (currentTutorialStep == null)
            return;

        // The game is not resumed while the camera is in AR mode.
        if(LevelManager.Instance.cameraController.GetState()!= CameraController.CameraState.ARMode)
        {
            ResumeTheGame();
        }
       

        // The event fires only if isTutorialShowing is still true here; the joystick block above
        // may already have cleared it.
        if (GetAnalyticsTrigger() != null)
        {
            string triggerPoint = GetAnalyticsTrigger();

            if (isTutorialShowing)
                AnalyticsManager.FireAnalyticsEvent(triggerPoint, null);
        }

        LevelManager.Instance.inputController.IsEnabled = true;
        events.TriggerPanel("Dismiss");

        // Turns back on whichever background image the show methods hid; the panel view is checked
        // first.
        if (panelView.activeInHierarchy)
        {
            panelView.GetComponent<Image>().enabled = true;
        }
        else
        {
            dailougeView.GetComponent<Image>().enabled = true;
        }
        // Resets the dismiss button and joystick flag to their defaults, so the next step's
        // per-location setup starts from a known state.
        enableJoystickInTutorial = false;
        dismissButton.enabled = true;
        dismissButton.interactable = true;
        panelView.SetActive(false);
        dailougeView.SetActive(false);
        arrow.SetActive(false);
        joystick.GetComponent<CanvasGroup>().alpha = 0.0f;
        isTutorialShowing = false;
        // StartMission is not marked completed here. It sets up the left-controls touch screen
        // after 0.5 s with its clicks off, and UpdateAllInitialSteps marks it completed once
        // CrateOpen is dismissed.
        if (currentTutorialStep.location == "StartMission")
        {
            if (GameManager.Instance.gameSessionHandler.CampaignTutorialLevel== GameConstants.CT_COMPLETED_STAGEI)
            {
                LevelManager.Instance.playerController.SetIdleState();
            }
            enableJoystickInTutorial = true;
            dismissButton.enabled = false;
            TouchInfoScreen.GetComponent<Button>().enabled = false;
            TouchInfoScreen.GetComponent<Image>().raycastTarget = false;
            leftControlsPanel.GetComponent<Image>().raycastTarget = false;
            StartCoroutine(ShowTouchInfoControlScreen(0.5f, "left"));
        }
        else if(currentTutorialStep.location == "Level1Mission" ||
            currentTutorialStep.location == "Level2Mission" ||
            currentTutorialStep.location == "Level3Mission" ||
            currentTutorialStep.location == "Level4Mission"
            || currentTutorialStep.location == "Level5Mission"
            || currentTutorialStep.location == "Level6Mission")
        {
            // Mission intro steps are marked completed and saved as soon as they are dismissed.
            currentTutorialStep.completed = true;
            TutorialData.SaveData(tutorialData, "Steps");
        }
        else if (currentTutorialStep.location == "RoomExit")
        {
            // RoomExit is not marked completed here. It adds an effect and starts the chain
            // PanCameraToBalcony, ResetCameraWithDelay, ResetCamera, ShowJumpControlsTutorial,
            // ending with the right-controls touch screen.
            LevelManager.Instance.CreateTutorialEffect(
                        new Vector3(22, -125f, 8f),
                        new Vector2(-8f, 0.5f),
                        new Vector2(23f, 1.0f),
                        "JumpFinish");
            PanCameraToBalcony();
        }
        else if (currentTutorialStep.location == "Key")
        {
            currentTutorialStep.completed = true;
            TutorialData.SaveData(tutorialData, "Steps");
        }
        else if (currentTutorialStep.location == "FindWay")
        {
            // After saving, the camera pans toward the first enemy (its x, the current y minus 10,
            // z of -20). The callbacks then return the camera and show the StealthKill screen, so
            // enemiesList must have at least one entry.
            currentTutorialStep.completed = true;
            TutorialData.SaveData(tutorialData, "Steps");

            camDefaultPosition = LevelManager.Instance.cameraController.transform.position;
            LevelManager.Instance.cameraController.GoToPosition(new Vector3(LevelManager.Instance.enemyController.enemiesList[0].transform.position.x, camDefaultPosition.y - 10, -20),
                new CameraController.Callback(ResetCameraMovementWithDelay), null, true, true);
        }
        else if (currentTutorialStep.location == "ArTutorial")
        {
            currentTutorialStep.completed = true;
            TutorialData.SaveData(tutorialData, "Steps");
            // Dismissing ArTutorial queues the ArGlassUse dialogue 0.5 s later.
            StartCoroutine(ShowTutorialWithDelay("ArGlassUse", ViewType.Dailouge));
        }
        else if (currentTutorialStep.location == "RightJoyStick")
        {
            // The joystick steps are not marked completed here; the joystick demo objects are
            // hidden instead. UpdateAllInitialSteps marks them completed later.
            LevelManager.Instance.inputController.userInteracted = true;
            rightJoystickMovement.transform.parent.gameObject.SetActive(false);
            rightJoystickMovement.gameObject.SetActive(false);
            leftJoystickMovement.gameObject.SetActive(false);

        }
        else if (currentTutorialStep.location == "LeftJoyStick")
        {
            rightJoystickMovement.transform.parent.gameObject.SetActive(false);
            rightJoystickMovement.gameObject.SetActive(false);
            leftJoystickMovement.gameObject.SetActive(false);
        }
      
        else if (currentTutorialStep.location == "ArHack")
        {
            currentTutorialStep.completed = true;
            TutorialData.SaveData(tutorialData, "Steps");
        }
        else if (currentTutorialStep.location == "CombatTutorial3")
        {
            currentTutorialStep.completed = true;
            TutorialData.SaveData(tutorialData, "Steps");
            // Invoke finds the method by its name string, so renaming ShowGunAttackTutorial would
            // silently stop this follow-up.
            Invoke("ShowGunAttackTutorial", 0.5f);
        }
        else if (currentTutorialStep.location == "NarrativeL8")
        {
            currentTutorialStep.completed = true;
            TutorialData.SaveData(tutorialData, "Steps");
            LevelManager.Instance.ShowMissionFinishedScreen();
        }
        else
        {
            // Any other location is marked completed. CrateOpen also marks the earlier intro steps
            // before the single save below.
            currentTutorialStep.completed = true;
            if (currentTutorialStep.location == "CrateOpen")
                UpdateAllInitialSteps();

            TutorialData.SaveData(tutorialData, "Steps");
        }
    }

    /// <summary>
    /// Marks the intro steps completed in memory, matching by location only, so the first record
    /// for each name is used whatever its level. It does not save; DismissView saves right after.
    /// </summary>
    void UpdateAllInitialSteps()
    {
        TutorialStep step = Array.Find(tutorialData.tutorialSteps, data => (data.location == "StartMission"));
        if (step != null)
            step.completed = true;

        step = Array.Find(tutorialData.tutorialSteps, data => (data.location == "RightJoyStick"));
        if (step != null)
            step.completed = true;

        step = Array.Find(tutorialData.tutorialSteps, data => (data.location == "LeftJoyStick"));
        if (step != null)
            step.completed = true;

        step = Array.Find(tutorialData.tutorialSteps, data => (data.location == "RoomExit"));
        if (step != null)
            step.completed = true;

        step = Array.Find(tutorialData.tutorialSteps, data => (data.location == "JumpControls"));
        if (step != null)
            step.completed = true;

        step = Array.Find(tutorialData.tutorialSteps, data => (data.location == "CrateOpen"));
        if (step != null)
            step.completed = true;
    }

    /// <summary>
    /// Waits 1 s after the camera reaches the enemy, then ResetCameraMovement returns it to
    /// camDefaultPosition and the stealth screen follows.
    /// </summary>
    void ResetCameraMovementWithDelay()
    {
        Invoke("ResetCameraMovement", 1.0f);
    }
    void ResetCameraMovement()
    {
        LevelManager.Instance.cameraController.resetCameraToDefaultPosition(camDefaultPosition, new CameraController.Callback(ShowStealthTutorialWithDelay), false);
    }

    void ShowStealthTutorialWithDelay()
    {
        Invoke("ShowStealthTutorial",1.0f);
    }
    /// <summary>
    /// ShowTutorialScreen returns without showing anything if the StealthKill record is missing or
    /// completed, which quietly ends the FindWay chain.
    /// </summary>
    void ShowStealthTutorial()
    {
        ShowTutorialScreen(TutorialScreenType.StealthKill, "StealthKill");
    }
    void ShowGunAttackTutorial()
    {
        ShowTutorialScreen(TutorialScreenType.GunAttack, "GunAttack");
    }
    /// <summary>
    /// Only acts while something is showing. It plays a tap sound, then closes the touch-info
    /// screen if it is open, otherwise the panel, otherwise the dialogue.
    /// </summary>
    public void DismissTutorialView()
    {
        if (isTutorialShowing)
        {
            SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false, 1f);
            if (TouchInfoScreen.activeInHierarchy)
            {
                DismissTouchInfoControlScreen();
            }
            else if (panelView.activeInHierarchy)
            {
                DismissPanelView();
            }
            else
            {
                DismissDailougeView();
            }
        }
    }

    void DismissDailougeView()
    {
        DismissView();
    }

    void DismissPanelView()
    {
        DismissView();
    }

    /// <summary>
    /// A method with no parameters, so it fits CameraController.Callback at the end of the RoomExit
    /// camera chain.
    /// </summary>
    void ShowJumpControlsTutorial()
    {
        ShowJumpControls();
    }
    /// <summary>
    /// Turns off taps on the dismiss button, the touch-info screen and the right panel, then opens
    /// the right-controls screen after the given delay.
    /// </summary>
    public void ShowJumpControls(float duration=0.5f)
    {
        dismissButton.enabled = false;
        TouchInfoScreen.GetComponent<Button>().enabled = false;
        TouchInfoScreen.GetComponent<Image>().raycastTarget = false;
        rightControlsPanel.GetComponent<Image>().raycastTarget = false;
        StartCoroutine(ShowTouchInfoControlScreen(duration, "right"));
        enableJoystickInTutorial = false;
    }

    /// <summary>
    /// Clears the current step, so a later DismissView does not run any step follow-up. The screen
    /// opens when the "ControlTutorial" PlayerPrefs count (0 if unset) is below 3, or when the
    /// campaign stage is at most CT_COMPLETED_STAGEIII, which overrides the show argument. For
    /// example, a count of 3 at a later stage opens nothing.
    /// </summary>
    public IEnumerator ShowTouchInfoControlScreen(float duration, string direction = null, bool show = false)
    {

        yield return new WaitForSeconds(duration);
        currentTutorialStep = null;
        int count = PlayerPrefs.GetInt("ControlTutorial");
        if (GameManager.Instance.gameSessionHandler.CampaignTutorialLevel <= GameConstants.CT_COMPLETED_STAGEIII)
        {
            show = true;
        }
        if (count < 3 || show)
        {
            isTutorialShowing = true;
            TouchInfoScreen.SetActive(true);
            // "left" and "right" show one controls panel each; null or any other text shows both.
            if (direction == "left")
            {
                rightControlsPanel.SetActive(false);
                leftControlsPanel.SetActive(true);
            }
            else if (direction == "right")
            {
                rightControlsPanel.SetActive(true);
                leftControlsPanel.SetActive(false);
            }
            else
            {
                rightControlsPanel.SetActive(true);
                leftControlsPanel.SetActive(true);
            }
        }

    }

    /// <summary>
    /// Waits 1 s, then asks ShowTutorialStep for the given location, which still applies all its
    /// checks.
    /// </summary>
    IEnumerator OnLeftControlPanelDismiss(string location, ViewType type)
    {
        yield return new WaitForSeconds(1f);
        ShowTutorialStep(location, type);
    }

    

    /// <summary>
    /// Closes the touch-info screen. When the left panel was showing and a RightJoyStick record for
    /// this level is still open, it queues that step 0.5 s later. It then turns back on the raycast
    /// targets that the StartMission branch and ShowJumpControls turned off.
    /// </summary>
    public void DismissTouchInfoControlScreen()
    {
        isTutorialShowing = false;
        dismissButton.enabled = true;
        enableJoystickInTutorial = false;

        if (leftControlsPanel.activeInHierarchy && (!IsTutorialStepCompleted("RightJoyStick")))
        {
            LevelManager.Instance.CreateTutorialEffect(
                            new Vector3(48, -148f, 8f),
                            new Vector2(0f, 10.0f),
                            new Vector2(2f, 20.0f),
                            "RightJoystick");
            StartCoroutine(ShowTutorialWithDelay("RightJoyStick", ViewType.Dailouge));
            leftJoystickMovement.SetActive(false);
            AnalyticsManager.FireAnalyticsEvent("tutorial_v2Step_02", null);
        }
    
        // Fires only for the right-only screen, and only while this level has an open AllAction
        // record.
        if (rightControlsPanel.activeInHierarchy&&(!leftControlsPanel.activeInHierarchy)&& (!IsTutorialStepCompleted("AllAction")))
        {
            AnalyticsManager.FireAnalyticsEvent("tutorial_v2Step_06", null);
        }
        TouchInfoScreen.SetActive(false);
        TouchInfoScreen.GetComponent<Image>().raycastTarget = true;
        rightControlsPanel.GetComponent<Image>().raycastTarget = true;
        leftControlsPanel.GetComponent<Image>().raycastTarget = true;

        // Each dismissal adds one to the count; from the third on, ShowTouchInfoControlScreen
        // opens only in early campaign stages.
        int count = PlayerPrefs.GetInt("ControlTutorial");
        count += 1;
        PlayerPrefs.SetInt("ControlTutorial", count);
    }
    /// <summary>
    /// Waits 1 s after the balcony pan, then returns the camera and moves on to the jump-controls
    /// screen.
    /// </summary>
    void ResetCameraWithDelay()
    {
        Invoke("ResetCamera", 1f);
    }
    void ResetCamera()
    {
        LevelManager.Instance.cameraController.resetCameraToDefaultPosition(camDefaultPosition, new CameraController.Callback(ShowJumpControlsTutorial), false);
    }
    /// <summary>
    /// Deletes the stored data only; the tutorialData already in memory is kept until it is loaded
    /// again.
    /// </summary>
    public void ResetTutorial()
    {
        TutorialData.DeleteTutorialData("Steps");
    }

    /// <summary>
    /// Matches by location only, ignoring level, and saves only when the first matching record was
    /// not already completed.
    /// </summary>
    public void SkipTutorial(string location)
    {
        if (tutorialData != null)
        {
            TutorialStep step = Array.Find(tutorialData.tutorialSteps, data => data.location == location);
            if (step != null)
            {
                if (!step.completed)
                {
                    step.completed = true;
                    TutorialData.SaveData(tutorialData, "Steps");
                }
            }
        }
    }

    
    /// <summary>
    /// Saves the camera position, then pans 15 up and 15 left; for example, (0, 0, -20) becomes
    /// (-15, 15, -20). On arrival it calls ResetCameraWithDelay.
    /// </summary>
    void PanCameraToBalcony()
    {
        camDefaultPosition = LevelManager.Instance.cameraController.transform.position;
        LevelManager.Instance.cameraController.GoToPosition(new Vector3(camDefaultPosition.x - 15, camDefaultPosition.y + 15f, camDefaultPosition.z)
            , new CameraController.Callback(ResetCameraWithDelay), null, false, false);
    }

    void AnimateArrow()
    {
    }
    /// <summary>
    /// When the arrow is active, it tweens 10 units up over 0.2 s, then calls AnimateArrow and
    /// destroys the finished tween.
    /// </summary>
    void ReverseArrow()
    {
        if (arrow.activeInHierarchy)
        {
            GoTween arrowTween = null;
            arrowTween = Go.to(arrow.transform, 0.2f, new GoTweenConfig().anchoredPosition(new Vector3(arrow.GetComponent<RectTransform>().anchoredPosition.x, arrow.GetComponent<RectTransform>().anchoredPosition.y + 10, 0)));
            arrowTween.setOnCompleteHandler((ev) =>
            {
                AnimateArrow();
                arrowTween.destroy();
            });
        }

    }
    /// <summary>
    /// Closes steps whose dismiss button was disabled, running the same DismissView follow-ups as a
    /// tap.
    /// </summary>
    public void DisableArrow()
    {
        arrow.SetActive(false);
        DismissView();
    }

    /// <summary>
    /// Returns false only when data is loaded and an uncompleted record exists for this location at
    /// the current level. No data or no matching record counts as completed.
    /// </summary>
    public bool IsTutorialStepCompleted(string location)
    {
        bool isStepCompleted = false;
        if (tutorialData != null)
        {
            TutorialStep step = Array.Find(tutorialData.tutorialSteps, data => (data.location == location) && data.level == level);
            if (step != null)
            {
                if (step.completed)
                {
                    isStepCompleted = true;
                }

            }
            if(step==null)
            {
                isStepCompleted = true;
            }
        }
        else
        {
            isStepCompleted = true;
        }
        return isStepCompleted;
    }

    /// <summary>
    /// Returns false when no step is current, so callers need no null check.
    /// </summary>
    public bool CheckCurrentTutorialStep(string location)
    {
        bool status = false;
        if (currentTutorialStep != null &&currentTutorialStep.location == location)
        {
            status = true;
        }
        return status;
    }

    /// <summary>
    /// True while the right-controls touch screen, opened by ShowJumpControls or with both panels,
    /// is showing.
    /// </summary>
    public bool IsShowingTrajectoryTutorial()
    {
        if(isTutorialShowing&& rightControlsPanel.activeInHierarchy)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Needs a current step; it throws a NullReferenceException after ShowTouchInfoControlScreen
    /// has cleared it.
    /// </summary>
    public string GetCurrentTutorial()
    {
        return currentTutorialStep.location;
    }

    /// <summary>
    /// Places the arrow at the AR button's anchored position, shifted left and up by half the
    /// button's size. For example, a 100x80 button at (-60, 50) puts the arrow at (-110, 90).
    /// </summary>
    public void ShowArButtonArrow()
    {
        arrow.SetActive(true);
        arrow.transform.GetComponent<RectTransform>().anchorMax = new Vector2(1, 0);
        arrow.transform.GetComponent<RectTransform>().anchorMin = new Vector2(1, 0);
        Vector2 size = LevelManager.Instance.mainDriver.arButton.GetComponent<RectTransform>().rect.size * 0.5f;
        arrow.transform.GetComponent<RectTransform>().anchoredPosition = LevelManager.Instance.mainDriver.arButton.GetComponent<RectTransform>().anchoredPosition + new Vector2(-size.x, size.y);
        AnimateArrow();
    }

    /// <summary>
    /// Maps the dismissed step's location to an analytics event name; any other location gives
    /// null, so DismissView fires nothing. It needs a current step.
    /// </summary>
    string GetAnalyticsTrigger()
    {
        string triggerPoint = null;
        switch (currentTutorialStep.location)
        {
            case "StartMission":
                {
                    triggerPoint = "tutorial_v2Step_01";
                    break;
                }
            case "Health":
                {
                    triggerPoint = "tutorial_v2Step_13";
                    break;
                }
            case "SelectWeapon":
                {
                    triggerPoint = "tutorial_v2Step_15";
                    break;
                }
            case "CombatTutorial1":
                {
                    triggerPoint = "tutorial_v2Step_19";
                    break;
                }
            case "AllAction":
                {
                    triggerPoint = "tutorial_v2Step_10";
                    break;
                }
            case "ShootCamera":
                {
                    triggerPoint = "tutorial_v2Step_complete";
                    break;
                }
            case "RoomExit":
                {
                    triggerPoint = "tutorial_v2Step_05";
                    break;
                }
        }
        return triggerPoint;
    }

    /// <summary>
    /// Closes a full-screen tutorial, chosen by the GameObject's name. A StealthKill dismissal also
    /// unlocks a weapon and queues the Health dialogue 1.5 s later; DismissView then marks the
    /// screen's step completed.
    /// </summary>
    public void DismissTutorialScreens(GameObject screenObject)
    {
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false, 1f);

        if (screenObject.name == "StealthKill")
        {
            LevelManager.Instance.mainDriver.EnableAllActionImage(false);
            AnalyticsManager.FireAnalyticsEvent("tutorial_v2Step_12", null);
            LevelManager.Instance.mainDriver.weaponSelectionScript.UnlockWeapon("o59");
            Invoke("ShowStealKillTutorialWithDelay", 1.5f);
        }
        else if (screenObject.name == "CrateOpen")
        {
            AnalyticsManager.FireAnalyticsEvent("tutorial_v2Step_08", null);
        }
        else if(screenObject.name=="GlassWallBreaking")
        {
            AnalyticsManager.FireAnalyticsEvent("tutorial_v2Step_27", null);
        }
        screenObject.SetActive(false);
        DismissView();
    }

    /// <summary>
    /// Run by name 1.5 s after the StealthKill screen closes; it shows the Health dialogue with the
    /// usual ShowTutorialStep checks.
    /// </summary>
    void ShowStealKillTutorialWithDelay()
    {
        ShowTutorialStep("Health", ViewType.Dailouge);
    }

    /// <summary>
    /// Uses the same lookup as ShowTutorialStep but skips its guard, events and input lock. It only
    /// sets the current step, marks the tutorial as showing, blocks the dismiss button and pauses.
    /// A type without a case below shows nothing but still pauses.
    /// </summary>
    public void ShowTutorialScreen(TutorialScreenType type,string location)
    {
        TutorialStep step = null;
        if (tutorialData != null)
        {
            step = Array.Find(tutorialData.tutorialSteps, data => (data.location == location) && data.level == level);
        }

        if (step == null || step.completed)
        {
          return;
        }
        currentTutorialStep = step;
        isTutorialShowing = true;
        dismissButton.interactable = false;
        PauseTheGame();
        switch (type)
        {
            case TutorialScreenType.CrateOpen:
                {
                    TSCrateOpen.SetActive(true);
                    break;
                }
            case TutorialScreenType.GunAttack:
                {
                    TSGunAttack.SetActive(true);
                    break;
                }
            case TutorialScreenType.StairCaseUp:
                {
                    TSStairCaseUp.SetActive(true);
                    break;
                }
            case TutorialScreenType.StealthKill:
                {
                    TSStealthKill.SetActive(true);
                    break;
                }
            case TutorialScreenType.GlassWallBreaking:
                {
                    TSGlassWallBreaking.SetActive(true);
                    break;
                }
        }
    }

    /// <summary>
    /// Shows the right-joystick demo and marks the tutorial as showing; the first block of
    /// DismissView undoes both.
    /// </summary>
    public void EnableRightJoystick()
    {
        enableJoystickInTutorial = true;
        isTutorialShowing = true;
        rightJoystickMovement.transform.parent.gameObject.SetActive(true);
        rightJoystickMovement.SetActive(true);
    }

    /// <summary>
    /// Sets every step's flag in memory to the given value without saving, so the change is lost
    /// unless something saves it later.
    /// </summary>
    public void completeAllSteps(bool completed)
    {
        if (tutorialData != null  && tutorialData.tutorialSteps!=null)
        {
            for (int i = 0; i < tutorialData.tutorialSteps.Length; i++)
            {
                tutorialData.tutorialSteps[i].completed = completed;
            }
        }
    }

    /// <summary>
    /// Passes panel state to subscribers by string: "Visible" and "Dismiss" raise their events, and
    /// any other string does nothing.
    /// </summary>
    public class TutorialEvents
    {
        public event Action OnPanelVisible;
        public event Action OnPanelDismiss;

        public void TriggerPanel(string type)
        {
            switch (type)
            {
                case "Visible":
                    // An event with no subscribers is null, so it is checked before it is raised.
                    if (OnPanelVisible != null)
                    {
                        OnPanelVisible();
                    }
                    break;
                case "Dismiss":
                    if (OnPanelDismiss != null)
                    {
                        OnPanelDismiss();
                    }
                    break;

            }

        }
    }
}
