/*
 * Holds a player's saved progress (stats, timers, tutorial flags, inventory, quests, armory and
 * offer records) and converts it to and from WyrmTale JSON through two conversion operators.
 * Loaders read that JSON from the writable ServerDB file, which is seeded from a bundled default,
 * from bundled bot resources, or from a local PvP copy. They then attach mission bases and user
 * info loaded by their own types. SaveToFile writes the JSON back, encrypted when
 * FILE_ENCRYPTION_ENABLED is set, and in offline mode also mirrors it to an Offline folder; the
 * next online LoadFromFile merges that copy in. Replay time slots use a separate file.
 */
using UnityEngine;
using System.Collections.Generic;
using WyrmTale;
using System.IO;
using System;

public class GameSession {
	/// <summary>
	/// Saved to JSON as its integer value (0, 1 or 2), so renumbering these members changes how
	/// existing save files are read back.
	/// </summary>
	public enum BaseBuilderStages {
		None = 0,
		StageI = 1,
		StageII = 2
	}
	/// <summary>
	/// Neither mission base is part of this class's JSON; LoadFromFile fills both from
	/// MissionBaseModel.LoadFromFile, passing false for the inactive one.
	/// </summary>
	public MissionBaseModel missionbase;
	public MissionBaseModel inactiveMissionBase;
	public List<InventoryModel> inventory;
	public ArmoryData armoryData;
	public UserInfo userInfo;
	public List<EpisodeModel> episodeData;
	public List<InventoryModel> baseItemsBackUp;
	public List<BriefCaseModal> briefCaseList; 
	public List<EnemyPVPInfo> pvpSessionInfo;
	public List<QuestModal> questsList;
	public DailyRewardsModal dailyReward;
	public List<QuestModal> ingameActiveQuests;

	public int level;
	public int xp;
	public long intel;
	public int badges;
	public long intelCap;
	public int honorPoints;
	public int weeklyHonorPoints;
	public long shieldEndTime;
	public long shieldCoolDown;
	public long energyFreeTime;
	public long currentDayCollectedIndex;
	public int currentDayActiveTime;
	public bool baseTutDone;
	public bool pvpTutDone;
	public bool pvpRevangeTutDone;
	
	/// <summary>
	/// A new session starts at 1, and the JSON reader turns a stored 0 into 1.
	/// </summary>
	public int lvlTutDone;

	public long energyStartTime;
	public int currentEnergy;
	public int purchaseEnergy;

	/// <summary>
	/// Each of these three holds comma-separated codes appended by the matching Add method, with an
	/// empty string meaning none. This field is saved under the key purchasePacks, not under its
	/// own name.
	/// </summary>
	public string purchasedPacks;
    public string offersShown;
    public string offersRedeemed;


	public string currentDateString;
	public int attacksWon;
	public int defenseWon;
	public long videoWatchedTimeStamp;
	public int chamberThemeNumber;
	public int defaultShieldAdded;
	public string GuestProfileName;
	public int localTimeStamp;
	public int adColonyAdDisplayedCount;
	public int applovinAdDisplayedCount;
	public int totalAdsDisplayedCount;
	public int nativexAdDisplayedCount;

	public int gsRows;

	/// <summary>
	/// This is the backing field for BBCompletedStage. Both conversion operators use this field
	/// directly, so the SKIP_TUTORIAL override never reaches the saved file.
	/// </summary>
	private BaseBuilderStages bbCompletedStage;

	public string currentLeagueid;
	public int currentLeagueRank;
	public long currentLeagueEndTimeStamp;

	public int currentChestCycleIndex;
	public int campaignWinStreakCount , pvpWinStreakCount;
	public long nextQuestRefrestTime;

	public long subscriptionPurchaseTime;
    public int subsciptionDay;
    public int questRewardsPoints;
    public int questBriefCaseIndex;
    public string subscriptionReceipt;
    public string recentBattleAttackId , recentBattleDefenceId;

