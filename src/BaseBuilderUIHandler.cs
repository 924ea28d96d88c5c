/*
 * Drives the base-builder screen's UI: it switches between the main, edit-options and store menus,
 * handles the Escape key, and shows the upgrade/info/repair panel for a selected grid item. It
 * also deletes objects, opens the quest, pack, profile and settings screens, and drives the ad
 * button and purchase alerts. Start resolves the scene's RoomLayoutHandler and the panel's child
 * controls by path, so most other methods depend on it having run. The current selection
 * (currentSelectedGridItem) and the menu type recorded by UpdateBottomMenu are shared state.
 * Edit-option clicks copy the selection into BaseBuilderOptionsController before calling it, and
 * Escape handling reads the menu type. Most click handlers do nothing while the tutorial is
 * showing, except for named tutorial steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BaseBuilderUIHandler : MonoBehaviour
{
    /// <summary>
    /// Root HUD object; SetMainMenu and the store paths show it, while the edit-options menu and
    /// the "MainMenu" option of EditModePanelSwitcher hide it.
    /// </summary>
    public GameObject hudView;
    public GameObject mainMenu;
    public GameObject storeMenu;
    public GameObject offersMenu;
    public GameObject baseMenu;
    public GameObject baseBuildeMenu;
    public GameObject woodednLayout1;
    public GameObject woodednLayout2;
    public GameObject homeButton;
    public GameObject settingsPanel;
    public GameObject languagePanel;
    public GameObject shieldpanel;
    public GameObject honorPanel;
    public GameObject QuestPanel;
    public GameObject specialPackPanel;
    /// <summary>
    /// Object queued by DeleteObjectRefSaving and consumed by DeleteObject(true); it is not cleared
    /// after deletion.
    /// </summary>
    public GameObject objectToDelete;
    public GameObject leagueName;
    public GameObject shieldTime;
    public GameObject starterPackButton;
    public GameObject profilPanel;
    public GameObject videoButton;
    public GameObject specialPackButton;
    public GameObject editBaseBuilderButton;
    [HideInInspector]
    public float baseTimer;
    public bool isRewardAnimationPlaying;
    public List<QuestItemView> questItems;

    public RectTransform spectateModeUpgradePanel;

    public BaseBuilderTutorialController tutorialController;

    public BriefCaseUIHandler breifCaseMenu;
    public InventoryPopulator inventory_Store;
    public InventoryPopulator inventory_Base;

    public BattleLogPanel battleLogsPanel;
    /// <summary>
    /// Grid item whose upgrade panel is open; set by UpgradePanelSetter and cleared by
    /// UpgradePanelControl(false). The Upgrade, Info and Repair clicks read it, so they need a
    /// selection to be in place.
    /// </summary>
    public GridItem currentSelectedGridItem;
    bool objectOverlapped;
    /// <summary>
    /// Stays null when the scene has no "MissionBase" object; SetMainMenu checks for that, but
    /// Update, SetBaseBuilderOptionMenu and AItest use it directly.
    /// </summary>
    RoomLayoutHandler roomLayoutHandlerRef;
    BaseBuilderOptionsController baseBuilderOptionsScript;
    UIManager uiManager;

    Text spectateModeSelectedObjectText;
    GameObject infoButton;
    GameObject upgradeButton;
    GameObject repairButton;
    GameObject colorChangePallette;

    RectTransform infoButtonRect;
    RectTransform upgradeButtonRect;
    RectTransform nameRect;
    /// <summary>
    /// Written only by UpdateBottomMenu and read by AndroidBackButtonAction to decide what Escape
    /// closes.
    /// </summary>
    public MENUTYPE currentMenuType;
    IAPController iapController;

    public Image questBriefCaseRewardIcon, questProgressbar;
    public Text questTimerText;
    public Button questCollectButton;
    public GameObject briefcasePanel, sidePanel;

    // Use this for initialization
    void Start()
    {
        // Start order matters: the layout handler and options controller must be found before
        // Update or the menu setters run. The starter-pack button is hidden before
        // CheckForStarterPack, so it stays hidden when no pack qualifies.
        baseTimer = 0;
        var missionBaseObj = GameObject.Find("MissionBase");
        if(missionBaseObj != null)
            roomLayoutHandlerRef = missionBaseObj.GetComponent<RoomLayoutHandler>();

        if(MainCanvas.MainCanvasInstance != null && MainCanvas.MainCanvasInstance.baseBuilderUiHandler != null && MainCanvas.MainCanvasInstance.baseBuilderUiHandler.breifCaseMenu != null)
            MainCanvas.MainCanvasInstance.baseBuilderUiHandler.breifCaseMenu.UpdateUI();

        // The options controller must be a child named "BaseBuilderOptions"; Find returns null
        // otherwise and GetComponent would then throw.
        baseBuilderOptionsScript = transform.Find("BaseBuilderOptions").GetComponent<BaseBuilderOptionsController>();

        starterPackButton.SetActive(false);
        UpdateVideoButton();
        CheckForStarterPack();
        //Selected object props
        spectateModeSelectedObjectText = spectateModeUpgradePanel.transform.Find("RoomName/name").GetComponent<Text>();
        infoButton = spectateModeUpgradePanel.transform.Find("Info").gameObject;
        upgradeButton = spectateModeUpgradePanel.transform.Find("Upgrade").gameObject;
        repairButton = spectateModeUpgradePanel.transform.Find("Repair").gameObject;
        colorChangePallette = spectateModeUpgradePanel.transform.parent.Find("Colorpallette").gameObject;
        infoButtonRect = spectateModeUpgradePanel.transform.Find("Info").GetComponent<RectTransform>();
        upgradeButtonRect = upgradeButton.GetComponent<RectTransform>();
        nameRect = spectateModeSelectedObjectText.transform.parent.GetComponent<RectTransform>();
        uiManager = GameManager.Instance.uiManager;
        iapController = GameManager.Instance.GetComponent<IAPController>();
        // Subscribed here and removed in OnDestroy, because the IAP controller lives on
        // GameManager and would otherwise keep calling into a destroyed handler.
        iapController.InAppPurchaseAction += OnInappPurchase;
    }

    private void FixedUpdate()
    {
        // Inside FixedUpdate, Unity's Time.deltaTime returns the fixed timestep, so baseTimer
        // grows by one fixed step per physics tick.
        baseTimer += Time.deltaTime;
    }

    // Update is called once per frame
    void Update()
    {

        // Escape is ignored while any screen sits on the panel switcher's trace stack or an alert
        // is open, so those take priority over base-builder back handling.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if(uiManager.panelSwitcher.ScreenTraceStack.Count > 0)
                return;
             
            if (uiManager.AlertControllerInstance.CurrentAlert != null)
                return;
            
            // With an object being edited, Escape cancels the edit options. Otherwise it leaves
            // spectate mode via MoveToBaseMode, or falls back to AndroidBackButtonAction, whose
            // return value is ignored here.
            if ( roomLayoutHandlerRef.lastEditedObject != null)
            {
                var  disableStairOrLift = (roomLayoutHandlerRef.elevatorAndStairController.underConstruction_Lift != null || roomLayoutHandlerRef.elevatorAndStairController.underConstruction_Staircase != null);
                var gridItem  =  roomLayoutHandlerRef.lastEditedObject.gridItem;
                // Items with object code "o15" or "o16" placed from inventory keep their selection
                // on Escape. This holds only while elevatorAndStairController has neither an
                // under-construction lift nor staircase; in every other case the edit is
                // cancelled.
                if((gridItem.gridItemModel.objectCode == "o15" || gridItem.gridItemModel.objectCode == "o16") && (gridItem.is_from_inventory && !disableStairOrLift))
                {
                    print("dont disable the selection");
                }
                else
                    baseBuilderOptionsScript.CancleOptionsClick();
            }
            else if(roomLayoutHandlerRef.gestureRecogniser.spectate)
            {
                mainMenu.GetComponent<MainMenuHandler>().MoveToBaseMode();
            }
            else
            {
                AndroidBackButtonAction();
            }
        }
    }

    /// <summary>
    /// Walks every store model and sets the two pack buttons. purchasedPacks is split on commas and
    /// matched exactly, so "p1,p2" yields ["p1","p2"], and code "p1" hides the button while "p"
    /// does not. When several packs of one type exist, the last one visited decides that button's
    /// state.
    /// </summary>
    public void CheckForStarterPack()
    {
        SKSpecialPackModal specialPackToShow = null;
        List<StoreModel> specialPacks = GameManager.Instance.skDataHolder.specialPacks;


        foreach (StoreModel item in specialPacks)
        {

            if (item.specialPack != null && item.specialPack.packType == PackType.StarterPack)
            {
                specialPackToShow = item.specialPack;
                if (specialPackToShow != null)
                {
                    //add check for starter pack
                    int currentLevel = GameManager.Instance.gameSessionHandler.level;
                    // Starter packs are shown only when the player level lies in [minLevel,
                    // maxLevel] inclusive. With min 1 and max 5, level 5 qualifies and level 6
                    // leaves the button unchanged. Special packs below have no level check.
                    if (currentLevel >= specialPackToShow.minLevel && currentLevel <= specialPackToShow.maxLevel)
                    {
                        string purchasedPack = GameManager.Instance.gameSessionHandler.gameSession.purchasedPacks;
                        string[] purchasedPacksList = purchasedPack.Split(',');
                        if (purchasedPacksList.Contains(specialPackToShow.objectCode))
                        {
                            starterPackButton.SetActive(false);
                        }
                        else
                        {
                            starterPackButton.SetActive(true);
                        }
                    }
                }
            }
            else if (item.specialPack != null && item.specialPack.packType == PackType.SpecialPack)
            {
                //CHECK ANY SPECIAL PACK
                specialPackToShow = item.specialPack;
                string purchasedPack = GameManager.Instance.gameSessionHandler.gameSession.purchasedPacks;
                string[] purchasedPacksList = purchasedPack.Split(',');
                if (purchasedPacksList.Contains(specialPackToShow.objectCode))
                {
                    specialPackButton.SetActive(false);

                }
                else
                {
                    specialPackButton.SetActive(true);
                }
            }

        }
    }

    public void UpdateBottomMenu(MENUTYPE type)
    {
        // The type is stored before switching so the back handler sees it. Types other than these
        // three change no UI.
        currentMenuType = type;

        switch (type)
        {
            case MENUTYPE.MAINMENU:
                SetMainMenu();
                break;
            case MENUTYPE.BASEBUILDEROPTIONS:
                SetBaseBuilderOptionMenu();
                break;
            case MENUTYPE.STORE:
                SetStoreMenu();
                break;
        }
    }

    public void GoToBaseBuilderScreen()
    {
        // Loads the "BaseBuilder" scene in the editor level type; the trailing 1.5f is passed
        // through to LoadScene unchanged.
        GameManager.Instance.LoadScene("BaseBuilder", string.Empty, LOADED_LEVEL_TYPE.BASEB_UILDER_EDITOR, 1.5f);
    }

	//Home Button
	public void HomeButtonClicked(){
        // Blocked during the tutorial. After HomeClick, the main menu is rebuilt only if no traced
        // screens remain open.
        if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing)
            return;
		
		SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false);

        GameManager.Instance.uiManager.HomeClick();
        if (GameManager.Instance.uiManager.panelSwitcher.ScreenTraceStack.Count <= 0){
            SetMainMenu();
		}
    }

    public void DeleteObjectRefSaving(GameObject chamberObject)
    {
        // Only records the object. Nothing is removed until DeleteObject(true) runs, so this call
        // must come first.
        objectToDelete = chamberObject;
    }

    void SetMainMenu()
    {
        mainMenu.SetActive(true);
        baseMenu.SetActive(true);
        hudView.SetActive(true);

        shieldpanel.SetActive(true);
        honorPanel.SetActive(true);
        editBaseBuilderButton.SetActive(true);
        baseBuildeMenu.SetActive(false);
        if (MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().timerRewardPanel !=  null)
        {
            MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().timerRewardPanel.SetActive(true);
        }
        // The null check guards both the grid and the spectate flag, so a scene without
        // "MissionBase" skips them.
        if (roomLayoutHandlerRef != null)
        {
            roomLayoutHandlerRef.gridSystem.gridLayout.SetActive(false);

            // Spectate is switched on together with hiding the grid, the opposite of
            // SetBaseBuilderOptionMenu.
            roomLayoutHandlerRef.gestureRecogniser.spectate = true;
        }

        if (homeButton != null)
            homeButton.SetActive(false);
    }

    public void SetBaseBuilderOptionMenu()
    {
        mainMenu.SetActive(false);
        roomLayoutHandlerRef.gestureRecogniser.spectate = false;
        // Closing the upgrade panel also clears the selection and may restart enemy behaviour on
        // an "oc9" item; see UpgradePanelControl.
        UpgradePanelControl(false);
        editBaseBuilderButton.SetActive(false);
        hudView.SetActive(false);
        baseMenu.SetActive(false);
        if (MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().timerRewardPanel !=  null)
        {
            MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().timerRewardPanel.SetActive(false);
        }
        baseBuildeMenu.SetActive(true);
        if (roomLayoutHandlerRef != null)
            roomLayoutHandlerRef.gridSystem.gridLayout.SetActive(true);

        // The behaviour type is assigned first so it is already in place when setUI runs.
        baseBuilderOptionsScript.behaviourType = BehaviourType.EditBaseBuilder;
        baseBuilderOptionsScript.setUI();
    }

    public void SetStoreMenu()
    {
        mainMenu.SetActive(false);
        honorPanel.gameObject.SetActive(false);
        if (MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().timerRewardPanel !=  null)
        {
            MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().timerRewardPanel.SetActive(false);
        }
        storeMenu.SetActive(true);
        // Each time the store opens, it resets to its default button.
        storeMenu.GetComponent<StoreMenu>().SetDefaultButton();
        baseBuildeMenu.SetActive(false);
    }

    /// <summary>
    /// Only true deletes. The GridItem is told to delete itself first, then the type-specific
    /// teardown runs: partition removal for rooms, or the lift, staircase or balcony destroy
    /// methods, and a plain Destroy for anything else.
    /// </summary>
    public void DeleteObject(bool delete){
        if(delete)
        {
            GridSystem gridSystem;
            var gridLayout = BaseBuilderLoader.Instance.roomLayoutHandler.layOutMode;
            if (objectToDelete != null)
            {
                var gridItem = objectToDelete.gameObject.GetComponent<GridItem>();
                var elementType = gridItem.element_type;
                // The grid system is captured before teardown so the overlap check can still run
                // on it after the object is destroyed.
                gridSystem = gridItem.gridSystem;
                gridItem.Delete(elementType);                 
                if(elementType == ElementType.Room)
                    objectToDelete.GetComponent<PartitionHandler>().RemoveChamber(false);   
                else if (objectToDelete.GetComponent<Lift>() != null)
                    objectToDelete.GetComponent<Lift>().DestroyLift();
                else if(objectToDelete.GetComponent<StaircaseDoor>() != null)
                    objectToDelete.GetComponent<StaircaseDoor>().DestroyTheStaircase();
                else if (objectToDelete.GetComponent<Balcony>() != null)
                    objectToDelete.GetComponent<Balcony>().DestroyBalcony();
                else
                    Destroy(objectToDelete);

                // The overlap recheck lets other items that overlapped the removed one update
                // their state.
                if(BaseBuilderLoader.Instance != null && BaseBuilderLoader.Instance.roomLayoutHandler != null)
                    gridSystem.CheckForObjectsOverlap();
            }
        }
    }

	public bool ObjectOverlapped{
		get {
			return objectOverlapped;
		}
		set {
			objectOverlapped = value;
		}
	}

    public void OnClickedExitButton()
    {
        if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing)
            return;
        GameManager.Instance.LoadScene("LevelMapScene", string.Empty, LOADED_LEVEL_TYPE.NONE, 1.5f);
    }

    public bool AItest()
    {
        // Asks the PathValidatorAI on the layout handler's object whether a valid path exists and
        // returns its answer.
        return roomLayoutHandlerRef.gameObject.GetComponent<PathValidatorAI>().CheckValidPath();
    }

	public void AddIntel(){
        if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing)
            return;
        // The intel cap is raised to 1000 before UpdateScore receives 1000 in its second argument.
        GameManager.Instance.gameSessionHandler.SetMaxIntelCap(1000);
        GameManager.Instance.gameSessionHandler.UpdateScore(0, 1000, 0, 0);
	}

	public void AddXp(){
        // The value read here is replaced, so UpdateScore always receives 25 as its first
        // argument.
        int xp = GameManager.Instance.gameSessionHandler.xp;
        xp = 25;
        GameManager.Instance.gameSessionHandler.UpdateScore(xp, 0, 0, 0);
	}

	public void DeleteSessionAction(){
		if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing)
			return;
	}

	public void showSettings(){
        if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing)
            return;
        settingsPanel.gameObject.SetActive (true);
	}

	public void dismissSettings(){
        if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing)
            return;
        settingsPanel.gameObject.SetActive (false);
	}

    void alertDismissed(bool status)
    {

    }

    void ShowProgressView(string message)
    {
        // Shows a message-only alert titled with the upper-cased localized "purchase" text;
        // RemoveProgressView closes the current alert.
        GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("purchase").ToUpper(), message, null, null, AlertType.OnlyMessageAlert, null);
    }

    void RemoveProgressView()
    {
        GameManager.Instance.uiManager.AlertControllerInstance.RemoveAlert(false);
    }
    
    void OnDestroy()
    {
        if (iapController != null)
        {
            iapController.InAppPurchaseAction -= OnInappPurchase;
        }
    }

    void OnInappPurchase(StoreModel data, bool isPurchased)
    {
        // A null store model is ignored. Otherwise the open alert is removed before the success or
        // failure alert is shown, so the two never stack.
        if (data != null)
        {
            RemoveProgressView();
            if (isPurchased)
            {
                GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("purchase").ToUpper(),
                LocalizationManager.Instance.GetText("purchaseSuccessfull").ToUpper(), null, null, AlertType.NormalOkAlert, null);
            }
            else
            {
                GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("purchase").ToUpper(),
                LocalizationManager.Instance.GetText("purchaseFailed").ToUpper(), null, null, AlertType.NormalOkAlert, null);
            }
        }
    }

    #region QUEST ACTIONS
    public void QuestsInfoAction()
    {
        if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing)
            return;
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false);
        // Opens the quests screen and runs quest setup before reading activeQuests, so the list
        // shown is the freshly set-up one.
        var quest_go = GameManager.Instance.uiManager.CreateScreen("QuestsPanel",true);
        GameManager.Instance.questManager.perfromQuestSetup();
        var quests =  GameManager.Instance.questManager.activeQuests;
        QuestPanel.SetActive(true);


        var isIphoneXResolutionScreen = Utility.IsIphoneXResolutionScreen();
        
        // Every item view is hidden first, then one is shown per active quest in order. With 2
        // quests and 4 views, views 0 and 1 show data and 2 and 3 stay hidden. questItems needs at
        // least as many entries as there are active quests.
        foreach(var item in questItems)
        {
            item.gameObject.SetActive(false);
        }
        for (int i = 0; i < quests.Count; i++)
        {
            var quest = quests[i];
            var questItem = questItems[i];
            questItem.gameObject.SetActive(true);
            questItem.SetData(quest);
        }
    }

    public void DismissQuestsInfoAction()
    {
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false);
        GameManager.Instance.uiManager.BackClick();
        var quests =  GameManager.Instance.questManager.activeQuests;
        if(GameManager.Instance.questManager.activeQuests != null)
        {
            int completedQuestToDisplay = 0;

            if(GameManager.Instance.questManager != null && GameManager.Instance.questManager.activeQuests != null)
            {
                // Counts only non-null completed quests. For [completed, null, not completed], the
                // badge shows 1.
                completedQuestToDisplay = GameManager.Instance.questManager.activeQuests.Count(questChk =>   { return questChk != null && questChk.isCompleted == true;});
            }
            MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().updateQuetBadgeViewWithCount(completedQuestToDisplay);
        }

    }


    public void ShowSpecialPackInfoAction(int type)
    {
        if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing)
            return;
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false);
        // 1, 2 and 3 open the starter, special and subscription pack screens; any other value only
        // plays the tap sound.
        if (type == 1)
        {
            GameManager.Instance.uiManager.CreateScreen("StarterPack",true);
        }
        else if (type == 2)
        {
            GameManager.Instance.uiManager.CreateScreen("SpecialPack",true);
        }
        else if (type == 3)
        {
            GameManager.Instance.uiManager.CreateScreen("SubscriptionPack",true);
        }
    }

    public void DismissSpecialPackInfoAction(bool hasRewards = false)
    {
        GameManager.Instance.uiManager.BackClick();
        // Closing without rewards offers the watch-video alert. The pack buttons are then
        // re-evaluated, so a pack bought on that screen hides its button.
        if (hasRewards == false)
        {
            GameManager.Instance.ShowWatchVideoAlert();
        }
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false);
        CheckForStarterPack();
    }
    #endregion

    #region PROFILE ACTIONS

    public void ShowProfileAction()
    {
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false);
        // An open weapon-selection screen is popped first, so the profile opens on top of the base
        // screen instead.
        if(MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().isWeaponSelectionActive == true)
            GameManager.Instance.uiManager.BackClick();
        var profile_go = GameManager.Instance.uiManager.CreateScreen("ProfilePanel", true,string.Empty,true);
    }

    public void DismissProfileAction()
    {
        GameManager.Instance.uiManager.BackClick();
    }
    #endregion

    public void ShowAd()
    {
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false);

        // The "ad_watched" analytics event is fired with drivenType "base" before the video is
        // requested, whatever the ad's outcome.
        Dictionary<string, object> analyticEventTimer = new Dictionary<string, object>();
        analyticEventTimer.Add("drivenType", "base");
        AnalyticsManager.FireAnalyticsEvent("ad_watched",analyticEventTimer);

        GameManager.Instance.ShowVideoAd(false);
    }

    /// <summary>
    /// When an ad can't be shown, the button is hidden and this method runs again in 1 second,
    /// repeating until ads become available. When an ad can be shown, the button is shown.
    /// </summary>
    public void UpdateVideoButton()
    {
        // With no button assigned, the method returns before scheduling a timer, so no polling
        // starts.
        if (videoButton == null)
            return;
        
        var canShowAd = GameManager.Instance.gameSessionHandler.canShowVideoAd();
        if(canShowAd == true)
        {
            videoButton.gameObject.SetActive(true);
        }
        else
        {
            videoButton.gameObject.SetActive(false);
            GameManager.Instance.timeManager.AddTimer(1,new OnCompletion(this.UpdateVideoButton),this.gameObject,TIMER_TYPE.Normal);
        }
    }

    #region  PREMIUM STORE ACTIONS

    public void SwitchMode()
    {
        // During the tutorial, only the "EditTurrent-Open" and "Room-Edit" steps allow switching,
        // and the tutorial view is dismissed first; every other step blocks the switch.
        if(tutorialController.isTutorialShowing){
            if(tutorialController.currentTutorialStep.location.Equals("EditTurrent-Open") || tutorialController.currentTutorialStep.location.Equals("Room-Edit") ){
                tutorialController.DismissTutorialViewExternally();
            }
            else{
                return;
            }
        }
        // The mission base is saved to file before the switch starts.
        MissionBaseModel.SaveToFile(GameManager.Instance.gameSessionHandler.gameSession.missionbase, true);
        StartCoroutine("MissionBaseModeSwitch");
    }

    /// <summary>
    /// The layout switch happens while the doors are closed: close, wait 0.8 s, switch, wait 0.25
    /// s, then open, about 1.05 s in total.
    /// </summary>
    IEnumerator MissionBaseModeSwitch()
    {
        BaseBuilderLoader.Instance.PlayCloseDoorAnimation();
        yield return new WaitForSeconds(0.8f);
        roomLayoutHandlerRef.MissionbaseModeSwitch(null);
        yield return new WaitForSeconds(0.25f);
        BaseBuilderLoader.Instance.PlayOpenDoorAnimation();
    }

    #endregion


    /// <summary>
    /// Recognised options are "MainMenu", "StorePanel" and "OfferPanel"; any other string changes
    /// nothing. In "OfferPanel", -1 selects the default store and any other number is passed to
    /// StoreButtonClick.
    /// </summary>
    public void EditModePanelSwitcher(string option, int offerPanelNumber = -1)
    {
        if (option == "MainMenu")
        {
            storeMenu.SetActive(false);
            offersMenu.SetActive(false);
            hudView.SetActive(false);
            baseMenu.SetActive(false);
            if (MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().timerRewardPanel !=  null)
            {
                MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().timerRewardPanel.SetActive(false);
            }
        }
        else if (option == "StorePanel")
        {
            storeMenu.SetActive(true);
            storeMenu.GetComponent<StoreMenu>().SetDefaultPanel();
            offersMenu.SetActive(false);
            hudView.SetActive(true);
            honorPanel.SetActive(false);
            if (MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().timerRewardPanel !=  null)
            {
                MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().timerRewardPanel.SetActive(false);
            }
        }
        else if (option == "OfferPanel")
        {
            offersMenu.SetActive(true);
            if (offerPanelNumber == -1)
            {
                offersMenu.GetComponent<CurrencyStoreScreen>().SetDefaultStore();
            }
            else
            {
                offersMenu.GetComponent<CurrencyStoreScreen>().StoreButtonClick(offerPanelNumber);
            }
            storeMenu.SetActive(false);
            hudView.SetActive(true);
            honorPanel.SetActive(false);
            if (MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().timerRewardPanel !=  null)
            {
                MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().timerRewardPanel.SetActive(false);
            }
        }
    }

    public void UpgradePanelControl(bool status)
    {
    	// The panel's parent is toggled so the colour palette, a sibling, appears and disappears
    	// with it.
    	spectateModeUpgradePanel.transform.parent.gameObject.SetActive(status);
        // While base mode is active and the HUD is visible, the base menu is shown opposite to the
        // panel, so the two are never on screen together.
        if(GameManager.Instance.isBaseModeActive == true && hudView.gameObject.activeInHierarchy == true)
            MainCanvas.MainCanvasInstance.baseBuilderUiHandler.baseMenu.gameObject.SetActive(!status);
        
        var gridLayout = BaseBuilderLoader.Instance.roomLayoutHandler.layOutMode;
        if(status == false)
        {
            // Closing the panel on an "oc9" item outside the tutorial, and with upgradeTimeStamp
            // at or below zero, resumes its locomotion and random behaviour. The selection is then
            // cleared in every close.
            if(currentSelectedGridItem != null && currentSelectedGridItem.gridItemModel.categoryCode == "oc9" && !tutorialController.isTutorialShowing && currentSelectedGridItem.gridItemModel.upgradeTimeStamp <=0)
            {
                currentSelectedGridItem.GetComponent<MBEnemyPlacementRules>().LocomotionStatus(true, true);
                currentSelectedGridItem.GetComponent<MBEnemyPlacementRules>().RandomEnemyBehaviour();
            }
    	    currentSelectedGridItem = null;
        }
    }

    public void UpgradePanelSetter(Vector2 size, GridItem gridItem)
    {
        // The repair button, upgrade button and palette are hidden up front, so only the checks
        // below can re-enable them. Outside the tutorial, repair therefore stays hidden.
        repairButton.SetActive(false);
        upgradeButton.SetActive(false);
        colorChangePallette.SetActive(false);

        if (tutorialController.isTutorialShowing)
        {
            var location = tutorialController.currentTutorialStep.location;
            // During the tutorial, the panel opens only on steps whose location contains
            // "Turret-Repair" or "gaurdUpgrade3". On the first of these, repair is shown only for
            // "oc9" items.
            if(!location.Contains("Turret-Repair") && !location.Contains("gaurdUpgrade3")){
                return;
            }
            if(gridItem.gridItemModel.categoryCode == "oc9"){
                tutorialController.cameraZoomFollow.isRoaming = true;
                if(location.Contains("Turret-Repair"))
                    repairButton.SetActive(true);
            }
                
        }
        // The selection is set before UpgradePanelControl(true), which does not clear it, so the
        // button handlers find it.
        currentSelectedGridItem = gridItem;
        UpgradePanelControl(true);
        // The caller supplies the panel size, while the info button, upgrade button and name label
        // always get the same anchored positions.
        spectateModeUpgradePanel.sizeDelta = size;
        infoButtonRect.anchoredPosition = new Vector2(2, -9);
        upgradeButtonRect.anchoredPosition = new Vector2(2, -174);
        nameRect.anchoredPosition = new Vector2(78, 66);

        // The name falls back to empty when no room data exists for the category/object code pair.
        var gameObjectData = GameManager.Instance.skDataHolder.GetRoomDataInfoForEntity(gridItem.gridItemModel.categoryCode,gridItem.gridItemModel.objectCode);
        if (gameObjectData != null)
            spectateModeSelectedObjectText.text = ((SKBaseModal)gameObjectData).objectName.ToUpper();
        else
            spectateModeSelectedObjectText.text = string.Empty;
        infoButton.SetActive(true);

        // The upgrade button is shown only for this fixed set of object codes.
        if (gridItem.gridItemModel.objectCode == "o1" || gridItem.gridItemModel.objectCode == "o13"
            || gridItem.gridItemModel.objectCode == "o143"
            || gridItem.gridItemModel.objectCode == "o14"
            || gridItem.gridItemModel.objectCode == "o144"
             || gridItem.gridItemModel.objectCode == "o9"
           || gridItem.gridItemModel.objectCode == "o10"
            || gridItem.gridItemModel.objectCode == "o199"
            || gridItem.gridItemModel.objectCode == "o17"
            || gridItem.gridItemModel.objectCode == "o116"
            || gridItem.gridItemModel.objectCode == "o117"
            || gridItem.gridItemModel.objectCode == "o118")
            upgradeButton.SetActive(true);
        else
            upgradeButton.SetActive(false);

        // Category "oc4" or object "o1" hands the selection to the options controller now, so the
        // colour palette can act on it.
        if (gridItem.gridItemModel.categoryCode == "oc4" || gridItem.gridItemModel.objectCode == "o1")
        {
            baseBuilderOptionsScript.currentGridItemModel = currentSelectedGridItem.gridItemModel;
            baseBuilderOptionsScript.currentSelectedObject = currentSelectedGridItem.gameObject;
            colorChangePallette.SetActive(true);
        }

        // Categories "oc8" and "oc7" hide the info button, overriding the earlier SetActive(true).
        if (gridItem.gridItemModel.categoryCode == "oc8" || gridItem.gridItemModel.categoryCode == "oc7")
        {
            infoButton.SetActive(false);
        }
    }

    public void UpgradeButtonClick()
    {
        // During the tutorial, upgrade works only on the "gaurdUpgrade3" step, and that step is
        // dismissed before the upgrade click is forwarded.
        if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing
            && !MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.CheckCurrentTutorialStep("gaurdUpgrade3"))
            return;
        baseBuilderOptionsScript.currentGridItemModel = currentSelectedGridItem.gridItemModel;
    	baseBuilderOptionsScript.currentSelectedObject = currentSelectedGridItem.gameObject;
        if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing && MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.CheckCurrentTutorialStep("gaurdUpgrade3")){
            MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.DismissTutorialViewExternally();
        }
        baseBuilderOptionsScript.ObjectUpgradeClick();
    }

    public void InfoButtonClick()
    {
        if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing)
            return;
        // Info is blocked for the whole tutorial. Like upgrade and repair, it copies the selection
        // into the options controller before forwarding the click.
        baseBuilderOptionsScript.currentGridItemModel = currentSelectedGridItem.gridItemModel;
        baseBuilderOptionsScript.currentSelectedObject = currentSelectedGridItem.gameObject;
        baseBuilderOptionsScript.ObjectInfoClick();
    }

    public void RepairButtonClick()
    {
        // During the tutorial, repair works only on the "Turret-Repair" step, and no tutorial
        // dismissal happens here.
        if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing 
            && !MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.CheckCurrentTutorialStep("Turret-Repair"))
            return;
         baseBuilderOptionsScript.currentGridItemModel = currentSelectedGridItem.gridItemModel;
        baseBuilderOptionsScript.currentSelectedObject = currentSelectedGridItem.gameObject;  
        baseBuilderOptionsScript.RepairButtonClick();
    }

    public bool AndroidBackButtonAction()
    {
        // Returns true when there is nothing of this handler's to close (NONE or MAINMENU). It
        // returns false after cancelling edit options, closing the store, or for any other type.
        switch(currentMenuType)
        {
            case MENUTYPE.NONE:
            case MENUTYPE.MAINMENU:
            return true;
            case MENUTYPE.BASEBUILDEROPTIONS:
                baseBuilderOptionsScript.Cancel();
            break;
            case MENUTYPE.STORE:
                baseBuilderOptionsScript.StoreOpenClose(false);
            break;
        }
        return false;
    }

	public void QuestCollectAction(){
        GameManager.Instance.questManager.AddQuestRewardBriefCase();
        // The collect button is hidden right after the reward briefcase is added, so the same
        // reward cannot be collected twice from this button.
        MainCanvas.MainCanvasInstance.baseBuilderUiHandler.questCollectButton.gameObject.SetActive(false);
    }

    public void AdjustBasePanelforIphoneXResolution()
    {
        var isIphoneXResolutionScreen = Utility.IsIphoneXResolutionScreen();
        // On such screens the briefcase panel moves 50 units right and the side panel 70 units
        // left in local x. Each call shifts them again, so x = 100 becomes 150 after one call and
        // 200 after two.
        if(isIphoneXResolutionScreen)
        {
            var briefCasePosition = briefcasePanel.transform.localPosition;
            briefCasePosition.x = briefCasePosition.x + 50;
            var sidePanelPposition = sidePanel.transform.localPosition;
            sidePanelPposition.x = sidePanelPposition.x -70;
            briefcasePanel.transform.localPosition = briefCasePosition;
            sidePanel.transform.localPosition = sidePanelPposition;
        }
    }
}
