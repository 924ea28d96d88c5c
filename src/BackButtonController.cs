/*
 * Polls the Escape key each frame and routes a single press to exactly one action, checked in a
 * fixed order. The order is: tutorial handling while the base builder stage or campaign tutorial
 * is unfinished, then closing the current alert, then popping the UI screen stack, and last an
 * action chosen by the active scene's name. In the base builder scene the press can raise a quit
 * confirmation alert. The alert's dismiss handler is subscribed when the alert is shown and
 * unsubscribes itself when it runs. In missions, the press pauses the game or is passed to the
 * open pause screen, depending on the level type.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class BackButtonController: MonoBehaviour
{
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // The tutorial path wins if either condition fails: the completed stage is not
            // StageII, or the campaign tutorial level is below CT_COMPLETED_STAGEIV. Each branch
            // below returns, so one press never triggers two actions.
            if (GameManager.Instance.gameSessionHandler.gameSession.BBCompletedStage != GameSession.BaseBuilderStages.StageII ||
                GameManager.Instance.gameSessionHandler.CampaignTutorialLevel < GameConstants.CT_COMPLETED_STAGEIV)
            {
                ControlTutorial();
                return;
            }
            // An open alert is checked before screens, so the press dismisses the alert rather
            // than navigating the panel beneath it.
            if (GameManager.Instance.uiManager.AlertControllerInstance.CurrentAlert != null)
            {
                GameManager.Instance.uiManager.AlertControllerInstance.RemoveAlert(true);
                return;
            }
            else if (GameManager.Instance.uiManager.panelSwitcher.ScreenTraceStack.Count > 0)
            {
                GameManager.Instance.uiManager.BackClick();
                return;
            }
            else if (GameManager.Instance.uiManager.panelSwitcher.ScreenTraceStack.Count <= 0)
            {
                // This is reached only when the screen stack is empty, so the press acts on the
                // scene itself.
                SwitchScene();
                return;
            }
        }
    }

    void SwitchScene()
    {
        string sceneName = SceneManager.GetActiveScene().name;
        switch (sceneName)
        {
            case "BaseBuilder":
                {
                    if (GameManager.Instance.isBaseModeActive == true)
                    {
                        // The quit alert appears only when the base builder UI handler returns
                        // true; a false result leaves the press with no further action here.
                        if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.AndroidBackButtonAction() == true)
                        {
                            ShowQuitAlert();
                        }
                    }
                    break;
                }
            case "LevelMapScene":
                {
                    // From the level map, the press loads the BaseBuilder scene in editor mode.
                    GameManager.Instance.LoadScene("BaseBuilder", string.Empty, LOADED_LEVEL_TYPE.BASEB_UILDER_EDITOR, 1.5f);
                    break;
                }
            case "Mission":
                {
                    // Replays end the battle at once. PVP and base builder play-test levels ignore
                    // the press. Other levels open the pause screen, or pass the press to the
                    // pause screen if one is already showing.
                    if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.LEVEL_REPLAY)
                    {
                        LevelManager.Instance.mainDriver.endBattleAction();
                    }
                    else if(GameManager.Instance.levelStates.LevelType != LOADED_LEVEL_TYPE.PVP &&
                            GameManager.Instance.levelStates.LevelType != LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST)
                    {
                        //if not replaying a level
                        if (LevelManager.Instance.mainDriver.pauseScreen == null)
                        {
                            LevelManager.Instance.mainDriver.OnPauseButtonClicked();
                        }
                        else
                        {
                            LevelManager.Instance.mainDriver.pauseScreen.OnBackButtonPress();
                        }
                    }
                    break;
                }

            default:
                {
                    break;
                }
        }
    }

    void ControlTutorial()
    {
        string sceneName = SceneManager.GetActiveScene().name;
        switch (sceneName)
        {
            // During the tutorial, the press does nothing in these two scenes.
            case "BaseBuilder":
                break;
            case "LevelMapScene":
                break;
            case "Mission":
                // Open screens are still popped first during the tutorial.
                if (GameManager.Instance.uiManager.panelSwitcher.ScreenTraceStack.Count > 0)
                {
                    GameManager.Instance.uiManager.BackClick();
                    return;
                }
                if (LevelManager.Instance.mainDriver.pauseScreen == null)
                {
                    // Replay, PVP and play-test levels are not paused here, unlike in SwitchScene,
                    // where replays end the battle.
                    if (GameManager.Instance.levelStates.LevelType != LOADED_LEVEL_TYPE.PVP &&
                                GameManager.Instance.levelStates.LevelType != LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST &&
                                    GameManager.Instance.levelStates.LevelType != LOADED_LEVEL_TYPE.LEVEL_REPLAY)
                    {
                        LevelManager.Instance.mainDriver.OnPauseButtonClicked();
                    }
                }
                else
                {
                    // With the pause screen open, the press resumes if no base builder stage is
                    // completed, and otherwise restarts the level.
                    if (GameManager.Instance.gameSessionHandler.gameSession.BBCompletedStage == GameSession.BaseBuilderStages.None)
                    {
                        LevelManager.Instance.mainDriver.pauseScreen.OnClickedResumeButton();
                    }
                    else
                    {
                        LevelManager.Instance.mainDriver.pauseScreen.OnClickedRestartButton();
                    }
                }
                break;
            default:
                {
                    break;
                }
        }
    }

    /// <summary>
    /// Shows the quit alert to quit the game
    /// </summary>
    private void ShowQuitAlert()
    {
        GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("quitGame"),
                                                                            LocalizationManager.Instance.GetText("areYouSureToQuit"),
                                                                            LocalizationManager.Instance.GetText("no"),
                                                                            LocalizationManager.Instance.GetText("yes"),
                                                                            AlertType.NormalOkCancelAlert, null);

        // The handler removes this subscription when it runs, so it acts once for each alert
        // shown.
        GameManager.Instance.uiManager.AlertControllerInstance.AlertDismissAction += OnAlertDissmiss;
    }

    private void OnAlertDissmiss(bool isYes,bool isBackButton)
    {
        GameManager.Instance.uiManager.AlertControllerInstance.AlertDismissAction -= OnAlertDissmiss;
        // Only a yes answer quits the application; any other dismissal just closes the alert.
        if (isYes)
        {
            Application.Quit();
        }
    }
}