    /// <summary>
    /// Every list and nested model is created empty here. The JSON reader starts from this
    /// constructor, so it can append to these directly, and any key it does not read keeps the
    /// default set here. level, xp, intel, badges, intelCap and honorPoints start at -1, a value
    /// the offline merge in LoadFromFile checks for badges.
    /// </summary>
    public GameSession() {
		armoryData = new ArmoryData ();
		episodeData = new List<EpisodeModel> ();
		baseItemsBackUp = new List<InventoryModel> ();
		briefCaseList = new List<BriefCaseModal> ();
		pvpSessionInfo = new List<EnemyPVPInfo> ();
		questsList = new List<QuestModal> ();
		ingameActiveQuests = new List<QuestModal> ();
		dailyReward = new DailyRewardsModal ();
		inventory = new List<InventoryModel> ();

		lvlTutDone = 1;

		level = -1;
		xp = -1;
		intel = -1;
		badges = -1;
		intelCap = -1;
		honorPoints = -1;
        shieldEndTime = 0;
		currentDayActiveTime = 0;
		currentDayCollectedIndex = 0;
        shieldCoolDown = 0;
		energyFreeTime = 0;

        purchasedPacks = string.Empty;
        offersShown = string.Empty;
        offersRedeemed = string.Empty;

        attacksWon = 0;
		defenseWon = 0;
		videoWatchedTimeStamp = 0;
		chamberThemeNumber = -1;
		defaultShieldAdded = 0;
        recentBattleAttackId = string.Empty;
        recentBattleDefenceId = string.Empty;

        GuestProfileName = string.Empty;
		localTimeStamp = 0;
		adColonyAdDisplayedCount = 0;
		applovinAdDisplayedCount = 0;
		totalAdsDisplayedCount = 0;
        nativexAdDisplayedCount = 0;
		currentLeagueRank = 0;
		currentLeagueid = string.Empty;
		currentLeagueEndTimeStamp = 0;
		currentDateString = string.Empty;
		gsRows = 4;
		currentChestCycleIndex = 0;
		campaignWinStreakCount = pvpWinStreakCount = 0;
		nextQuestRefrestTime = 0;
		subscriptionPurchaseTime = 0;
		subsciptionDay = 0;
        subscriptionReceipt = string.Empty;
        questRewardsPoints = 0;
        questBriefCaseIndex = 0;
	}
	/// <summary>
	/// When GameConstants.SKIP_TUTORIAL is set, the getter reports StageII whatever was stored. The
	/// setter always stores the value, so the stored stage shows again once the flag is off.
	/// </summary>
	public BaseBuilderStages BBCompletedStage {
		get {
			if(GameConstants.SKIP_TUTORIAL){
				return BaseBuilderStages.StageII;
			} else {
				return bbCompletedStage;
			}
		}
		set {
			bbCompletedStage = value;
		}
	}

