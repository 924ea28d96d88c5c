/*
 * Drives the campaign level map screen. Start sets up music, the progress bar, the story popup,
 * tutorial hints, a pending level-up alert and a pending mission restart, then frees unused assets
 * after a delay. Static events from Level and LevelScreen, wired in OnEnable, move the camera and
 * animate its orthographic size through Update. Button handlers route to the base builder scene,
 * the offers store and the episode maps, and most of them do nothing while the PvP tutorial arrow
 * is visible.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;


public class CampaignLevelsManager : MonoBehaviour {

    public Sprite levelLockedSprite;

    // UI components
    public GameObject pvpArrow;
    public GameObject NarrativeView;
    public Text NarrativeText;
    public GameObject narrativeSlider;
    public GameObject mainMenu;
    public LevelMapTutorialController mapTutorialController;
    public Text campaignPregress;
    public Image campaignPregressFiller;
    public List<GameObject> episodeMaps;
    public List<GameObject> episodeButtons;
    public CurrencyStoreScreen offersPanel;
    public List<GameObject> levels;

    // Camera zoom
    private Camera zoomCam;
    private bool triggerActive = false;
    /// <summary>
    /// Half-width and half-height of the square that CameraZoomIn projects its target onto.
    /// </summary>
    private float maxX = 350f;
    private float maxY = 350f;
    private float duration = 0.25f;
    /// <summary>
    /// Total change in orthographic size spread over one zoom duration; negative zooms in, positive
    /// zooms out.
    /// </summary>
    private float toSize = -350;
    /// <summary>
    /// Orthographic size tracked by Update, held between 650 and 1000.
    /// </summary>
    private float currentSize = 1000;

    void Awake () {
    }
    void Start () {
       
        SoundManager.Instance.PlayMusic(AudioSources.Instance.audioSources[0], "music_levelmap", false, 1f);
        zoomCam = GameObject.Find("Camera").GetComponent<Camera>();

        int level;
        if (GameManager.Instance.gameSessionHandler != null && campaignPregress!=null)
        {
            level = GameManager.Instance.gameSessionHandler.CurrentCampaignLevel;
            // The shown count is levels finished, one less than the current level; for example
            // level 5 gives "4/34" and a fill of 4/40 = 0.1.
            campaignPregress.text = (level - 1) + "/34";
            campaignPregressFiller.fillAmount = (level - 1) / 40.0f;
        }

        Sprite normalSprite = Resources.Load<Sprite>("Sprites/Store_Icons/store_normal");
        Sprite selectSprite = Resources.Load<Sprite>("Sprites/Store_Icons/store_select");

        if (!GameConstants.SKIP_NARRATIVE)
            ShowNarrative();

        // The tutorial stage picks the map hint: after stage II the map tutorial step runs after
        // 0.5 seconds, and after stage III the arrow over the tutorial level is shown.
        if (GameManager.Instance.gameSessionHandler.CampaignTutorialLevel == GameConstants.CT_COMPLETED_STAGEII)
        {
            AnalyticsManager.FireAnalyticsEvent("tutorial_v2Step_25");
            StartCoroutine(mapTutorialController.ShowTutorialStep("Map", 2, 0.5f));
        }
        else if (GameManager.Instance.gameSessionHandler.CampaignTutorialLevel == GameConstants.CT_COMPLETED_STAGEIII)
        {
            ShowTutorialArrow(true);
        }

        GameManager.Instance.gameSessionHandler.ClearArmoryList();
        
        // The flag is cleared before the alert opens, so the level-up alert is shown only once per
        // pending level-up.
        if (GameManager.Instance.gameSessionHandler.levelValidator.canShowLevelUp == true)
        {
            GameManager.Instance.gameSessionHandler.levelValidator.canShowLevelUp = false;
            GameManager.Instance.ShowLevelUpAlertWithInfo();
            
        }
        if (GameManager.Instance.isRestartingMission)
        {
            HandleMissionRestart();
        }

        // Started last so the scene setup above is done before the 1.5 second wait ends.
        StartCoroutine(UnloadAssets());

    }

    IEnumerator UnloadAssets()
    {
        yield return new WaitForSeconds(1.5f);
        // Frees assets no longer referenced, then forces a garbage collection to reclaim managed
        // memory too.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    private void HandleMissionRestart()
    {
        // Reopens the level selection screen for the level being restarted without the player
        // picking it again.
        LevelModel level = GameManager.Instance.skDataHolder.GetLevel(GameManager.Instance.currentLevelCode);
        GameManager.Instance.gamePlayType = GamePlayType.Campaign;
        GameObject obj = GameManager.Instance.uiManager.CreateScreen("LevelSelectionScreenV2", true);
        // Default weapons are filled in before Init so the screen can use that selection.
        GameManager.Instance.gameSessionHandler.FillDefaultSelectedWeaponList();
        obj.GetComponent<LevelScreen>().Init(level);
        // Cleared so the restart runs only on this one map load.
        GameManager.Instance.isRestartingMission = false;
    }

    void OnEnable () {
        // Zoom and chapter events are static, so they are removed again in OnDisable; otherwise a
        // disabled or destroyed manager would still get them.
        Level.OnCameraZoomIn += CameraZoomIn;
        Level.OnCameraZoomOut += CameraZoomOut;
        Level.OnChapterCompleted += ChapterCompletedHandler;
        LevelScreen.OnCameraZoomOut += CameraZoomOut;
    }
    void OnDisable () {
        
        Level.OnCameraZoomIn -= CameraZoomIn;
        Level.OnCameraZoomOut -= CameraZoomOut;
        Level.OnChapterCompleted -= ChapterCompletedHandler;
        LevelScreen.OnCameraZoomOut -= CameraZoomOut;
    }

    /// <summary>
    /// Shows the story text of the current level; levels without one show nothing.
    /// </summary>
    private void ShowNarrative()
    {
        int level = GameManager.Instance.gameSessionHandler.CurrentCampaignLevel;
        string narrative = null;
        // Only the levels checked below have a story line; for any other level narrative stays
        // null and no popup opens.
        if (level == 1)
            narrative = "Good to have you back Agent, Our priority is to investigate who was behind the attack, now get going.";
        else if (level == 3)
            narrative = "Agent, we still dont have any information or knowledge about our enemies, we need to be very careful.";
        else if (level == 4)
            narrative = "Agent we have a lead, about the scientist who was developing the clocking mechancis for the missile, track him down.";
        else if (level == 5)
            narrative = "We still dont have any lead on scientist location, but we discovered locaiton of another enemy base somewhere in New Castle.";
        else if (level == 10)
            narrative = "Agent we have a hit, We discovered Scientist's secret hideout in Mottingham, track him down.";
        else if (level == 11)
            narrative = "We have some big news! The intel retrieved from Dublin points to a facility in Greystone, where a biological weapon potent enough to destroy an entire nation, is being developed!";
        else if (level == 12)
            narrative = "Though we succeeded in cutting off the supply chain, we have new developments regarding the attack on Kingsman base. Intel retreived from Greystone indicate that a mysterious, new enemy orchestrated the attack. We must follow this lead and gather more information.";
        else if (level == 7)
            narrative = "Though we succeeded in cutting off the supply chain, we have new developments regarding the attack on Kingsman base. Intel retreived from Greystone indicate that a mysterious, new enemy orchestrated the attack. We must follow this lead and gather more information.";
        else if (level == 8)
            narrative = "As it turns out, it was never just one enemy who planned the attack. It was a conspiracy by all of them.";
        if (narrative != null)
            ShowNarrativeView(narrative);
    }

    public void OnTutorialResetClick()
    {
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap");
        // Deletes the saved tutorial progress file in the Tutorial data directory, if it exists,
        // before the reset alert appears.
        if(File.Exists(Utility.DataPathWithDirectory("Tutorial")+"/Steps.json"))
        {
            File.Delete(Utility.DataPathWithDirectory("Tutorial") + "/Steps.json");
        }

        GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("reset"), LocalizationManager.Instance.GetText("tutorialReset"), LocalizationManager.Instance.GetText("cancel"), LocalizationManager.Instance.GetText("okay"), AlertType.NormalOkCancelAlert);
    }

    public void OnHomeButtonClick()
    {
        // From stage IV of the campaign on, the tutorial level is set to stage IV.
        if(GameManager.Instance.gameSessionHandler.CurrentCampaignLevel >= GameConstants.CT_COMPLETED_STAGEIV)
        {
            GameManager.Instance.gameSessionHandler.CampaignTutorialLevel = GameConstants.CT_COMPLETED_STAGEIV;
        }
        // The base builder stays locked while the campaign is at or below stage III, unless its
        // own stage II is completed; the "#" in the message becomes the stage III value.
        if (GameManager.Instance.gameSessionHandler.CurrentCampaignLevel <= GameConstants.CT_COMPLETED_STAGEIII && GameManager.Instance.gameSessionHandler.gameSession.BBCompletedStage != GameSession.BaseBuilderStages.StageII)
        {
            // locked. show message.
            string msg = LocalizationManager.Instance.GetText("unlocksAfterCampaign").ToUpper();
            msg = msg.Replace("#", string.Empty + GameConstants.CT_COMPLETED_STAGEIII);
            GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("lockedHeading").ToUpper(), msg, null, LocalizationManager.Instance.GetText("okay").ToUpper(), AlertType.NormalOkAlert);
        }
        else
        {
            // In offline mode, leaving the map first tries to go back online: with internet it
            // saves and uploads the session and reloads the game, and without it a network alert
            // is shown.
            if (GameManager.Instance.isOfflineMode == true)
            {
                if (InternetValidator.Instance.IsInternetAvailable == true)
                {
                    GameManager.Instance.isOfflineMode = false;
                    GameManager.Instance.gameSessionHandler.SaveAndUploadSession();
                    GameManager.Instance.ReloadGame();
                }
                else
                {
                    GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("unableToConnect"), LocalizationManager.Instance.GetText("checkNetwork"), LocalizationManager.Instance.GetText("okay"), LocalizationManager.Instance.GetText("okay"), AlertType.NormalOkAlert);
                }
            }
            else
            {
                // Every value is sent as a string, built by appending to string.Empty.
                Dictionary<string, object> navigateEntryInfo = new Dictionary<string, object>();
                navigateEntryInfo.Add("playerLevel", string.Empty + GameManager.Instance.gameSessionHandler.level);
                navigateEntryInfo.Add("campaignLevel", string.Empty + GameManager.Instance.gameSessionHandler.CurrentCampaignLevel);
                navigateEntryInfo.Add("securityRoomLevel", string.Empty + GameManager.Instance.gameSessionHandler.FetchLevel());
                navigateEntryInfo.Add("honorPoints", string.Empty + GameManager.Instance.gameSessionHandler.honorPoints);
                navigateEntryInfo.Add("location", "BaseBuilder");
                navigateEntryInfo.Add("navigate_exit", "Campaign");
                AnalyticsManager.FireAnalyticsEvent("navigate_entry", navigateEntryInfo);

                SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap");
                GameManager.Instance.LoadScene("BaseBuilder", string.Empty, LOADED_LEVEL_TYPE.BASEB_UILDER_EDITOR, 1.5f);
            }
        }
    }

    public void OnEpisodeButtonClick(int index) {
        if(!IsPvpTutorialCompleted())return;
        // Buttons pass 1-based numbers, so button 1 selects list entry 0.
        index--;
        Sprite normalSprite = Resources.Load<Sprite>("Sprites/Store_Icons/store_normal");
        Sprite selectSprite = Resources.Load<Sprite>("Sprites/Store_Icons/store_select");
        // All maps are hidden and all buttons reset to the normal sprite first, so only the chosen
        // episode ends up visible and highlighted.
        for (int i = 0; i < episodeMaps.Count; i++) {
            GameObject map = episodeMaps[i];
            map.SetActive(false);
        }
        for (int i = 0; i < episodeButtons.Count; i++) {
            episodeButtons[i].GetComponent<Image>().sprite = normalSprite;
        }
        episodeButtons[index].GetComponent<Image>().sprite = selectSprite;
        // The map list may be shorter than the button list; then every map stays hidden.
        if (episodeMaps.Count > index) {
            episodeMaps[index].SetActive(true);
        }
    }
    public void OnClcikedTrainingButton(int index)
    {
       
    }

    void ShowNarrativeView(string text) {
        NarrativeView.SetActive(true);
        // Opens the slider by scaling it to full size over 0.5 seconds; the tween is destroyed
        // when it finishes.
        GoTween tween = Go.to(narrativeSlider.transform, 0.5f, new GoTweenConfig().scale(new Vector3(1f, 1f, 1f)));
        tween.setOnCompleteHandler((x) => {
            tween.destroy();
        });
        NarrativeText.text = text.ToUpper();
    }

    public void DismissNarrativeView() {
        // The view is hidden right after this scale-to-zero tween starts, so the closing animation
        // is not seen.
        GoTween tween = Go.to(narrativeSlider.transform, 0.5f, new GoTweenConfig().scale(new Vector3(0f, 1f, 1f)));
        tween.setOnCompleteHandler((x) => {
            tween.destroy();
        });
        NarrativeView.SetActive(false);
    }

    /// <summary>
    /// The canvas is switched to world space so the camera move and size change below affect how
    /// the map is drawn.
    /// </summary>
    public void CameraZoomIn(Vector2 target) {
       GameObject.Find("MapCanvas").GetComponent<Canvas>().renderMode = RenderMode.WorldSpace;
        // Moves the target onto the edge of a square of half-width 350 along the same direction:
        // for (100, 50) the larger axis is x, so y becomes 50 × 350/100 = 175 and x becomes 350.
        if (Mathf.Abs(target.x) > Mathf.Abs(target.y)) {
            target.y = target.y * Mathf.Abs(maxX / target.x);
            target.x = Mathf.Sign(target.x) * maxX;

            if (target.x > maxX) target.x = maxX;
            if (target.x < -maxX) target.x = -maxX;
        } else {
            target.x = target.x * Mathf.Abs(maxY / target.y);
            target.y = Mathf.Sign(target.y) * maxY;

            if (target.y > maxY) target.y = maxY;
            if (target.y < -maxY) target.y = -maxY;
        }
        // Sets Update to shrink the size from 1000 toward 650 while MyDelay keeps the trigger on.
        toSize = -350;
        currentSize = 1000;
        StartCoroutine("MyDelay");
        GoTween tween = Go.to(zoomCam.transform, duration, new GoTweenConfig().position(target));

    }

    public void CameraZoomOut() {
        // The reverse of zooming in: the size grows from 650 toward 1000 while the camera moves
        // back to the origin.
        toSize = 350;
        currentSize = 650;
        StartCoroutine("MyDelay");
        GoTween tween = Go.to(zoomCam.transform, duration, new GoTweenConfig().position(Vector3.zero));
    }

    /// <summary>
    /// Selects the completed chapter's menu item and plays its unlock animation; chapterNo is used
    /// directly as the index into menuItems.
    /// </summary>
    public void ChapterCompletedHandler(int chapterNo) {
        if (!IsPvpTutorialCompleted()) return;
        mainMenu.GetComponent<ChapterMenuHandler>().MenuButtonClicked(mainMenu.GetComponent<ChapterMenuHandler>().menuItems[chapterNo]);
        mainMenu.GetComponent<ChapterMenuHandler>().menuItems[chapterNo].GetComponent<Animator>().Play("ChapteUnlock");
    }

    void Update() {
        if (triggerActive) {
            // Each frame adds toSize/duration scaled by frame time, cut to a whole number: at 60
            // fps with toSize -350 that is about -1400 × 0.0167 = -23.3, so -23, and about 15
            // frames cover the 350 change.
            currentSize += (int)(Time.deltaTime * toSize / duration);
            // Clamping holds the size to 650 when zoomed in and 1000 when zoomed out, whatever the
            // frame times add up to.
            if(currentSize<=650f)
            {
                currentSize = 650f;
            }
            else  if (currentSize >= 1000f)
            {
                currentSize = 1000f;
            }
            zoomCam.orthographicSize = currentSize;

        }
    }
    /// <summary>
    /// Keeps Update's size change running for exactly one zoom duration.
    /// </summary>
    public IEnumerator MyDelay() {
        triggerActive = true;
        yield return new WaitForSeconds(duration);
        triggerActive = false;
    }

    public void CloseOffersPanel()
    {
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap");
        GameManager.Instance.uiManager.BackClick();
    }

    
    public void OnClickedPlusButton(int tempIndex)
    {
        // The plus button on the map reports its source as "Base" in the store analytics.
        PlusButtonAction(tempIndex, "Base");
    }
    
    public void PlusButtonAction(int tempIndex, string drivenType)
    {
        if(!IsPvpTutorialCompleted())return;
        // An open weapon selection is closed first, through the UI back action, before the store
        // opens.
        if (MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().isWeaponSelectionActive)
        {
            GameManager.Instance.uiManager.BackClick();
        }
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap");
        GameObject temp = GameManager.Instance.uiManager.CreateScreen("OffersPanel", true);
        Dictionary<string, object> storeOpenInfo = new Dictionary<string, object>();
        storeOpenInfo.Add("currentPlayerLevel", GameManager.Instance.gameSessionHandler.level.ToString());
        storeOpenInfo.Add("drivenType", drivenType);
        AnalyticsManager.FireAnalyticsEvent("Store_Open", storeOpenInfo);
        string selectContentPanel = string.Empty;
        // Maps the bar index to the store tab to open; an index matching no bar leaves the name
        // empty.
        if (tempIndex == (int)SelectedBar.Intel)
        {
            selectContentPanel = "Intel";
        }
        else if (tempIndex == (int)SelectedBar.Badge)
        {
            selectContentPanel = "Badge";
        }
        else if (tempIndex == (int)SelectedBar.Shield)
        {
            selectContentPanel = "Shield";
        }
        else if (tempIndex == (int)SelectedBar.Energy)
        {
            selectContentPanel = "Energy";
        }
        if (temp.GetComponent<CurrencyStoreScreen>())
        {
            temp.GetComponent<CurrencyStoreScreen>().OfferContentSelected(selectContentPanel);
        }
    }

    public bool IsPvpTutorialCompleted()
    {
        // The visible PvP arrow means that tutorial is still running, and the episode, chapter and
        // store handlers stop early while it shows.
        if (pvpArrow.activeInHierarchy) return false;
        return true;
    }

    public void ShowTutorialArrow(bool status)
    {
        // The levels list is 0-based while tutorial levels start at 1, so tutorial level 3 uses
        // levels[2].
        GameObject obj = levels[GameManager.Instance.gameSessionHandler.CampaignTutorialLevel - 1].GetComponent<Level>().tutorialArrow;
        if (obj!=null)
            obj.SetActive(status);
    }
    

}
