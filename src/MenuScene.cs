/*
 * Sets up and handles the in-mission menu. Start shows equipped weapon icons, fills up to three
 * objective rows with completion marks, sets the mission brief, and hides buttons by tutorial
 * progress and level type. Resume, restart, quit, main menu and back each play a tap sound, resume
 * the time manager and destroy this menu. The leaving handlers also stop the looping level sounds,
 * delete enemies and load another scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class MenuScene : MonoBehaviour
{
    public GameObject OBJ1;
    public GameObject OBJ2;
    public GameObject OBJ3;
    public Text PrimaryObj;
    public Text SecondaryObj;
    public Text thirdObj;
    public Text MissionBrief;
    public Image PrimaryObjStatus;
    public Image SecondaryObjStatus;
    public Image thirdObjStatus;
    public Image knifeIcon;
    public Image gunIcon;
    public Image shoeIcon;
    public Image umbrellaGunIcon;
    public Image CheckMarkImage;
    public Image CrossImage;
    public Image[] unlockSlots;
    public Text[] energyTexts;
    public Image attackFiller;
    public Image defenceFiller;
    public Image stealthFiller;
    public GameObject restartButton;

    public GameObject mapButton;
    public GameObject mainMenuButton;

    void Start()
    {
        List<ArmoryModel> equippedList = GameManager.Instance.gameSessionHandler.selectedArmories;

        // Every slot is hidden first and then shown per equipped weapon, so slots past the
        // equipped count stay hidden.
        foreach (Image imge in unlockSlots)
        {
            imge.gameObject.SetActive(false);
        }

        if (equippedList != null)
        {

            int eLen = equippedList.Count;

            for (int i = 0; i < eLen; i++)
            {
                var indResource = equippedList[i];


                if (indResource != null)
                {
                    // Weapons beyond the slot count are ignored, and null entries leave their slot
                    // hidden without shifting later ones: [A, null, B] shows slots 0 and 2.
                    if (unlockSlots.Length > i)
                    {

                        Image equipSlot = unlockSlots[i];
                        equipSlot.gameObject.SetActive(true);
                        equipSlot.sprite = Resources.Load<Sprite>("Sprites/icons/Weapons/" + indResource.objectCode + "_1");

                        ArmoryLevelData objects = GameManager.Instance.skDataHolder.GetArmoryLevelData(indResource.objectCode);
                    }


                }

            }
        }


        // Without a LevelManager the objective texts and rows keep their prefab values.
        if (LevelManager.Instance)
        {
            var levelObjectives = LevelManager.Instance.objectiveController.levelObjectives;

            if (levelObjectives != null && levelObjectives.Length > 0)
            {
                var len = levelObjectives.Length;

                // Objectives map to rows by index: first to Primary, second to Secondary, third to
                // the third row. With two objectives only OBJ3 is hidden.
                if (len >= 1)
                {
                    PrimaryObj.text = levelObjectives[0].description.ToUpper();
                    Objective objective = levelObjectives[0];

                    string ctLevelNumber = GameManager.Instance.gameSessionHandler.currentLevel;
                    LevelModel cLevel = GameManager.Instance.skDataHolder.GetLevel(ctLevelNumber);
                    // The brief comes from the current level's description and stays empty when
                    // that level is not found.
                    MissionBrief.text = string.Empty;

                    if (cLevel != null)
                    {
                        MissionBrief.text = cLevel.objectDescription.ToUpper();
                    }
                    else
                    {
                        MissionBrief.text = string.Empty;
                    }



                    // A check mark shows only when completedCount equals totalCount, e.g. 3 of 3;
                    // at 2 of 3 the status image is left as in the prefab.
                    if (objective.completedCount == objective.totalCount)
                    {
                        PrimaryObjStatus.gameObject.SetActive(true);

                        PrimaryObjStatus.GetComponent<Image>().sprite = CheckMarkImage.sprite;
                    }
                }
                if (len >= 2)
                {
                    SecondaryObj.text = levelObjectives[1].description.ToUpper();
                    Objective objective = levelObjectives[1];

                    if (objective.completedCount == objective.totalCount)
                    {
                        SecondaryObjStatus.gameObject.SetActive(true);
                        SecondaryObjStatus.GetComponent<Image>().sprite = CheckMarkImage.sprite;
                    }
                }
                else
                {

                    OBJ2.SetActive(false);
                }
                if (len >= 3)
                {
                    thirdObj.text = levelObjectives[2].description.ToUpper();
                    Objective objective = levelObjectives[2];


                    if (objective.completedCount == objective.totalCount)
                    {
                        thirdObjStatus.gameObject.SetActive(true);
                        thirdObjStatus.GetComponent<Image>().sprite = CheckMarkImage.sprite;

                    }
                }
                else
                {
                    OBJ3.SetActive(false);
                }
            }
            else
            {
                // With no objectives all texts are cleared and all three rows hidden.
                PrimaryObj.text = string.Empty;
                SecondaryObj.text = string.Empty;
                thirdObj.text = string.Empty;
                MissionBrief.text = string.Empty;

                PrimaryObjStatus.gameObject.SetActive(false);
                SecondaryObjStatus.gameObject.SetActive(false);
                thirdObjStatus.gameObject.SetActive(false);
                OBJ1.SetActive(false);
                OBJ2.SetActive(false);
                OBJ3.SetActive(false);
            }
        }

        // The <= comparison means map and main menu buttons stay hidden up to and including the
        // stage III tutorial value.
        if (GameManager.Instance.gameSessionHandler.CampaignTutorialLevel <= GameConstants.CT_COMPLETED_STAGEIII)
        {
            mapButton.SetActive(false);
            mainMenuButton.SetActive(false);
        }

        // PVP after base builder stage II hides restart, map and main menu, leaving only the
        // remaining buttons.
        if (GameManager.Instance.gameSessionHandler.gameSession.BBCompletedStage == GameSession.BaseBuilderStages.StageII && GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP)
        {
            restartButton.SetActive(false);
            mapButton.SetActive(false);
            mainMenuButton.SetActive(false);
        }

        if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_TUTORIAL)
        {
            restartButton.SetActive(false);
        }

        // This comes after the objective section, so in the campaign tutorial the localized
        // completeTutorial text replaces any level description set above.
        if(GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_TUTORIAL)
        {
            MissionBrief.text = LocalizationManager.Instance.GetText("completeTutorial").ToUpper();
        }
    }

    #region ResumeRetstartQuitButtons
    public void OnClickedResumeButton()
    {


        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false, 1f);
        // Time is resumed before the menu is destroyed.
        LevelManager.Instance.timeManager.Resume();
        Destroy(gameObject);
    }
    public void OnClickedRestartButton()
    {
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false, 1f);

        // The looping level sounds are stopped by name before leaving.
        SoundManager.Instance.Stop("sfx_music_combat");
        SoundManager.Instance.Stop("sfx_sneakwalk");
        SoundManager.Instance.Stop("CufflinkMineBeep");
        SoundManager.Instance.Stop("sfx_alarm");
        LevelManager.Instance.FireAnalyticsForBattleQuit("Campaign_Battle_Restart");
        LevelManager.Instance.enemyController.DeleteEnemies();

        // After base builder stage II, restart opens weapon selection; otherwise the same Mission
        // scene reloads with the current base name and level type after a 2.5 delay.
        if (GameManager.Instance.gameSessionHandler.gameSession.BBCompletedStage == GameSession.BaseBuilderStages.StageII)
        {
            loadWeaponSelection();
        }
        else
        {
            GameManager.Instance.LoadScene("Mission", GameManager.Instance.CurrentBaseName, GameManager.Instance.levelStates.LevelType, 2.5f);
        }
        // The stored Intel preference is reset to 0 on restart.
        PlayerPrefs.SetInt("Intel", 0);

        LevelManager.Instance.timeManager.Resume();
        Destroy(gameObject);

    }

    private void loadWeaponSelection()
    {
        // The level comes from GameManager.currentLevelCode, and gameplay is switched to Campaign
        // before the screen is created.
        LevelModel lm = GameManager.Instance.skDataHolder.GetLevel(GameManager.Instance.currentLevelCode);

        GameManager.Instance.gamePlayType = GamePlayType.Campaign;

        var levelSelection = GameManager.Instance.uiManager.CreateScreen("Map/LevelSelectionScreenV2", true, string.Empty, true);

        // The default weapon list is filled before Init so the new screen sees it.
        GameManager.Instance.gameSessionHandler.FillDefaultSelectedWeaponList();
        levelSelection.GetComponent<LevelScreen>().Init(lm);
    }

    public void OnClickedQuitButton()
    {
        SoundManager.Instance.Stop("sfx_music_combat");
        SoundManager.Instance.Stop("sfx_sneakwalk");
        SoundManager.Instance.Stop("CufflinkMineBeep");
        SoundManager.Instance.Stop("sfx_alarm");
        LevelManager.Instance.FireAnalyticsForBattleQuit("Campaign_Battle_Quit");
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false, 1f);

        LevelManager.Instance.timeManager.Resume();
        LevelManager.Instance.enemyController.DeleteEnemies();
        // Quitting loads the level map with no base name and level type NONE.
        GameManager.Instance.LoadScene("LevelMapScene", string.Empty, LOADED_LEVEL_TYPE.NONE, 1.5f);
        Destroy(gameObject);


    }

    public void OnClickedMainMenuButton()
    {
        SoundManager.Instance.Stop("sfx_music_combat");
        SoundManager.Instance.Stop("sfx_sneakwalk");
        SoundManager.Instance.Stop("CufflinkMineBeep");
        SoundManager.Instance.Stop("sfx_alarm");
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false, 1f);
        LevelManager.Instance.timeManager.Resume();
        LevelManager.Instance.enemyController.DeleteEnemies();
        // Main menu loads the BaseBuilder scene in editor mode.
        GameManager.Instance.LoadScene("BaseBuilder", string.Empty, LOADED_LEVEL_TYPE.BASEB_UILDER_EDITOR, 1.5f);
        Destroy(gameObject);

    }

    public void OnBackButtonPress()
    {
        SoundManager.Instance.Stop("sfx_music_combat");
        SoundManager.Instance.Stop("sfx_sneakwalk");
        SoundManager.Instance.Stop("CufflinkMineBeep");
        SoundManager.Instance.Stop("sfx_alarm");
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false, 1f);
        LevelManager.Instance.timeManager.Resume();
        LevelManager.Instance.enemyController.DeleteEnemies();
        // Back returns PVP games to the base builder and every other play type to the level map.
        if (GameManager.Instance.gamePlayType == GamePlayType.PVP)
        {
            GameManager.Instance.LoadScene("BaseBuilder", string.Empty, LOADED_LEVEL_TYPE.BASEB_UILDER_EDITOR, 1.5f);
        }
        else
        {
            GameManager.Instance.LoadScene("LevelMapScene", string.Empty, LOADED_LEVEL_TYPE.NONE, 1.5f);
        }
        Destroy(gameObject);
    }
    #endregion
}