	/// <summary>
	/// Builds the save JSON. Scalars go under keys named after their fields, except purchasedPacks.
	/// Armories and blueprints use their GetBaseJson helpers, and the other lists and dailyReward
	/// use their own conversions to JSON. missionbase, inactiveMissionBase and userInfo are not
	/// written; the loaders attach them from separate sources.
	/// </summary>
	public static implicit operator JSON(GameSession Rhs) {
		JSON ret = new JSON ();
		
		ret["baseTutDone"] = Rhs.baseTutDone;
		ret["bbCompletedStage"] = (int)Rhs.bbCompletedStage;
		ret["lvlTutDone"] = Rhs.lvlTutDone;

        ret["pvpTutDone"] = Rhs.pvpTutDone;
        ret["pvpRevangeTutDone"] = Rhs.pvpRevangeTutDone;

		ret["level"] = Rhs.level ;
		ret["xp"] = Rhs.xp ;
		ret["intel"] = Rhs.intel ;
		ret["badges"] = Rhs.badges ;
		ret["intelCap"] = Rhs.intelCap ;
		ret["honorPoints"] = Rhs.honorPoints ;
		ret["shieldEndTime"] = Rhs.shieldEndTime ;

		// The array is sized here and filled by the loop further down. Its length equals
		// episodeData.Count, so an empty list is saved as an empty array.
		ret["episodeData"] = new JSON [Rhs.episodeData.Count];

		ret ["energyStartTime"] = Rhs.energyStartTime;
		ret ["currentEnergy"] = Rhs.currentEnergy;

		ret ["shieldCoolDown"] = Rhs.shieldCoolDown;
		ret ["energyFreeTime"] = Rhs.energyFreeTime;

		ret ["attacksWon"] = Rhs.attacksWon;
		ret ["defenseWon"] = Rhs.defenseWon;
		ret ["videoWatchedTimeStamp"] = Rhs.videoWatchedTimeStamp;
		ret ["chamberThemeNumber"] = Rhs.chamberThemeNumber;
		ret ["defaultShieldAdded"] = Rhs.defaultShieldAdded;
		ret ["purchaseEnergy"] = Rhs.purchaseEnergy;
		ret ["GuestProfileName"] = Rhs.GuestProfileName;
        ret ["localTimeStamp"] = Rhs.localTimeStamp;
        ret ["weeklyHonorPoints"] = Rhs.weeklyHonorPoints;
		ret ["currentDayActiveTime"] = Rhs.currentDayActiveTime;
		ret ["currentDayCollectedIndex"] = Rhs.currentDayCollectedIndex;
		ret ["currentDateString"] = Rhs.currentDateString;
		ret ["currentChestCycleIndex"] = Rhs.currentChestCycleIndex;
		ret ["campaignWinStreakCount"] = Rhs.campaignWinStreakCount;
		ret ["pvpWinStreakCount"] = Rhs.pvpWinStreakCount;
		ret ["nextQuestRefrestTime"] = Rhs.nextQuestRefrestTime;
		ret ["subscriptionReceipt"] = Rhs.subscriptionReceipt;
		ret ["subscriptionPurchaseTime"] = Rhs.subscriptionPurchaseTime;
		ret ["subsciptionDay"] = Rhs.subsciptionDay;
        ret["questRewardsPoints"] = Rhs.questRewardsPoints;
        ret["questBriefCaseIndex"] = Rhs.questBriefCaseIndex;
		ret ["gsRows"] = Rhs.gsRows;

        for (int i = 0; i < Rhs.episodeData.Count; i++) {
			(ret["episodeData"] as JSON[])[i] = Rhs.episodeData[i];
		}
		// Only the armory and blueprint lists of armoryData are saved, and the reader restores
		// only these two lists.
		ret ["allArmories"] = new JSON[Rhs.armoryData.allArmories.Count];
		for (int i = 0; i < Rhs.armoryData.allArmories.Count; i++) {
			(ret["allArmories"] as JSON[])[i] = ArmoryModel.GetBaseJson(Rhs.armoryData.allArmories[i]);
		}
		ret ["allBluePrints"] = new JSON[Rhs.armoryData.allBluePrints.Count];
		for (int i = 0; i < Rhs.armoryData.allBluePrints.Count; i++) {
			(ret["allBluePrints"] as JSON[])[i] = BluePrintModel.GetBaseJson(Rhs.armoryData.allBluePrints[i]);
		}
		ret ["baseItemsBackUp"] = new JSON[Rhs.baseItemsBackUp.Count];
		for (int i = 0; i < Rhs.baseItemsBackUp.Count; i++) {
			(ret["baseItemsBackUp"] as JSON[])[i] = Rhs.baseItemsBackUp[i];
		}
		ret ["briefCaseList"] = new JSON[Rhs.briefCaseList.Count];
		for (int i = 0; i < Rhs.briefCaseList.Count; i++) {
			(ret["briefCaseList"] as JSON[])[i] = Rhs.briefCaseList[i];
		}
		ret ["questsList"] = new JSON[Rhs.questsList.Count];
		for (int i = 0; i < Rhs.questsList.Count; i++) {
			(ret["questsList"] as JSON[])[i] = Rhs.questsList[i];
		}
		ret ["ingameActiveQuests"] = new JSON[Rhs.ingameActiveQuests.Count];
		for (int i = 0; i < Rhs.ingameActiveQuests.Count; i++) {
			(ret["ingameActiveQuests"] as JSON[])[i] = Rhs.ingameActiveQuests[i];
		}
		ret ["dailyReward"] = Rhs.dailyReward;
		ret ["pvpSessionInfo"] = new JSON[Rhs.pvpSessionInfo.Count];
		for (int i = 0; i < Rhs.pvpSessionInfo.Count; i++) {
			(ret["pvpSessionInfo"] as JSON[])[i] = Rhs.pvpSessionInfo[i];
		}

		ret ["inventory"] = new JSON[Rhs.inventory.Count];
		for (int i = 0; i < Rhs.inventory.Count; i++) {
			(ret["inventory"] as JSON[])[i] = Rhs.inventory[i];
		}

        ret["purchasePacks"] = Rhs.purchasedPacks;
        ret["offersShown"] = Rhs.offersShown;
        ret["offersRedeemed"] = Rhs.offersRedeemed;
        ret["recentBattleAttackId"] = Rhs.recentBattleAttackId;
        ret["recentBattleDefenceId"] = Rhs.recentBattleDefenceId;
        ret["adColonyAdDisplayedCount"] = Rhs.adColonyAdDisplayedCount;
		ret["applovinAdDisplayedCount"] = Rhs.applovinAdDisplayedCount;
		ret["totalAdsDisplayedCount"] = Rhs.totalAdsDisplayedCount;
        ret["nativexAdDisplayedCount"] = Rhs.nativexAdDisplayedCount;
		ret["currentLeagueid"] = Rhs.currentLeagueid;
		ret["currentLeagueRank"] = Rhs.currentLeagueRank;
		ret["currentLeagueEndTimeStamp"] = Rhs.currentLeagueEndTimeStamp;
		return ret;
	}
	/// <summary>
	/// Starts from new GameSession(), so the lists begin empty and are appended to. Any field not
	/// read below keeps its constructor default.
	/// </summary>
	public static explicit operator GameSession(JSON Rhs) {
		GameSession ret = new GameSession ();
		ret.baseTutDone = Rhs.ToBoolean ("baseTutDone");
		ret.bbCompletedStage = (BaseBuilderStages)Rhs.ToInt ("bbCompletedStage");
		ret.lvlTutDone = Rhs.ToInt ("lvlTutDone");
		// A stored 0 is raised to 1, matching the constructor's starting value.
		if (ret.lvlTutDone == 0) {
			ret.lvlTutDone = 1;
		}
		ret.pvpTutDone = Rhs.ToBoolean ("pvpTutDone");
		ret.pvpRevangeTutDone = Rhs.ToBoolean ("pvpRevangeTutDone");
		
		ret.level = Rhs.ToInt ("level");
		ret.xp = Rhs.ToInt ("xp");
		ret.intel = Rhs.ToInt64 ("intel");

		ret.badges = Rhs.ToInt ("badges");
		ret.intelCap = Rhs.ToInt64 ("intelCap");
		ret.honorPoints = Rhs.ToInt ("honorPoints");
		ret.shieldEndTime = Rhs.ToInt64 ("shieldEndTime");

		ret.energyStartTime = Rhs.ToInt ("energyStartTime");
		ret.currentEnergy = Rhs.ToInt ("currentEnergy");
		ret.purchaseEnergy = Rhs.ToInt ("purchaseEnergy");

		ret.shieldCoolDown = Rhs.ToInt64 ("shieldCoolDown");
		ret.energyFreeTime = Rhs.ToInt64 ("energyFreeTime");

        ret.purchasedPacks = Rhs.ToString("purchasePacks");
        ret.offersRedeemed = Rhs.ToString("offersRedeemed");
        ret.offersShown = Rhs.ToString("offersShown");
        ret.videoWatchedTimeStamp = Rhs.ToInt ("videoWatchedTimeStamp");
		ret.chamberThemeNumber = Rhs.ToInt ("chamberThemeNumber");
		ret.defaultShieldAdded = Rhs.ToInt ("defaultShieldAdded");
		ret.attacksWon = Rhs.ToInt ("attacksWon");
		ret.defenseWon = Rhs.ToInt ("defenseWon");
		ret.recentBattleAttackId = Rhs.ToString("recentBattleAttackId");
        ret.recentBattleDefenceId = Rhs.ToString("recentBattleDefenceId");

        ret.GuestProfileName = Rhs.ToString ("GuestProfileName");
		ret.localTimeStamp = Rhs.ToInt ("localTimeStamp");

		ret.currentDayActiveTime = Rhs.ToInt ("currentDayActiveTime");
		ret.currentDayCollectedIndex = Rhs.ToInt ("currentDayCollectedIndex");
		ret.currentDateString = Rhs.ToString ("currentDateString");
		ret.currentChestCycleIndex = Rhs.ToInt ("currentChestCycleIndex");
		ret.campaignWinStreakCount = Rhs.ToInt ("campaignWinStreakCount");
		ret.pvpWinStreakCount = Rhs.ToInt ("pvpWinStreakCount");
		ret.nextQuestRefrestTime = Rhs.ToInt64 ("nextQuestRefrestTime");


        ret.subscriptionReceipt = Rhs.ToString("subscriptionReceipt");
        ret.subscriptionPurchaseTime = Rhs.ToInt64("subscriptionPurchaseTime");
        ret.subsciptionDay = Rhs.ToInt("subsciptionDay");
        ret.questRewardsPoints = Rhs.ToInt("questRewardsPoints");
        ret.questBriefCaseIndex = Rhs.ToInt("questBriefCaseIndex");

        ret.gsRows = Rhs.ToInt ("gsRows");

		for (int i = 0; i < Rhs.ToArray<JSON> ("episodeData").Length; i++) {
			EpisodeModel episode = (EpisodeModel)Rhs.ToArray<JSON> ("episodeData") [i];
			ret.episodeData.Add (episode);
		}
		// Both armoryData lists are replaced with fresh ones. Each entry is read by GetBaseModel,
		// which writes into a model created here for that entry.
		ret.armoryData.allArmories = new List<ArmoryModel> ();
		for (int i = 0; i < Rhs.ToArray<JSON> ("allArmories").Length; i++) {
			ArmoryModel tempModel = new ArmoryModel ();
			ArmoryModel.GetBaseModel (Rhs.ToArray<JSON> ("allArmories") [i], ref tempModel);
			ret.armoryData.allArmories.Add (tempModel);
		}
		ret.armoryData.allBluePrints = new List<BluePrintModel> ();
		for (int i = 0; i < Rhs.ToArray<JSON> ("allBluePrints").Length; i++) {
			BluePrintModel tempModel = new BluePrintModel ();
			BluePrintModel.GetBaseModel (Rhs.ToArray<JSON> ("allBluePrints") [i], ref tempModel);
			ret.armoryData.allBluePrints.Add (tempModel);
		}

		for (int i = 0; i < Rhs.ToArray<JSON> ("baseItemsBackUp").Length; i++) {
			InventoryModel inv = (InventoryModel)Rhs.ToArray<JSON> ("baseItemsBackUp") [i];
			ret.baseItemsBackUp.Add (inv);
		}

		for (int i = 0; i < Rhs.ToArray<JSON> ("briefCaseList").Length; i++) {
			BriefCaseModal inv = (BriefCaseModal)Rhs.ToArray<JSON> ("briefCaseList") [i];
			ret.briefCaseList.Add (inv);
		}

		for (int i = 0; i < Rhs.ToArray<JSON> ("questsList").Length; i++) {
			QuestModal inv = (QuestModal)Rhs.ToArray<JSON> ("questsList") [i];
			ret.questsList.Add (inv);
		}
		for (int i = 0; i < Rhs.ToArray<JSON> ("ingameActiveQuests").Length; i++) {
			QuestModal inv = (QuestModal)Rhs.ToArray<JSON> ("ingameActiveQuests") [i];
			ret.ingameActiveQuests.Add (inv);
		}
		ret.dailyReward = (DailyRewardsModal)Rhs.ToJSON ("dailyReward");
		for (int i = 0; i < Rhs.ToArray<JSON> ("pvpSessionInfo").Length; i++) {
			EnemyPVPInfo inv = (EnemyPVPInfo)Rhs.ToArray<JSON> ("pvpSessionInfo") [i];
			ret.pvpSessionInfo.Add (inv);
		}


		for (int i = 0; i < Rhs.ToArray<JSON> ("inventory").Length; i++) {
			InventoryModel inv = (InventoryModel)Rhs.ToArray<JSON> ("inventory") [i];
			ret.inventory.Add (inv);
		}
		ret.totalAdsDisplayedCount =  Rhs.ToInt ("totalAdsDisplayedCount");
		ret.adColonyAdDisplayedCount =  Rhs.ToInt ("adColonyAdDisplayedCount");
		ret.applovinAdDisplayedCount =  Rhs.ToInt ("applovinAdDisplayedCount");
        ret.nativexAdDisplayedCount = Rhs.ToInt("nativexAdDisplayedCount");
        ret.weeklyHonorPoints = Rhs.ToInt ("weeklyHonorPoints");
		ret.currentLeagueid = Rhs.ToString ("currentLeagueid");
		ret.currentLeagueRank = Rhs.ToInt ("currentLeagueRank");
		ret.currentLeagueEndTimeStamp = Rhs.ToInt ("currentLeagueEndTimeStamp");
		return ret;
	}

