using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainDriver : MonoBehaviour
{

    public Canvas canvas, inGameCanvas;
    public Camera arCamera;

    public GameObject weaponOptions, profileView, exitButton, engageButton, tutorialMock, HudPanel, countDownTimerText,gasRoomTimerText, TimerImage, TimerText, MissionFailedText, playerDetectedText, playerArmor;
    public Image armorLifeProgress;
    public Lives lives;
    public bool weaponTutorial;
    public GameObject arButton, forwardButton, canvasRedTexture, TextBox;
    public Image SelectedWeapon;
    public Text GameTimerText, GunBulletsCountText, UmbrellaCountText;
    public GameObject ObjectivePopUp, objectiveBasebuilder;
    public Text ObjectiveText, ArHackCountText;
    public Image checkMark;
    public Text IntelScore,objectiveCount,objectivesTotalCount;
    public Text LevelNumberText;
    public GameObject BulletBlockCountBg, BulletCountBg, ArHackCountBg, umbrellaShield, BulletSprite;
    public Image ArSelectedImage;
    public MenuScene pauseScreen;
    public Image arImage, objectiveStar1, objectiveStar2, objectiveStar3;
    public WeaponScroll weaponSelectionScript;
    public Sprite disabledShieldSprite, shieldSprite, bullet, disabledBullet;
    public GameObject CameraDetectionProgressbar;
    public Image cameraProgressFill;
    private float camFillProgress;
    public bool incrementDetectionProgress;
    public long collectedIntel;
    public int collectedXp;
    public int collectedBadges;
    public bool alarmsTriggered;
    public GameObject pvpPanel,  nextButton, pvpHomeButton,pvpHandArrow;
    public Text pvpuserName, pvpuserIntel,engageCost;
    [HideInInspector]public bool isGamePausedManually;
    public Sprite arEnabledSprite;
    private Sprite arDisabledSprite;

    public Image livesFillerImg;
    public Image bulletProgressBar;
    public Text PlayerIntelValue;
    private bool isSelfDestructionMode;
    private Vector3 objectivePopupPosition;
    private PlayerControl player;
    [HideInInspector] public int ArModeHackCount;
    [HideInInspector] public int ArModeHackLimit = 2;
    public GameObject missionBreifPanel;
    public GameObject objectivesPanel;
    public Button allInOneButton;
    public Image allInOneButtonSprite;
    public Text levelBrief, obj1, obj2, obj3;

    public Text keyPanelText;
    public Text flashPanelText;
    public Text retinaPanelText;
    public Text docPanelText;
    private bool isInArMode;
    private bool isEngageButtonClicked;
    public Text damageValue;
    #region PVP Parameters

    public GameObject star1, star2, star3, endBattleButton, endReplayButton;
    public Text battletimerText;
	public Text pvpIntelAvailableText;

    #endregion
    [HideInInspector]public  bool inTransitionToArMode;
    private bool canShowArButton;

    public MissionBottomHudController missionBottomHUD;


    public GameObject keyIcon, flashIcon, retinaIcon, docIcon;
    public int levelKeysCount, levelRetinaKeysCount,levelFlashKeysCount,levelDocsCount;
    public GameObject damagePanelTimerView, damagePanelStarsView;
    private float playerZvalue;
    private int curKeys, curFlash, curRetina, curDocs;
    private int count = 0;
    private int battleCount = 0;
    private int defTime = 0;
    [HideInInspector] public bool battelFinished = false;
    private int coolDowntime = 30;
    private int heatTime = 10;
    private float countDownTimer = 20.0f;
    private float selfDestructionModeTime = 100.0f;
    private float nextTime = 1;
    private float battleNextTime = 1;
    public GameObject retreatButton;
    private int damagePercent = 0;
    public GameObject LeaderBoardPanel;
    public  Text leaderBoardHonorPoints, leaderBoardName;
    private int battleEndTime = 181;
    int gameStars = 0;

    // replay variables
    public GameObject replayPanelButtonObject;
    public Sprite spr_Pause, spr_Play;
    public Image img_ReplayPause;
    public Text txt_ReplaySpeed;
    public Text replayendsText,arUpgradeLevelText;

    // list of weapons in replay
    public GameObject weaponItem;
    public List<GameObject> weaponItems;
    public List<string> weaponItemCodes;
    public Sprite weaponSelectedBg;
    public Sprite weaponUnselectedbg;

    // Use this for initialization
    void Start ()
	{
        battelFinished = false;
        arDisabledSprite = arImage.sprite;
        collectedIntel = 0;
        collectedXp = 0;
        collectedBadges = 0;
        alarmsTriggered = false;

        ResgisterEvents();

        // For optimisation
        player = null;

        // Battle timer setting
        defTime = GameManager.Instance.skDataHolder.masterValues.battleTime;
        SetUIForSmallerDevices();
        // A server battle time of 0 or less keeps the default of 181 seconds.
        if (defTime > 0) {
            battleEndTime = defTime;
        }
    }

    void SetUIForSmallerDevices() {
        if (Utility.IsSmallerDevice()) {
            // Small devices get enlarged controls, 1.35 to 1.5 times, repositioned to fixed
            // anchored positions.
            weaponSelectionScript.gameObject.transform.localScale = Vector3.one * 1.5f;
            weaponSelectionScript.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-296, 227);
            ObjectivePopUp.transform.parent.localScale = new Vector3(1.34f, 1.35f, 1.35f);

            allInOneButton.gameObject.transform.localScale = Vector3.one * 1.5f;
            allInOneButton.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-4, 122);

            BulletCountBg.transform.localScale = Vector3.one * 1.5f;
            BulletCountBg.GetComponent<RectTransform>().anchoredPosition = new Vector2(-651, 224);

            arButton.transform.localScale = Vector3.one * 1.35f;
            arButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(-33, 598f);

            profileView.transform.localScale = Vector3.one * 1.35f;
            profileView.GetComponent<RectTransform>().anchoredPosition = new Vector2(248f, 656f);

            damagePanelTimerView.transform.localScale = Vector3.one  * 1.35f;
            damagePanelTimerView.GetComponent<RectTransform>().anchoredPosition = new Vector2(731, -108);
        }
    }

	public void InitMainDriver()
	{
        player = LevelManager.Instance.playerController;
		if(player!=null)
		{
			player.OnEnterCombatMode += EnterCombatMode;
			player.OnExitCombatMode += ExitCombatMode;
		}

        if(LevelManager.Instance.cameraController!=null)
        {
            LevelManager.Instance.cameraController.OnEnterARMode += EnterARMode;
            LevelManager.Instance.cameraController.OnExitARMode += ExitARMode;
        }

        objectivePopupPosition = ObjectivePopUp.GetComponent<RectTransform>().anchoredPosition;

        CameraDetectionProgressbar.gameObject.SetActive(false);
        if (player != null)
        {
            ArHackCountText.text = string.Empty + ArModeHackLimit;
            UpdateArHackCount(ArModeHackLimit);
        }
       
        objectivesPanel.gameObject.SetActive (true);
        ObjectivePopUp.gameObject.SetActive (true);
		exitButton.gameObject.SetActive(true);
        
        if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL 
			&& GameManager.Instance.gameSessionHandler.CampaignTutorialLevel == GameConstants.CT_COMPLETED_STAGEI)
        {
            objectivesPanel.gameObject.SetActive(false);
            ObjectivePopUp.gameObject.SetActive(false);
            missionBreifPanel.gameObject.SetActive(false);

            engageButton.SetActive(false);
            OnEngageButtonClicked();
			//For first mission don't show any briefings
        }
        else if ((GameManager.Instance.levelStates != null) && (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST
            || GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP))
        {
            objectivesPanel.gameObject.SetActive(false);
            missionBreifPanel.gameObject.SetActive(false);

            ObjectivePopUp.gameObject.SetActive(false);
            if (!GameManager.Instance.gameSessionHandler.PVPTutorialFinished && GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP)
            {
				LevelManager.Instance.tutorialController.ShowTutorialStep("PVP",ViewType.Dailouge);
                LevelManager.Instance.cameraController.transform.position = new Vector3(-30f, 100f, -200f);
                if (nextButton.activeInHierarchy)
                {
                    nextButton.GetComponent<Button>().interactable = false;
                }
                if (pvpHomeButton.activeInHierarchy)
                {
                    pvpHomeButton.GetComponent<Button>().interactable = false;
                }
				pvpHandArrow.SetActive(true);
            }
        }
        else if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_TUTORIAL)
        {
            missionBreifPanel.gameObject.SetActive (false);
            damagePanelTimerView.gameObject.SetActive(false);
            exitButton.gameObject.SetActive(false);
            endBattleButton.gameObject.SetActive(false);
            objectivesPanel.gameObject.SetActive (false);
            objectiveBasebuilder.gameObject.SetActive (true);
            ObjectivePopUp.gameObject.SetActive (true);
            showRetreatButton ();
            ObjectiveText.text = "COMPLETE TUTORIAL";
            objectivesTotalCount.text = string.Empty;
        }
        else 
		{
			LevelModel currentLevel = GameManager.Instance.skDataHolder.GetLevel(GameManager.Instance.gameSessionHandler.currentLevel);

			if (currentLevel == null) {
				ObjectivePopUp.gameObject.SetActive (false);
				objectivesPanel.gameObject.SetActive (false);
				missionBreifPanel.gameObject.SetActive (false);
			} else {
				levelBrief.text = currentLevel.objectDescription.ToUpper ();


				Objective[] AllObjectives = currentLevel.AllObjectives;
                
				// Shows up to three objectives; lines for missing objectives are left empty.
				if (AllObjectives.Length > 0) {
					obj1.text = "1. " + AllObjectives [0].description.ToUpper ();
					obj2.text = AllObjectives.Length > 1 ? "2. " + AllObjectives [1].description.ToUpper () : string.Empty;
					obj3.text = AllObjectives.Length > 2 ? "3. " + AllObjectives [2].description.ToUpper () : string.Empty;
				} else {
					objectivesPanel.gameObject.SetActive (false);
					missionBreifPanel.gameObject.SetActive (false);
					ObjectivePopUp.gameObject.SetActive (false);
				}
			}
		}
        // Profile view returns early, skipping lockable counts, AR setup and the button locks
        // below.
        if ((GameManager.Instance.levelStates != null) && GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.VIEW_PROFILE)
        {
            LeaderBoardPanel.gameObject.SetActive(true);
            engageButton.gameObject.SetActive(false);
            leaderBoardName.text = GameManager.Instance.currentLeaderBoardGuestName;
            leaderBoardHonorPoints.text = GameManager.Instance.gameSessionHandler.pvpGameSession.honorPoints.ToString();
            objectivesPanel.gameObject.SetActive(false);
            ObjectivePopUp.gameObject.SetActive(false);
            missionBreifPanel.gameObject.SetActive(false);

            engageButton.gameObject.SetActive(false);
            pvpPanel.gameObject.SetActive(false);
            exitButton.gameObject.SetActive(false);
            return;
        }
        else if ((GameManager.Instance.levelStates != null) && GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP)
        {
            objectivesPanel.gameObject.SetActive(false);
            ObjectivePopUp.gameObject.SetActive(false);
            missionBreifPanel.gameObject.SetActive(false);

            engageButton.gameObject.SetActive(false);
            pvpPanel.gameObject.SetActive(true);
            exitButton.gameObject.SetActive(false);
            endBattleButton.gameObject.SetActive(true);
            if (GameManager.Instance.gameSessionHandler.gameSession.BBCompletedStage == GameSession.BaseBuilderStages.StageI)
            {
                nextButton.SetActive(false);
            }
            PlayerIntelValue.text = GameManager.Instance.gameSessionHandler.intel.ToString();

            GameSession pvpGameSession = GameManager.Instance.gameSessionHandler.pvpGameSession;
            UserInfo userInfo = GameManager.Instance.gameSessionHandler.pvpGameSession.userInfo;

            // Opponent name and intel come from one of these sources, tried in order: bot
            // gameplay, a player who has not finished base-builder stage II (shown as "GUEST" with
            // 100 intel), a revenge battle, pvp bot play, the server user list, and finally a
            // random "GUESTnnn". A non-empty currentGuestName overrides the name in most branches.
            if (GameManager.Instance.pvpController.isBotGameplay)
            {
                int index = GameManager.Instance.pvpController.botIndex;
                pvpuserName.text = GameManager.Instance.pvpController.botList.users[index].name.ToUpper();
                if (GameManager.Instance.pvpController.currentGuestName.Length > 0)
                {
                    pvpuserName.text = GameManager.Instance.pvpController.currentGuestName.ToUpper();
                }
                pvpuserIntel.text = GameManager.Instance.pvpController.botList.users[index].intel.ToString();
                engageCost.text = GameManager.Instance.pvpController.pvpSearchCost().ToString();
            }
            else
            {
                if (GameManager.Instance.gameSessionHandler.gameSession.BBCompletedStage != GameSession.BaseBuilderStages.StageII)
                {
                    pvpuserName.text = "GUEST";
                    if (GameManager.Instance.pvpController.currentGuestName.Length > 0)
                    {
                        pvpuserName.text = GameManager.Instance.pvpController.currentGuestName.ToUpper();
                    }
                    pvpuserIntel.text = "100";
                    engageCost.text = GameManager.Instance.pvpController.pvpSearchCost().ToString();
                }
                else if (GameManager.Instance.pvpController.isRevengeBattle)
                {
                    nextButton.SetActive(false);
                    pvpuserName.text = GameManager.Instance.pvpController.currentGuestName.ToUpper();
                }
                else if (GameManager.Instance.pvpController.isPvpBotGamePlay)
                {
                    // Random.Range with ints excludes the maximum, so the suffix runs from 100 to
                    // 399.
                    int guestSuffix = Random.Range(100, 400);
                    engageCost.text = GameManager.Instance.pvpController.pvpSearchCost().ToString();
                    pvpuserName.text = "GUEST" + guestSuffix;
                    if (GameManager.Instance.pvpController.currentGuestName.Length > 0)
                    {
                        pvpuserName.text = GameManager.Instance.pvpController.currentGuestName.ToUpper();
                    }
                }
                else if (GameManager.Instance.skPvPHandler.pvpUserList.Count > 0)
                {

                    var userInformation = GameManager.Instance.skPvPHandler.pvpUserList[0];
                    string username = userInformation["name"] as string;
                    pvpuserName.text = username.ToUpper();
                    pvpuserIntel.text = pvpGameSession.intel.ToString();
                    engageCost.text = GameManager.Instance.pvpController.pvpSearchCost().ToString();
                    if (GameManager.Instance.gameSessionHandler.pvpGameSession.GuestProfileName != null && GameManager.Instance.gameSessionHandler.pvpGameSession.GuestProfileName.Length >= 1)
                    {
                        pvpuserName.text = GameManager.Instance.gameSessionHandler.pvpGameSession.GuestProfileName;
                    }
                }
                else
                {
                    int guestSuffix = Random.Range(100, 400);
                    engageCost.text = GameManager.Instance.pvpController.pvpSearchCost().ToString();
                    nextButton.SetActive(false);
                    pvpuserName.text = "GUEST" + guestSuffix;
                    if (GameManager.Instance.pvpController.currentGuestName.Length > 0)
                    {
                        pvpuserName.text = GameManager.Instance.pvpController.currentGuestName.ToUpper();
                    }
                }
            }
            Debug.Log("Username:" + pvpuserName.text);
            pvpIntelAvailableText.text = "0/" + pvpuserIntel.text;
            damagePanelTimerView.gameObject.SetActive(true);
            damagePanelStarsView.gameObject.SetActive(true);
            startBattleTimer();

            if (!GameManager.Instance.gameSessionHandler.PVPTutorialFinished)
            {
                if (nextButton.activeInHierarchy)
                {
                    nextButton.GetComponent<Button>().interactable = false;
                }
                if (pvpHomeButton.activeInHierarchy)
                {
                    pvpHomeButton.GetComponent<Button>().interactable = false;
                }
            }
        }
        // stage 3 base
        objectiveBasebuilder.gameObject.SetActive(false);

        if ((GameManager.Instance.levelStates != null) && GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST)
        {
            damagePanelTimerView.gameObject.SetActive(true);
            exitButton.gameObject.SetActive(false);

            endBattleButton.gameObject.SetActive(false);
            objectivesPanel.gameObject.SetActive(false);
            ObjectivePopUp.gameObject.SetActive(false);
            objectiveBasebuilder.gameObject.SetActive(true);
            showRetreatButton();
            startBattleTimer();
        }
        // check if its replay and prepare the hud based on the replay
        if ((GameManager.Instance.levelStates != null) && GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.LEVEL_REPLAY)
        {
            endBattleButton.GetComponentInChildren<Text>().text = LocalizationManager.Instance.GetText("endReplay").ToUpper();
            pvpIntelAvailableText.text = "0/" + pvpuserIntel.text;
            damagePanelTimerView.gameObject.SetActive(true);
            damagePanelStarsView.gameObject.SetActive(true);
            BulletCountBg.SetActive(false);
            exitButton.gameObject.SetActive(false);
            arButton.gameObject.SetActive(false);
            BulletCountBg.gameObject.SetActive(false);
            allInOneButton.gameObject.SetActive(false);
            objectivesPanel.gameObject.SetActive(false);
            missionBreifPanel.gameObject.SetActive(false);
            ObjectivePopUp.gameObject.SetActive(false);
            replayendsText.gameObject.SetActive(true);
            engageButton.SetActive(false);

            battletimerText.gameObject.SetActive(false);

            if (GameManager.Instance.replayManager.playReplay)
            {
                LevelManager.Instance.AddWeaponsInReplay(GameManager.Instance.replayManager.weaponsList);
            }


            // get the list of selected weapons and update the  bottom bar
            List<ArmoryModel> armorySelectedList = GameManager.Instance.gameSessionHandler.selectedArmories;


            // Builds one icon per selected weapon for the replay bar. The index in weaponItems
            // matches weaponItemCodes, which UpdateSelectedWeaponInReplay relies on.
            weaponItems = new List<GameObject>();
            weaponItemCodes = new List<string>();
            for (int i = 0; i < armorySelectedList.Count; i++)
            {
                GameObject wItem = Instantiate(weaponItem, weaponItem.transform.parent, false);
                wItem.gameObject.SetActive(true);
                wItem.name = armorySelectedList[i].objectCode;
                string wepCode = armorySelectedList[i].objectCode;
                // insert the sprites
				GameObject image = wItem.transform.Find("weaponImage").gameObject;
				image.GetComponent<Image>().sprite = weaponSelectionScript.GetWeaponSpriteForObjectCode(1, wepCode);
                image.GetComponent<Image>().color = new Color(219.0f / 255.0f, 235.0f / 255.0f, 131.0f / 255.0f);
                weaponItems.Add(wItem);
                weaponItemCodes.Add(wepCode);

                // Resets each weapon's ammo to its level limit so the replay starts with full
                // ammo.
                updateWeaponAmoCountForReplay(wepCode);
            }

            weaponSelectionScript.gameObject.SetActive(false);
        }
        // enable current ar glasses level
        ArmoryModel arElement = GameManager.Instance.gameSessionHandler.gameSession.armoryData.GetArmory("o94");
        // Falls back to the static armory data when the session lacks the AR glasses entry.
        if(arElement == null) {
            arElement = GameManager.Instance.skDataHolder.GetArmory("o94");
        }
        if(arElement != null) {
            arUpgradeLevelText.text = string.Empty + arElement.objectLevel;
        }

        List<EnemyPatrol> enemies = LevelManager.Instance.enemyController.enemiesList;
        // These level counts keep growing, because InitMainDriver adds to them without clearing,
        // so it must run only once per level.
        foreach (EnemyPatrol enemyData in enemies) {
            if (enemyData.propertiesComponent.hasKeyCard) {
                levelKeysCount++;
            }
            if (enemyData.propertiesComponent.hasRetinaKey) {
                levelRetinaKeysCount++;
            }
            if (enemyData.propertiesComponent.hasFlashDrive) {
                levelFlashKeysCount++;
            }
        }

        CollectibleSafe[] lockables = LevelManager.Instance.safes;
        // Always safes should fetch
        if(lockables == null) {
            lockables = FindObjectsOfType<CollectibleSafe>();
        }
        for (int i = 0; i < lockables.Length; i++) {
            CollectibleSafe safeItem = lockables[i];
            if (safeItem.GetDocuments) {
                levelDocsCount++;
            }
        }

        refreshLockables (false);
        if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_TUTORIAL) {
            //Mission tutorial
            OnEngageButtonClicked();
        }

        // The AR button is hidden in replays, on L1 and L2, and on L3 until the AR tutorial is
        // done.
        if(GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.LEVEL_REPLAY) {
            arButton.GetComponent<Button>().interactable = false;
            arButton.SetActive(false);
        } 
        if(GameManager.Instance.gameSessionHandler.currentLevel == "L1") {
            arButton.GetComponent<Button>().interactable = false;
            arButton.SetActive(false);
        }
        if(GameManager.Instance.gameSessionHandler.currentLevel == "L2") {
            arButton.GetComponent<Button>().interactable = false;
            arButton.SetActive(false);
        }
        if (GameManager.Instance.gameSessionHandler.currentLevel == "L3" && !LevelManager.Instance.tutorialController.IsTutorialStepCompleted("ArTutorial")) {
            arButton.GetComponent<Button>().interactable = false;
            arButton.SetActive(false);
        }
        if (!LevelManager.Instance.tutorialController.IsTutorialStepCompleted("AllAction")) {
            allInOneButton.gameObject.SetActive(false);
        }

    }

    public void EnableAllActionButton() {
        allInOneButton.gameObject.SetActive(true);
        EnableAllActionImage(true);
        allInOneButton.GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    }

    public void EnableAllActionImage(bool status) {
        if (status) {
            allInOneButton.GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        }
        else {
            allInOneButton.GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        }
    }

    void updateWeaponAmoCountForReplay(string weaponCode)
    {
        ArmoryModel armory = GameManager.Instance.skDataHolder.GetArmory(weaponCode);
        ArmoryLevelData armoryLevelData = GameManager.Instance.skDataHolder.GetArmoryLevelData(weaponCode);
        armory.usedAmmoCount = 0;
       armory.ammoCount = armoryLevelData.ammoUseLimit;
    }

    /// <summary>
    /// Only deducts when intel would stay above zero. Cost equal to the balance is refused, so the
    /// balance never reaches 0 this way.
    /// </summary>
    bool deductPlayerIntel(long intelTodeduct)
    {
        long currentIntel =GameManager.Instance.gameSessionHandler.intel;
        if((currentIntel-intelTodeduct) > 0)
        {
            GameManager.Instance.gameSessionHandler.UpdateScore(0, -intelTodeduct, 0, 0, false);
            long intel = currentIntel - intelTodeduct;
            StartCoroutine(UpdateTextWithAnimation(PlayerIntelValue, intel));
            return true;
        }
        else
        {
            return false;
        }

    }

    void OnDestroy()
    {
        // Unsubscribes only when the level manager and player still exist. It assumes
        // cameraController and tutorialController are also present then.
        if (LevelManager.Instance != null && LevelManager.Instance.playerController != null)
        {
            LevelManager.Instance.playerController.OnEnterCombatMode -= EnterCombatMode;
            LevelManager.Instance.playerController.OnExitCombatMode -= ExitCombatMode;
            LevelManager.Instance.cameraController.OnEnterARMode -= EnterARMode;
            LevelManager.Instance.cameraController.OnExitARMode -= ExitARMode;
            TutorialController controller = LevelManager.Instance.tutorialController;
            if (controller.events != null)
            {
                controller.events.OnPanelVisible -= ActivateUI;
                controller.events.OnPanelDismiss -= DeactivateUI;
            }
        }
    }

    /// <summary>
    /// Hides the HUD when a tutorial panel opens, except for AR tutorial steps and the weapon
    /// tutorial, which need HUD controls.
    /// </summary>
    void ActivateUI()
    {
        if (LevelManager.Instance.tutorialController.isTutorialShowing)
        {
            if (LevelManager.Instance.tutorialController.CheckCurrentTutorialStep("ArTutorial") || LevelManager.Instance.tutorialController.CheckCurrentTutorialStep("ArHack") || LevelManager.Instance.tutorialController.CheckCurrentTutorialStep("ArGlassUse"))
            {
                return;
            }

        }
        if (weaponTutorial )
        {
            return;
        }
        HudPanel.SetActive(false);
    }

    void DeactivateUI()
    {
        // Before engaging, and during the weapon tutorial, the HUD stays as it is when a panel
        // closes.
        if (engageButton.activeInHierarchy)
        {
            return;
        }
        if (weaponTutorial)
        {
            return;
        }
        HudPanel.SetActive(true);
        if (GameManager.Instance.gameSessionHandler.CampaignTutorialLevel > GameConstants.CT_COMPLETED_STAGEI && LevelManager.Instance.cameraController.GetState() != CameraController.CameraState.ARMode)
        {
            exitButton.GetComponent<Button>().interactable = true;
        }
    }

    void EnterCombatMode()
    {
        arImage.sprite = arDisabledSprite;
        arButton.GetComponent<Button>().interactable = false;
    }

    void ExitCombatMode()
    {
        arButton.GetComponent<Button>().interactable = true;
        arImage.sprite = arEnabledSprite;
    }

    void EnterARMode()
    {
        isInArMode = true;
	}

    void ExitARMode()
    {
        isInArMode = false;
    }

	public void ResgisterEvents()
	{
        TutorialController controller = LevelManager.Instance.tutorialController;
        if (controller.events != null)
        {
            controller.events.OnPanelVisible += ActivateUI;
            controller.events.OnPanelDismiss += DeactivateUI;
        }
    }

	void Awake () {
	}

	public void LaunchGame()
	{
        weaponOptions.SetActive(true);
        exitButton.SetActive(true);
        Destroy(tutorialMock);
	}

	public void SwitchWeaponToGun()
	{
		weaponOptions.GetComponent<WeaponSelection>().SwitchToGun();
	}

	public void ShowWeaponUIForTutorial()
	{
        HudPanel.SetActive(true);
        weaponTutorial = true;
		weaponOptions.SetActive(true);
		exitButton.GetComponent<Button>().interactable = false;
		weaponOptions.GetComponent<WeaponSelection>().ShowWeaponUIForTutorial();
	}
		
    public void DisableHud()
    {
        HudPanel.SetActive(true);
        exitButton.GetComponent<Button>().interactable = false;
        weaponTutorial = true;
    }
    public void UpdateSelectedWeaponInReplay(string weaponCode) 
    {
        // An empty code, or missing background sprites, leaves the selection unchanged.
        if(weaponCode == null || weaponCode.Length < 1 || weaponUnselectedbg == null || weaponSelectedBg == null) {
            return;
        }
        Debug.Log("UpdteSelectedWeaponInReplay " + weaponCode);
        // disable all
        for (int i = 0; i < weaponItems.Count; i++) {
            weaponItems[i].GetComponent<Image>().sprite = weaponUnselectedbg;
        }
        // select the required one
        int selectedIndex = weaponItemCodes.IndexOf(weaponCode);
        // An unknown weapon code leaves every item unselected.
        if(selectedIndex >= 0) {
            weaponItems[selectedIndex].GetComponent<Image>().sprite = weaponSelectedBg;
        }
    }

    public void EnbaleHudAfterTutorial()
    {
        HudPanel.SetActive(true);
        exitButton.GetComponent<Button>().interactable = true;
        weaponTutorial = false;
    }

    public void EnableArButtonInTutorial()
    {
        HudPanel.SetActive(true);
        exitButton.GetComponent<Button>().interactable = false;
        arImage.sprite = arEnabledSprite;
        arButton.SetActive(true);
        arButton.GetComponent<Button>().interactable = true;
    }

	public void EnableArButton(bool status)
	{
		if (status) {
			arButton.GetComponent<Button>().interactable = true;
        } else {
			arButton.GetComponent<Button>().interactable = false;
        }
	}

	public void OnPauseButtonClicked()
	{

        // NO PAUSE for AR mode
		if (LevelManager.Instance.cameraController.GetState () == CameraController.CameraState.ARMode)
			return;
        LevelModel currentLevel = null;
        if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST || GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP)
        {
            currentLevel = GameManager.Instance.skDataHolder.GetLevel("BaseBuilder");
        }
        else
        {
             currentLevel = GameManager.Instance.skDataHolder.GetLevel(GameManager.Instance.gameSessionHandler.currentLevel);
        }
        if (currentLevel != null)
        {
            var selectParameters = new Dictionary<string, object>();
            selectParameters.Add("ChapterCode", currentLevel.objectName);
            selectParameters.Add("episodeNode", currentLevel.episodeName);
            selectParameters.Add("Region", currentLevel.region);            

            selectParameters.Add("currentPlayerLevel", GameManager.Instance.gameSessionHandler.level.ToString());
			selectParameters.Add("securitylevelnumber", GameManager.Instance.gameSessionHandler.FetchLevel().ToString());
            AnalyticsManager.FireAnalyticsEvent("GamePlay_Pause", selectParameters);
        }

        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap");

        GameObject pauseMenu = (GameObject)Instantiate (Resources.Load ("Prefabs/Ingame_Prefabs/PauseMenu"));
		pauseMenu.transform.SetParent((canvas).transform, false);
		pauseScreen = pauseMenu.GetComponent<MenuScene> ();

		// Records whether this pause started the pause, so resuming does not undo a pause that
		// something else started.
		if (LevelManager.Instance.timeManager.IsPaused) {
			isGamePausedManually = false;
		} else {
			isGamePausedManually = true;
			LevelManager.Instance.timeManager.Pause ();
		}
        // check if player quits from engage button page, move the game back to ScoutingPage
	    if(!isEngageButtonClicked) {
	        pauseScreen.OnClickedQuitButton();
	    }
	}

    public void OnReplayPauseButtonClicked()
    {
        // pause the replay manager, if its playing 
        if(!GameManager.Instance.replayManager.isPuased) {
            img_ReplayPause.sprite = spr_Play;
            GameManager.Instance.replayManager.PauseReplay();
        } else {
            img_ReplayPause.sprite = spr_Pause;
            GameManager.Instance.replayManager.ResumeReplay();
        }
    }
    public void OnReplayFastButtonClicked()
    {
        float timespeed = GameManager.Instance.replayManager.chnageReplaySpeed();
        txt_ReplaySpeed.text = timespeed.ToString() + "X";
    }

    public void OnEngageButtonClicked(){
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap");

        // disable the dimmer
		if (LevelManager.Instance.cameraController.roomFollow != null) {
			LevelManager.Instance.cameraController.setRoomExtents (LevelManager.Instance.cameraController.roomFollow);
		}
        
		player=LevelManager.Instance.playerController;
		engageButton.SetActive(false);
		missionBreifPanel.gameObject.SetActive (false);
        objectivesPanel.gameObject.SetActive(false);
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[3], "sfx_camera_zoom");
        LevelManager.Instance.cameraController.SnapZoom();

        // get extents base 
        string baseMapName = GameManager.Instance.CurrentBaseName;
        // An empty base name falls back to the level name of a MissionBaseLoader in the scene. If
        // none exists, missionBaseLoader is null and this throws.
        if (baseMapName.Length == 0) {
            MissionBaseLoader missionBaseLoader = FindObjectOfType<MissionBaseLoader>();
            baseMapName = missionBaseLoader.levelname;
        }
        LevelManager.Instance.objectiveController.Init(baseMapName);
        // The HUD appears one second later, giving the camera zoom time to finish.
        Invoke("EnableHUD", 1f);
        isEngageButtonClicked = true;
    }

	public void OnARClicked(bool clicked)
    {
		// Check if player is dead
		PlayerControl player = LevelManager.Instance.playerController;

		// tutorial shown and enter ar mode arrow showing  hide the arrow
		if(LevelManager.Instance.tutorialController.isTutorialShowing 
            && LevelManager.Instance.tutorialController.arrow.activeInHierarchy)
		{
            if(GameManager.Instance.gameSessionHandler.currentLevel == "L3") {
                AnalyticsManager.FireAnalyticsEvent("tutorial_v2Step_31");
            }
			LevelManager.Instance.tutorialController.DisableArrow();
		}

        // On campaign level L3, AR stays locked until the AR tutorial step is done.
        if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL 
            && GameManager.Instance.gameSessionHandler.currentLevel == "L3" 
            && !LevelManager.Instance.tutorialController.IsTutorialStepCompleted("ArTutorial")) {
            return;
        }
        if (player.CanPlayerEnterArMode())
        {
            PlayerData.MovementType movType = PlayerData.MovementType.None;
            SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[3], "sfx_ar glasses");
            if (LevelManager.Instance.cameraController.GetState() == CameraController.CameraState.ARMode)
            {
                if (isInArMode)
                {
                    // We are in ar tutorial  no deactivation
                    if (LevelManager.Instance.tutorialController.isTutorialShowing && LevelManager.Instance.tutorialController.CheckCurrentTutorialStep("ArHack")) {
                        return;
                    }
                    LevelManager.Instance.cameraController.DisableARMode();
                    if(clicked) {
                        weaponSelectionScript.UpdateSelectedWeaponSlot(Vector2.one);
                    }
                    exitButton.GetComponent<Button>().interactable = true;
                    arImage.sprite = arDisabledSprite;
                    if (LevelManager.Instance.tutorialController.IsTutorialStepCompleted("ArHack") && !LevelManager.Instance.tutorialController.IsTutorialStepCompleted("ShootCamera")) {
                        AnalyticsManager.FireAnalyticsEvent("tutorial_v2Step_33");
                        LevelManager.Instance.tutorialController.arrow.SetActive(false);
                        StartCoroutine(LevelManager.Instance.tutorialController.ShowTutorialWithDelay("ShootCamera"));
                    }
                    movType = PlayerData.MovementType.ArOut;

                    LevelManager.Instance.DisableComputerHackEffect();
                }
            }
			else
			{
				// Marks the transition so Update keeps the button disabled until the camera
				// reports AR mode.
				inTransitionToArMode = true;
				arButton.GetComponent<Button> ().interactable = false;
                LevelManager.Instance.cameraController.EnableARMode();
				arImage.sprite = arEnabledSprite;
				exitButton.GetComponent<Button> ().interactable = false;
                LevelManager.Instance.UpdateAnalyticsData("numberOfARViews", 1);
                movType = PlayerData.MovementType.ArIn;
            }
            // Outside replays, each AR toggle is recorded as a movement slot at the current
            // position, so a replay can reproduce it.
            if (!GameManager.Instance.replayManager.playReplay)
            {
				//Record the player position first without any changed
				PlayerData singleSlot = new PlayerData();
				singleSlot.movementDirection = Vector2.zero;
				singleSlot.playerPosition = LevelManager.Instance.playerController.transform.position;
				singleSlot.actionType = PlayerData.ActionType.Movement;
				singleSlot.movementType = movType;
				singleSlot.touchState = TouchState.None;

				GameManager.Instance.replayManager.saveSlots(singleSlot);

            }
        }
    }

    public bool CanHackInArMode() {
        // With the default limit of 2, hacks 0 and 1 are allowed and a third is refused.
        if(ArModeHackCount < ArModeHackLimit) {
            return true;
        }
        return false; 
    }
    public void DisableArMode() {
         if(LevelManager.Instance.cameraController.GetState () == CameraController.CameraState.ARMode) {
             OnARClicked(false);
         }
    }

    void enableArButton()
    {
    }

    void EnableHUD()
    {
        if(GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.VIEW_PROFILE || GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP || GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.LEVEL_REPLAY)
        {
            GameObject doorObj = GameObject.Find("MissionBase/Entry Room");
            if(doorObj != null)
            {
                doorObj.GetComponent<GridItem>().blastItem.gameObject.SetActive(true);
            }

            // In profile, PvP and replay modes the player is first moved to z = 22. EnablePlayer
            // then tweens back to the saved z at standing height 110 after 0.3 s.
            Vector3 pos = player.gameObject.transform.localPosition;
            playerZvalue = pos.z;
            pos.z = 22;
            player.gameObject.transform.localPosition = pos;
            Invoke("EnablePlayer", 0.3f);
        }
        HudPanel.SetActive (true);
        string baseMapName = GameManager.Instance.CurrentBaseName;
        // Skips all tutorial steps once base-builder stage II and campaign tutorial stage IV are
        // complete; otherwise it opens the mission-start step.
        if (GameManager.Instance.gameSessionHandler.gameSession.BBCompletedStage == GameSession.BaseBuilderStages.StageII && GameManager.Instance.gameSessionHandler.CampaignTutorialLevel > GameConstants.CT_COMPLETED_STAGEIV) {
            LevelManager.Instance.tutorialController.completeAllSteps(true);
            
        } else {
			LevelManager.Instance.tutorialController.ShowTutorialStep ("StartMission",ViewType.Dailouge);
        }
        // Clamps the campaign tutorial level to stage IV once the campaign has reached it, and
        // saves the session.
        if (GameManager.Instance.gameSessionHandler.CurrentCampaignLevel >= GameConstants.CT_COMPLETED_STAGEIV) {
            GameManager.Instance.gameSessionHandler.CampaignTutorialLevel = GameConstants.CT_COMPLETED_STAGEIV;
            GameManager.Instance.gameSessionHandler.SaveAndUploadSession(false, false);
        }

        if (LevelManager.Instance.tutorialController.IsTutorialStepCompleted("RoofTop") && !GameManager.Instance.replayManager.playReplay ) {
            StartCoroutine(LevelManager.Instance.tutorialController.ShowTouchInfoControlScreen(0.5f, null));
        }

        UpdateHUD();
    }

    void EnablePlayer()
    {
        player.gameObject.SetActive(true);
        Vector3 pos = player.gameObject.transform.localPosition;

        pos.z = playerZvalue;
        pos.y = 110; // set player to stand
        GoTween tween = Go.to(player.gameObject.transform, 0.3f, new GoTweenConfig().localPosition(pos));

        tween.setOnCompleteHandler((c) =>
        {
            tween.destroy();
        });

        LevelManager.Instance.enemyController.RecordEnemiesReplayDataForWalk();

        // Replays start their battle timer only here, after the entry animation, unlike PvP and
        // play tests, which start it in InitMainDriver.
        if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.LEVEL_REPLAY)
        {
            startBattleTimer();
        }

    }
    void UpdateHUD()
    {
        if (GameManager.Instance.gameSessionHandler != null)
        {
            GameManager.Instance.gameSessionHandler.UpdateHud();
        }
    }

    public void ShowCountDownTimer()
    {
        countDownTimerText.SetActive(true);
		FindObjectOfType<TutorialController> ().ShowTutorialStep ("AlarmTriggered",ViewType.Dailouge);
    }

    public void ShowLevelShutDownTimer()
    {
        isSelfDestructionMode = true;
        countDownTimerText.SetActive(true);
        TimerText.SetActive(true);
        countDownTimerText.GetComponent<Text>().text = LocalizationManager.Instance.GetText("selfDestruct").ToUpper();
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[0], "sfx_selfdestruct");

        GameObject colliderGO = GameObject.Find("LevelFinishTrigger");
        if (colliderGO != null)
        {
            GameObject colliderPointGO = colliderGO.transform.Find("LevelFinish").gameObject;
            colliderPointGO.SetActive(true);
        }
    }

    public void DisableCountDownTimer()
    {
        countDownTimerText.SetActive(false);
        count = 0;
        nextTime = 1;
        canvasRedTexture.GetComponent<Animator>().enabled = false;
        canvasRedTexture.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        // player stays null from Start until InitMainDriver or an engage action assigns it. Until
        // then, no HUD logic runs.
        if (LevelManager.Instance == null || player == null) {
            return;
        }
        if(!GameManager.Instance.replayManager.playReplay) {
            // Keeps the AR button in step with whether the player may enter AR, dimming its icon
            // to 30% alpha when not. Skipped during replays and while already in AR, where
            // OnARClicked manages the button.
            if (LevelManager.Instance.cameraController.GetState() != CameraController.CameraState.ARMode && arButton.gameObject.activeInHierarchy)
            {

                Color col = arImage.color;

                if (player.CanPlayerEnterArMode() && !inTransitionToArMode)
                {
                    arButton.GetComponent<Button>().interactable = true;
                    
                    col.a = 1;
                }
                else
                {
                    arButton.GetComponent<Button>().interactable = false;

                    col.a = 0.3f;
                }
                arImage.color = col;
            }
        }
        
        if (!LevelManager.Instance.timeManager.IsPaused)
        {
	        // Both countdowns freeze while a tutorial panel is showing, and also while the time
	        // manager is paused.
	        if (countDownTimerText.activeInHierarchy && !LevelManager.Instance.tutorialController.isTutorialShowing ) {
	        	if (isSelfDestructionMode)
	        	{
	        		// if current time is greater than the count
		           	if(count >= selfDestructionModeTime+1) {
		            	ShowMissionFailedScreen();
		            	DisableCountDownTimer();
		            	isSelfDestructionMode = false;
					}
					// One tick per whole second. The display shows 100, 99 … 0 before the failure
					// branch above triggers on the following frame.
					if(Time.time >= nextTime && count <= selfDestructionModeTime)
		            {
		                nextTime = Mathf.FloorToInt(Time.time) + 1;
		                TimerText.GetComponent<Text>().text = (selfDestructionModeTime - count).ToString();
		                count++;
		            }
		            canvasRedTexture.SetActive(true);
		            canvasRedTexture.GetComponent<Animator>().enabled = true;

	        	}
	        	else
	        	{
		            // The alarm countdown shows 15 down to 0 and then stops ticking. Unlike
		            // self-destruct, it has no failure action here; the red overlay stays on until
		            // DisableCountDownTimer.
		            if(Time.time >= nextTime && count <= 15)
		            {
		                nextTime = Mathf.FloorToInt(Time.time) + 1;
		                TimerText.GetComponent<Text>().text = (15 - count).ToString();
		                count++;
		            }
		            canvasRedTexture.SetActive(true);
		            canvasRedTexture.GetComponent<Animator>().enabled = true;
	        	}
	        }

			// Detection neither heats nor cools while in AR mode; the bar keeps its value until
			// the camera leaves AR.
			if (LevelManager.Instance.cameraController.GetState () != CameraController.CameraState.ARMode) {
				if (incrementDetectionProgress) {
					
					if (!CameraDetectionProgressbar.gameObject.activeInHierarchy) {
						CameraDetectionProgressbar.gameObject.SetActive (true);
					}
					// With heatTime 10 the detection bar fills from 0 to 1 in about 10 seconds of
					// unpaused play. Cooling with coolDowntime 30 drains a full bar in about 30
					// seconds, three times slower.
					float incrementSpeed = Time.deltaTime / (heatTime );
					float progress = cameraProgressFill.fillAmount;
					progress = progress + incrementSpeed;
					cameraProgressFill.fillAmount = progress;
				}
				else {
					// Cool down 
					float incrementSpeed = Time.deltaTime / coolDowntime;
					float progress = cameraProgressFill.fillAmount; 

					progress = progress - incrementSpeed;
					cameraProgressFill.fillAmount = progress;
				}

				// A full detection bar kills the player once. The isDead check stops
				// PerformPlayerDeath and the alarm stop from repeating on every frame while the
				// bar stays at 1.
				if (cameraProgressFill.fillAmount >= 1) {
					// Player killed
					PlayerControl player = LevelManager.Instance.playerController;
					if (!player.isDead) {
						SoundManager.Instance.Stop ("sfx_alarm");
						player.PerformPlayerDeath ();
					}
				}

				// Image.fillAmount is clamped to 0..1 by Unity UI, so the bar reaches exactly 0
				// when cooled and is hidden until detection raises it again.
				if (cameraProgressFill.fillAmount <= 0) {
					CameraDetectionProgressbar.gameObject.SetActive (false);
				}
			}
        }

		// The battle clock only runs while its text is active (startBattleTimer turns it on) and
		// the replay is not paused. It ignores timeManager pauses.
		if (battletimerText.gameObject.activeInHierarchy && !GameManager.Instance.replayManager.isPuased) {
			// Ticks at most once per whole second of Time.time. The battleEndTime >= 0 guard stops
			// the countdown at -1, so the minute/second text never goes further negative.
			if (Time.time >= battleNextTime && battleEndTime >= 0) {
				// The next tick is snapped to the next whole second rather than nextTime + 1. A
				// frame hitch therefore skips ticks instead of firing several in a row to catch
				// up.
				battleNextTime = Mathf.FloorToInt (Time.time) + 1;
				battleEndTime--;

				// We need to show 2 min as 1.59 sec 
				int minutes = battleEndTime / 60;
				string minString = minutes.ToString ();
				int seconds = (battleEndTime - (minutes * 60));
				string secString = seconds.ToString ();
				// Pads single-digit seconds, so 65 shows as "1:05" and not "1:5".
				if (seconds < 10) {
					secString = "0" + seconds.ToString ();
				}
				battletimerText.text = minString + ":" + secString;

			} 

			// battleCount is set to 0 by startBattleTimer and never raised here, so this fires
			// once battleEndTime has counted down to 0 or below. endBattleAction guards itself
			// with battelFinished, so repeated frames only end the battle once.
			if (battleCount >= battleEndTime) {
				battletimerText.text = "-:-";
				endBattleTimer ();
				endBattleAction();
			}
		}
    }

	public void ChangeIncrementState(bool value)
	{
		incrementDetectionProgress = value;
	}

    public void ShowMissionFailedScreen()
    {
        SoundManager.Instance.Stop("sfx_alarm");

        // Resets scale to zero so the next grow-in starts from nothing.
        MissionFailedText.transform.localScale = new Vector3(0.0f, 0.0f, 1.0f);

        MissionFailedText.SetActive(false);
        var completedParameters = new Dictionary<string, object>();
        completedParameters["intel"] = collectedIntel.ToString();
        completedParameters["xp"] = collectedXp.ToString();
        // In PvP, failing is not a level failure; it ends the battle and scores it by stars.
        if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP) {
			battletimerText.text = "-:-";
			endBattleTimer();
            endBattleAction();
        } else {
            LevelManager.Instance.LevelFailed(completedParameters);
        }
    }

    public void DisbaleAllButtons()
    {
        weaponOptions.SetActive(false);
        exitButton.GetComponent<Button>().interactable=false;
        LevelManager.Instance.timeManager.Pause();
    }

	public void UpdateLivesProgress(int livesLeft, int totalLives)
	{
		if (livesFillerImg != null) {
			// totalLives of 0 gives a float division by zero, which yields infinity or NaN rather
			// than an exception.
			livesFillerImg.fillAmount = (float)livesLeft / totalLives;
		}
	}

	public void EnableRedAlertForCanvas()
	{
        canvasRedTexture.SetActive(true);
        canvasRedTexture.GetComponent<Animator>().enabled = true;
    }

    public void DisableRedAlertForCanvas()
    {
        canvasRedTexture.SetActive(false);
        canvasRedTexture.GetComponent<Animator>().enabled = false;
    }

    public void DisableRedAlertAndDetectedText()
    {
        canvasRedTexture.SetActive(false);
        canvasRedTexture.GetComponent<Animator>().enabled = false;
        DisablePlayerDetectedText();
    }


    /// <summary>
    /// The intel argument is ignored; adding zero only refreshes the PvP "collected/available"
    /// text.
    /// </summary>
    public void UpdateIntelScore(int intel)
    {
        AddScore(0, 0, 0);
    }

    public void AddScore(long intel, int xp, int badges)
    {
        collectedIntel += intel;
		collectedXp += xp;
		collectedBadges += badges;

		// The intel counter is shown only in PvP and replays, as collected over the loot
		// controller's total, for example "120/500".
		if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP || GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.LEVEL_REPLAY) {
			
				
			long intelAvailable = LevelManager.Instance.lootController.totalIntel;

			pvpIntelAvailableText.text = collectedIntel.ToString () + "/" + intelAvailable;
		}
    }

    IEnumerator UpdateTextWithAnimation(Text tex, long value)
    {
        // int.Parse throws if the text is not a plain integer. The text is expected to hold the
        // number set from the session intel.
        long currentVal = int.Parse(tex.text);
        // Counts up in steps of a tenth of the target, so it takes about ten frames. It does
        // nothing when the new value is lower, which is always the case after a deduction, so the
        // text keeps showing the old value.
        while (currentVal < value)
        {
            // A target below 10 gives a step of 0. The loop then never finishes, so such a target
            // should not be passed.
            currentVal += (value/ 10);
            if(currentVal > value) {
                currentVal = value;
            }
            tex.text = currentVal.ToString();

            yield return new WaitForSeconds(0.01f);
        }
    }

	public void UpdateCollectedIntel()
	{
		GameManager.Instance.gameSessionHandler.UpdateScore(0, collectedIntel);
	}

    public void UpdateSelectedWeaponInHUd(Sprite weapon = null, bool isArMode = false, bool status = true)
    {
        if (status)
        {
        }
    }

    void EnableSelectedWeaponAnimation()
    {
        SelectedWeapon.transform.parent.GetComponent<Animator>().enabled = true;
    }

    void DisableSelectedWeaponAnimation()
    {
        SelectedWeapon.transform.parent.GetComponent<Animator>().enabled = false;
    }

    public void ShowTextBox()
    {
        TextBox.SetActive(true);
        // Slides the text box up into view, keeps it there for 2 seconds, then DisableTextBox
        // slides it back below the bottom edge and hides it.
        GoTween tween = Go.to(TextBox.transform, 0.5f, new GoTweenConfig()
            .anchoredPosition(new Vector3(TextBox.transform.position.x, -GetComponent<CanvasScaler>().referenceResolution.y + TextBox.GetComponent<RectTransform>().rect.height, TextBox.transform.position.z), false));

        tween.setOnCompleteHandler((c) =>
        {
            Invoke("DisableTextBox", 2f);
            tween.destroy();
        });

    }

    void DisableTextBox()
    {
        GoTween tween = Go.to(TextBox.transform, 0.5f, new GoTweenConfig()
            .anchoredPosition(new Vector3(TextBox.transform.position.x, -TextBox.GetComponent<RectTransform>().rect.height, TextBox.transform.position.z), false));

        tween.setOnCompleteHandler((c) =>
        {
            TextBox.SetActive(false);
            tween.destroy();
        });
    }
		
    public void UpdateAmmoInHud(bool status = true, bool changeWeapon = true)
    {
        if (status)
        {
            player=LevelManager.Instance.playerController;
            GunBulletsCountText.text = string.Empty + player.availableAmmoCount;

			if (weaponSelectionScript.gameObject.activeInHierarchy) {
				// Shows the out-of-ammo image only for non-knife weapons when a weapon change is
				// allowed.
				if (player.availableAmmoCount == 0 && player.weaponType != WeaponType.Knife && changeWeapon != false) {
					weaponSelectionScript.SetOutOfAmmoImage ();
				} else {
					weaponSelectionScript.SetNormalAmmoImage ();
				}
			}
          
            if (player.weaponType != WeaponType.Knife)
            {
                // In replays the bullet counter is always hidden.
                if((GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.LEVEL_REPLAY))
                {
                    BulletCountBg.SetActive(false);
                }
                else
                {
                  BulletCountBg.SetActive(true);
                }
            }
            else
            {
                BulletCountBg.SetActive(false);
            }
        }
        else
        {
            BulletCountBg.SetActive(false);
        }
    }

    public void UpdateUmbrellaGunBulletsBlockedCount()
    {
        player = LevelManager.Instance.playerController;
    }

    public void UpdateObjective(Objective objective)
    {
		// Removes any pending hint before scheduling a new one. Frequent objective updates
		// therefore keep pushing the hint back 4 seconds, and hints never stack.
		LevelManager.Instance.timeManager.RemoveTimer(UpdateObjectiveHint);

		ObjectiveText.text = objective.name.ToUpper();
		int totalCount = objective.totalCount;
		// While a kill objective is open, the total follows the live enemy list, so it changes as
		// enemies are added to or removed from that list.
		if (objective.objectiveType == ObjectiveType.KillEnemy && !LevelManager.Instance.objectiveController.IsKillEnemyObjectiveCompleted()) {
			totalCount = LevelManager.Instance.enemyController.enemiesList.Count;
		}
		objectivesTotalCount.text = objective.completedCount.ToString() + "/" + totalCount.ToString();
		// Counts of 0 or 1 show no "x/y" text.
		if (totalCount <= 1) {
			objectivesTotalCount.text = string.Empty;
		}

		int curStars = LevelManager.Instance.objectiveController.levelStars;
		// Only upgrades star sprites; it never resets them to the empty look, so a lower star
		// count leaves earlier stars filled.
		if (curStars == 3) {
			objectiveStar1.sprite = Resources.Load<Sprite>("Sprites/HudIcons/star_icon");
			objectiveStar2.sprite = Resources.Load<Sprite>("Sprites/HudIcons/star_icon");
			objectiveStar3.sprite = Resources.Load<Sprite>("Sprites/HudIcons/star_icon");

		} else if (curStars == 2) {
			objectiveStar1.sprite = Resources.Load<Sprite>("Sprites/HudIcons/star_icon");
			objectiveStar2.sprite = Resources.Load<Sprite>("Sprites/HudIcons/star_icon");

		} else if (curStars == 1) {
			objectiveStar1.sprite = Resources.Load<Sprite>("Sprites/HudIcons/star_icon");

		}

		LevelManager.Instance.timeManager.AddTimer (4.0f, new OnCompletion (UpdateObjectiveHint));
    }

	void UpdateObjectiveHint()
	{
		if (LevelManager.Instance != null) {
			LevelManager.Instance.timeManager.RemoveTimer (UpdateObjectiveHint);

		}

		// Unity's overloaded == makes this false once the component has been destroyed, so a timer
		// firing after teardown does nothing.
		if (this != null) {
			LevelManager.Instance.objectiveController.ShowObjective ();
		}
	}
    public void ShowPlayerSpottedText()
    {
        MissionFailedText.SetActive(true);
        // Grows the spotted text from the zero scale that ShowMissionFailedScreen and
        // DisablePlayerDetectedText leave it at. The failure screen follows one second after the
        // tween.
        GoTween tween = Go.to(MissionFailedText.transform, 1.0f, new GoTweenConfig()
            .scale(new Vector3(1.0f, 1.0f, 1.0f), false));

        tween.setOnCompleteHandler((c) =>
        {
            Invoke("ShowMissionFailedScreen", 1.0f);
            tween.destroy();
        });
    }

    public void ShowPlayerDetectedText()
    {
        // Does not restart the animation if the text is already showing, and does not show it
        // under a tutorial panel.
        if (!playerDetectedText.activeInHierarchy && !LevelManager.Instance.tutorialController.isTutorialShowing)
        {
            EnableRedAlertForCanvas();
            playerDetectedText.SetActive(true);
            GoTween tween = Go.to(playerDetectedText.transform, 0.5f, new GoTweenConfig()
                .scale(new Vector3(1.0f, 1.0f, 1.0f), false));

            tween.setOnCompleteHandler((c) =>
            {
                tween.destroy();
            });
        }
    }

    public void DisablePlayerDetectedText()
    {
        playerDetectedText.transform.localScale = new Vector3(0.0f, 0.0f, 1.0f);

        playerDetectedText.SetActive(false);
    }

    public void UpdateArHackCount(int count)
    {
        ArHackCountText.text = string.Empty + count;
        if (count <= 0) {
            ArHackCountBg.SetActive(false);
        }
    }

    public void EnableOrDisableWeaponSelectionPanel(bool status)
    {
    }
    

    public void UpdateUnlockedWeapons()
    {
    }

    public void UpdateArModeHackCount()
    {
        ArModeHackCount++;
        // Shows remaining hacks, for example 2 - 1 = 1. It does not hide the background at 0;
        // UpdateArHackCount does that.
        ArHackCountText.text = string.Empty + (ArModeHackLimit - ArModeHackCount);
    }

    public void EnableWeaponSelectionButton()
    {
        if (GameManager.Instance.gameSessionHandler.selectedArmories != null && GameManager.Instance.gameSessionHandler.selectedArmories.Count > 0)
        {
            weaponOptions.SetActive(true);
        }
    }

	public void PvpEngageAction()
	{
		pvpHandArrow.SetActive(false);
		if (LevelManager.Instance.tutorialController.isTutorialShowing && LevelManager.Instance.tutorialController.CheckCurrentTutorialStep("PVP"))
		{

			LevelManager.Instance.tutorialController.DismissTutorialView();
			if (nextButton.activeInHierarchy)
            {
                nextButton.GetComponent<Button>().interactable = true;
            }
            if (pvpHomeButton.activeInHierarchy)
            {
                pvpHomeButton.GetComponent<Button>().interactable = true;
            }
        }
		if (LevelManager.Instance.cameraController.roomFollow != null) {
			LevelManager.Instance.cameraController.setRoomExtents (LevelManager.Instance.cameraController.roomFollow);
		}
		pvpPanel.gameObject.SetActive(false);
		player=LevelManager.Instance.playerController;
        GameManager.Instance.questManager.UpdateQuest(QuesTypes.RaidBase, 1, WeaponType.None, BluePrintModel.BluePrintType.None);
        engageButton.SetActive(false);
		missionBreifPanel.gameObject.SetActive (false);
        objectivesPanel.gameObject.SetActive(false);
		ObjectivePopUp.gameObject.SetActive (false);

        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[3], "sfx_camera_zoom");
        LevelManager.Instance.cameraController.SnapZoom();
        Invoke("EnableHUD", 1f);
		GameManager.Instance.pvpController.UpdateStartbattleStatus();
		GameManager.Instance.gameSessionHandler.UpdateEnergy (-GameManager.Instance.gameSessionHandler.totalEqipedEnergy ());
		// The tutorial analytics step fires only while both PvP tutorials are unfinished.
		if (!GameManager.Instance.gameSessionHandler.PVPTutorialFinished && !GameManager.Instance.gameSessionHandler.PVPRevangeTutorialFinished)
		{
			AnalyticsManager.FireAnalyticsEvent("tutorial_v2Step_37");
		}
    }

	public void PvpNextAction()
	{
        
		// The search cost is charged before the search. When intel is short, an alert shows and
		// nothing is charged.
		bool canSearchOpponent = deductPlayerIntel(GameManager.Instance.pvpController.pvpSearchCost());
		if(canSearchOpponent)
		{
			var selectParameters = new Dictionary<string, object>();
			selectParameters.Add("playerLevel", GameManager.Instance.gameSessionHandler.level.ToString());
			selectParameters.Add("securityRoomLevel", string.Empty + GameManager.Instance.gameSessionHandler.FetchLevel());
			selectParameters.Add("campaignLevel", string.Empty + GameManager.Instance.gameSessionHandler.CurrentCampaignLevel);
			selectParameters.Add("intelSpent", string.Empty + GameManager.Instance.pvpController.pvpSearchCost());
			if (GameManager.Instance.gameSessionHandler.selectedArmories != null) {
			for (int i = 0; i < GameManager.Instance.gameSessionHandler.selectedArmories.Count; i++) {
				ArmoryModel currentArmory = GameManager.Instance.skDataHolder.GetArmory(GameManager.Instance.gameSessionHandler.selectedArmories[i].objectCode);
				// Dictionary.Add throws if two selected armories share an object name.
				selectParameters.Add (currentArmory.objectName,currentArmory.objectLevel);
					}
			}
			AnalyticsManager.FireAnalyticsEvent("pvp_Search_Opponent", selectParameters);
			GameManager.Instance.pvpController.NextPvpSession(true);
		}
		else
		{
            GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("searchOpponent"), LocalizationManager.Instance.GetText("noEnoughIntel"), null, LocalizationManager.Instance.GetText("okay"), AlertType.NormalOkAlert);

        }
    }

	public void HomeAction()
	{
        GameManager.Instance.currentLeaderBoardGuestName = string.Empty;
		if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP) {
			GameManager.Instance.pvpController.PopUserFromList ();

			var selectParameters = new Dictionary<string, object>();
			selectParameters.Add ("playerLevel", GameManager.Instance.gameSessionHandler.level.ToString());
			selectParameters.Add("securityRoomLevel",string.Empty + GameManager.Instance.gameSessionHandler.FetchLevel());
			selectParameters.Add("campaignLevel",string.Empty + GameManager.Instance.gameSessionHandler.CurrentCampaignLevel);
			selectParameters.Add("honorPoints",string.Empty + GameManager.Instance.gameSessionHandler.honorPoints);
			AnalyticsManager.FireAnalyticsEvent ("PvP_Search_Quit", selectParameters);
			// remove the energy from pvp
			int equippedEnergy = GameManager.Instance.gameSessionHandler.totalEqipedEnergy ();
			GameManager.Instance.gameSessionHandler.UpdateEnergy (-equippedEnergy);
		}

        GameManager.Instance.LoadScene("BaseBuilder", "", LOADED_LEVEL_TYPE.BASEB_UILDER_EDITOR);
	}

	public void refreshLockables(bool withAnim)
	{
        // Negative counts are treated as 0 for display and for hiding panels.
        int keys = player.keysCount;
        int flashKeys = player.flashDrivesCount;
        int retinaKeys = player.retinakeysCount;
        int docs = player.docKeysCount;
		if (keys < 0) {
			keys = 0;
		}
		if (flashKeys < 0) {
			flashKeys = 0;
		}
		if (retinaKeys < 0) {
			retinaKeys = 0;
		}
		if (docs < 0) {
			docs = 0;
		}

		keyPanelText.text = keys.ToString ();
		flashPanelText.text = flashKeys.ToString ();
		retinaPanelText.text = retinaKeys.ToString ();
		docPanelText.text = docs.ToString ();	
		// Count visible components
		int visibleItemsCount = 4;
		// Count hide component
		int hideCount = 0;
        missionBottomHUD.keyPanel.SetActive(true);
        missionBottomHUD.flashPanel.SetActive(true);
        missionBottomHUD.retinaPanel.SetActive(true);
        missionBottomHUD.docsPanel.SetActive(true);
        if (keys == 0) {
            missionBottomHUD.keyPanel.SetActive(false);
			hideCount++;
			visibleItemsCount--;
        }
        if (flashKeys == 0) {
            missionBottomHUD.flashPanel.SetActive(false);
			hideCount++;
			visibleItemsCount--;
        }
        if (retinaKeys == 0) {
            missionBottomHUD.retinaPanel.SetActive(false);
			hideCount++;
			visibleItemsCount--;
        }
        if (docs == 0) {
            missionBottomHUD.docsPanel.SetActive(false);
			hideCount++;
			visibleItemsCount--;
        }


		missionBottomHUD.gameObject.SetActive (true);
		// With all items at zero the bar is hidden only on a silent refresh. When animated, it
		// still shows briefly before HideBottomPanel runs 3.5 seconds later.
		if (hideCount == 4 && !withAnim) {
			missionBottomHUD.gameObject.SetActive (false);
		}

		if (visibleItemsCount == 4) {
			RectTransform bgPanelRect = missionBottomHUD.bgPanel.GetComponent<RectTransform> ();
			missionBottomHUD.bgPanel.GetComponent<RectTransform> ().sizeDelta = new Vector2 (600, bgPanelRect.sizeDelta.y);
		} else if (visibleItemsCount == 3) {
			RectTransform bgPanelRect = missionBottomHUD.bgPanel.GetComponent<RectTransform> ();
			missionBottomHUD.bgPanel.GetComponent<RectTransform> ().sizeDelta = new Vector2 (500, bgPanelRect.sizeDelta.y);
		} else if (visibleItemsCount == 2) {
			RectTransform bgPanelRect = missionBottomHUD.bgPanel.GetComponent<RectTransform> ();
			missionBottomHUD.bgPanel.GetComponent<RectTransform> ().sizeDelta = new Vector2 (400, bgPanelRect.sizeDelta.y);
		} else if (visibleItemsCount <= 1) {
			RectTransform bgPanelRect = missionBottomHUD.bgPanel.GetComponent<RectTransform> ();
			missionBottomHUD.bgPanel.GetComponent<RectTransform> ().sizeDelta = new Vector2 (300, bgPanelRect.sizeDelta.y);
		}

        if(withAnim) {
            missionBottomHUD.BottomHudVisibility();
            Invoke("HideBottomPanel", 3.5f);
        }

        // The cur* fields remember the last shown counts, so only a value that changed gets the
        // pulse animation.
        if(curKeys != keys) {
            curKeys = keys;
            AnimateText(missionBottomHUD.keyPanel.transform);
        }
        if(curFlash != flashKeys) {
            curFlash = flashKeys;
            AnimateText(missionBottomHUD.flashPanel.transform);
        }
        if(curRetina != retinaKeys) {
            curRetina = retinaKeys;
            AnimateText(missionBottomHUD.retinaPanel.transform);
        }
        if(curDocs != docs) {
            curDocs = docs;
            AnimateText(missionBottomHUD.docsPanel.transform);
        }
	}

    void AnimateText(Transform panel) {
        // Pulses the panel to 0.8 scale after a 0.3 s delay and then back to full size. Each tween
        // destroys itself when it completes.
        GoTweenConfig scaleTo2 = new GoTweenConfig().scale(new Vector3(0.8f, 0.8f, 0.8f), false);
        scaleTo2.setDelay(0.3f);
        GoTween tween = Go.to(panel, 0.4f, scaleTo2);
        tween.setOnCompleteHandler((c) => {
            tween.destroy();
            GoTween scaleTween = Go.to(panel, 0.4f, new GoTweenConfig().scale(new Vector3(1.0f, 1.0f, 1.0f), false));
            scaleTween.setOnCompleteHandler((e) => { scaleTween.destroy(); });
        });
    }

    void HideBottomPanel() {
        if(missionBottomHUD.gameObject.activeInHierarchy) {
            missionBottomHUD.BottomHudVisibility();
        }
    }

    public void OpenCollectiblePanel()
    {
        if (missionBottomHUD.gameObject.activeInHierarchy) {
            missionBottomHUD.BottomHudVisibility();
        }
	}

    public void EnbaleForwardButtonInCombatMode() {
        forwardButton.SetActive(true);
    }

    public void OnClickedForwardButton()
    {
        
        // The jump trajectory is completed only while the player is paused and not already
        // jumping.
        if(LevelManager.Instance.playerController.isPaused && !LevelManager.Instance.playerController.IsJumping)
        {
            forwardButton.SetActive(false); 
            LevelManager.Instance.playerController.CompleteTrajectory(); 
        }
    }

    public void DisableForwardButton()
    {
        forwardButton.SetActive(false);
    }

    public void SetDamage(int damage)
    {
		damagePercent = damage;
		damageValue.text = damage.ToString()+"%";    
    }

    public void updateStars(int starCount) {
        // Do not repead  the process
		if (starCount > gameStars) {
			LevelManager.Instance.objectiveController.levelStars = starCount;
			gameStars = starCount;
		}
        Debug.Log("**starsCount:"+ gameStars);
    }

	public void ShowPvpPopUp(string description)
	{
		string path = "Prefabs/DevPrefabs/PvpStarPopUp";

		Transform parent = null;
		if (LevelManager.Instance != null && LevelManager.Instance.mainDriver != null) {
			parent = LevelManager.Instance.mainDriver.transform;
		} else {
			parent = MainCanvas.MainCanvasInstance.transform;
		}

		GameObject pvpPopUpCollectedIcon = (GameObject)Instantiate (Resources.Load (path), parent);
		pvpPopUpCollectedIcon.GetComponent<PVPStarPopUp> ().SetUI (description);
		StartCoroutine (PlayStarAnimation (pvpPopUpCollectedIcon.GetComponent<PVPStarPopUp> ().StarImage.gameObject));
         
	}


	IEnumerator PlayStarAnimation(GameObject star)
	{
		// Waits one second so the popup is visible before the star flies to the HUD.
		yield return new WaitForSeconds (1.0f);
		GameObject animObject = Instantiate (star);
		animObject.transform.SetParent (star1.transform.parent);
		animObject.GetComponent<Image> ().sprite = Resources.Load<Sprite> ("Sprites/HudIcons/star_icon");
		animObject.transform.position = star.transform.position;
		animObject.transform.localScale = Vector3.one;
		GoTween tween = Go.to (animObject.transform, 0.5f, new GoTweenConfig ().anchoredPosition (star1.transform.position, false));

		Vector2 pos = Vector2.zero;
		// Targets the slot for the current star count. Any other value leaves the target at
		// Vector2.zero.
		if (LevelManager.Instance.objectiveController.levelStars == 1) {
			pos = star1.GetComponent<RectTransform> ().anchoredPosition;
		} else if (LevelManager.Instance.objectiveController.levelStars == 2) {
			pos = star2.GetComponent<RectTransform> ().anchoredPosition;
		} else if (LevelManager.Instance.objectiveController.levelStars == 3) {
			pos = star3.GetComponent<RectTransform> ().anchoredPosition;
		} 

		GoTween tween1 = Go.to (animObject.transform, 0.5f, new GoTweenConfig ().anchoredPosition (pos, false));
		tween1.setOnCompleteHandler ((c) => {
			Destroy (animObject);
			// Reveals as many star slots as gameStars holds when the fly-in finishes. Reaching
			// three stars, or 100% damage, ends the battle three seconds later, except in replays,
			// which end by their own timer.
			if (gameStars == 1) {
				star1.SetActive (true);
			} else if (gameStars == 2) {
				star1.SetActive (true);
				star2.SetActive (true);
			} else if (gameStars == 3) {
				star1.SetActive (true);
				star2.SetActive (true);
				star3.SetActive (true);

				if (GameManager.Instance.levelStates.LevelType != LOADED_LEVEL_TYPE.LEVEL_REPLAY) {
					Invoke ("endBattleAction", 3f);
				}
			} else if (damagePercent >= 100) {

				star1.SetActive (true);
				star2.SetActive (true);
				star3.SetActive (true);
				if (GameManager.Instance.levelStates.LevelType != LOADED_LEVEL_TYPE.LEVEL_REPLAY) {
					Invoke ("endBattleAction", 3f);
				}
			}
            
		});

	}


	public void startBattleTimer()
	{
		battletimerText.gameObject.SetActive (true);
		battleCount = 0;

	}

	public void endBattleTimer()
	{
		battletimerText.gameObject.SetActive (false);
        battletimerText.text = "--:--";

	}

	public void PvpRetreatAction()
	{
		var selectParameters = new Dictionary<string, object>();
		selectParameters.Add ("currentPlayerLevel", GameManager.Instance.gameSessionHandler.level.ToString());
		selectParameters.Add ("securityRoomLevel", GameManager.Instance.gameSessionHandler.FetchLevel ().ToString ());
		selectParameters.Add ("campaignLevel", GameManager.Instance.gameSessionHandler.CurrentCampaignLevel.ToString ());
		selectParameters.Add ("opponentId",GameManager.Instance.pvpController.currentOpponentId);
		selectParameters.Add ("opponentName",GameManager.Instance.pvpController.currentGuestName);
		AnalyticsManager.FireAnalyticsEvent("pvp_Battle_Quit", selectParameters);

        endBattleAction();
    }

	public void endBattleAction()
	{
		if (GameManager.Instance.replayManager.playReplay) {
			GameManager.Instance.replayManager.PauseReplay ();
		}
		// Make sure the function is not called twice
		if (battelFinished) {
			return;
		}
		battelFinished = true;

		SoundManager.Instance.Stop("sfx_alarm");
		// A base-builder play test always ends as a failure here, with no honour, shield or
		// analytics changes.
		if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST) {
			LevelManager.Instance.LevelFailed (null);
			return;
		}

		if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP) {
			// called to update pvp success for a day only pvp guest missions
			UpdateCollectedIntel ();
		} 

		endBattleTimer ();
		// Replays end before any honour, shield or quest update, so watching a replay never
		// changes the session.
		if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.LEVEL_REPLAY) {
			LevelManager.Instance.ShowMissionFinishedScreen (null);
			return;
		}

		int baseWinHp = 20;
		int star = gameStars;
		int shieldTime = 0;

		GameManager.Instance.pvpController.pvpStars = star;


        if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP) {
            GameManager.Instance.questManager.UpdateInGameQuest(GenericQuestType.CollectPvpStars, star, WeaponType.None, BluePrintModel.BluePrintType.None);
        }

		// Reward table: 3 stars give 45 honour and a 24 h shield, 2 give 30 and 10 h, 1 gives 15
		// and 6 h. 0 stars keep the default 20 honour, which is taken away from the player instead
		// of added.
		if (star == 3) {
			baseWinHp = 45;
			shieldTime = 24;
		} else if (star == 2) {
			baseWinHp = 30;
			shieldTime = 10;
		} else if (star == 1) {
			baseWinHp = 15;
			shieldTime = 6;
		} 

		var completedDicionary = new Dictionary<string, object>();
		completedDicionary ["intel"] = collectedIntel.ToString ();
		completedDicionary ["xp"] = collectedXp.ToString ();

		GameManager.Instance.pvpController.pvpHonorPoints = baseWinHp;
		GameManager.Instance.pvpController.pvpIntel = collectedIntel;
		// Honour moves between the two sides: a win adds baseWinHp to the player and passes the
		// negative to the pvp controller, and a loss does the reverse.
		if (star >= 1) {
			GameManager.Instance.gameSessionHandler.UpdateHonorPoints (baseWinHp);
			completedDicionary ["honorPoints"] = baseWinHp.ToString ();


		    GameManager.Instance.pvpController.updateHonorPoints (-baseWinHp);

			GameManager.Instance.gameSessionHandler.attacksWon ++;
        } else {

			string minusHonor = baseWinHp.ToString ();
			completedDicionary ["honorPoints"] = minusHonor;
			GameManager.Instance.gameSessionHandler.UpdateHonorPoints (-baseWinHp);
			GameManager.Instance.pvpController.updateHonorPoints (baseWinHp);
		}
		completedDicionary ["damage"] = LevelManager.Instance.damageController.currentDamage.ToString ();


		// The star table gives shieldTime in hours. For example, 3 stars give 24 h = 86400 s,
		// added to the server timestamp to set the shield expiry.
		int shiedTime = shieldTime * 60 * 60;
		long currentTime = ServerTimer.Instance.ServerTimeStamp + shiedTime;
		GameManager.Instance.pvpController.updateShieldTime (currentTime);

        battletimerText.gameObject.SetActive(false);
       battletimerText.text = "--:--";
        Debug.Log("NEW_pvpHonorPints" + GameManager.Instance.gameSessionHandler.pvpGameSession.honorPoints);

		// Only star counts of 1 to 3 count as a successful attack for quests and the finished
		// screen; anything else is a loss.
		if (star > 0 && star <= 3) {
            GameManager.Instance.questManager.UpdateQuest(QuesTypes.SuccessfullAttackInPvp, 1, WeaponType.None, BluePrintModel.BluePrintType.None);

            LevelManager.Instance.ShowMissionFinishedScreen (completedDicionary);
		} else {
			LevelManager.Instance.LevelFailed (completedDicionary);
		}
	}

	/// <summary>
	/// Works out the same result numbers as endBattleAction but only for display. It does not
	/// change honour, shields, quests or attacksWon. It checks battelFinished but, outside replays,
	/// never sets it.
	/// </summary>
	void showMissionAlertAfterDelay(){

		// Make sure the function is not called twice
		if (battelFinished) {
			return;
		}

		// Sets the flag through LevelManager's mainDriver reference, which is meant to be this
		// same instance.
		if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.LEVEL_REPLAY) {
			LevelManager.Instance.mainDriver.battelFinished = true;
			LevelManager.Instance.ShowMissionFinishedScreen (null);
			return;
		}

		int baseWinHp = 20;
		int star = gameStars;
		int shieldTime = 0;

		if (star == 3) {
			baseWinHp = 45;
			shieldTime = 24;
		} else if (star == 2) {
			baseWinHp = 30;
			shieldTime = 10;
		} else if (star == 1) {
			baseWinHp = 15;
			shieldTime = 6;
		} 


		var completedParameters = new Dictionary<string, object>();
		completedParameters ["intel"] = collectedIntel.ToString ();
		completedParameters ["xp"] = collectedXp.ToString ();


		GameManager.Instance.pvpController.pvpHonorPoints = baseWinHp;
		GameManager.Instance.pvpController.pvpIntel = collectedIntel;
		if (star >= 1) {
			completedParameters ["honorPoints"] = baseWinHp.ToString();
		} else {

			string minusHonor = baseWinHp.ToString ();
			completedParameters ["honorPoints"] = minusHonor;

		}
		completedParameters ["damage"] = LevelManager.Instance.damageController.currentDamage.ToString ();


		if (star >= 1) {
			LevelManager.Instance.ShowMissionFinishedScreen (completedParameters);
		} else {
			LevelManager.Instance.LevelFailed (completedParameters);
		}
	}

	//call this function from base , when there is no base entry room 
	public void showMissionFinishedAlertOnDelay()
	{
		// Gives the scene two seconds before deciding the result.
		Invoke ("showMissionAlertAfterDelay", 2.0f);
	}

	public void deductLockables()
	{
		StartCoroutine (deductLockablesWithAnim ());
		
	}

	/// <summary>
	/// Runs after items are spent: it shows the new counts with pulses, toggles the bottom HUD
	/// after a second, then resizes it. Widths here are 800, 700 and 600, not the 600 to 300 used
	/// by refreshLockables.
	/// </summary>
	IEnumerator deductLockablesWithAnim()
	{
		// intial wait for some second
		yield return new WaitForSeconds(1.0f);

		int keys = player.keysCount;
		int flashKeys = player.flashDrivesCount;
		int retinaKeys = player.retinakeysCount;
		int docs = player.docKeysCount;
		if (keys < 0) {
			keys = 0;
		}
		if (flashKeys < 0) {
			flashKeys = 0;
		}
		if (retinaKeys < 0) {
			retinaKeys = 0;
		}
		if (docs < 0) {
			docs = 0;
		}

		keyPanelText.text = keys.ToString ();
		flashPanelText.text = flashKeys.ToString ();
		retinaPanelText.text = retinaKeys.ToString ();
		docPanelText.text = docs.ToString ();

		if (curKeys != keys) {
			curKeys = keys;
			AnimateText (missionBottomHUD.keyPanel.transform);
		}
		if (curFlash != flashKeys) {
			curFlash = flashKeys;
			AnimateText (missionBottomHUD.flashPanel.transform);
		}
		if (curRetina != retinaKeys) {
			curRetina = retinaKeys;	
			AnimateText (missionBottomHUD.retinaPanel.transform);
		}
		if (curDocs != docs) {
			curDocs = docs;
			AnimateText (missionBottomHUD.docsPanel.transform);
		}

		yield return new WaitForSeconds(1.0f);
		missionBottomHUD.BottomHudVisibility ();
		// second wait 
		yield return new WaitForSeconds(0.5f);

		// Count visible components
		int visibleItemsCount = 4;
		// Count hide component
		int hideCount = 0;
		missionBottomHUD.keyPanel.SetActive (true);
		missionBottomHUD.flashPanel.SetActive (true);
		missionBottomHUD.retinaPanel.SetActive (true);
		missionBottomHUD.docsPanel.SetActive (true);
		if (keys == 0) {
			missionBottomHUD.keyPanel.SetActive (false);
			hideCount++;
			visibleItemsCount--;
		}
		if (flashKeys == 0) {
			missionBottomHUD.flashPanel.SetActive (false);
			hideCount++;
			visibleItemsCount--;
		}
		if (retinaKeys == 0) {
			missionBottomHUD.retinaPanel.SetActive (false);
			hideCount++;
			visibleItemsCount--;
		}
		if (docs == 0) {
			missionBottomHUD.docsPanel.SetActive (false);
			hideCount++;
			visibleItemsCount--;
		}


		missionBottomHUD.gameObject.SetActive (true);
		if (hideCount == 4) {
			missionBottomHUD.gameObject.SetActive (false);
		}

		if (visibleItemsCount == 4) {
			RectTransform bgPanelRect = missionBottomHUD.bgPanel.GetComponent<RectTransform> ();
			missionBottomHUD.bgPanel.GetComponent<RectTransform> ().sizeDelta = new Vector2 (800, bgPanelRect.sizeDelta.y);
		} else if (visibleItemsCount == 3) {
			RectTransform bgPanelRect = missionBottomHUD.bgPanel.GetComponent<RectTransform> ();
			missionBottomHUD.bgPanel.GetComponent<RectTransform> ().sizeDelta = new Vector2 (700, bgPanelRect.sizeDelta.y);
		} else if (visibleItemsCount <= 2) {
			RectTransform bgPanelRect = missionBottomHUD.bgPanel.GetComponent<RectTransform> ();
			missionBottomHUD.bgPanel.GetComponent<RectTransform> ().sizeDelta = new Vector2 (600, bgPanelRect.sizeDelta.y);
		}
			

	}

	public void showRetreatButton()
	{
		retreatButton.gameObject.SetActive (true);
	}

	public void RetreatAction()
	{
		if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST) {
			int star = LevelManager.Instance.objectiveController.levelStars;
			if (star == 0) {
				LevelManager.Instance.LevelFailed (null);
			} else {
				LevelManager.Instance.ShowMissionFinishedScreen (null);
			}
		}
		else if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP) {
        } else {
			if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_TUTORIAL) {
				LevelManager.Instance.LevelFailed (null);
			} else {
				int star = LevelManager.Instance.objectiveController.levelStars;
				if (star == 0) {
					LevelManager.Instance.LevelFailed (null);
				} else {
					LevelManager.Instance.ShowMissionFinishedScreen (null);
				}
			}
		}
	}

    public void ReplayButtonClick()
    {
        GameManager.Instance.LoadScene("Mission", "", LOADED_LEVEL_TYPE.LEVEL_REPLAY);
        // The flag is set after LoadScene is requested, so the replay manager must not need it
        // during the load call itself.
        GameManager.Instance.replayManager.playReplay = true;

    }
    public void ShowOutOfAmmoAnimationForAmmoView() {
        // Plays the out-of-ammo animation for 0.8 s and ignores calls while it is already playing.
        if (! BulletCountBg.GetComponentInChildren<Animator>().enabled) {
            BulletCountBg.GetComponentInChildren<Animator>().enabled = true;
            Invoke("DisableAmmoAnimation", 0.8f);
        }
    }

    void DisableAmmoAnimation() {
       BulletCountBg.GetComponentInChildren<Animator>().enabled = false;
    }

    public void GitterEffectForPlayerProfileHudCompleted()
    {
        profileView.GetComponent<Animator>().enabled = false;
    }

    public void UpdateGasTimerText(int time)
    {
        gasRoomTimerText.GetComponent<Text>().text = string.Empty + time;
    }
}
