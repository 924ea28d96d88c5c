using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Lives across scenes and holds the managers. On start it runs the launch: bootstrap of the local
/// files, splash, the server login, the initial asset bundles, then the first scene.
/// </summary>
public class GameManager : MonoBehaviour
{
	public static GameManager Instance;

	public GameSessionHandler gameSessionHandler;
	public SKDataHolder skDataHolder;
	public UIManager uiManager;
	public LevelStates levelStates;
	public ReplayManager replayManager;
	public PVPController pvpController;
	public QuestManager questManager;
	public SceneSwitcher sceneSwitcher;
	public SKApiHandler skApiHandler;
	public SKPvPHandler skPvPHandler;
	public SKDataRefiner skDataRefiner;
	public TimeManager timeManager;
	public AssetBundleManager assetBundleManager;
	public BriefCaseController briefCaseController;
	public OffersController offersController;
	public NativeHandler nativeHandler;
	public GameCenterManager gameCenterManager = new GameCenterManager();
	public GameObject splashContainer;
	public GameObject sceneLoadingPanel;

	public string CurrentBaseName = string.Empty;
	public string currentLevelCode;
	public int recentCompletedLevel;
	public GamePlayType gamePlayType;
	public string currentGameVersion;
	public string countryCode = string.Empty;
	public bool isOfflineMode;
	public bool isOfflineSessionSync;
	public bool isBaseModeActive;
	public bool IsTrajectoryControlReversed;
	public bool hardLevelSelected;
	public string currentLeaderBoardGuestName;
	public bool tutorialPVPCompleted;
	public bool tutorialLevelSuccess;
	public bool isRestartingMission;
	public bool isPvpTutorialShowing;
	public bool propsRemovedOnupgrade;
	bool launchCompleted;

