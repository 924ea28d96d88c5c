/*
 * Holds the player's live progress (level, xp, intel, badges, honor points, shield and energy
 * timers) in plain fields and keeps them in step with a GameSession. ResumeUserSession loads the
 * session and replay data from file, copies values into these fields, fills in defaults and fixes
 * up daily-reward and campaign data. UpdateScore, the cap methods and the purchase methods then
 * change the fields while the game runs. SaveAndUploadSession copies the fields back, stamps the
 * local time, writes the files and can upload. A store briefcase purchase runs as a chain of
 * delayed calls that pass state through the storeData, rewards and animatingBriefcase fields. Most
 * members dereference gameSession or energyController, so ResumeUserSession must run before them.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
public class GameSessionHandler : MonoBehaviour
{
	/// <summary>
	/// The player's own session; nearly every member reads or writes it. Setters below write to it
	/// without a null check.
	/// </summary>
	public GameSession gameSession;
	/// <summary>
	/// The opponent's session. ObjectOccurence reads it when isOpp is true, and
	/// GetUpgradeLevelForEnemy reads its enemies in PVP levels.
	/// </summary>
	public GameSession pvpGameSession;
	public UserInfo userInfo;

	/// <summary>
	/// These are the live copies of the score values: ResumeUserSession fills them from gameSession
	/// and SaveAndUploadSession writes them back, so a score value changed directly on gameSession
	/// in between is overwritten at the next save.
	/// </summary>
	public int level;
	public int xp;
	public long intel;
	public int badges;
	/// <summary>
	/// Intel cap enforced by UpdateScore unless forceAdd is set. SetMaxIntelCap adds to it;
	/// ResetMaxIntelCap and UpdateIntelMaxCapOnBaseSaveSuccess replace it.
	/// </summary>
	public long totalIntelStorage;
	public int totalServer;
	/// <summary>
	/// Backing value for CurrentCampaignLevel. The getter only ever raises it; only the setter can
	/// lower it.
	/// </summary>
	private int campaignLevelNumber;
	public int honorPoints;

	/// <summary>
	/// Built from and compared with ServerTimer.Instance.ServerTimeStamp; purchases add hours
	/// multiplied by 3600 to them.
	/// </summary>
	public long shieldEndTime;
	public long shieldCoolDown;
	public long energyFreeTime;

	public int attacksWon;
	public int defenseWon;

	public string currentEpisode;
	public string currentLevel;

	public List<ArmoryModel> selectedArmories;
	public LevelUpValidator levelValidator = new LevelUpValidator();

	/// <summary>
	/// Raised by UpdateScore with the deltas that were passed in, not with the new totals, after
	/// badges and intel have been clamped.
	/// </summary>
	public UnityAction<int, long, int, int> OnUpdateScore;

	public UnityAction<BluePrintModel.BluePrintType, int> OnUpdateBluePrint;

	public EnergyController energyController;

	public int weeklyHonorPoints;

	/// <summary>
	/// Rolled briefcase results, kept here because showBriefCaseRewardsAlert reads them two seconds
	/// after AddPurchasedBriefCase sets them.
	/// </summary>
	private int randomIntel;
	private int randomBadges;
	private Dictionary<string, int> rewards = new Dictionary<string, int>();

	void Awake()
	{
		// Loading in Awake makes userInfo available before any Start method runs.
		LoadLocalUserDeatils();

	}

	void Start()
	{

	}

	public int GameLevel
	{
		get
		{
			return this.level;
		}
	}

	/// <summary>
	/// Scans the level codes of the first episode, strips the prefix, parses the number and returns
	/// the highest value seen so far. For example, "L1", "L4" and "L2" give 4. If the field was set
	/// to 10 earlier, the getter still returns 10.
	/// </summary>
	public int CurrentCampaignLevel
	{
		get
		{
			List<EpisodeModel> episodeModals = GameManager.Instance.gameSessionHandler.gameSession.episodeData;
			if (episodeModals.Count >= 1)
			{
				List<LevelModel> levelModels = episodeModals[0].AllLevels;
				for (int i = 0; i < levelModels.Count; i++)
				{
					string levelModelCode = levelModels[i].objectCode;
					if (levelModelCode != null)
					{
						// TrimStart removes every leading 'L', so "L12" becomes "12". A code that
						// is only "L" becomes empty and is skipped; any other non-digit left over
						// makes int.Parse throw.
						levelModelCode = levelModelCode.TrimStart('L');
						if (levelModelCode != String.Empty)
						{
							int levelCode = int.Parse(levelModelCode);
							if (levelCode > campaignLevelNumber)
							{
								campaignLevelNumber = levelCode;
							}
						}
					}
				}
				return campaignLevelNumber;
			}
			// With no episodes the getter returns 1 and leaves campaignLevelNumber unchanged.
			return 1;

		}
		set
		{
			campaignLevelNumber = value;
		}
	}

	public bool ActiveBase
	{
		get
		{
			// A missing session reads as an active base.
			return (gameSession == null ? true : gameSession.inactiveMissionBase.isActiveBase);
		}
		set
		{
			if (gameSession != null)
			{
				gameSession.inactiveMissionBase.isActiveBase = value;
			}

			// The save button text is refreshed only when the base becomes inactive. If no child
			// named "BaseBuilderOptions" sits directly under the main canvas, nothing happens.
			if (gameSession != null && !gameSession.inactiveMissionBase.isActiveBase)
			{
				Transform overrideTransform = MainCanvas.MainCanvasInstance.transform.Find("BaseBuilderOptions");
				if (overrideTransform != null)
				{
					overrideTransform.GetComponent<BaseBuilderOptionsController>().UpdateSaveButtonText();
				}
			}
		}
	}


	public int CampaignTutorialLevel
	{
		get
		{
			// SKIP_TUTORIAL overrides stored progress in all four tutorial getters. The setters
			// still write to gameSession, which must be loaded.
			if (GameConstants.SKIP_TUTORIAL) {
				return 9;
			} else
				return gameSession.lvlTutDone;
		}
		set
		{
			gameSession.lvlTutDone = value;
		}
	}

	public bool BaseBuilderTutorialFinished
	{
		get
		{
			if (GameConstants.SKIP_TUTORIAL) {
				return true;
			} else
				return (gameSession != null ? gameSession.baseTutDone : false);
		}
		set
		{
			
			gameSession.baseTutDone = value;
		}
	}

	public bool PVPTutorialFinished
	{
		get
		{
			if (GameConstants.SKIP_TUTORIAL) {
				return true;
			} else
				return (gameSession != null ? gameSession.pvpTutDone : false);
		}
		set
		{


			gameSession.pvpTutDone = value;
		}
	}
	public bool PVPRevangeTutorialFinished
	{
		get
		{
			if (GameConstants.SKIP_TUTORIAL) {
				return true;
			} else
				return (gameSession != null ? gameSession.pvpRevangeTutDone : false);
		}
		set
		{


			gameSession.pvpRevangeTutDone = value;
		}
	}

	public void UpdateHud()
	{
		// Returns early when the canvas exists but has no HUD view. When the canvas itself is
		// null, the second check fails too, so nothing is updated.
		if (MainCanvas.MainCanvasInstance != null && MainCanvas.MainCanvasInstance.hudView == null) {
			return;
		}

		if (MainCanvas.MainCanvasInstance != null && MainCanvas.MainCanvasInstance.hudView != null && (MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>() != null))
		{
			// The HUD always receives the current totals, not the deltas.
			MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().UpdateHUDUI(xp, intel, badges, level);
		}
	}

	public void UpdateScore(int _xp = 0, long _intel = 0, int _badges = 0, int _level = 0, bool forceAdd = false)
	{
		// In play-test levels score changes are dropped entirely: no event, no HUD refresh and no
		// upgrade check.
		if (GameManager.Instance.levelStates != null && GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST)
		{
			return;
		}

		// Only positive xp counts. For example, xp 90 plus 15 gives 105, and the validator then
		// checks 105 against the current level.
		if (_xp > 0)
		{
			xp += _xp;
			levelValidator.CheckForLevelUp(xp, GameLevel);
		}

		// _level is added as a delta, not assigned, and is mirrored into userInfo so both stay
		// equal.
		if (_level > 0)
		{
			level += _level;
			GameManager.Instance.gameSessionHandler.userInfo.userGameLevel = level;
		}

		// A negative _badges spends badges; the total is clamped at zero, so spending 5 from 3
		// leaves 0.
		badges += _badges;

		if (badges < 0)
			badges = 0;

		// Any spend counts as a single SpendIntel quest step, whatever the amount.
		if (_intel < 0)
		{
			GameManager.Instance.questManager.UpdateInGameQuest(GenericQuestType.SpendIntel, 1, WeaponType.None, BluePrintModel.BluePrintType.None);
		}
		long totalIntel = intel + _intel;

		// forceAdd skips the cap; intel purchases in BuyStoreItem use it, so purchased intel can
		// push the total above totalIntelStorage.
		if (forceAdd == true)
		{
			intel = totalIntel;
		}
		else if (forceAdd == false )
		{
			// With a cap of 300 and intel 250: +30 gives 280; +80 gives 330, so the next branch
			// fills to 300 and plays the drop-down animation.
			if (totalIntel <= totalIntelStorage)
			{
				intel = totalIntel;
			} else if (intel < totalIntelStorage && totalIntel > totalIntelStorage)
			{
				intel = totalIntelStorage;
				
				if (MainCanvas.MainCanvasInstance != null && MainCanvas.MainCanvasInstance.hudView != null && (MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>() != null)) {
					MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView> ().AnimateIntelDropDown ();
				}
			}
			else if(_intel < 0)
			{
				// Reached only when intel is already above the cap, e.g. intel 500 and cap 300
				// with -50 gives 450. A gain while at or above the cap matches no branch and is
				// discarded: intel 300 plus 10 stays 300.
				intel = totalIntel;
			}
		}
		if (intel < 0)
			intel = 0;
		if (totalIntelStorage < 0)
			totalIntelStorage = 0;
		
		// Listeners run after the HUD values are final but before the HUD itself is refreshed.
		if (OnUpdateScore != null)
			OnUpdateScore(_xp, _intel, _badges, _level);

		UpdateHud();

		// After any intel gain in the base builder, checkMaxEnoughIntel runs 1.1 seconds later.
		// Invoke finds it by name, so renaming that method stops the call without a compile error.
		string curLevel = GameManager.Instance.sceneSwitcher.CurrentLoadedLevel();
		if (_intel > 0 && curLevel == "BaseBuilder") {
			Invoke ("checkMaxEnoughIntel", 1.1f);
		}


	}

	public void SetMaxIntelCap(long maxIntel)
	{
		// maxIntel is a delta here. Neither cap method lowers intel to a smaller new cap; they
		// only clamp negatives.
		totalIntelStorage += maxIntel;
		if (totalIntelStorage < 0)
			totalIntelStorage = 0;
		if (intel < 0)
			intel = 0;


		UpdateHud();
	}

	public void ResetMaxIntelCap(long maxIntel)
	{
		// Replaces the cap outright instead of adding to it.
		totalIntelStorage = maxIntel;
		if (totalIntelStorage < 0)
			totalIntelStorage = 0;
		
		if (intel < 0)
			intel = 0;
		
		UpdateHud();
	}
	#region Save To File
	/// <summary>
	/// Updates the default scores.
	/// </summary>
	public void UpdateDefaultScores()
	{
		// Starting values come from the first level entry. The cap is the level-1 storage of two
		// entities added together. Without level data, fixed fallback numbers are used.
		List<SKLevelsInfo> levels = GameManager.Instance.skDataHolder.levelsInfo;

		if (levels != null && levels.Count > 0) {
			SKLevelsInfo levelModal = levels[0];
			level = 1;
			xp = 0;
			intel = levelModal.income.intel;
			badges = levelModal.income.badges;
			honorPoints = GameManager.Instance.skDataHolder.masterValues.defaultHonorPoints;
			// A positive server value wins over the default, here and in ResumeUserSession.
			if (GameManager.Instance.skApiHandler.serverHonorPoints > 0) {
				honorPoints = GameManager.Instance.skApiHandler.serverHonorPoints;
			}
			weeklyHonorPoints = 0;
			shieldEndTime = 0;
			shieldCoolDown = 0;
			energyFreeTime = 0;

			totalIntelStorage = GameManager.Instance.skDataHolder.GetMaxStorageForEntity ("oc3", "o1", 1).intel + GameManager.Instance.skDataHolder.GetMaxStorageForEntity("oc6", "o14", 1).intel;

		} else {
			level = 1;
			xp = 0;
			intel = 10;
			badges = 2;
			totalIntelStorage = 300;
		}
	}

	/// <summary>
	/// check daily reward is null then send new reward data. Check reward's expiry(time) 
	/// </summary>

	private void setDailyRewardData()
	{
		// Makes sure the session has a daily reward and decides whether to keep it, restart its
		// day count or swap it for the other reward code.
		if (gameSession.dailyReward == null) {
			gameSession.dailyReward = new DailyRewardsModal (); 
		} 
		// A reward with no timestamp and no object code has never been set up; it takes the
		// currently active reward and starts at day 0 from server startup time.
		if (gameSession.dailyReward.lastRewardTimeStamp == 0 && string.IsNullOrEmpty (gameSession.dailyReward.objectCode)) {
			DailyRewardsModal activeDailyReward = GameManager.Instance.skDataHolder.GetActiveDailyReward ();
			gameSession.dailyReward.categoryCode = activeDailyReward.categoryCode;
			gameSession.dailyReward.objectCode = activeDailyReward.objectCode;
			gameSession.dailyReward.lastRewardDay = 0;
			gameSession.dailyReward.lastRewardTimeStamp = ServerTimer.Instance.ServerStartupTime;


		} else if (GameManager.Instance.skDataHolder.IsDailyRewardActive (gameSession.dailyReward.objectCode)) {
			// When the active reward "o148" has reached day 7, it moves to "o176" if that one is
			// active; otherwise it stays and its day count restarts.
			if (gameSession.dailyReward.objectCode == "o148" && gameSession.dailyReward.lastRewardDay >= 7) {
				if (GameManager.Instance.skDataHolder.IsDailyRewardActive ("o176")) {
					setCurrentDailyRewardModal ("o176");
				} else {
					gameSession.dailyReward.lastRewardDay = 0;
				}
			}
			// A switch above sets lastRewardDay to 0, so this 30-day check cannot fire on the same
			// call right after a switch.
			if (gameSession.dailyReward.objectCode == "o176" && gameSession.dailyReward.lastRewardDay >= 30) {
				if (GameManager.Instance.skDataHolder.IsDailyRewardActive ("o148")) {
					setCurrentDailyRewardModal ("o148");
				} else {
					gameSession.dailyReward.lastRewardDay = 0;
				}
			}
		} else {
			// An inactive reward switches to the other code only if that one is active; otherwise
			// it is left as it is.
			if (gameSession.dailyReward.objectCode == "o148"    ) {
				if (GameManager.Instance.skDataHolder.IsDailyRewardActive ("o176")) {
					setCurrentDailyRewardModal ("o176");
				} 
			}
			else if (gameSession.dailyReward.objectCode == "o176") {
				if (GameManager.Instance.skDataHolder.IsDailyRewardActive ("o148")) {
					setCurrentDailyRewardModal ("o148");
				}
			}
		}
	}

	/// <summary>
	/// Sets current daily reward modal.
	/// </summary>
	/// <param name="code">object code.</param>

	void setCurrentDailyRewardModal(string code){
		// Only the codes and the day counter change; lastRewardTimeStamp keeps its previous value.
		DailyRewardsModal codeModal = GameManager.Instance.skDataHolder.GetDailyRewardByObjectCode (code);
		gameSession.dailyReward.categoryCode = codeModal.categoryCode;
		gameSession.dailyReward.objectCode = codeModal.objectCode;
		gameSession.dailyReward.lastRewardDay = 0;

	}


	public void LoadLocalUserDeatils()
	{
		userInfo = UserInfo.LoadFromFile();
	}

	public void ReloadBaseDataFromFile()
	{
		// Replaces gameSession only; the score fields are not refreshed from it.
		gameSession = GameSession.LoadFromFile(true);
	}

	public void ResumeUserSession()
	{
		// Replay slots are loaded with the session, so the replay controller must exist before
		// this call.
		gameSession = GameSession.LoadFromFile(true);
		GameManager.Instance.replayManager.timeSlotDataController.allTimeSlots = GameSession.LoadFromReplayFile ();
		level = gameSession.level;
		xp = gameSession.xp;
		intel = gameSession.intel;
		badges = gameSession.badges;
		honorPoints = gameSession.honorPoints;
		if(GameManager.Instance.skApiHandler.serverHonorPoints > 0){
			honorPoints = GameManager.Instance.skApiHandler.serverHonorPoints;
		}
		weeklyHonorPoints = gameSession.weeklyHonorPoints;
		// When online, the server's weekly value replaces the saved one, even if that value is
		// zero.
		if (!GameManager.Instance.isOfflineMode) {
			
			weeklyHonorPoints = GameManager.Instance.skApiHandler.serverWHP;
		}
		shieldEndTime = gameSession.shieldEndTime;
		shieldCoolDown = gameSession.shieldCoolDown;
		energyFreeTime = gameSession.energyFreeTime;
		attacksWon = gameSession.attacksWon;
		defenseWon = gameSession.defenseWon;
		totalIntelStorage = gameSession.intelCap;

		// -1 in all three of level, xp and intel marks a session that was never initialised, so
		// the defaults are filled in.
		if (level == -1 && xp == -1 && intel == -1)
		{
			UpdateDefaultScores();
		}


		// Reuses an existing EnergyController, so calling ResumeUserSession again does not stack
		// components.
		energyController = AddComponent<EnergyController>();
		// Both fix-ups need the freshly loaded gameSession. SetDeafultCampaignLevelData guarantees
		// an episode exists before CurrentCampaignLevel reads episodeData[0].
		setDailyRewardData ();
		SetDeafultCampaignLevelData();


		
			// Seconds since the Unix epoch, cast to int. localTimeStamp is written with the same
			// formula in SaveAndUploadSession, so a saved value larger than the current one means
			// the clock went back while the game was closed.
			DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
			int currentEpochTime = (int) (System.DateTime.UtcNow - epochStart).TotalSeconds;
			int localTimeStamp = gameSession.localTimeStamp;
			//Local Time stamp is greater than current EpochTime It means the time has been moved to Past , while the game is closed.
			if (localTimeStamp > 0 && currentEpochTime < localTimeStamp) {
			//sent an event indicating localtimestamp greater than current Epoch time
			Dictionary<string, object> properties = new Dictionary<string, object>();
			properties.Add ("playerlevel", string.Empty + GameManager.Instance.gameSessionHandler.level);
			properties.Add ("securitylevelnumber", string.Empty + GameManager.Instance.gameSessionHandler.FetchLevel ());
			properties.Add ("currentIntel", string.Empty + GameManager.Instance.gameSessionHandler.intel);
			properties.Add ("totalBadges", string.Empty + GameManager.Instance.gameSessionHandler.badges);
			properties.Add ("Honorpoints", string.Empty + GameManager.Instance.gameSessionHandler.honorPoints);


			AnalyticsManager.FireAnalyticsEvent 	("TIME_BACKWARD_DONE" , properties);





		}
	}

	/// <summary>
	/// Returns the component already on this object if there is one; otherwise it adds one.
	/// </summary>
	private T AddComponent<T>() where T : MonoBehaviour {
		T fetchComponent = GetComponent<T>();
		if (fetchComponent == null) {
			fetchComponent = gameObject.AddComponent<T>();
		}
		return fetchComponent;
	}

	/// <summary>
	/// Sets the default campaign level data.
	/// </summary>
	private void SetDeafultCampaignLevelData()
	{
		// Adds an "E1" episode with level "L1" unlocked only if none exists. On an empty list it
		// becomes index 0, which CurrentCampaignLevel reads.
		currentEpisode = "E1";
				List<EpisodeModel> allEpisode = gameSession.episodeData;
				EpisodeModel  episode = allEpisode.Find(e => e.objectCode == currentEpisode);
		if (episode == null) {
			EpisodeModel epiModal = new EpisodeModel ();
			epiModal.objectCode = currentEpisode;
			LevelModel levelM = new LevelModel ();
			levelM.objectCode = "L1";
			levelM.levelUnlocked = true;
			epiModal.AllLevels.Add (levelM);
			allEpisode.Add (epiModal);
		}
	}

	public List<GridItemModel> ObjectOccurence(string _object_code, string categoryCode = null, bool isOpp = false)
	{
		// Collects one entry per placed instance of an object code. Inventory entries are added
		// count times, so the result's Count is the total owned; for example, two placed rooms
		// plus an inventory item with count 3 gives 5.
		GameSession gameSessionToLookIn = gameSession;

		if (isOpp) {
			gameSessionToLookIn = pvpGameSession;
		}

		// isOpp is changed only after the session has been chosen, so in play tests it only stops
		// inventory from being counted.
		if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST) {
			isOpp = true;
		}

		MissionBaseModel activeMissionBase = null;
		if (gameSession != null)
		{
			// The inactive base is preferred whenever it is present; missionbase is used only when
			// it is null.
			if (gameSessionToLookIn.inactiveMissionBase != null)
			{
				activeMissionBase = gameSessionToLookIn.inactiveMissionBase;
			}
			else
			{
				activeMissionBase = gameSessionToLookIn.missionbase;
			}
		}
		
		List< GridItemModel > modals = new List<GridItemModel>();
		List<RoomModel> roomEntities = activeMissionBase.roomsList;
		List<EnemyModel> enemyEntities = activeMissionBase.enemies;
		List<InventoryModel> inventoryObjects = gameSessionToLookIn.inventory;

		// "oc3"/"oc4" search rooms, "oc9" searches enemies, and any other category (including
		// null) searches props and balconies inside rooms.
		if (categoryCode == "oc4" || categoryCode == "oc3")
		{
			foreach (RoomModel roomModal in roomEntities)
			{
				if (roomModal.objectCode == _object_code)
				{
					modals.Add(roomModal);
				}
			}

			// Inventory counts only for the player's own base; opponent and play-test lookups see
			// placed objects only.
			if (!isOpp)
			{
				foreach (InventoryModel obj in inventoryObjects)
				{
					if (obj.objectCode == _object_code)
					{
						for (int i = 0; i < obj.count; i++)
						{
							modals.Add(obj);
						}

					}
				}
			}
		}
		else if (categoryCode == "oc9")
		{
			foreach (EnemyModel enemyModal in enemyEntities)
			{
				if (enemyModal.objectCode == _object_code)
				{
					modals.Add(enemyModal);
				}
			}

			if (!isOpp)
			{
				foreach (InventoryModel obj in inventoryObjects)
				{
					if (obj.objectCode == _object_code)
					{
						for (int i = 0; i < obj.count; i++)
						{
							modals.Add(obj);
						}

					}
				}
			}
		}
		else
		{
			foreach (RoomModel roomModal in roomEntities)
			{
				foreach (RoomPropModel propModal in roomModal.roomPropsList)
				{
					if (propModal.objectCode == _object_code)
					{

						modals.Add(propModal);
					}
				}
				
				foreach (BalconyModel balModal in roomModal.balconyList)
				{
					if (balModal.objectCode == _object_code)
					{
						modals.Add(balModal);
					}
				}
			}

			if (!isOpp)
			{
				foreach (InventoryModel obj in inventoryObjects)
				{
					if (obj.objectCode == _object_code)
					{
						for (int i = 0; i < obj.count; i++)
						{
							modals.Add(obj);
						}

					}
				}
			}
		}
		return modals;
	}



	/// <summary>
	/// Gets the Level number of current Security Room.
	/// </summary>
	/// <returns>Current Security Room level</returns>
	public int FetchLevel()
	{
		
		// Returns the objectLevel of the first room with code "o1" in missionbase, or 1 when there
		// is no session or no such room. Weapon slots and upgrade alerts use it as a threshold.
		List < RoomModel > allCOmponentsArr = new List<RoomModel>();
		if (gameSession != null)
		{
			allCOmponentsArr = gameSession.missionbase.roomsList;
		}
		foreach (RoomModel item in allCOmponentsArr)
		{
			if (item.objectCode == "o1")
			{
             	return item.objectLevel;
			}
		}
		return 1;
	}

	/// <summary>
	/// Unlocks the First Weapon.
	/// </summary>
	public void UnlockArmory(string objectCode)
	{
		
		ArmoryModel weaponModel = null;
				weaponModel = gameSession.armoryData.GetArmory(objectCode);
		// Adds the session's armory entry only if it exists and is not already selected;
		// selectedArmories must be non-null.
		if (weaponModel != null && selectedArmories.Find(item => item.objectCode == objectCode) == null)
		{
			selectedArmories.Add(weaponModel);
		}
	}

	/// <summary>
	/// Gets the armory information.
	/// </summary>
	/// <returns>The armory information.</returns>
	public List<ArmoryModel> GetArmoryInfo()
	{
		return GameManager.Instance.skDataHolder.armoryInfo;
	}

	/// <summary>
	/// Clears the selected armory list.
	/// </summary>
	public void ClearArmoryList()
	{
		if (selectedArmories != null && selectedArmories.Count > 0)
		{
			selectedArmories.Clear();
		}
	}

	public void ReloadInventory()
	{
		GameSession gameSessionFile = GameSession.LoadFromFile();
		// The data is copied first and then the existing list is refilled, so anything already
		// holding gameSession.inventory sees the reloaded items.
		List<InventoryModel> inventoryData = new List<InventoryModel>(gameSessionFile.inventory);
		gameSession.inventory.Clear();
		for (int i = 0; i < inventoryData.Count; i++)
		{
			gameSession.inventory.Add(inventoryData[i]);
		}

		inventoryData = null;
		gameSessionFile = null;
	}

	public void ReloadGameBaseSession()
	{
	}

	/// <summary>
	/// Copies every live field into gameSession, stamps localTimeStamp, bumps userInfo's save
	/// counter and writes user info, both bases and the session before any upload.
	/// </summary>
	public void SaveAndUploadSession(bool updateToServer = false, bool useCoroutine = false)
	{
		if (gameSession != null)
		{
			gameSession.level = level;
			gameSession.xp = xp;
			gameSession.intel = intel;
			gameSession.badges = badges;
			gameSession.intelCap = totalIntelStorage;
			gameSession.honorPoints = honorPoints;
			gameSession.weeklyHonorPoints = weeklyHonorPoints;
			gameSession.shieldEndTime = shieldEndTime;
			gameSession.shieldCoolDown = shieldCoolDown;
			gameSession.energyFreeTime = energyFreeTime;
			gameSession.adColonyAdDisplayedCount = AdManager.Instance.adColonyAdShownCount;
			gameSession.applovinAdDisplayedCount = AdManager.Instance.applovinAdShownCount;
			gameSession.totalAdsDisplayedCount = AdManager.Instance.totalAdsShownCount;
			gameSession.nativexAdDisplayedCount = AdManager.Instance.nativeXAdShownCount;
			gameSession.attacksWon = attacksWon;
			gameSession.defenseWon = defenseWon;
			gameSession.GuestProfileName = userInfo.profileName;

			DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
			int currentEpochTime = (int) (System.DateTime.UtcNow - epochStart).TotalSeconds;
			gameSession.localTimeStamp = currentEpochTime;
			// The counter is incremented before userInfo is written, so each save stores a new
			// number.
			userInfo.sessionSaveNumber++;
			UserInfo.SaveToFile(userInfo);
			MissionBaseModel.SaveToFile(gameSession.missionbase, true);
			MissionBaseModel.SaveToFile(gameSession.inactiveMissionBase, false);
			GameSession.SaveToFile(gameSession);
			// An upload can be requested even when there is no session; it then runs without any
			// local save.
			if ( updateToServer && GameManager.Instance.skApiHandler != null) 
				GameManager.Instance.skApiHandler.UploadUserSession(useCoroutine);
		} else
		{
			if (updateToServer && GameManager.Instance.skApiHandler != null  )
				GameManager.Instance.skApiHandler.UploadUserSession(useCoroutine);
		}

	}

	public void SaveBaseSession()
	{
		// Marks the base active, writes the session and inactive base, reloads the session from
		// file, recomputes the intel cap from the reloaded base, then saves the score fields
		// without uploading.
		GameManager.Instance.gameSessionHandler.ActiveBase = true;

		GameSession.SaveToFile(GameManager.Instance.gameSessionHandler.gameSession);
		MissionBaseModel.SaveToFile(GameManager.Instance.gameSessionHandler.gameSession.inactiveMissionBase, true);
		MissionBaseModel.SaveToFile(gameSession.inactiveMissionBase, false);

		// The reload has to come before UpdateIntelMaxCapOnBaseSaveSuccess, which reads
		// gameSession.missionbase.
		GameManager.Instance.gameSessionHandler.ReloadBaseDataFromFile();			
		UpdateIntelMaxCapOnBaseSaveSuccess ();
		SaveAndUploadSession(false, false);
	}

	private void UpdateIntelMaxCapOnBaseSaveSuccess()
	{
		MissionBaseModel baseModal = GameManager.Instance.gameSessionHandler.gameSession.missionbase;
		// The final cap is totalBonusIntel, passed to ResetMaxIntelCap. For example, an "o1" room
		// giving 500 plus two "o14" props giving 200 each sets the cap to 900.
		totalIntelStorage = GameManager.Instance.skDataHolder.GetMaxStorageForEntity ("oc3", "o1", FetchLevel()).intel;
		long totalBonusIntel = 0;
		foreach (RoomModel roomModel in baseModal.roomsList) {
			// Null rooms and props are skipped so a partly filled list does not stop the sum.
			if (roomModel == null) {
				continue;
			}
			foreach( RoomPropModel prop in roomModel.roomPropsList ){
				if (prop == null) {
					continue;
				}

				if(prop.objectCode == "o14"){
					totalBonusIntel += GameManager.Instance.skDataHolder.GetMaxStorageForEntity (prop.categoryCode, prop.objectCode,prop.objectLevel).intel ;
				}
			}
			if (roomModel.objectCode == "o1") {
				totalBonusIntel += GameManager.Instance.skDataHolder.GetMaxStorageForEntity ("oc3", "o1",roomModel.objectLevel).intel ;
			}
		}

		ResetMaxIntelCap (totalBonusIntel);

	}

	public void AddBaseObject(InventoryModel item, bool toInventory = false)
	{
		// Stacks by object code: a match increments that entry's count and discards item;
		// otherwise item itself is appended. For example, with [A(2), B(1)] adding A gives A(3),
		// and adding C appends C.
		List<InventoryModel> inventories = gameSession.inventory;
		if (inventories.Count == 0)
		{
			inventories.Add(item);
		}
		else
		{
			for (int i = 0; i < inventories.Count; i++)
			{

				if (inventories[i].objectCode == item.objectCode)
				{
					inventories[i].count++;
					break;
				}
				else
				{
					if (i == (inventories.Count - 1))
					{
						inventories.Add(item);
						break;
					}

				}
			}
		}
	}

	public void RemoveBaseObject(InventoryModel model)
	{
	}

	//Part of Offline save while app closed. Back up of items like roads , decos etc.
	public void ClearBaseObjects()
	{
		gameSession.baseItemsBackUp.Clear();
	}

	public void UpdateBaseObjectsToInventory()
	{
	}

	/// <summary>
	/// Updates the honor points.
	/// </summary>
	/// <param name="points">Points.</param>
	public void UpdateHonorPoints(int points)
	{
		// The league is looked up both before and after the change, so a promotion can be
		// detected.
		HonoryLeaguesModal previousHonorLeagueModal = GameManager.Instance.skDataHolder.GetHonorLeagueForPoints (honorPoints);
		honorPoints+=points;
		if(honorPoints<0){
			honorPoints = 0;
		}
		HonoryLeaguesModal newHonoryLeagueModal = GameManager.Instance.skDataHolder.GetHonorLeagueForPoints (honorPoints);

		// Only a move into a league with higher minPoints counts, and the quest gets that league's
		// index in leaguesInfo.
		if (previousHonorLeagueModal != newHonoryLeagueModal && newHonoryLeagueModal.minPoints > previousHonorLeagueModal.minPoints) {
			int honorLvl = GameManager.Instance.skDataHolder.leaguesInfo.IndexOf (newHonoryLeagueModal);
			GameManager.Instance.questManager.UpdateInGameQuest (GenericQuestType.ReachLeagueLevel, honorLvl, WeaponType.None, BluePrintModel.BluePrintType.None);
		}
		// Weekly points get the raw delta and are not clamped at zero.
		weeklyHonorPoints+=points;

		// Both totals are sent as strings; the callback only logs.
		GameManager.Instance.skApiHandler.UpdateHonorPointToServer(honorPoints.ToString() ,weeklyHonorPoints.ToString(), updateHonorPointsToServerComplete);

	}

	void updateHonorPointsToServerComplete(bool status) {
		Debug.Log("updateHonorPointsToServerComplete");
	}
		
	public void BuyStoreItemAtLaunch(string productID)
	{
		StoreModel storeData = GameManager.Instance.skDataHolder.GetStoreByProductID (productID);
		if (storeData != null) {
			BuyStoreItem (storeData);
			fireTuneEvent (storeData);
		}
	}

	public void BuyStoreItem(StoreModel storeData)
	{
		// Intel is force-added past the cap, while badges go through the normal path. Shield
		// purchases add both duration and cooldown in hours. Unlisted store types do nothing.
		switch (storeData.storeType) {
		case StoreModel.StoreType.Intel:
			GameManager.Instance.gameSessionHandler.UpdateScore (0, storeData.count, 0, 0, true);
			break;
		case StoreModel.StoreType.Badge:
			GameManager.Instance.gameSessionHandler.UpdateScore (0, 0, storeData.count, 0);
			break;
		case StoreModel.StoreType.Briefcase:
			buyBriefCase (storeData);
			break;
		case StoreModel.StoreType.Energy:
			AddPurchasedEnergy (storeData.count);
			break;
		case StoreModel.StoreType.Shield:
			AddPurchasedShield (storeData.count);
			AddPurchasedShieldCoolDownTime (storeData.coolDownTime);
			break;
		}


	}

	private void fireTuneEvent(StoreModel storeData)
	{
		bool canTrackInTunePurchase = CanTrackInTunePurchase ();
		if (canTrackInTunePurchase && storeData != null && !GameConstants.INAPP_CHEAT) {
		}
	}
	private bool CanTrackInTunePurchase()
	{
		bool mode = false;
		mode = true;
		if (GameConstants.DEVELOPEMENT) {
			mode = false;
		}
		return mode;
	}
	private BriefCaseModal GetBreifCaseModalForPurchaseWithObjectCode(string objectCode)
	{
		// Gold is the fallback for any code other than "o241".
		BriefCaseModal modal = GameManager.Instance.skDataHolder.breifCaseInfo.goldBriefCase;
		if (objectCode == "o240") {
			modal = GameManager.Instance.skDataHolder.breifCaseInfo.goldBriefCase;
		} else if (objectCode == "o241") {
			modal = GameManager.Instance.skDataHolder.breifCaseInfo.epicBriefCase;
		}
		return modal;
	}

	StoreModel storeData;
	private void buyBriefCase(StoreModel storeD)
	{
		// Opens main menu entry 3, keeps the store item in a field and starts the animation one
		// second later. startBriefCaseAnimations(null) reads that field, so it must be set first.
		MainMenuHandler controller = MainCanvas.MainCanvasInstance.baseBuilderUiHandler.mainMenu.GetComponent<MainMenuHandler>();
		ScrollMenuItem item = controller.menuItems[3];
		controller.MenuButtonClicked(item);
		storeData = storeD;

		Invoke("BriefCaseAnimOnDelay", 1f);
	}

	private void BriefCaseAnimOnDelay()
	{
		startBriefCaseAnimations (null);
	}

	public void startBriefCaseAnimations(string objctCode = null)
	{
		// Works on a new modal so that forcing isOpen to 1 and starRating to 3 does not change the
		// shared template. rewardsModal is still the same reference.
		BriefCaseModal modal = new BriefCaseModal ();
		BriefCaseModal curModal = null;
		string code = objctCode;
		if (objctCode == null) {
			code = storeData.objectCode;
		}
		curModal = GetBreifCaseModalForPurchaseWithObjectCode (code);
		modal.type = curModal.type;
		modal.name = curModal.name;
		modal.unlockTime = curModal.unlockTime;
		modal.speedUpBadges = curModal.speedUpBadges;
		modal.currentTime = curModal.currentTime;
		modal.isOpen = curModal.isOpen;
		modal.starRating = curModal.starRating;
		modal.rewardsModal = curModal.rewardsModal;
		modal.isOpen = 1;
		modal.starRating = 3;
		AddPurchasedBriefCase (modal);

	}

	BriefCaseModal rewardModal;
	public void AddPurchasedBriefCase(BriefCaseModal briefCaseRewardModal)
	{
		// rewards is cleared first so the fixed "Intel" and "Badges" keys can be added again
		// without a duplicate-key exception. The local rewardModal hides the field of the same
		// name, which is set later in ProceedAfterBriefCaseOpenAnimations.
		rewards.Clear ();
		randomIntel = 0;
		randomBadges = 0;
		BriefCaseRewardModal rewardModal = null;
		// Only the first reward entry is used. Ranges are "min-max" strings; a missing dash makes
		// the [1] index throw.
		rewardModal = briefCaseRewardModal.rewardsModal [0];
		string intelStr = rewardModal.intelRange;
		string badgesStr = rewardModal.badgesRange;
		string[] intelArray = intelStr.Split ('-');
		int intelMin = int.Parse (intelArray [0]);
		int intelMax = int.Parse (intelArray [1]);
		// Random.Range with ints excludes the maximum, so "100-200" yields 100 to 199.
		randomIntel = UnityEngine.Random.Range (intelMin, intelMax);
		string[] badgeArray = badgesStr.Split ('-');
		int badgesMin = int.Parse (badgeArray [0]);
		int badgesMax = int.Parse (badgeArray [1]);
		randomBadges = UnityEngine.Random.Range (badgesMin, badgesMax);
		rewards.Add ("Intel", randomIntel);
		rewards.Add ("Badges", randomBadges);
		AddBluePrintRewards (rewardModal);
		ProceedAfterBriefCaseOpenAnimations (briefCaseRewardModal);
	}


	private string GetBriefCaseNameForType(BriefCaseModal.BriefCaseType type)
	{
		string name = string.Empty;
		switch (type) {

		case BriefCaseModal.BriefCaseType.Wooden:
			name = "BriefCase01";
			break;
		case BriefCaseModal.BriefCaseType.Silver:
			name = "BriefCase03";
			break;
		case BriefCaseModal.BriefCaseType.Leather:
			name = "BriefCase02";
			break;
		case BriefCaseModal.BriefCaseType.Gold:
			name = "BriefCase04";
			break;
		case BriefCaseModal.BriefCaseType.Epic:
			name = "BriefCase05";
			break;
		}
		return name;
	}

	GameObject animatingBriefcase;
	void ProceedAfterBriefCaseOpenAnimations(BriefCaseModal briefCaseRewardModal){
		
		List <BriefCaseModal> arr = GameManager.Instance.briefCaseController.briefCaseSlots;
		string prefabPath = "Prefabs/Ingame_Prefabs/UI/Briefcases/"+GetBriefCaseNameForType(briefCaseRewardModal.type);
		animatingBriefcase = Instantiate(Resources.Load(prefabPath)) as GameObject;
		animatingBriefcase.transform.SetParent (MainCanvas.MainCanvasInstance.transform,false);
		Vector3 pos = Camera.main.ScreenToWorldPoint (new Vector3 ((Screen.width / 2) - 200,(Screen.height / 2) -200,1));
		animatingBriefcase.transform.localPosition= pos;
		MainCanvas.MainCanvasInstance.ShowIntelAnimationOnMainCanvas("Intel",randomIntel,0,animatingBriefcase.transform.position);
		MainCanvas.MainCanvasInstance.ShowIntelAnimationOnMainCanvas("Badge",0,randomBadges,animatingBriefcase.transform.position);
		rewardModal = briefCaseRewardModal;
		Invoke ("showBriefCaseRewardsAlert",2f);
	}


	private void showBriefCaseRewardsAlert(){
		MainCanvas.MainCanvasInstance.baseBuilderUiHandler.breifCaseMenu.darkerBg.gameObject.SetActive(false);
		animatingBriefcase.gameObject.SetActive(false);
		GameObject obj = Instantiate(Resources.Load("Prefabs/Ingame_Prefabs/UI/Panels/BreifcaseRewardsAlert")) as GameObject;
		obj.transform.SetParent (MainCanvas.MainCanvasInstance.transform,false);
		obj.GetComponent<BriefCaseRewardAlert>().UpdateUi((int)rewardModal.type,rewards);
	}


	private void AddBluePrintRewards(BriefCaseRewardModal rewardModal )
	{
		// bluePrintsRange is parsed as a single whole number: the count of draws. bluePrints is a
		// ';'-separated list of "Type,min-max" entries. With "O,2-5;B,1-3" and a range of "2", two
		// random entries are drawn, each giving 2 to 4 orange or 1 to 2 blue.
		string range = rewardModal.bluePrintsRange;
		string bluePrints =  rewardModal.bluePrints;

		string[] bluePrintsArr = bluePrints.Split(';');
		int randomBlueprints = int.Parse(range);
		Dictionary<string, int> bluePrintsCount = new Dictionary<string, int> ();
		bluePrintsCount = new Dictionary<string, int> ();
		while (randomBlueprints > 0) {
			randomBlueprints--;
			int randomIndex = UnityEngine.Random.Range (0, bluePrintsArr.Length);
			string element = bluePrintsArr [randomIndex];
			string[] elementArr = element.Split (',');
			string elementType = elementArr [0];
			string countString = elementArr [1];
			string[] elementCount = countString.Split ('-');
			int minCount = int.Parse (elementCount [0]);
			int maxCount = int.Parse (elementCount [1]);
			int count = UnityEngine.Random.Range (minCount, maxCount);
			BluePrintModel.BluePrintType type = GetBluePrintModalForStr (elementType);
			// Draws of the same type are added together, so rewards holds one total per type;
			// unknown type letters all add up under None.
			if (!bluePrintsCount.ContainsKey (type.ToString ())) {
				bluePrintsCount.Add (type.ToString (), count);
				rewards.Add (type.ToString (), count);
			} else {
				int prevCountl = bluePrintsCount [type.ToString ()];
				prevCountl += count;
				bluePrintsCount [type.ToString ()] = prevCountl;
				rewards [type.ToString ()] = prevCountl;
			}
				
			// Each draw is credited to the armory immediately, not once at the end.
			GameManager.Instance.gameSessionHandler.gameSession.armoryData.UpdateBluePrintCount (type, count, "Briefcase");
		}



	}



	private BluePrintModel.BluePrintType GetBluePrintModalForStr(string str)
	{	
		// Maps the short type letters of the blueprint string; any other text maps to None.
		BluePrintModel.BluePrintType modal = BluePrintModel.BluePrintType.None;
		if (str == "O") {
			modal = BluePrintModel.BluePrintType.Orange;
		} else if (str == "B")
		{
			modal = BluePrintModel.BluePrintType.Blue;
		}else if (str == "R")
		{
			modal = BluePrintModel.BluePrintType.Red;
		}else if (str == "Y")
		{
			modal = BluePrintModel.BluePrintType.Yellow;
		}else if (str == "AR")
		{
			modal = BluePrintModel.BluePrintType.AR;
		}else if (str == "K")
		{
			modal = BluePrintModel.BluePrintType.knife;
		}else if (str == "P")
		{
			modal = BluePrintModel.BluePrintType.pistol;
		}else if (str == "SK")
		{
			modal = BluePrintModel.BluePrintType.shoeKnife;
		}else if (str == "UG")
		{
			modal = BluePrintModel.BluePrintType.umbrellaGun;
		}else if (str == "AG")
		{
			modal = BluePrintModel.BluePrintType.automaticGun;
		}else if (str == "SD")
		{
			modal = BluePrintModel.BluePrintType.sleepDart;
		}else if (str == "CM")
		{
			modal = BluePrintModel.BluePrintType.cufflinkMine;
		}else if (str == "G")
		{
			modal = BluePrintModel.BluePrintType.grenade;
		}
		else
		{
			modal = BluePrintModel.BluePrintType.None;
		}

		return modal;
	}

	public int GetAvailableEnergy()
	{
		return energyController.CurrentEnergy;
	}

	public int GetTotalEnergySlots()
	{
		return energyController.currentEnergySlots;
	}

	/// <summary>
	/// A call of UpdateEnergy(-3) passes 3 to DeductEnergy.
	/// </summary>
	public void UpdateEnergy(int energyToDeduct)
	{
		// Callers pass the energy used as a negative change. None is taken while unlimited energy
		// lasts (energyFreeTime).
		if (energyFreeTime <= ServerTimer.Instance.ServerTimeStamp)
			energyController.DeductEnergy(-energyToDeduct);
	}

	public void AddPurchasedEnergy(int energyToAdd)
	{
		Debug.Log("Add energy " + energyToAdd);
		energyController.AddEnergy(energyToAdd);
	}

	public void AddPurchasedShield(int shieldToAdd)
	{
		Debug.Log("Add shield " + shieldToAdd + "Hours");
		long currentTime = ServerTimer.Instance.ServerTimeStamp;
		// Adding 2 hours adds 7200 to the end time. Any positive end time is extended from its
		// stored value; otherwise the shield runs from the current server time.
		if (shieldEndTime > 0)
		{
			int additionalShield = shieldToAdd * 60 * 60;
			shieldEndTime = shieldEndTime + additionalShield;
		}
		else
		{
			int expectedShieldEndTime = shieldToAdd * 60 * 60;
			shieldEndTime = currentTime + expectedShieldEndTime;
		}
		if (MainCanvas.MainCanvasInstance!=null && MainCanvas.MainCanvasInstance.hudView != null)
		{
			MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().startShieldTimer();
		}
	}

	public void AddPurchasedShieldCoolDownTime(int coolDownToAdd)
	{
		Debug.Log("Add additionalCoolDown " + coolDownToAdd + "Hours");
		long currentTime = ServerTimer.Instance.ServerTimeStamp;
		// Follows the same rule as the shield: extend a positive cooldown, otherwise start from
		// the current server time.
		if (shieldCoolDown > 0)
		{
			int additionalCoolDown = coolDownToAdd * 60 * 60;
			shieldCoolDown = shieldCoolDown + additionalCoolDown;
		}
		else
		{
			int expectedShieldCoolDown = coolDownToAdd * 60 * 60;
			shieldCoolDown = currentTime + expectedShieldCoolDown;
		}
	}

	/// <summary>
	/// Disables the shield for raid.
	/// </summary>
	public void DisableShieldForRaid()
	{
		// The live fields and the session are both cleared, so a save made before
		// ResumeUserSession runs again does not bring the shield back.
		shieldEndTime = 0;
		shieldCoolDown = 0;
		gameSession.shieldEndTime = 0;
		gameSession.shieldCoolDown = 0;
	}

	/// <summary>
	/// Fills the default selected weapon list.
	/// </summary>
	private int totalEquipEnergy = 0;
	public void FillDefaultSelectedWeaponList() {
		totalEquipEnergy = 0;
		// Rebuilds the selection from the unlocked weapon codes in order. Slot i opens when
		// FetchLevel() reaches threshold i, and the loop stops at the first closed slot. With
		// thresholds [1,3,5], level 4 and five weapons, two are selected.
		GameManager.Instance.gameSessionHandler.selectedArmories = new List<ArmoryModel>();
		string[] weaponsObject = GameManager.Instance.gameSessionHandler.gameSession.armoryData.GetUnlockArmoriesWeaponsCodes ();
		int arrLen = GameManager.Instance.skDataHolder.masterValues.weaponSlotsUnlockSecRoomLvlNo.Length;
		if (weaponsObject.Length < arrLen) {
			arrLen = weaponsObject.Length;
		}
		for(int i=0; i < arrLen ; i++) {
			if (FetchLevel () >= GameManager.Instance.skDataHolder.masterValues.weaponSlotsUnlockSecRoomLvlNo [i]) {
				addDefaultArmoriesInSelected (weaponsObject [i]);
			} else {
				break;
			}
		}
	}

	/// <summary>
	/// Adds the default armories in selected.
	/// </summary>
	/// <param name="objectCode">Armory object code.</param>
	private void addDefaultArmoriesInSelected(string objectCode) {
		// Falls back to the static armory data when the session has no entry for the code.
		ArmoryModel armModl = GameManager.Instance.gameSessionHandler.gameSession.armoryData.GetArmory (objectCode);
        if(armModl == null) {
          armModl = GameManager.Instance.skDataHolder.GetArmory(objectCode);
        }
		ArmoryLevelData armLvlData = GameManager.Instance.skDataHolder.GetArmoryLevelData (objectCode);
		// totalEquipEnergy is reset at the start of FillDefaultSelectedWeaponList and summed here
		// for each added weapon.
		totalEquipEnergy += armLvlData.energy;
		GameManager.Instance.gameSessionHandler.selectedArmories.Add(armModl);

	}

	/// <summary>
	/// Totals the eqiped energy.
	/// </summary>
	/// <returns>The eqiped energy.</returns>
	public int totalEqipedEnergy() {
		// Recomputed from selectedArmories on every call, so weapons added through UnlockArmory
		// are included too.
		int enegryForWeapons = 0;
		if (selectedArmories!= null && selectedArmories.Count > 0) {
			for (int i = 0; i < selectedArmories.Count; i++) {
				ArmoryLevelData levelInfo = GameManager.Instance.skDataHolder.GetArmoryLevelData (selectedArmories[i].objectCode);
				enegryForWeapons += levelInfo.energy;
			}
		}
		return enegryForWeapons;
	}

	public int GetUpgradeLevelForEnemy(long id)
	{
		List<EnemyModel> enemiesInfo = null;
		// Only play-test and PVP levels look up an enemy; every other level type, and an unknown
		// ID, give level 1.
		if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST) {
			enemiesInfo = GameManager.Instance.gameSessionHandler.gameSession.missionbase.enemies;
		} else if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP) {
			enemiesInfo = GameManager.Instance.gameSessionHandler.pvpGameSession.missionbase.enemies;

		}
		if (enemiesInfo != null) {
			EnemyModel enemyDetails = enemiesInfo.Find(item => item.ID == id);
			if (enemyDetails != null) {
				return enemyDetails.objectLevel;
			}
			return 1;
		}
		return 1;
	}


	/// <summary>
	/// Adds the energy free time.
	/// </summary>
	/// <param name="time">Time.</param>
	public void AddEnergyFreeTime (long time)
	{
		// Replaces the free-energy end time; UpdateEnergy skips deductions until server time
		// passes it.
		energyFreeTime = time;
	}
	void OnDestroy()
	{
		// Removes the EnergyController that ResumeUserSession attached to this object.
		if (energyController != null) {
			Destroy (energyController);
			energyController = null;
		}
	}
	#endregion

	public List<Dictionary<string, object>> GetAllBaseObjectsFromSession()
	{
		List<Dictionary<string, object>> objs = new List<Dictionary<string, object>>();

		// Flattens the inactive base into one code pair per enemy, room prop and balcony. Rooms
		// themselves add nothing, and entries with a null or empty object code are skipped.
		MissionBaseModel objHolder = gameSession.inactiveMissionBase;

		foreach (EnemyModel enemy in objHolder.enemies) {

			string objCode = enemy.objectCode;
			string catCode = enemy.categoryCode;
			Dictionary<string,object> temDic = new Dictionary<string, object> ();
			if (objCode != null && objCode.Length > 0) {
				temDic.Add("objectCode",objCode);
				temDic.Add("categoryCode",catCode);
				objs.Add (temDic);
			}
		}

		foreach (RoomModel room in objHolder.roomsList) {
			string objCode = room.objectCode;
			string catCode = room.categoryCode;
			Dictionary<string,object> temDic = new Dictionary<string, object> ();

			foreach (RoomPropModel obj in room.roomPropsList) {
				string propObjCode = obj.objectCode;
				string propCatCode = obj.categoryCode;
				Dictionary<string,object> tempDic1 = new Dictionary<string, object> ();
				if (propObjCode != null && propObjCode.Length > 0) {
					tempDic1.Add("objectCode",propObjCode);
					tempDic1.Add("categoryCode",propCatCode);
					objs.Add(tempDic1);
				}
			}

			foreach (BalconyModel obj in room.balconyList) {
				string propObjCode = obj.objectCode;
				string propCatCode = obj.categoryCode;
				Dictionary<string,object> tempDic1 = new Dictionary<string, object> ();
				if (propObjCode != null && propObjCode.Length > 0) {
					tempDic1.Add("objectCode",propObjCode);
					tempDic1.Add("categoryCode",propCatCode);
					objs.Add(tempDic1);
				}
			}
		}

		return objs;
	}


	public void CheckAndShowOffers()
	{
		List<OfferModal> offerModals = GameManager.Instance.offersController.allOffers;

		if (offerModals == null || offerModals.Count <= 0) {
			return;
		}
		// offersShown lists one code per showing, so a code that appears twice has been shown
		// twice.
		string[] showOffers = gameSession.offersShown.Split(',');
		string[] redeemedOffers = gameSession.offersRedeemed.Split(',');
		List<string> showOffersArr = new List<string>();
		List<string> redeemedArr = new List<string>();

		foreach (string str in showOffers) {
			showOffersArr.Add(str);
		}

		foreach (string str in redeemedOffers) {
			redeemedArr.Add(str);
		}
	
		OfferModal selectedOffer = null;
		// The first offer in list order wins when it is not redeemed and has been shown fewer
		// times than its visibilityCount. A never-shown offer that is not redeemed is taken at
		// once. For example, with a limit of 2 and "A,A" shown, A is passed over.
		foreach (OfferModal offer in offerModals) {
			if (showOffersArr.Contains (offer.offerCode)) {
				int visibilityCount = offer.visibilityCount;
				int showCount = 0;
				foreach (string str in showOffersArr) {
					if (str == offer.offerCode) {
						showCount++;
					}
				}

				if (showCount < visibilityCount && !redeemedArr.Contains(offer.offerCode)) {
					selectedOffer = offer;
					break;
				}
			} else {
				if (!redeemedArr.Contains (offer.offerCode)) {
					selectedOffer = offer;
					break;
				}

			}
		}

		if (selectedOffer != null) {
			// The showing is recorded before the panel opens, so the next call counts it.
			gameSession.AddOfferShown (selectedOffer.offerCode);
			GameObject obj = GameManager.Instance.uiManager.CreateScreen ("OfferPanel",true);
			obj.GetComponent<OfferItem> ().SetUi (selectedOffer);
		}
	}

	public bool canShowVideoAd()
	{
		long lastVideoShown = gameSession.videoWatchedTimeStamp;
		int cooldownTime = GameManager.Instance.skDataHolder.masterValues.videoCoolDownTime;
		long currentTimeStamp = ServerTimer.Instance.ServerTimeStamp;
		// The elapsed time must be strictly greater than the cooldown; a gap exactly equal to it
		// returns false.
		int timeGap = (int)(currentTimeStamp - lastVideoShown);
		if (timeGap > cooldownTime) {
			return true;
		} else {
			return false;
		}

	}

	public bool IsCurrentLeagueActive()
	{
		long currentTimeStamp = ServerTimer.Instance.ServerTimeStamp;
		long currentLeagueEndTimeStamp = gameSession.currentLeagueEndTimeStamp;
		// The league counts as ended once server time reaches its end timestamp.
		if (currentTimeStamp < currentLeagueEndTimeStamp) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns without an alert outside the base builder, when spectate is false, while another
	/// alert or the tutorial is showing, or before the base tutorial is finished.
	/// </summary>
	public void checkMaxEnoughIntel(){
		string curLevel = GameManager.Instance.sceneSwitcher.CurrentLoadedLevel();
		if (!curLevel.Equals ("BaseBuilder")) {
			return;
		}
		if (!BaseBuilderLoader.Instance.roomLayoutHandler.gestureRecogniser.spectate) {
			return;
		}
		if (GameManager.Instance.uiManager.AlertControllerInstance.AlertActiveInHierarchy()) {
			return;
		}

		if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing) {
			return;
		}
		if (GameManager.Instance.gameSessionHandler.BaseBuilderTutorialFinished == false) {	
			return;
		}

		UpgradeInfoModal modal;
		int secRoomLevel = GameManager.Instance.gameSessionHandler.FetchLevel() ;
		secRoomLevel++;
		// Looks up the cost of the next level of the "o1" room.
		modal = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity ("oc3", "o1", secRoomLevel);


		// Elapsed time since the last upgrade alert, read from a PlayerPrefs stamp that defaults
		// to "0". Both alert branches rewrite it, so at most one alert appears per
		// secUpgradeAlertTime.
		float alertShownTime = ServerTimer.Instance.ServerTimeStamp - long.Parse(PlayerPrefs.GetString ("SecUpgradeAlert", "0"));

		if (alertShownTime > GameManager.Instance.skDataHolder.masterValues.secUpgradeAlertTime && BaseBuilderLoader.Instance.roomLayoutHandler.gestureRecogniser!=null && intel >= modal.upgradeCost.intel) {
			GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert ("UPGRADE", "You Have Enough Intel To Upgrade", "UPGRADE LATER", "UPGRADE NOW", AlertType.NormalOkCancelAlert, "UpgradeAlert");
			GameManager.Instance.uiManager.AlertControllerInstance.AlertDismissAction += onSecRoomUpgradeAletDismiss;
			GameManager.Instance.uiManager.AlertControllerInstance.CurrentAlert.GetComponent<UpgradeAlertView>().Init("oc3", "o1");
			PlayerPrefs.SetString("SecUpgradeAlert", ServerTimer.Instance.ServerTimeStamp.ToString());

		} else if(alertShownTime > GameManager.Instance.skDataHolder.masterValues.secUpgradeAlertTime){
			// When the room upgrade cannot be paid for, this finds the first visible weapon whose
			// unlock level is reached and whose intel and blueprint costs are covered, and offers
			// that upgrade instead.
			List <ArmoryModel> allWeapons = GameManager.Instance.skDataHolder.GetAllVisibleArmory ();
			for (int i = 0; i < allWeapons.Count; i++) {
				
				//find out armories which are allowed to be upgraded.
				ArmoryModel modalA = allWeapons [i];
				bool isActive = GameManager.Instance.gameSessionHandler.gameSession.armoryData.IsArmoryUnlocked (modalA.objectCode);
				if (FetchLevel () >= modalA.unlockLevel && modalA.armoryLevelData.Length > 0) {
					int armLvl =  GameManager.Instance.gameSessionHandler.gameSession.armoryData.GetArmoryLevel(modalA.objectCode);
					// Armory levels start at 1, so level n reads entry n-1; a level of 0 would
					// index -1 and throw.
					ArmoryLevelData modalAL = modalA.armoryLevelData [armLvl - 1];

					if (modalAL != null) { // if a modal is defined for the level.
						int bluePrintsWeHave = GameManager.Instance.gameSessionHandler.gameSession.armoryData.GetBluePrintCount (modalA.bluePrintType);
						if (intel >= modalAL.upgradeCost && modalAL.upgradeCost > 0 && bluePrintsWeHave >= modalAL.bluePrints) {
							GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert ("UPGRADE", "You Have Enough Intel To Upgrade " + modalA.objectName, "UPGRADE LATER", "UPGRADE NOW", AlertType.NormalOkCancelAlert, "UpgradeAlert");
							GameManager.Instance.uiManager.AlertControllerInstance.AlertDismissAction += onWeaponUpgradeAlertDismiss;
							GameManager.Instance.uiManager.AlertControllerInstance.CurrentAlert.GetComponent<UpgradeAlertView> ().Init ("oc10", modalA.objectCode);
							PlayerPrefs.SetString ("SecUpgradeAlert", ServerTimer.Instance.ServerTimeStamp.ToString ());
							break;
						} 
					}
				}
			}
		}
	}

	private void onSecRoomUpgradeAletDismiss(bool upgrade, bool not){
		Debug.LogError ("Right Button pressed");
		if (upgrade) {
			// Finds the grid item whose model ID is -2, moves the camera to it and opens the
			// upgrade screen for it.
			CustomDragHandler securityRoom = BaseBuilderLoader.Instance.roomLayoutHandler.gridSystem.items.Find (p => p.gridItemModel.ID == -2).GetComponent<CustomDragHandler>();
			securityRoom.SetCameraZoomPos ();
			securityRoom.SendCameraToThisPos (false);


			GameObject Obj = GameManager.Instance.uiManager.CreateScreen ("Upgarde/SecurityRoomUpdateScreen", false);
			Obj.transform.SetAsLastSibling ();
			Obj.GetComponent<UpgradeSecurityScreen> ().Init (securityRoom.GetComponent<GridItem>().gridItemModel , securityRoom.gameObject);
		}

		// Each handler unsubscribes itself, so one subscription reacts to one dismissal only.
		GameManager.Instance.uiManager.AlertControllerInstance.AlertDismissAction -= onSecRoomUpgradeAletDismiss;

	}
	private void onWeaponBuyAlertDismiss(bool buy, bool not){
		if (buy) {
			MainMenuHandler controller = MainCanvas.MainCanvasInstance.baseBuilderUiHandler.mainMenu.GetComponent<MainMenuHandler>();
			controller.MenuButtonClicked(2);
		}
		GameManager.Instance.uiManager.AlertControllerInstance.AlertDismissAction -= onWeaponBuyAlertDismiss;

	}
	private void onWeaponUpgradeAlertDismiss(bool upgrade, bool not){
		if (upgrade) {
			// Confirming opens main menu entry 2, the same entry the weapon buy alert uses.
			MainMenuHandler controller = MainCanvas.MainCanvasInstance.baseBuilderUiHandler.mainMenu.GetComponent<MainMenuHandler>();
			controller.MenuButtonClicked(2);
		}
		GameManager.Instance.uiManager.AlertControllerInstance.AlertDismissAction -= onWeaponUpgradeAlertDismiss;

	}
}