	/// <summary>
	/// When loadAll is false, both mission base loads are skipped and those fields stay null.
	/// userInfo is loaded either way. GameManager.Instance must already exist, because the offline
	/// handling below reads it.
	/// </summary>
	public static GameSession LoadFromFile(bool loadAll = true) {
		GameSession ret = null;
		string path = Utility.DataPathWithDirectory("ServerDB") + "/GameSession.json";
		// On first run, the bundled default GameSession resource is copied to the writable
		// ServerDB path so the read below has a file to parse.
		if(!File.Exists(path)) {
			TextAsset asset = Resources.Load<TextAsset>("DataFiles/DefaultFiles/GameSession");
			File.WriteAllText(Utility.DataPathWithDirectory("ServerDB") + "/GameSession.json", asset.text);
		}
		if (File.Exists (path)) {
            string data = File.ReadAllText(path);
			// Plain JSON written by this class always contains the key level, so text without it
			// is taken as encrypted and is decrypted before parsing. With encryption off, the text
			// is parsed as it is.
			if (!(data.Contains("level")) && (GameConstants.FILE_ENCRYPTION_ENABLED)) {
				data = AESCryptography.Decrypt(data);
			}
			JSON js = new JSON();
			js.serialized = data;
			ret = (GameSession)js;
			


		}

		if (ret == null) {
			ret = new GameSession ();
		}
		if (loadAll) {
			ret.missionbase = MissionBaseModel.LoadFromFile ();
			ret.inactiveMissionBase = MissionBaseModel.LoadFromFile(false);
		}
		ret.userInfo = UserInfo.LoadFromFile ();
		// In offline mode, both the returned session's user info and the user info held by
		// GameManager's session handler are flagged. The next online launch uses this flag to
		// merge the Offline copy.
		if (GameManager.Instance.isOfflineMode) {
			ret.userInfo.isOfflineModeInPreviousLaunch = true;
			GameManager.Instance.gameSessionHandler.userInfo.isOfflineModeInPreviousLaunch = true;
		} else {
			// On the first online launch after an offline one, the Offline copy written by
			// SaveToFile is merged over the server data.
			if (ret.userInfo.isOfflineModeInPreviousLaunch) {
				GameManager.Instance.isOfflineSessionSync = true;
				GameSession gameSessionOffline = null;
				string pathOffline = Utility.DataPathWithDirectory("Offline") + "/GameSession.json";
				if (File.Exists (pathOffline)) {
					string data = File.ReadAllText(pathOffline);
					if (!(data.Contains("level")) && (GameConstants.FILE_ENCRYPTION_ENABLED)) {
						data = AESCryptography.Decrypt(data);
					}
					JSON js = new JSON();
					js.serialized = data;
					gameSessionOffline = (GameSession)js;
				}
				if (gameSessionOffline != null) {
					// intel, level and intelCap are taken from the offline copy only when they are
					// positive, so an offline 0 or -1 keeps the server value. For example, server
					// intel 500 with offline intel 0 stays 500.
					if (gameSessionOffline.intel > 0) {
						ret.intel = gameSessionOffline.intel;
					}
					if (gameSessionOffline.level > 0) {
							ret.level = gameSessionOffline.level;
					}
					if (gameSessionOffline.intelCap > 0) {
						ret.intelCap = gameSessionOffline.intelCap;
					}

					// badges is taken when the offline value is positive or the server value is
					// still negative. For example, server -1 with offline 0 gives 0, while server
					// 3 with offline 0 keeps 3.
					if (gameSessionOffline.badges > 0 || ret.badges < 0) {
						ret.badges = gameSessionOffline.badges;
					}


					// xp, currentEnergy, honorPoints and the collections below are taken from the
					// offline copy as they are, with no positivity check.
					ret.xp = gameSessionOffline.xp;
					ret.currentEnergy = gameSessionOffline.currentEnergy;
					ret.honorPoints = gameSessionOffline.honorPoints;
					if (ret.episodeData != null) {
						ret.episodeData = gameSessionOffline.episodeData;
					}
					if (ret.armoryData != null) {
						ret.armoryData = gameSessionOffline.armoryData;
					}
					if (ret.questsList != null) {
						ret.questsList = gameSessionOffline.questsList;
					}
					if (ret.ingameActiveQuests != null) {
						ret.ingameActiveQuests = gameSessionOffline.ingameActiveQuests;
					}
					if (ret.dailyReward != null) {
						ret.dailyReward = gameSessionOffline.dailyReward;
					}
				}
			}
			// The flag is cleared on every online load, whether or not a merge happened, so a
			// merge follows only an offline launch. The handler is null-checked here but not in
			// the offline branch above.
			ret.userInfo.isOfflineModeInPreviousLaunch = false;
			if (GameManager.Instance.gameSessionHandler != null) {
				GameManager.Instance.gameSessionHandler.userInfo.isOfflineModeInPreviousLaunch = false;
			}
		}
		return ret;
	}

