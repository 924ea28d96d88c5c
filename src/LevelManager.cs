/*
 * Runs one mission scene: it finds and caches itself as a singleton, adds its controller
 * components in Awake, then in Start prepares the selected weapons, deducts energy and builds the
 * analytics dictionary. The level type from GameManager.Instance.levelStates picks a branch in
 * almost every method. LoadBaseBuilder spawns the hero and starts the component loader's
 * coroutine, and callReplay hands the live controllers to the replay manager 0.3 s after Awake. A
 * level ends through LevelFailed or ShowMissionFinishedScreen, which show a result screen, update
 * streaks and quests, and save progress. SaveLevelsData saves progress and unlocks the next level.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System;

public class LevelManager : MonoBehaviour
{
	/// <summary>
	/// Static backing field for Instance. OnDestroy resets it to null, so the getter searches again
	/// in the next scene instead of keeping a destroyed object.
	/// </summary>
	private static LevelManager instance = null;

	public static LevelManager Instance
	{
		// The getter only searches while nothing is cached. When the active scene is named
		// "BaseBuilder" it returns null without searching, so a caller there gets null unless
		// something has assigned the setter.
		get
		{
			if(instance == null)
			{
				if(SceneManager.GetActiveScene().name == "BaseBuilder")
				{
					return null;
				}

				// The lookup is by GameObject name, not by type, so the object must be named
				// exactly "LevelManager". When no such object exists the getter returns null and
				// caches nothing.
				if(GameObject.Find("LevelManager"))
				{
					instance = GameObject.Find("LevelManager").GetComponent<LevelManager>();
				}
			}

			return instance;
		}
		set
		{
			instance = value;
		}
	}

	/// <summary>
	/// Set by CheckSecurityRooms, which Start schedules 0.5 s later, so this and
	/// collectibleSafesCount stay 0 until then.
	/// </summary>
	public int securityRoomsCount;
	public int collectibleSafesCount;

	public PlayerControl playerController;
	public InputController inputController;
	public CameraController cameraController;
	public EnemyController enemyController;
    public SentryGunObjectsController sentryGunObjectsController;
    public CameraObjectsController cameraObjectsController;
	public TimeManager timeManager;
    public TutorialController tutorialController;
	public MainDriver mainDriver;

	public LevelComponentsLoader levelLoader;
	public TriggersController unlockTriggersController;
	public ComponentsLoader componentLoader;
	public Joystick JoyStickController;
	public ObjectiveController objectiveController;
	public BaseBuilderLoader basebuilder;

	public GameObject ComputerHackEffect;
	public GameObject MachineGunEffect;

	public SingleActionController singleActionController;
	public BaseDamageController damageController;
    public BaseLootController lootController;

	public bool EditorEnabled = false;

    /// <summary>
    /// Filled lazily from BaseBuilderLoader.Instance on the first callReplay and reused after that.
    /// </summary>
    private RoomLayoutHandler room_layout_handler;
    private bool applicationIsQuitting = false;

	/// <summary>
	/// The popup that CheckIfLevelFinished creates. The null check there keeps it to a single
	/// instance per manager.
	/// </summary>
	private GameObject missionFinishedPopUp;
	/// <summary>
	/// Built in Start only when level data was found. While it is null, the analytics methods below
	/// return early or do nothing. Most values are kept as numeric strings because
	/// UpdateAnalyticsData parses them with int.Parse.
	/// </summary>
	private Dictionary<string,object> analyticsData;

	/// <summary>
	/// Set to true by both LevelFailed and ShowMissionFinishedScreen, so it marks that the level
	/// has ended either way, not that it was won.
	/// </summary>
	[HideInInspector]
	public bool missionCompleted;
	[HideInInspector]
	public bool isHardLevel;

	public void DoNothing()
	{

	}
	/// <summary>
	/// For PVP, level replays or the replay cheat, replay wiring is delayed by 0.3 s through
	/// Invoke, so it runs after this and the other scene objects have finished Start. The objective
	/// controller and components are created here, before Start, which reads timeManager.
	/// </summary>
	private void Awake()
	{
        if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP ||
            GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.LEVEL_REPLAY ||
            GameConstants.REPLAY_CHEAT)
        {
            Invoke("callReplay", 0.3f);
        }
        // Created in Awake so it exists before any objective update, UpdateIntelObjectiveCount or
        // CheckIfLevelFinished can reach it.
        objectiveController = new ObjectiveController();
        AddAllStaticComponents();
    }

    /// <summary>
    /// Points the replay manager's time-slot data controllers at this level's live player, enemy,
    /// camera and sentry-gun controllers. It then either starts playback by engaging the battle or
    /// initializes the replay manager straight away. It goes through Instance rather than this, so
    /// it depends on the named-object lookup succeeding.
    /// </summary>
    public void callReplay()
    {
        GameManager.Instance.replayManager.timeSlotDataController.playerController.playerController = Instance.playerController;
        GameManager.Instance.replayManager.timeSlotDataController.enemyController.enemyController = Instance.enemyController;
        GameManager.Instance.replayManager.timeSlotDataController.cameraController.cameraObjectsController = Instance.cameraObjectsController;
        GameManager.Instance.replayManager.timeSlotDataController.sentryGunController.sentryGunObjectsController = Instance.sentryGunObjectsController;

        if (room_layout_handler == null)
        {
            // BaseBuilderLoader.Instance must exist by now; LoadBaseBuilder is where this manager
            // adds that component.
            room_layout_handler = BaseBuilderLoader.Instance.roomLayoutHandler;
        }

        // When patchWork is set, the controller wiring above still happens, but this method never
        // reaches replayManager.Init.
        if (room_layout_handler.patchWork)
        {
            return;
        }

        // During playback, the engage button is hidden and its click handler is called directly,
        // and Init follows 3.5 s later. When playReplay is false, Init runs at once.
        if (GameManager.Instance.replayManager.playReplay)
        {
            mainDriver.engageButton.SetActive(false);
            mainDriver.OnEngageButtonClicked();
            Invoke("replayInit", 3.5f);
        }

        else
        {
            replayInit();
        }
    }

    private void replayInit()
    {
        GameManager.Instance.replayManager.Init();
    }
	
	/// <summary>
	/// Uses the private get-or-add helper below, so components already on this GameObject are
	/// reused instead of being added twice. timeManager is shared with GameManager rather than
	/// created here.
	/// </summary>
	private void AddAllStaticComponents()
	{
		timeManager = GameManager.Instance.timeManager;
		inputController = this.AddComponent<InputController>();
		enemyController = this.AddComponent<EnemyController>();
		unlockTriggersController = this.AddComponent<TriggersController>();
		componentLoader = this.AddComponent<ComponentsLoader>();
        cameraObjectsController = this.AddComponent<CameraObjectsController> ();
        sentryGunObjectsController = this.AddComponent<SentryGunObjectsController>();
	}

	// Use this for initialization
	private void Start () 
	{
        // Counting is deferred by 0.5 s, so the arrays include objects that are spawned after
        // Start but before the invoke fires.
        Invoke("CheckSecurityRooms", 0.5f);


        // A timeManager left paused is resumed here, so the level starts with time running.
        if(timeManager.IsPaused)
		{
			timeManager.Resume();
		}


        if (GameManager.Instance.gameSessionHandler.CampaignTutorialLevel == GameConstants.CT_COMPLETED_STAGEI
            && GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL)
        {
			AddDefaultWeapons("o59,o88");
		

			Dictionary<string,object> weaponsAnalytics = new Dictionary<string,object> ();
			weaponsAnalytics.Add ("playerLevel", string.Empty + GameManager.Instance.gameSessionHandler.level);
			weaponsAnalytics.Add ("campaignLevel", string.Empty + GameManager.Instance.gameSessionHandler.CurrentCampaignLevel);
			weaponsAnalytics.Add ("securityRoomLevel", string.Empty + GameManager.Instance.gameSessionHandler.FetchLevel());
			weaponsAnalytics.Add ("honorPoints", string.Empty +GameManager.Instance.gameSessionHandler.honorPoints);
			if (GameManager.Instance.gameSessionHandler.selectedArmories != null)
			{
				// Each selected armory's static definition is looked up by object code and stored
				// under its objectName, with its objectLevel as the value.
				for (int i = 0; i < GameManager.Instance.gameSessionHandler.selectedArmories.Count; i++) {
					ArmoryModel aData = GameManager.Instance.skDataHolder.GetArmory (GameManager.Instance.gameSessionHandler.selectedArmories [i].objectCode);
					weaponsAnalytics.Add (aData.objectName, aData.objectLevel);
				}
			}
			AnalyticsManager.FireAnalyticsEvent ("weapon_selection", weaponsAnalytics);

			Dictionary<string, object> unlockChapterAnalytics = new Dictionary<string, object> ();
			unlockChapterAnalytics.Add ("chapterNumber", "1");
			unlockChapterAnalytics.Add ("playerLevel", GameManager.Instance.gameSessionHandler.level.ToString());
			unlockChapterAnalytics.Add ("securityRoomLevel", string.Empty + GameManager.Instance.gameSessionHandler.FetchLevel());
			unlockChapterAnalytics.Add ("honorpoints", string.Empty + GameManager.Instance.gameSessionHandler.gameSession.honorPoints);
			unlockChapterAnalytics.Add ("badgeCount", string.Empty + GameManager.Instance.gameSessionHandler.gameSession.badges);
			AnalyticsManager.FireAnalyticsEvent ("chapter_unlocked", unlockChapterAnalytics);
		}
        //DEFAULT WEAPONS ADDED TO SELECTED ARMORIES FOR TUTORIAL
        else if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_TUTORIAL &&
            GameManager.Instance.CurrentBaseName == "Knife_Tutorial")
        {
            // The selection is cleared first because AddDefaultWeapons only fills a null list.
            // Clearing makes the tutorial weapon replace whatever the player had chosen.
            ClearSelectedArmories();
            AddDefaultWeapons("o59");
        }
        else if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_TUTORIAL &&
            GameManager.Instance.CurrentBaseName == "AR_Tutorial")
        {
            ClearSelectedArmories();
            AddDefaultWeapons("o94");
        }
         else if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_TUTORIAL &&
            GameManager.Instance.CurrentBaseName == "ShoeKnife_Tutorial")
        {
            ClearSelectedArmories();
            AddDefaultWeapons("o61");
        }
        else if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_TUTORIAL &&
            GameManager.Instance.CurrentBaseName == "UmbrellaGun_Tutorial")
        {
            ClearSelectedArmories();
            AddDefaultWeapons("o89");
        }
        else if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_TUTORIAL &&
            GameManager.Instance.CurrentBaseName == "Gun_Tutorial")
        {
            ClearSelectedArmories();
            AddDefaultWeapons("o88");
        }
        else if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_TUTORIAL &&
            GameManager.Instance.CurrentBaseName == "Rifle_Tutorial")
        {
            ClearSelectedArmories();
            AddDefaultWeapons("o90");
        }
        else if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_TUTORIAL &&
            GameManager.Instance.CurrentBaseName == "CufflinkMine_Tutorial")
        {
            ClearSelectedArmories();
            AddDefaultWeapons("o92");
        }
        else if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_TUTORIAL &&
            GameManager.Instance.CurrentBaseName == "CufflinkMine_Tutorial")
        {
            ClearSelectedArmories();
            AddDefaultWeapons("o198");
        }
		else if (GameConstants.LEVEL_EDITOR) {
			ClearSelectedArmories();
			AddDefaultWeapons ("o59,o88,o61");
		}

		// Play test, PVP and view-profile modes read the shared "BaseBuilder" level entry; every
		// other mode reads the session's current level. Further down, only the null check on the
		// result is used, to decide whether analyticsData is built.
		LevelModel levelData = null;
		if(GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST || GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP||
			GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.VIEW_PROFILE)
		{
			levelData = GameManager.Instance.skDataHolder.GetLevel("BaseBuilder");
		}
		else
		{
            levelData = GameManager.Instance.skDataHolder.GetLevel (GameManager.Instance.gameSessionHandler.currentLevel);
        }

		// Sums the energy from each selected armory's level data. On a manual campaign level the
		// total is reported and then deducted. For example, weapons costing 3 and 5 give 8 and
		// UpdateEnergy(-8). A null selection gives 0.
		int totalEnergy = 0;
		if (GameManager.Instance.gameSessionHandler.selectedArmories != null) {
			for (int i = 0; i < GameManager.Instance.gameSessionHandler.selectedArmories.Count; i++) {
				ArmoryModel aData = GameManager.Instance.skDataHolder.GetArmory (GameManager.Instance.gameSessionHandler.selectedArmories [i].objectCode);
				ArmoryLevelData aLData = GameManager.Instance.skDataHolder.GetArmoryLevelData (GameManager.Instance.gameSessionHandler.selectedArmories [i].objectCode);
				totalEnergy += aLData.energy;
			}
		}
		if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL) {
			Dictionary<string,object> battleStartAnalytics = new Dictionary<string,object> ();
			battleStartAnalytics.Add ("campaignLevel", string.Empty + GameManager.Instance.gameSessionHandler.currentLevel);
			battleStartAnalytics.Add ("playerLevel", string.Empty + GameManager.Instance.gameSessionHandler.level);
			battleStartAnalytics.Add ("intelCount", string.Empty + GameManager.Instance.gameSessionHandler.intel);
			battleStartAnalytics.Add ("badgeCount", string.Empty + GameManager.Instance.gameSessionHandler.badges);
			battleStartAnalytics.Add ("honorPoints", string.Empty + GameManager.Instance.gameSessionHandler.honorPoints);
			battleStartAnalytics.Add ("energyUsed", string.Empty + totalEnergy);
			AnalyticsManager.FireAnalyticsEvent ("Campaign_Battle_Start", battleStartAnalytics);
			GameManager.Instance.gameSessionHandler.UpdateEnergy (-totalEnergy);
		}

		if(levelData != null)
		{
			// The placeholders start as "0" strings so UpdateAnalyticsData can add to them and
			// FireAnalytics can overwrite them. campaignLevel stores currentLevel as it is, not as
			// a numeric string.
			analyticsData = new Dictionary<string,object>();
			analyticsData.Add("campaignLevel",GameManager.Instance.gameSessionHandler.currentLevel);
			analyticsData.Add("playerLevel",string.Empty + GameManager.Instance.gameSessionHandler.level);
			analyticsData.Add("honorPoints", string.Empty + GameManager.Instance.gameSessionHandler.honorPoints);
			analyticsData.Add("starsReceived","0");
			analyticsData.Add("battleDuration","0");
			analyticsData.Add("xpReceived","0");
			analyticsData.Add("numberOfARViews","0");
		}
    }

	/// <summary>
	/// Empties the list and then sets it to null. AddDefaultWeapons and AddWeaponsInReplay treat
	/// null as "no selection yet" and rebuild the list only in that case.
	/// </summary>
	private void ClearSelectedArmories()
	{
		if (GameManager.Instance.gameSessionHandler.selectedArmories != null) {
			GameManager.Instance.gameSessionHandler.selectedArmories.Clear ();
			GameManager.Instance.gameSessionHandler.selectedArmories = null;
		}
	}

	/// <summary>
	/// Takes comma-separated object codes, so "o59,o88" gives two entries in that order. If a
	/// selection already exists, nothing is added and the existing list is kept. An empty string
	/// splits into one empty code.
	/// </summary>
	public void AddDefaultWeapons(string weaponsList)
	{
		string[] weapons_list = weaponsList.Split(',');
		if (GameManager.Instance.gameSessionHandler.selectedArmories == null) {
			GameManager.Instance.gameSessionHandler.selectedArmories = new List<ArmoryModel>();

			for (int i = 0; i < weapons_list.Length;  i++) {
				addDefaultArmoriesInSelected (weapons_list [i]);
			}
		}
	}

	/// <summary>
	/// Always clears first, so the selection becomes exactly the given codes, in list order. The
	/// null check after the clear always passes.
	/// </summary>
	public void AddWeaponsInReplay(List<string> weaponsList)
	{
		ClearSelectedArmories ();
		if (GameManager.Instance.gameSessionHandler.selectedArmories == null) 
		{
			GameManager.Instance.gameSessionHandler.selectedArmories = new List<ArmoryModel>();
			for (int i = 0; i < weaponsList.Count;  i++) {
				addDefaultArmoriesInSelected (weaponsList [i]);
			}
		}
	}

	/// <summary>
	/// Prefers the player's own armory record for the code. When the player has none, the code is
	/// unlocked in the session and the static definition from skDataHolder is used instead.
	/// Whatever the lookup returns is appended without a null check.
	/// </summary>
	private void addDefaultArmoriesInSelected(string objectCode)
	{
		ArmoryModel armory = GameManager.Instance.gameSessionHandler.gameSession.armoryData.GetArmory(objectCode);
		if(armory == null)
		{
			GameManager.Instance.gameSessionHandler.gameSession.armoryData.UnlockArmory(objectCode);
			armory = GameManager.Instance.skDataHolder.GetArmory(objectCode);
		}

		GameManager.Instance.gameSessionHandler.selectedArmories.Add(armory);
	}


	public void InitializeDamageController()
	{
		// Each call builds a new controller and replaces the previous one, then sets up its base
		// values.
		damageController = new BaseDamageController();
		damageController.InitializeBaseValues();
	}

    public void InitializeLootController()
    {
        // Same pattern as InitializeDamageController: a new loot controller replaces any earlier
        // one.
        lootController = new BaseLootController();
        lootController.InitializeBaseValues();
    }

	/// <summary>
	/// Snapshots filled by CheckSecurityRooms. They are not refreshed when these objects are later
	/// created or destroyed.
	/// </summary>
	public SecurityRoom[] rooms;
	public CollectibleSafe[] safes;
    public CCCameraController[] cameras;
    public SentryGun[] sentryGuns;

	public void CheckSecurityRooms()
	{
        
		// FindObjectsOfType returns only active objects, so inactive rooms, safes, cameras and
		// sentry guns are left out of both the arrays and the counts.
		rooms = FindObjectsOfType<SecurityRoom>();
		securityRoomsCount = rooms.Length;

		safes = FindObjectsOfType<CollectibleSafe>();
        cameras = FindObjectsOfType<CCCameraController>();
        sentryGuns = FindObjectsOfType<SentryGun>();
		collectibleSafesCount = safes.Length;
	}

	/// <summary>
	/// Adds 1 to the IntelReceived objective in every case. Only when IntelReceived is the primary
	/// objective, and this increment moves it from incomplete to complete, does
	/// CheckIfLevelFinished run, so the finish check fires once, at that transition.
	/// </summary>
	public void UpdateIntelObjectiveCount()
	{
		ObjectiveType objType = objectiveController.GetPrimaryObjectiveType();
		if (objType == ObjectiveType.IntelReceived)
		{
			if (!objectiveController.IsPrimaryObjectiveCompleted())
			{
				objectiveController.UpdateObjective(ObjectiveType.IntelReceived, 1);
				if (objectiveController.IsPrimaryObjectiveCompleted())
				{
					CheckIfLevelFinished();
				}
			}
			else
			{
				objectiveController.UpdateObjective(ObjectiveType.IntelReceived, 1);
			}
		}
		else
		{
			objectiveController.UpdateObjective(ObjectiveType.IntelReceived, 1);
		}
	}

	/// <summary>
	/// Get-or-add helper. Because it is declared on this class, every this.AddComponent&lt;T&gt;()
	/// call in the file resolves to it rather than adding a duplicate component.
	/// </summary>
	private T AddComponent<T>() where T : MonoBehaviour
	{
		T component = this.GetComponent<T>();
		if(component == null)
		{
			component = gameObject.AddComponent<T>();
		}
		return component;
	}

	/// <summary>
	/// Adds BaseBuilderLoader, then spawns the hero. Replay playback and video recording use the
	/// "Hero_Replay" prefab; everything else uses "Hero". The bundle is unloaded right after
	/// instantiation, and the spawned instance stays in the scene.
	/// </summary>
	public void LoadBaseBuilder()
	{
		basebuilder = this.AddComponent<BaseBuilderLoader>();

		string prefabName = "Hero";

		if(GameManager.Instance.replayManager.playReplay || GameConstants.VIDEO_RECORD)
		{
            prefabName = "Hero_Replay";
		}

		GameObject hero = null;
		GameObject heroPrefab = GameManager.Instance.assetBundleManager.GetAssetFromBundle(prefabName, prefabName) as GameObject;
		if(heroPrefab != null)
		{
			hero = Instantiate(heroPrefab);
		}
		GameManager.Instance.assetBundleManager.UnloadBundle(prefabName);

        
        // Only x and y are set, to 3 and 110; the prefab's z is kept.
        hero.transform.position = new Vector3 (3, 110, hero.transform.position.z);
        instance.playerController = hero.GetComponent<PlayerControl>();

        // In PVP, view-profile and replay modes the hero is spawned but deactivated.
        // playerController still points at its PlayerControl.
        if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP ||
            GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.VIEW_PROFILE ||
            GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.LEVEL_REPLAY)
        {
            hero.SetActive(false);
        }

        // The coroutine runs on this MonoBehaviour, so it stops if this manager is destroyed.
        StartCoroutine (Instance.componentLoader.AssignComponentsOnDelay());
	}

	/// <summary>
	/// Failure path. It stops the alarm and mine-beep sounds, marks the level ended and resumes
	/// paused time. Replays show the watch-again alert and return. PVP reports result "2" and
	/// resets the PVP win streak. Play tests show a failure screen. Campaign levels reset the
	/// recent level and win streak and then save. Every path except replay and tutorial records
	/// Level_Fail for the replay.
	/// </summary>
	public void LevelFailed(Dictionary<string,object> info = null)
	{
		SoundManager.Instance.Stop ("sfx_alarm");
		SoundManager.Instance.Stop ("CufflinkMineBeep");

		GameManager gameManager = GameManager.Instance;
		missionCompleted = true;
		if(gameManager.timeManager.IsPaused)
		{
			gameManager.timeManager.Resume();
		}

		if(gameManager != null)
		{
			if(gameManager.levelStates.LevelType == LOADED_LEVEL_TYPE.LEVEL_REPLAY)
			{
				GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert (LocalizationManager.Instance.GetText ("replay"), LocalizationManager.Instance.GetText ("replayCompleted"),LocalizationManager.Instance.GetText ("watchAgain"), LocalizationManager.Instance.GetText ("base"), AlertType.NormalOkCancelAlert);
                instance.mainDriver.endBattleTimer();

				// ReplayAlertDismissed removes this subscription itself, so the handler runs once
				// per alert.
				GameManager.Instance.uiManager.AlertControllerInstance.AlertDismissAction += ReplayAlertDismissed;
				return;
			}
			else if(gameManager.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP)
			{
				// "2" is the result passed on failure; ShowMissionFinishedScreen passes "1" on
				// success.
				gameManager.pvpController.UpdateBattleResult("2");
				gameManager.pvpController.UpdatePvpOpponentSession();
			}
		}

		if(gameManager != null)
		{
			if(gameManager.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP)
			{
				GameManager.Instance.gameSessionHandler.gameSession.pvpWinStreakCount = 0;
				
				GameObject pvp_Victory = GameManager.Instance.uiManager.CreateScreen("Victory/PvpVictory",true,string.Empty,true);
				
				pvp_Victory.transform.SetParent(Instance.mainDriver.canvas.transform,false);
                pvp_Victory.GetComponent<VictoryScreen> ().UpdateScreenForFailure (info);
                RecordLevelStatusForReplay (PlayerData.ActionType.Level_Fail);
			}

			else if(gameManager.levelStates.LevelType == LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST)
			{
				instance.mainDriver.endBattleTimer();
				GameObject pvp_Victory = GameManager.Instance.uiManager.CreateScreen("Victory/BaseBuilderVictory",true, string.Empty,true);
				pvp_Victory.transform.SetParent(Instance.mainDriver.canvas.transform,false);
				pvp_Victory.GetComponent<VictoryScreen>().UpdateScreenForFailure(info);
                RecordLevelStatusForReplay (PlayerData.ActionType.Level_Fail);
            }

            //Added a new CT level for tutorial failed
            else if (gameManager.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_TUTORIAL)
            {
                GameObject pvp_Victory = GameManager.Instance.uiManager.CreateScreen("Victory/BaseBuilderVictory", true, string.Empty, true);
                pvp_Victory.transform.SetParent(Instance.mainDriver.canvas.transform, false);
                pvp_Victory.GetComponent<VictoryScreen>().UpdateScreenForSuccess(info);
            }
			else
			{
				// recentCompletedLevel is reset to 0 here; SaveLevelsData sets it to the level
				// number on success.
				GameManager.Instance.recentCompletedLevel = 0;
				GameManager.Instance.gameSessionHandler.gameSession.campaignWinStreakCount = 0;
				GameObject pvp_Victory = GameManager.Instance.uiManager.CreateScreen("Victory/MissionCompleted_New",true, string.Empty,true);
				pvp_Victory.transform.SetParent(Instance.mainDriver.canvas.transform,false);
				pvp_Victory.GetComponent<MissionCompleteScene>().UpdateScreenForFailure();
                RecordLevelStatusForReplay (PlayerData.ActionType.Level_Fail);
                GameManager.Instance.gameSessionHandler.SaveAndUploadSession();
			}
			
		}

	}

    /// <summary>
    /// Only records while a replay is not being played back, so playback never writes slots. The
    /// slot holds the player's current position and the given action, with no movement or touch
    /// state, so playerController must be set.
    /// </summary>
    public void RecordLevelStatusForReplay(PlayerData.ActionType type)
    {
        if (!GameManager.Instance.replayManager.playReplay)
        {
            PlayerData status = new PlayerData();
            status.playerPosition = instance.playerController.transform.position;
            status.actionType = type;
            status.movementType = PlayerData.MovementType.None;
            status.touchState = TouchState.None;
            GameManager.Instance.replayManager.saveSlots(status);
        }
    }

	/// <summary>
	/// Outside tutorials, unfinished objectives only show the MissionCompletedPopUp, once, parented
	/// under mainDriver's transform or, when that is missing, the main canvas. Finished objectives,
	/// or any tutorial, go straight to ShowMissionFinishedScreen.
	/// </summary>
	public void CheckIfLevelFinished()
	{
        bool objectiveCompleted = Instance.objectiveController.CheckIfObjectivesDone();

        if (!objectiveCompleted && GameManager.Instance.levelStates.LevelType != LOADED_LEVEL_TYPE.CAMPAIGN_TUTORIAL)
        {
			if (missionFinishedPopUp == null) {
				string path = "Prefabs/DevPrefabs/MissionCompletedPopUp";
				Transform canvasTransform = null;
                if (Instance != null && Instance.mainDriver != null)
                {
                    canvasTransform = Instance.mainDriver.transform;
                }
                else 
                {
                    canvasTransform = MainCanvas.MainCanvasInstance.transform;
                }
                missionFinishedPopUp = Instantiate(Resources.Load(path), canvasTransform) as GameObject;
            }
        }
		else
		{
			ShowMissionFinishedScreen ();
		}

	}

	/// <summary>
	/// Only a false status leads to the finish screen; a true status does nothing.
	/// </summary>
	private void alertDismissed(bool status)
	{
		if(status)
		{

		}
		else
		{
			ShowMissionFinishedScreen();
		}
	}

	/// <summary>
	/// Tutorials save nothing here. Otherwise it finds the current episode and level by object
	/// code, creating either one when missing, and stores stars only when they beat the saved
	/// count, so stars never go down. It then records the difficulty, unlocks the next level and
	/// saves.
	/// </summary>
	public void SaveLevelsData()
	{
		if(GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_TUTORIAL)
		{
			return;
		}

        List<EpisodeModel> allEpisodes = GameManager.Instance.gameSessionHandler.gameSession.episodeData;
		EpisodeModel theEpisode = allEpisodes.Find((EpisodeModel e) => 
			{
				return e.objectCode == GameManager.Instance.gameSessionHandler.currentEpisode;
			});

		if(theEpisode != null)
		{
			LevelModel theLevel = theEpisode.AllLevels.Find((LevelModel e) => 
				{
					return e.objectCode == GameManager.Instance.gameSessionHandler.currentLevel;
				});

			if(theLevel != null)
			{
				// Keeps the best result. Saved 3 stars against a new 2 stays at 3; saved 1 against
				// a new 2 becomes 2.
				if(theLevel.stars < objectiveController.levelStars)
				{
					theLevel.stars =objectiveController.levelStars;
				}

				theLevel.levelUnlocked = true;

			}
			else
			{
				LevelModel createdLevel = new LevelModel();
				createdLevel.objectCode = GameManager.Instance.gameSessionHandler.currentLevel;
				createdLevel.stars = objectiveController.levelStars;
				createdLevel.levelUnlocked = true;

				theEpisode.AllLevels.Add(createdLevel);
				theLevel = createdLevel;
			}
            if (GameManager.Instance.hardLevelSelected)
            {
                theLevel.completedLevelType = DifficultyType.Hard;
            }
            else
            {
                theLevel.completedLevelType = DifficultyType.Easy;
            }

        }
		else
		{
			EpisodeModel newEpisode = new EpisodeModel();
			newEpisode.objectCode = GameManager.Instance.gameSessionHandler.currentEpisode;

			LevelModel theLevel = new LevelModel();
			theLevel.objectCode = GameManager.Instance.gameSessionHandler.currentLevel;
			theLevel.stars = objectiveController.levelStars;
			theLevel.levelUnlocked = true;

			newEpisode.AllLevels.Add(theLevel);
			allEpisodes.Add(newEpisode);

            if (GameManager.Instance.hardLevelSelected)
            {
                theLevel.completedLevelType = DifficultyType.Hard;
            }
            else
            {
                theLevel.completedLevelType = DifficultyType.Easy;
            }
        }

		//unlock next Level

		string currentLevel = GameManager.Instance.gameSessionHandler.currentLevel;
		// Derives the next level code. For "L7", TrimStart gives "7", recentCompletedLevel becomes
		// 7 and the next code is "L8". TrimStart strips every leading 'L', and int.Parse throws if
		// what remains is not an integer.
		string level = currentLevel.TrimStart(new Char[]{'L'});
		GameManager.Instance.recentCompletedLevel = int.Parse(level);
		level = "L" + (int.Parse(level) + 1);
		UnlockNextLevel(GameManager.Instance.gameSessionHandler.currentEpisode,level);
        GameManager.Instance.gameSessionHandler.SaveAndUploadSession();
	}
	/// <summary>
	/// Same find-or-create pattern as SaveLevelsData, but it only sets levelUnlocked and never
	/// touches stars. A missing episode is created under currentEpisode rather than nextEpisode;
	/// the only caller passes currentEpisode, so the two agree.
	/// </summary>
	private void UnlockNextLevel(string nextEpisode, string nextLevel)
	{
		List<EpisodeModel> allEpisodes = GameManager.Instance.gameSessionHandler.gameSession.episodeData;
        
		EpisodeModel theEpisode = allEpisodes.Find((EpisodeModel e) => 
			{
				return e.objectCode == nextEpisode;
			});

		if(theEpisode != null)
		{
			LevelModel theLevel = theEpisode.AllLevels.Find((LevelModel e) => 
				{
					return e.objectCode == nextLevel;
				});

			if(theLevel != null)
			{
                theLevel.levelUnlocked = true;				
			}
			else
			{
				LevelModel createdLevel = new LevelModel();
				createdLevel.objectCode = nextLevel;
                createdLevel.levelUnlocked = true;
				theEpisode.AllLevels.Add(createdLevel);
			}
			
		}
		else
		{
			EpisodeModel newEpisode = new EpisodeModel();
			newEpisode.objectCode = GameManager.Instance.gameSessionHandler.currentEpisode;
			LevelModel theLevel = new LevelModel();
			theLevel.objectCode = nextLevel;
			theLevel.levelUnlocked = true;
			newEpisode.AllLevels.Add(theLevel);
			allEpisodes.Add(newEpisode);
		}

	}

	/// <summary>
	/// Same flow as the replay branch of LevelFailed, but the alert uses fixed text instead of
	/// localized strings.
	/// </summary>
	public void showReplayWatchAgain()
	{
		GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert ("REPLAY", " REPLAY COMPLETED","WATCH AGAIN", "BASE", AlertType.NormalOkCancelAlert);
		GameManager.Instance.uiManager.AlertControllerInstance.AlertDismissAction += ReplayAlertDismissed;
	}

    /// <summary>
    /// Success path. It stops the alarm sounds, marks the level ended and resumes time. Tutorials
    /// and replays show their screen or alert and return early. Otherwise it credits the
    /// end-of-level bonus objectives, updates streaks and quests by mode, shows the victory screen
    /// and finally persists progress.
    /// </summary>
    public void ShowMissionFinishedScreen(Dictionary<string, object> info = null)
    {
        SoundManager.Instance.Stop("sfx_alarm");
        SoundManager.Instance.Stop("CufflinkMineBeep");
        missionCompleted = true;

        GameManager gameManager = GameManager.Instance;
        if(gameManager.timeManager.IsPaused)
        {
            gameManager.timeManager.Resume();
        }

        if (gameManager.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_TUTORIAL)
        {
            // Tutorials return here, before bonus objectives, quests, music and saving.
            GameObject pvp_Victory = GameManager.Instance.uiManager.CreateScreen("Victory/BaseBuilderVictory", true, string.Empty, true);
            pvp_Victory.transform.SetParent(Instance.mainDriver.canvas.transform, false);
            pvp_Victory.GetComponent<VictoryScreen>().UpdateScreenForSuccess(info);
            return;
        }

        if (gameManager != null && gameManager.levelStates.LevelType == LOADED_LEVEL_TYPE.LEVEL_REPLAY)
        {
            GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("replay"), LocalizationManager.Instance.GetText("replayCompleted"), LocalizationManager.Instance.GetText("watchAgain"), LocalizationManager.Instance.GetText("base"), AlertType.NormalOkCancelAlert);
            instance.mainDriver.endBattleTimer();

            GameManager.Instance.uiManager.AlertControllerInstance.AlertDismissAction += ReplayAlertDismissed;
            return;
        }
        

        // The bonus objectives are checked once, at the end: full health, never detected and no
        // alarm triggered each add 1 to their own objective type. This happens before
        // SaveLevelsData reads levelStars further down.
        if (Instance.playerController.DoesPlayerHasFullHealth())
		{
			Instance.objectiveController.UpdateObjective(ObjectiveType.ExitBaseWithoutdamage, 1);
		}

		if(!Instance.playerController.isPlayerDetectedAtleaseOnce)
		{
            Instance.objectiveController.UpdateObjective(ObjectiveType.ExitUndetected, 1);
		}
		if(!Instance.mainDriver.alarmsTriggered)
		{
            Instance.objectiveController.UpdateObjective(ObjectiveType.DonotTriggerAlarm, 1);
		}

		string briefCaseColor = string.Empty;
	
		if(gameManager != null)
		{
			if(gameManager.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP)
			{
				gameManager.pvpController.UpdateBattleResult("1");
				gameManager.pvpController.UpdatePvpOpponentSession();
			}
			else if(GameManager.Instance.gameSessionHandler.CampaignTutorialLevel > GameConstants.CT_COMPLETED_STAGEI && gameManager.levelStates.LevelType != LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST)
			{
			}
			
		}

        SoundManager.Instance.Stop(AudioSources.Instance.audioSources[2]); //To Stop Battle SOund On Battle Victory
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "music_win", false);

        if (gameManager != null)
		{
			if(gameManager.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP)
			{
				GameManager.Instance.tutorialPVPCompleted = true;
				// The streak is incremented before the check, so the second PVP win in a row
				// (streak 2) is the first to count toward WinConsecutivePvp. WinPvpBattle is
				// counted on every PVP win.
				GameManager.Instance.gameSessionHandler.gameSession.pvpWinStreakCount++;
				
				if(GameManager.Instance.gameSessionHandler.gameSession.pvpWinStreakCount > 1)
				{
					GameManager.Instance.questManager.UpdateInGameQuest(GenericQuestType.WinConsecutivePvp,1,WeaponType.None,BluePrintModel.BluePrintType.None);
				}

				GameManager.Instance.questManager.UpdateInGameQuest(GenericQuestType.WinPvpBattle,1,WeaponType.None,BluePrintModel.BluePrintType.None);

				GameObject pvp_Victory = GameManager.Instance.uiManager.CreateScreen("Victory/PvpVictory",true,string.Empty,true);
				
				pvp_Victory.transform.SetParent(Instance.mainDriver.canvas.transform,false);
                pvp_Victory.GetComponent<VictoryScreen> ().UpdateScreenForSuccess(info);
                RecordLevelStatusForReplay (PlayerData.ActionType.Level_Complete);
            }

			else if(gameManager.levelStates.LevelType == LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST)
			{
				instance.mainDriver.endBattleTimer();
				GameObject pvp_Victory = GameManager.Instance.uiManager.CreateScreen("Victory/BaseBuilderVictory",true,string.Empty,true);
				pvp_Victory.transform.SetParent(Instance.mainDriver.canvas.transform,false);
                pvp_Victory.GetComponent<VictoryScreen> ().UpdateScreenForSuccess(info);
                // Inside this branch the level-type test always holds, so the base-modify and
                // play-and-save quests advance whenever Instance is non-null.
                if (Instance && GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST)
				{
					GameManager.Instance.questManager.UpdateQuest(QuesTypes.ModifyBaseAndSave,1, WeaponType.None, BluePrintModel.BluePrintType.None);	
					GameManager.Instance.questManager.UpdateInGameQuest(GenericQuestType.PlayAndSaveBaseOnce,1,WeaponType.None,BluePrintModel.BluePrintType.None);
				}
                RecordLevelStatusForReplay (PlayerData.ActionType.Level_Complete);
            }
			else
			{
				GameObject missionCompleted = GameManager.Instance.uiManager.CreateScreen("Victory/MissionCompleted_New",true,string.Empty,true);
				// Unlike PVP, campaign wins count toward exactly one quest: the first win (streak
				// 1) goes to WinCampaignLevel, and later consecutive wins go only to
				// WinConsecutiveCampaign.
				GameManager.Instance.gameSessionHandler.gameSession.campaignWinStreakCount++;
				
				if(GameManager.Instance.gameSessionHandler.gameSession.campaignWinStreakCount > 1)
				{
					GameManager.Instance.questManager.UpdateInGameQuest(GenericQuestType.WinConsecutiveCampaign,1,WeaponType.None,BluePrintModel.BluePrintType.None);
				}
				else
				{
					GameManager.Instance.questManager.UpdateInGameQuest(GenericQuestType.WinCampaignLevel,1,WeaponType.None,BluePrintModel.BluePrintType.None);
				}
				// The achievement is reported at 100 only when the user is authenticated with the
				// game center manager; otherwise nothing is reported.
				if(GameManager.Instance.gameCenterManager.IsUserAuthenticated())
				{
					GameManager.Instance.gameCenterManager.ReportAchievementProgress(GPGSIds.achievement_finish_level, 100);
				}

				missionCompleted.transform.SetParent(Instance.mainDriver.canvas.transform,false);

				if(briefCaseColor != string.Empty)
				{
					missionCompleted.GetComponent<MissionCompleteScene>().updatebriefCase(briefCaseColor);
				}
				
				missionCompleted.GetComponent<MissionCompleteScene>().UpdateScreenForSuccess();

                // While CampaignTutorialLevel is below stage IV, finishing L1, L2 or the level
                // numbered GameConstants.CT_COMPLETED_STAGEIII schedules the tutorial-progress
                // save 0.5 s later. Other levels save nothing in this block. Past stage IV the
                // session is saved at once.
                if (GameManager.Instance.gameSessionHandler.CampaignTutorialLevel < GameConstants.CT_COMPLETED_STAGEIV)
                {
                    if (GameManager.Instance.gameSessionHandler.currentLevel == "L1")
                    {
                        Invoke("SetCampaignLevelTutorialFinishedOnDelay", 0.5f);
                    }
                    else if (GameManager.Instance.gameSessionHandler.currentLevel == "L2")
                    {
                        Invoke("SetCampaignLevelTutorialFinishedOnDelay", 0.5f);
                    }
                    else if (GameManager.Instance.gameSessionHandler.currentLevel == "L" + GameConstants.CT_COMPLETED_STAGEIII)
                    {
                        Invoke("SetCampaignLevelTutorialFinishedOnDelay", 0.5f);
                    }
                }
                else
                {
                    GameManager.Instance.gameSessionHandler.SaveAndUploadSession();
                }
			}
		}

        // Play tests save the base session. Campaign levels, meaning everything except PVP and
        // tutorials (replays have already returned), go through SaveLevelsData, which also unlocks
        // the next level.
        if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST)
        {
            GameManager.Instance.gameSessionHandler.SaveBaseSession();
        }
        
        else if (GameManager.Instance.levelStates.LevelType != LOADED_LEVEL_TYPE.PVP &&
            GameManager.Instance.levelStates.LevelType != LOADED_LEVEL_TYPE.CAMPAIGN_TUTORIAL)
        {
            SaveLevelsData();
        }
	}

    /// <summary>
    /// Runs by Invoke after the victory screen appears. It copies CurrentCampaignLevel into
    /// CampaignTutorialLevel and uploads the session.
    /// </summary>
    private void SetCampaignLevelTutorialFinishedOnDelay()
    {
        GameManager.Instance.gameSessionHandler.CampaignTutorialLevel = GameManager.Instance.gameSessionHandler.CurrentCampaignLevel;
        GameManager.Instance.gameSessionHandler.SaveAndUploadSession();
    }

	public void OnDestroy()
	{
		// Clearing the static instance makes Instance search again in the next scene instead of
		// returning this destroyed manager.
		applicationIsQuitting = true;
		instance = null;
		playerController = null;
		enemyController = null;
		levelLoader = null;
		unlockTriggersController = null;
		componentLoader = null;
		JoyStickController = null;
		ComputerHackEffect = null;
		MachineGunEffect = null;
		damageController = null;
		lootController = null;
	}


	//ComputerHack effect methods
	public void ShowComputerHackEffect(Vector3 position)
	{
		// A single shared effect object is reused, so a second call moves the one already shown
		// instead of creating another.
		ComputerHackEffect.SetActive(true);
		ComputerHackEffect.transform.position = position;
	}

	public void DisableComputerHackEffectWithDelay()
	{
		// Hides the effect 1.5 s later through Unity's Invoke.
		Invoke ("DisableComputerHackEffect", 1.5f);
	}

	public void DisableComputerHackEffect()
	{
		// Also removes any timeManager timer registered with this same callback, so the effect
		// hides cleanly whether a timer or Invoke triggered it. The null checks let it run during
		// scene teardown.
		if (Instance != null) {
			if (timeManager != null) {
				timeManager.RemoveTimer (new OnCompletion(Instance.DisableComputerHackEffect));
			}
			if (ComputerHackEffect != null) {
				ComputerHackEffect.SetActive (false);
			}
		}
	}

	//machineGun effect methods
	public void ShowMachineGunEffect(Vector3 position)
	{
		// Works like the computer-hack effect, but nothing here hides it automatically;
		// DisableMachineGunEffect must be called.
		MachineGunEffect.SetActive(true);
		MachineGunEffect.transform.position = position;
	}
	public void DisableMachineGunEffect()
	{
		MachineGunEffect.SetActive(false);
	}

	public void UpdateAnalyticsData(string key,int value)
	{
		// Adds value to a key that is already present and never creates new keys. For example,
		// "xpReceived" at "0" plus 25 becomes "25", and another 10 makes it "35". An empty stored
		// string is replaced by value. The stored value must parse as an integer.
		if(analyticsData != null && analyticsData.ContainsKey(key))
		{
			string storedValue = analyticsData[key].ToString();
			if(storedValue.Length > 0)
			{
				int finalValue = int.Parse(storedValue) + value;
				analyticsData[key] = string.Empty+finalValue;
			}
			else
			{
				analyticsData[key] = string.Empty+value;
			}
		}
	}

	/// <summary>
	/// Overwrites only keys that already exist, as a numeric string; unknown keys are ignored.
	/// </summary>
	public void SetAnalyticsData(string key,int value)
	{
		if(analyticsData != null && analyticsData.ContainsKey(key))
		{
			analyticsData[key] = string.Empty+value;
		}
	}


	public void FireAnalytics(string eventName, int starsCount = 0)
	{
        if (analyticsData == null)
            return;

        // Both values are written into the shared dictionary, so later events and GetAnalyticsData
        // see the last duration and star count.
        analyticsData["battleDuration"] = Instance.timeManager.GetGameDuration().ToString();
		analyticsData["starsReceived"] = string.Empty+starsCount;
		AnalyticsManager.FireAnalyticsEvent(eventName,analyticsData);
	}

	/// <summary>
	/// Builds a dictionary with the player level, the session level and the source. count goes
	/// under the colour matching type and "0" under the other three. For example, Red with 3 gives
	/// blue "0", orange "0", red "3", yellow "0". A type outside the four cases adds no colour
	/// keys.
	/// </summary>
	public void FireAnalyticsForBluePrints(BluePrintModel.BluePrintType type, int count,string source = null)
	{
		LevelModel levelData = null;
		if(GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST || GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP)
		{
			levelData = GameManager.Instance.skDataHolder.GetLevel("BaseBuilder");
		}
		else
		{
			levelData = GameManager.Instance.skDataHolder.GetLevel(GameManager.Instance.gameSessionHandler.currentLevel);
		}

		Dictionary<string,object> bluePrintAnalytics = new Dictionary<string, object>();
		bluePrintAnalytics.Add("currenPlayerLevel",GameManager.Instance.gameSessionHandler.level.ToString());
		bluePrintAnalytics.Add("securitylevelnumber", GameManager.Instance.gameSessionHandler.gameSession.level.ToString());

		bluePrintAnalytics.Add("sourceType",source);

		switch (type)
		{
		case BluePrintModel.BluePrintType.Blue:

			bluePrintAnalytics.Add("blue", string.Empty + count);
			bluePrintAnalytics.Add("orange","0");
			bluePrintAnalytics.Add("red","0");
			bluePrintAnalytics.Add("yellow","0");
			break;

		case BluePrintModel.BluePrintType.Yellow:
			
			bluePrintAnalytics.Add("blue","0");
			bluePrintAnalytics.Add("orange","0");
			bluePrintAnalytics.Add("red","0");
			bluePrintAnalytics.Add("yellow",string.Empty + count);
			
			break;

		case BluePrintModel.BluePrintType.Red:

			bluePrintAnalytics.Add("blue","0");
			bluePrintAnalytics.Add("orange","0");
			bluePrintAnalytics.Add("red", string.Empty + count);
			bluePrintAnalytics.Add("yellow","0");
			
			break;

		case BluePrintModel.BluePrintType.Orange:
			
			bluePrintAnalytics.Add("blue","0");
			bluePrintAnalytics.Add("orange",string.Empty + count);
			bluePrintAnalytics.Add("red","0");
			bluePrintAnalytics.Add("yellow","0");
			
			break;
		}
	}

	public void FireAnalyticsForBattleQuit(string eventName)
	{
		if(analyticsData == null)
			return;
		
		// The keys are removed from the shared dictionary itself, not from a copy. After this,
		// UpdateAnalyticsData and SetAnalyticsData ignore them. FireAnalytics adds starsReceived
		// back through its indexer, but xpReceived stays gone.
		if (analyticsData.ContainsKey ("starsReceived")) {
			analyticsData.Remove ("starsReceived");
		}		
		if (analyticsData.ContainsKey ("xpReceived")) {
			analyticsData.Remove ("xpReceived");
		}
		AnalyticsManager.FireAnalyticsEvent(eventName,analyticsData);
	}

	/// <summary>
	/// Returns the live dictionary, not a copy, so a caller's changes reach every later event.
	/// </summary>
	public Dictionary<string,object> GetAnalyticsData()
	{
		return analyticsData;
	}

	/// <summary>
	/// Unsubscribes first, so this alert's handler cannot run twice, then resets the replay. A true
	/// status or the back action loads the base builder editor. Otherwise playReplay is set and the
	/// "Mission" scene reloads as a level replay.
	/// </summary>
	private void ReplayAlertDismissed(bool status, bool isBack)
	{
        GameManager.Instance.uiManager.AlertControllerInstance.AlertDismissAction -= ReplayAlertDismissed;
        GameManager.Instance.replayManager.resetReplay();

		if(status == true || isBack)
		{
            GameManager.Instance.LoadScene ("BaseBuilder", "", LOADED_LEVEL_TYPE.BASEB_UILDER_EDITOR);
		}
		else
		{
            GameManager.Instance.replayManager.playReplay = true;
            GameManager.Instance.LoadScene ("Mission", "", LOADED_LEVEL_TYPE.LEVEL_REPLAY);
		}
	}

	/// <summary>
	/// Spawns the FX_LevelEnd prefab at position. It adds a trigger BoxCollider2D with the given
	/// size and offset plus a TutorialTrigger, and names the object so it can be told apart. Every
	/// call creates a new object.
	/// </summary>
	public void CreateTutorialEffect(Vector3 position, Vector2 offset, Vector2 size, string name)
	{
		GameObject effect = Instantiate (Resources.Load ("Prefabs/Effects/FX_LevelEnd")) as GameObject;
		effect.transform.position = position;
		effect.AddComponent<BoxCollider2D> ();
		effect.GetComponent<BoxCollider2D>().isTrigger = true;
		effect.GetComponent<BoxCollider2D>().size = size;
		effect.GetComponent<BoxCollider2D>().offset = offset;
		effect.AddComponent<TutorialTrigger> ();
		effect.name = name;
	}
}