	/// <summary>
	/// The objects the launch scene would hold are made here: the internet checker, the ad manager,
	/// the native bridge, the back key, the splash and the scene loading panel.
	/// </summary>
	void Awake()
	{
		if (Instance != null && Instance != this)
		{
			Destroy(gameObject);
			return;
		}
		Instance = this;
		DontDestroyOnLoad(gameObject);
		currentGameVersion = Application.version;

		new GameObject("Internet").AddComponent<InternetValidator>();
		new GameObject("AdManager").AddComponent<AdManager>();
		new GameObject("Native").AddComponent<NativeCallbackListener>();
		nativeHandler = new NativeHandler();
		LocalizationManager.Instance.LoadUsingSystemLanguage();

		levelStates = new LevelStates();
		sceneSwitcher = new SceneSwitcher();
		assetBundleManager = new AssetBundleManager();
		uiManager = new UIManager();
		uiManager.Init();

		gameSessionHandler = gameObject.AddComponent<GameSessionHandler>();
		skApiHandler = gameObject.AddComponent<SKApiHandler>();
		skPvPHandler = gameObject.AddComponent<SKPvPHandler>();
		skDataRefiner = gameObject.AddComponent<SKDataRefiner>();
		replayManager = gameObject.AddComponent<ReplayManager>();
		pvpController = gameObject.AddComponent<PVPController>();
		questManager = gameObject.AddComponent<QuestManager>();
		timeManager = gameObject.AddComponent<TimeManager>();
		briefCaseController = gameObject.AddComponent<BriefCaseController>();
		offersController = gameObject.AddComponent<OffersController>();
		gameObject.AddComponent<IAPController>();
		gameObject.AddComponent<PushNotifications>();
		gameObject.AddComponent<SessionSyncHandler>();
		gameObject.AddComponent<BackButtonController>();

		splashContainer = new GameObject("SplashContainer");
		splashContainer.AddComponent<SplashLoader>();

		sceneLoadingPanel = new GameObject("SceneLoadingPanel");
		sceneLoadingPanel.transform.SetParent(transform, false);
		SceneLoadingAnim loadingAnim = sceneLoadingPanel.AddComponent<SceneLoadingAnim>();
		loadingAnim.animContainer = new GameObject("AnimContainer");
		loadingAnim.animContainer.transform.SetParent(sceneLoadingPanel.transform, false);
		loadingAnim.anim = loadingAnim.animContainer.AddComponent<Animator>();
		System.Func<string, GameObject> hint = name => { GameObject part = new GameObject(name); part.transform.SetParent(loadingAnim.animContainer.transform, false); return part; };
		loadingAnim.hintObjects = new GameObject[] { hint("Hint") };
		loadingAnim.riffleActionHint = hint("RiffleActionHint");
		loadingAnim.shoeKnifeActionHint = hint("ShoeKnifeActionHint");
		loadingAnim.knifeActionHint = hint("KnifeActionHint");
		loadingAnim.umbrellaGunActionHint = hint("UmbrellaGunActionHint");
		loadingAnim.poisonDartActionHint = hint("PoisonDartActionHint");
		loadingAnim.cufflinMineActionHint = hint("CufflinMineActionHint");
		loadingAnim.gunActionHint = hint("GunActionHint");

		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	void OnDestroy()
	{
		SceneManager.sceneLoaded -= OnSceneLoaded;
	}

	/// <summary>
	/// Analytics events not uploaded yet are kept in a file for the next start.
	/// </summary>
	void OnApplicationQuit()
	{
		SKAnalytics.Instance.movePendingDataToMainFile();
	}

	/// <summary>
	/// Back from the background after the launch, the game asks the server whether it holds newer
	/// game info or a newer save, and reloads if it does.
	/// </summary>
	void OnApplicationPause(bool isPaused)
	{
		if (isPaused || !launchCompleted || isOfflineMode)
			return;
		StartCoroutine(skApiHandler.CheckForUpdatesFromSkOnGameActive((bool reload) =>
		{
			if (reload)
				ReloadGame();
		}));
	}

	/// <summary>
	/// The bootstrap comes first because it copies the intro video that the splash plays.
	/// </summary>
	void Start()
	{
		new Bootstrap().InitProcess(OnBootStrapCompleted);
	}

	void OnBootStrapCompleted()
	{
		Debug.Log("Launch: local files ready in " + Utility.DataPathWithDirectory());
		splashContainer.GetComponent<SplashLoader>().InitProcess(OnSplashCompleted);
	}

	void OnSplashCompleted()
	{
		Debug.Log("Launch: splash done, syncing with " + GameConstants.URL_PREFIX);
		skApiHandler.ProcessSkOperations(OnSkOperationsCompleted);
	}

	void OnSkOperationsCompleted()
	{
		Debug.Log("Launch: user " + skApiHandler.Username + " synced, game info and session ready");
		StartCoroutine(LaunchGame());
	}

	IEnumerator LaunchGame()
	{
		yield return assetBundleManager.DownloadInitialAssets(skDataHolder.assetBundles);
		splashContainer.GetComponent<SplashLoader>().RemoveSplashImage();
		StartUserSession();
		launchCompleted = true;
		gameCenterManager.AuthenticateUser(OnGameCenterAuthenticated);
	}

	/// <summary>
	/// A signed-in player's save is linked to the Play Games id, or replaced by the save the server
	/// holds for that id.
	/// </summary>
	void OnGameCenterAuthenticated(bool success)
	{
		if (success)
			GetComponent<SessionSyncHandler>().CheckForSessionSyncOptions(gameCenterManager.gameCenterId, null);
	}

	/// <summary>
	/// Sets up the loaded session's controllers and services, then opens the first scene: the
	/// campaign map while the base builder is still locked, otherwise the base.
	/// </summary>
	void StartUserSession()
	{
		IsTrajectoryControlReversed = gameSessionHandler.userInfo.trajectroyReversed;
		SoundManager.Instance.UpdateAudioSettings();
		briefCaseController.SetUpBriefCaseList();
		questManager.SyncAllQuests();
		offersController.ReadAllOffers();
		List<StoreModel> products = skDataHolder.storeInfo.FindAll(store => !string.IsNullOrEmpty(store.productIdentifier));
		products.AddRange(skDataHolder.specialPacks);
		List<string> productIds = products.ConvertAll(store => store.productIdentifier);
		productIds.AddRange(skDataHolder.purchasePacks.ConvertAll(pack => pack.productIdentifier));
		GetComponent<IAPController>().InitializePurchasing(productIds.ToArray());
		AdManager.Instance.Initialize();
		SKAnalytics.Instance.GetPendingEventDataFromFile();
		SKAnalytics.Instance.onSessionStart(gameSessionHandler.level);
		pvpController.GetBattleLogsForPlayer();
		CancelInvoke("CountActiveTime");
		InvokeRepeating("CountActiveTime", 1f, 1f);

		if (gameSessionHandler.CurrentCampaignLevel <= GameConstants.CT_COMPLETED_STAGEIII && gameSessionHandler.gameSession.BBCompletedStage != GameSession.BaseBuilderStages.StageII)
		{
			LoadScene("LevelMapScene");
		}
		else
		{
			LoadScene("BaseBuilder", string.Empty, LOADED_LEVEL_TYPE.BASEB_UILDER_EDITOR);
		}
	}

	/// <summary>
	/// Seconds played today, which the play-time rewards are measured against.
	/// </summary>
	void CountActiveTime()
	{
		gameSessionHandler.gameSession.currentDayActiveTime++;
	}

	/// <summary>
	/// The loading scene gets the loader that takes it on to the requested scene.
	/// </summary>
	void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		if (scene.name == "SceneSwitcher")
		{
			new GameObject("SceneLoader").AddComponent<SceneLoader>();
		}
	}