	/// <summary>
	/// Reads a bot's session from bundled resources under
	/// DataFiles/BotUsers/PvPSession_Tutorial/&lt;bot&gt; with no decryption step. It then attaches
	/// the mission base loaded for the same bot; userInfo and inactiveMissionBase stay unset.
	/// </summary>
	public static GameSession LoadFromPvPTutorialFile(string bot) {
		GameSession ret = null;
		TextAsset asset = Resources.Load<TextAsset>("DataFiles/BotUsers/PvPSession_Tutorial/" + bot + "/GameSession");
		string data = asset.ToString ();
		WyrmTale.JSON js = new WyrmTale.JSON();
		js.serialized = data;
		ret = (GameSession)js;

		if (ret == null) {
			ret = new GameSession ();
		}
		ret.missionbase = MissionBaseModel.LoadFromPvPTutorialFile (bot);
		return ret;
	}

	/// <summary>
	/// Works like the tutorial loader, but reads from DataFiles/BotUsers/&lt;botpath&gt; and uses
	/// MissionBaseModel.LoadFromBotFile for the mission base.
	/// </summary>
	public static GameSession LoadFromBotFile(string botpath) {
		GameSession ret = null;
		TextAsset asset = Resources.Load<TextAsset>("DataFiles/BotUsers/" + botpath + "/GameSession");
		string data = asset.ToString ();
		WyrmTale.JSON js = new WyrmTale.JSON();
		js.serialized = data;
		ret = (GameSession)js;
		
		if (ret == null) {
			ret = new GameSession ();
		}
        ret.missionbase = MissionBaseModel.LoadFromBotFile(botpath);
		return ret;
	}

    /// <summary>
    /// Reads the local PvP copy written by SavePvpSessionToFile as plain JSON. With no file, it
    /// returns a new session with constructor defaults (level -1, empty lists) and still attaches
    /// the PvP mission base.
    /// </summary>
    public static GameSession LoadFromPVPFile()
    {
        GameSession ret = null;
        string path = Utility.DataPathWithDirectory("LocalDB/PvpUsers") + "/GameSession.json";
        if (File.Exists(path))
        {
            string data = File.ReadAllText(path);
            JSON js = new JSON();
            js.serialized = data;
            ret = (GameSession)js;
        }

        if (ret == null)
        {
            ret = new GameSession();
        }
        ret.missionbase = MissionBaseModel.LoadFromPvPFile();
        return ret;
    }

    /// <summary>
    /// Serializes and encrypts once, so the ServerDB file and the offline mirror receive identical
    /// text. Which form is written depends only on FILE_ENCRYPTION_ENABLED.
    /// </summary>
    public static void SaveToFile(GameSession model) {
		string path = Utility.DataPathWithDirectory ("ServerDB") + "/GameSession.json";
		JSON js = (JSON)model;
        string jsString = js.serialized;
		string encryptedString = AESCryptography.Encrypt (jsString);
		if (GameConstants.FILE_ENCRYPTION_ENABLED) {
			File.WriteAllText (path, encryptedString);
		} else {
			File.WriteAllText (path, jsString);
		}

		// This Offline copy is what LoadFromFile merges on the next online launch.
		if (GameManager.Instance.isOfflineMode) {
			string pathOffline = Utility.DataPathWithDirectory ("Offline") + "/GameSession.json";
			if (GameConstants.FILE_ENCRYPTION_ENABLED) {
				File.WriteAllText (pathOffline, encryptedString);
			} else {
				File.WriteAllText (pathOffline, jsString);
			}
		}
	}