	public void LoadScene(string scene, string baseName = "", LOADED_LEVEL_TYPE levelType = LOADED_LEVEL_TYPE.NONE, float progressTime = 1.5f)
	{
		CurrentBaseName = baseName;
		levelStates.LevelType = levelType;
		sceneSwitcher.LoadLevelAsynchrounously(scene, progressTime);
	}

	public void EnableSceneLoadAnim(bool status)
	{
		sceneLoadingPanel.GetComponent<SceneLoadingAnim>().animContainer.SetActive(status);
	}

	/// <summary>
	/// A watched video grants the video reward in intel or in energy.
	/// </summary>
	public void ShowVideoAd(bool isIntel)
	{
		AdManager.Instance.ShowAd((bool success) =>
		{
			if (!success)
				return;
			gameSessionHandler.gameSession.SetVideoWatchedTime();
			if (isIntel)
				gameSessionHandler.UpdateScore(0, skDataHolder.masterValues.videoIntelReward, 0, 0);
			else
				gameSessionHandler.AddPurchasedEnergy(skDataHolder.masterValues.videoEnergyReward);
			gameSessionHandler.SaveAndUploadSession();
		});
	}

	public void ShowWatchVideoAlert()
	{
		if (isOfflineMode || !gameSessionHandler.canShowVideoAd())
			return;
		uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("freeIntel"), "+" + skDataHolder.masterValues.videoIntelReward,
			LocalizationManager.Instance.GetText("notNow"), LocalizationManager.Instance.GetText("get"), AlertType.NormalOkCancelAlert);
		uiManager.AlertControllerInstance.AlertDismissAction += OnWatchVideoAlertDismissed;
	}

	void OnWatchVideoAlertDismissed(bool isRightButton, bool isBackButton)
	{
		uiManager.AlertControllerInstance.AlertDismissAction -= OnWatchVideoAlertDismissed;
		if (isRightButton)
			ShowVideoAd(true);
	}

	/// <summary>
	/// Shows and pays the rewards of the level just reached.
	/// </summary>
	public void ShowLevelUpAlertWithInfo()
	{
		int level = gameSessionHandler.level;
		SKLevelsInfo levelInfo = skDataHolder.levelsInfo[level - 1];
		if (levelInfo.income != null)
			gameSessionHandler.UpdateScore(0, levelInfo.income.intel, levelInfo.income.badges);
		gameSessionHandler.energyController.RefineEnergyTimers();
		Dictionary<string, object> info = new Dictionary<string, object>();
		info.Add("name", level.ToString());
		info.Add("intelReward", levelInfo.income != null ? levelInfo.income.intel.ToString() : string.Empty);
		info.Add("xpReward", levelInfo.points.ToString());
		info.Add("badgesReward", levelInfo.income != null && levelInfo.income.badges > 0 ? levelInfo.income.badges.ToString() : string.Empty);
		info.Add("weapon", levelInfo.rewardWeaponCode ?? string.Empty);
		GameObject levelUpScreen = uiManager.panelSwitcher.LoadPopup("LevelUpScreen");
		levelUpScreen.GetComponent<LevelUpScreen>().updateUI(info);
	}

	public void ShowDailyRewardsUI()
	{
		uiManager.CreateScreen("DailyRewardsPanel", true);
	}

	/// <summary>
	/// Opens the daily rewards once the reward time has passed since the last one was collected.
	/// </summary>
	public void ShowDailyReward()
	{
		if (ServerTimer.Instance.ServerTimeStamp - gameSessionHandler.gameSession.dailyReward.lastRewardTimeStamp >= skDataHolder.masterValues.dailyRewardsTime)
			ShowDailyRewardsUI();
	}

	public void ShowSubscriptionUI()
	{
		uiManager.CreateScreen("SubscriptionRewardsAlert", true);
	}

	/// <summary>
	/// Grants the reward for the rank reached in the league that has ended, once: the rewards of the
	/// player's honour league, as the leaderboard shows them.
	/// </summary>
	public void ProcessLeagueRewards()
	{
		GameSession gameSession = gameSessionHandler.gameSession;
		int rank = gameSession.currentLeagueRank;
		gameSession.currentLeagueRank = 0;
		HonoryLeaguesModal league = skDataHolder.GetHonorLeagueForPoints(gameSessionHandler.honorPoints);
		if (league != null && rank <= league.leagueRewards.Length)
		{
			Cost reward = league.leagueRewards[rank - 1].reward;
			gameSessionHandler.UpdateScore(0, reward.intel, reward.badges, 0);
			GameObject rewardsAlert = uiManager.CreateScreen("LeagueRewardsAlert", true);
			rewardsAlert.GetComponent<LeagueRewardsAlert>().SetUi(rank, reward.intel, reward.badges);
		}
		gameSessionHandler.SaveAndUploadSession();
	}

	public void GetLeaderBoard()
	{
		skApiHandler.GetLeaderBoardInfo();
	}

	public void refreshLeagueLeaderBoards()
	{
		skApiHandler.GetLeagueLeaderBoardInfo();
		skApiHandler.GetGlobalLeaderBoardInfo();
	}

	/// <summary>
	/// Downloads the player's base and opens it in the mission scene to look at.
	/// </summary>
	public void ViewLeaderBoardProfile(string username)
	{
		skApiHandler.CheckAndDownloadLeaderBoardSession(username, (bool success) =>
		{
			if (!success)
			{
				EnableSceneLoadAnim(false);
				return;
			}
			gameSessionHandler.pvpGameSession = GameSession.LoadFromPVPFile();
			MissionBaseModel.SavePvpSessionToReplayPath(gameSessionHandler.pvpGameSession.missionbase);
			LoadScene("Mission", string.Empty, LOADED_LEVEL_TYPE.VIEW_PROFILE, 2.5f);
		});
	}

	/// <summary>
	/// Replaces the local session and tutorial files with the defaults and loads them.
	/// </summary>
	public void RefreshUserSession()
	{
		File.Delete(Utility.DataPathWithDirectory("ServerDB") + "/GameSession.json");
		Directory.Delete(Utility.DataPathWithDirectory("Tutorial"), true);
		new Bootstrap().MoveBasicFilesToDocPath();
		gameSessionHandler.ResumeUserSession();
	}

	/// <summary>
	/// Logs in again and reopens the first scene with the session the server holds.
	/// </summary>
	public void ReloadGame()
	{
		skApiHandler.ProcessSkOperations(StartUserSession);
	}

	public void ResetGame()
	{
		RefreshUserSession();
		gameSessionHandler.SaveAndUploadSession(true, true);
		StartUserSession();
	}

	public void DeleteUserFromServer()
	{
		skApiHandler.DeleteUser();
	}

	public void CheckForPlayerRevive()
	{
		LevelManager.Instance.playerController.ReviveFinished();
	}
}