	/// <summary>
	/// Always writes unencrypted JSON, which matches LoadFromPVPFile, since that method never
	/// decrypts.
	/// </summary>
	public static void SavePvpSessionToFile(GameSession model) {
		string path = Utility.DataPathWithDirectory ("LocalDB/PvpUsers") + "/GameSession.json";
		JSON js = (JSON)model;
		string jsString = js.serialized;
		File.WriteAllText (path, jsString);
	}

	/// <summary>
	/// Appends to a comma-separated list without a leading comma: starting empty, adding A gives A,
	/// and then adding B gives A,B. Codes are not checked for duplicates, so repeating a code adds
	/// it again.
	/// </summary>
	public void AddPurchasedPack(string code) {
        if (purchasedPacks.Length > 0) {
            purchasedPacks += "," + code;
		} else {
            purchasedPacks = code;
		}
	}

    /// <summary>
    /// Uses the same comma-joined format as AddPurchasedPack.
    /// </summary>
    public void AddOfferShown(string offerCode)
    {
        if (offersShown.Length > 0)
        {
            offersShown += "," + offerCode;
        }
        else
        {
            offersShown = offerCode;
        }
    }

    /// <summary>
    /// Uses the same comma-joined format as AddPurchasedPack.
    /// </summary>
    public void AddOfferRedeemed(string offerCode)
    {
        if (offersRedeemed.Length > 0)
        {
            offersRedeemed += "," + offerCode;
        }
        else
        {
            offersRedeemed = offerCode;
        }
    }

    /// <summary>
    /// Takes the time from ServerTimer rather than the device clock.
    /// </summary>
    public void SetVideoWatchedTime()
    {
		videoWatchedTimeStamp = ServerTimer.Instance.ServerTimeStamp;
	}

	/// <summary>
	/// Nothing is written while a replay is playing, so playback does not overwrite the file it was
	/// loaded from. The file holds the time slots under aTS, the trajectory-reversal flag, the
	/// weapon names and, only when a PvP session exists, the guest's total intel.
	/// </summary>
	public static void SaveReplayToFile(List<TimeSlot> slots)
	{
		if (GameManager.Instance.replayManager.playReplay)
			return;
		WyrmTale.JSON js = new WyrmTale.JSON ();
		
		js ["aTS"] = new WyrmTale.JSON [slots.Count];
		for (int i = 0; i < slots.Count; i++) {
			(js ["aTS"] as WyrmTale.JSON[]) [i] = TimeSlot.GetBaseJson (slots[i]);
		}

		js ["trajectoryReversed"] = GameManager.Instance.IsTrajectoryControlReversed;
		js ["weapons"] = new WyrmTale.JSON [GameManager.Instance.replayManager.weaponsList.Count];

		js ["weapons"] = GameManager.Instance.replayManager.weaponsList;
		if (GameManager.Instance.gameSessionHandler.pvpGameSession != null) { 
			js ["userIntel"] = GameManager.Instance.pvpController.currentGuestTotalIntel;
		}
		string path = Utility.DataPathWithDirectory("Replay") + "/ReplayFile.json";
		string data = js.serialized;
		File.WriteAllText(path, data);
	}
	/// <summary>
	/// Restores the trajectory flag, weapons list and userIntel into GameManager's replay manager,
	/// then returns the time slots. With no file, it returns an empty list, never null, and leaves
	/// the replay manager unchanged.
	/// </summary>
	public static List<TimeSlot> LoadFromReplayFile()
	{
		List< TimeSlot > iamActiveSlots = null;
		string path = Utility.DataPathWithDirectory("Replay") + "/ReplayFile.json";
		if (File.Exists (path)) {
			string data = File.ReadAllText(path);
			JSON js = new JSON();
			js.serialized = data;
			GameManager.Instance.replayManager.userIntel = js.ToInt ("userIntel");
			iamActiveSlots = new List<TimeSlot>();
			for (int i = 0; i < js.ToArray<JSON> ("aTS").Length; i++) {
				TimeSlot timeSlot = new TimeSlot ();
				TimeSlot.GetBaseModel (js.ToArray<JSON> ("aTS") [i], ref timeSlot);
				iamActiveSlots.Add (timeSlot);
			}
			GameManager.Instance.replayManager.isTrajectroyReversed = js.ToBoolean ("trajectoryReversed");
			// The weapons list is replaced rather than appended to, so names from an earlier
			// replay do not carry over.
			GameManager.Instance.replayManager.weaponsList = new List<string> ();
			string[] weaponsList = js.ToArray<string> ("weapons");
			for (int i = 0; i < weaponsList.Length; i++) {
				GameManager.Instance.replayManager.weaponsList.Add(weaponsList [i]);
			}
		}
		if(iamActiveSlots == null) {
			iamActiveSlots = new List<TimeSlot> ();
		}
		return iamActiveSlots;
	}
}
