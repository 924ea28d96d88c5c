/*
 * Keeps the game's static tables as public lists and single models that JsonUtility writes out and
 * reads back as one object. SKDataRefiner fills a fresh holder through the Add and Set methods,
 * and SaveToFile stores the result. LoadSavedData or LoadDataFromResources later rebuilds it.
 * Lookups find rows by object code: base objects by a category code that picks the list, weapons,
 * levels across server and bundled episodes, leagues by point range, and store packs by product id
 * or by 1-based type. Several lookups return null or 0 on no match, while others need the row to
 * exist.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Linq;

/// <summary>
/// The game's static data, built by SKDataRefiner from GameInfo.json and kept as
/// LocalDB/RefinedGameInfo.json through JsonUtility, so every public field goes into the file.
/// </summary>
[System.Serializable]
public class SKDataHolder
{
	public SKMasterValues masterValues;
	public SKBriefCaseModal breifCaseInfo;
	public SKPvpModal lootInfo;
	public SpinWheelRewardInfoModal spinWheelRewardsInfo;
	/// <summary>
	/// Add methods append with no duplicate check, so each refine starts from a holder whose lists
	/// are empty.
	/// </summary>
	public List<SKSecurityRoomModal> securityRoomsInfo = new List<SKSecurityRoomModal>();
	public List<SKRoomModal> roomsInfo = new List<SKRoomModal>();
	public List<SKPortalModel> portalsInfo = new List<SKPortalModel>();
	public List<SKDefenseObjModal> defenceItems = new List<SKDefenseObjModal>();
	public List<SKResourceObjModal> resourceObjects = new List<SKResourceObjModal>();
	public List<SKStaticObjModal> staticObjects = new List<SKStaticObjModal>();
	public List<SKGuardsModel> guardsInfo = new List<SKGuardsModel>();
	public List<SKSpecialRoomModal> specialRoomsInfo = new List<SKSpecialRoomModal>();
	public List<ArmoryModel> armoryInfo = new List<ArmoryModel>();
	public List<StoreModel> storeInfo = new List<StoreModel>();
	public List<StoreModel> specialPacks = new List<StoreModel>();
	public List<StoreModel> subscriptionPacks = new List<StoreModel>();
	public List<PurchasePacks> purchasePacks = new List<PurchasePacks>();
	public List<StoreIntelPurchaseModal> storeIntelPacks = new List<StoreIntelPurchaseModal>();
	public List<EpisodeModel> episodes = new List<EpisodeModel>();
	public List<EpisodeModel> localEpisodes = new List<EpisodeModel>();
	public List<SKLevelsInfo> levelsInfo = new List<SKLevelsInfo>();
	public List<SKPVPDeathModal> deathLootInfo = new List<SKPVPDeathModal>();
	public List<SKPVPSearchCostModal> searchCostInfo = new List<SKPVPSearchCostModal>();
	public List<PVPRewardModal> pvpRewards = new List<PVPRewardModal>();
	public List<QuestModal> questsInfo = new List<QuestModal>();
	public List<QuestModal> genericQuests = new List<QuestModal>();
	public List<QuestModal> inGameQuests = new List<QuestModal>();
	public List<HonoryLeaguesModal> leaguesInfo = new List<HonoryLeaguesModal>();
	public List<DailyRewardsModal> dailyRewardsInfo = new List<DailyRewardsModal>();
	public List<SKColorCostModal> colorCosts = new List<SKColorCostModal>();
	public List<TimebasedRewardSet> timeBasedRewards = new List<TimebasedRewardSet>();
	/// <summary>
	/// GameManager.LaunchGame passes this list to the initial asset bundle download before the
	/// first scene opens.
	/// </summary>
	public List<BundleModel> assetBundles = new List<BundleModel>();

	#region Create, save and load
	/// <summary>
	/// The lists start empty from their initializers; the single models stay null until their
	/// setters run.
	/// </summary>
	public static SKDataHolder CreateNewDataHolder()
	{
		return new SKDataHolder();
	}

	public static void SaveToFile(SKDataHolder model)
	{
		string path = Utility.DataPathWithDirectory("LocalDB") + "/RefinedGameInfo.json";
		string jsString = JsonUtility.ToJson(model);
		// The whole JSON text is encrypted as one string, not field by field.
		if (GameConstants.FILE_ENCRYPTION_ENABLED) {
			File.WriteAllText(path, AESCryptography.Encrypt(jsString));
		} else {
			File.WriteAllText(path, jsString);
		}
	}

	public static SKDataHolder LoadSavedData()
	{
		// File.ReadAllText throws when the file is absent, so a SaveToFile must have run before
		// this.
		string data = File.ReadAllText(Utility.DataPathWithDirectory("LocalDB") + "/RefinedGameInfo.json");
		// Plain JSON contains the "masterValues" key, so text without it is taken as encrypted.
		if (!data.Contains("masterValues") && GameConstants.FILE_ENCRYPTION_ENABLED) {
			data = AESCryptography.Decrypt(data);
		}
		return JsonUtility.FromJson<SKDataHolder>(data);
	}

	public static SKDataHolder LoadDataFromResources()
	{
		// Resources.Load returns null when nothing is at this path, and reading text then throws,
		// so the bundled default must exist.
		TextAsset asset = Resources.Load<TextAsset>("DataFiles/DefaultFiles/RefinedGameInfo");
		return JsonUtility.FromJson<SKDataHolder>(asset.text);
	}
	#endregion

	#region Filled by SKDataRefiner
	public void SetMasterValues(SKMasterValues values)
	{
		// Setters replace the whole model rather than merging into it.
		masterValues = values;
	}

	public void AddBriefCaseInfo(SKBriefCaseModal info)
	{
		breifCaseInfo = info;
	}

	public void AddLootInfo(SKPvpModal info)
	{
		lootInfo = info;
	}

	public void SetSpinWheelRewardsInfo(SpinWheelRewardInfoModal info)
	{
		spinWheelRewardsInfo = info;
	}

	public void AddSecurityRoom(SKSecurityRoomModal info)
	{
		securityRoomsInfo.Add(info);
	}

	public void AddRoomsInfo(SKRoomModal info)
	{
		roomsInfo.Add(info);
	}

	public void AddPortalsInfo(SKPortalModel info)
	{
		portalsInfo.Add(info);
	}

	public void AddDefenceItems(SKDefenseObjModal info)
	{
		defenceItems.Add(info);
	}

	public void AddResourceObject(SKResourceObjModal info)
	{
		resourceObjects.Add(info);
	}

	public void AddStaticObject(SKStaticObjModal info)
	{
		staticObjects.Add(info);
	}

	public void AddGuardInfo(SKGuardsModel info)
	{
		guardsInfo.Add(info);
	}

	public void AddSpecialRoomsInfo(SKSpecialRoomModal info)
	{
		specialRoomsInfo.Add(info);
	}

	public void AddArmory(ArmoryModel info)
	{
		armoryInfo.Add(info);
	}

	/// <summary>
	/// Records the player level at which a weapon becomes available.
	/// </summary>
	public void UpdateArmoryAvailableLevel(string objectCode, int levelNo)
	{
		// Unknown codes are ignored, so the weapon must be added with AddArmory before its level
		// is recorded.
		ArmoryModel armory = GetArmory(objectCode);
		if (armory != null) {
			armory.availableAtLevelNo = levelNo;
		}
	}

	public void AddStore(StoreModel info)
	{
		storeInfo.Add(info);
	}

	public void AddSpecialPackInfo(StoreModel info)
	{
		specialPacks.Add(info);
	}

	public void AddSubscriptionPackInfo(StoreModel info)
	{
		subscriptionPacks.Add(info);
	}

	public void AddPurchasePack(PurchasePacks info)
	{
		purchasePacks.Add(info);
	}

	public void AddStoreIntelPack(StoreIntelPurchaseModal info)
	{
		storeIntelPacks.Add(info);
	}

	public void AddEpisode(EpisodeModel info)
	{
		episodes.Add(info);
	}

	public void AddLocalEpisodes(EpisodeModel info)
	{
		localEpisodes.Add(info);
	}

	public void AddLevelInfo(SKLevelsInfo info)
	{
		levelsInfo.Add(info);
	}

	public void AddDeathLootInfo(SKPVPDeathModal info)
	{
		deathLootInfo.Add(info);
	}

	public void AddSearchCostInfo(SKPVPSearchCostModal info)
	{
		searchCostInfo.Add(info);
	}

	public void AddPvpRewardModal(PVPRewardModal info)
	{
		pvpRewards.Add(info);
	}

	public void AddQuestInfo(QuestModal info)
	{
		questsInfo.Add(info);
	}

	public void AddGenericQuestInfo(QuestModal info)
	{
		genericQuests.Add(info);
	}

	public void AddIngameQuestInfo(QuestModal info)
	{
		inGameQuests.Add(info);
	}

	public void AddLeagueInfo(HonoryLeaguesModal info)
	{
		leaguesInfo.Add(info);
	}

	public void AddDailyRewardInfo(DailyRewardsModal info)
	{
		dailyRewardsInfo.Add(info);
	}

	public void AddColorCostInfo(SKColorCostModal info)
	{
		colorCosts.Add(info);
	}

	public void AddTimebasedRewardsInfo(TimebasedRewardSet info)
	{
		timeBasedRewards.Add(info);
	}
	#endregion

	#region Base objects
	/// <summary>
	/// The static data of a base object by its category and object code, or null.
	/// </summary>
	public SKBaseModal GetRoomDataInfoForEntity(string categoryCode, string objectCode)
	{
		// The category code picks the list to search. An unlisted category returns null, as does a
		// code missing from that list. EnemyProperties.GetEnemyInfo passes oc9, which reaches
		// guardsInfo.
		switch (categoryCode) {
		case "oc3":
			// List.Find returns the first match, so with duplicate object codes the earliest added
			// row wins.
			return securityRoomsInfo.Find(e => e.objectCode == objectCode);
		case "oc4":
			return roomsInfo.Find(e => e.objectCode == objectCode);
		case "oc5":
			return defenceItems.Find(e => e.objectCode == objectCode);
		case "oc6":
			return resourceObjects.Find(e => e.objectCode == objectCode);
		case "oc7":
			return staticObjects.Find(e => e.objectCode == objectCode);
		case "oc8":
			return portalsInfo.Find(e => e.objectCode == objectCode);
		case "oc9":
			return guardsInfo.Find(e => e.objectCode == objectCode);
		case "oc23":
			return specialRoomsInfo.Find(e => e.objectCode == objectCode);
		}
		return null;
	}

	/// <summary>
	/// Pulls both tables off whichever model the lookup returned. A null lookup matches no type
	/// pattern, so both outs stay null.
	/// </summary>
	void GetTablesForEntity(string categoryCode, string objectCode, out UpgradeInfoModal[] upgradeCost, out UnlockInfoModal[] unlockInfo)
	{
		upgradeCost = null;
		unlockInfo = null;
		switch (GetRoomDataInfoForEntity(categoryCode, objectCode)) {
		case SKSecurityRoomModal m:
			upgradeCost = m.upgradeCost; unlockInfo = m.unlockInfo; break;
		case SKRoomModal m:
			upgradeCost = m.upgradeCost; unlockInfo = m.unlockInfo; break;
		case SKDefenseObjModal m:
			upgradeCost = m.upgradeCost; unlockInfo = m.unlockInfo; break;
		case SKResourceObjModal m:
			upgradeCost = m.upgradeCost; unlockInfo = m.unlockInfo; break;
		case SKStaticObjModal m:
			upgradeCost = m.upgradeCost; unlockInfo = m.unlockInfo; break;
		case SKPortalModel m:
			upgradeCost = m.upgradeCost; unlockInfo = m.unlockInfo; break;
		case SKGuardsModel m:
			upgradeCost = m.upgradeCost; unlockInfo = m.unlockInfo; break;
		case SKSpecialRoomModal m:
			upgradeCost = m.upgradeCost; unlockInfo = m.unlockInfo; break;
		}
	}

	/// <summary>
	/// The upgrade row for a 1-based level. A level past the last row gives the last row, so at
	/// the top level the current and the next level read the same row. Null for an unknown object.
	/// </summary>
	public UpgradeInfoModal GetUpgradeInfoForEntity(string categoryCode, string objectCode, int level)
	{
		UpgradeInfoModal[] upgradeCost;
		UnlockInfoModal[] unlockInfo;
		GetTablesForEntity(categoryCode, objectCode, out upgradeCost, out unlockInfo);
		if (upgradeCost == null || upgradeCost.Length == 0) {
			return null;
		}
		// Worked example with 5 rows: level 0 or below reads index 0, level 3 reads index 2, and
		// level 9 reads index 4.
		return upgradeCost[Mathf.Clamp(level, 1, upgradeCost.Length) - 1];
	}

	/// <summary>
	/// The unlock row for a security room level, or null when the object has none for it.
	/// </summary>
	public UnlockInfoModal GetUnlockInfoForEntity(string categoryCode, string objectCode, int level)
	{
		UpgradeInfoModal[] upgradeCost;
		UnlockInfoModal[] unlockInfo;
		GetTablesForEntity(categoryCode, objectCode, out upgradeCost, out unlockInfo);
		if (unlockInfo == null) {
			return null;
		}
		// Needs an exact level match, skips null entries and takes the first matching row.
		return unlockInfo.FirstOrDefault(e => e != null && e.level == level);
	}

	public Cost GetMaxStorageForEntity(string categoryCode, string objectCode, int level)
	{
		// This reads maxStorage off the row without a null check, so the object must have an
		// upgrade table.
		return GetUpgradeInfoForEntity(categoryCode, objectCode, level).maxStorage;
	}

	/// <summary>
	/// Security room level from which an object can be placed, so store lists show first what
	/// unlocks first.
	/// </summary>
	static int UnlockLevel(UnlockInfoModal[] unlockInfo)
	{
		// The first non-null row with a nonzero count gives the level; with none, int.MaxValue
		// sends the object to the end. Rows at level 1 with count 0 and level 2 with count 1 give
		// 2. unlockInfo itself must not be null.
		UnlockInfoModal first = unlockInfo.FirstOrDefault(e => e != null && e.count != 0);
		return first != null ? first.level : int.MaxValue;
	}

	public List<SKRoomModal> sortedRoomsInfo()
	{
		// OrderBy is stable, so objects unlocking at the same level keep their file order.
		return roomsInfo.OrderBy(e => UnlockLevel(e.unlockInfo)).ToList();
	}

	public List<SKResourceObjModal> sortedResourceObjects()
	{
		return resourceObjects.OrderBy(e => UnlockLevel(e.unlockInfo)).ToList();
	}

	public List<SKPortalModel> sortedPortalsInfo()
	{
		return portalsInfo.OrderBy(e => UnlockLevel(e.unlockInfo)).ToList();
	}

	public List<SKStaticObjModal> sortedDecorObjects()
	{
		return staticObjects.OrderBy(e => UnlockLevel(e.unlockInfo)).ToList();
	}
	#endregion

	#region Armory
	public ArmoryModel GetArmory(string objectCode)
	{
		return armoryInfo.Find(e => e.objectCode == objectCode);
	}

	/// <summary>
	/// The weapon's data at the level the player has it, level 1 when not yet unlocked.
	/// </summary>
	public ArmoryLevelData GetArmoryLevelData(string objectCode)
	{
		int level = GameManager.Instance.gameSessionHandler.gameSession.armoryData.GetArmoryLevel(objectCode);
		// The level is 1-based. The code must exist and armoryLevelData must have at least that
		// many rows, or this throws.
		return GetArmory(objectCode).armoryLevelData[level - 1];
	}

	public List<ArmoryModel> GetAllVisibleArmory()
	{
		// Only a visibilityState of exactly 1 counts. LevelScreen builds one loadout row per entry
		// of this list.
		return armoryInfo.FindAll(e => e.visibilityState == 1);
	}
	#endregion

	#region Levels, leagues and rewards
	/// <summary>
	/// A level by its code from the server's episodes or the bundled ones (BaseBuilder, PVP), or
	/// null.
	/// </summary>
	public LevelModel GetLevel(string levelCode)
	{
		// Server episodes are searched before bundled ones, so a code present in both resolves to
		// the server level.
		foreach (EpisodeModel episode in episodes.Concat(localEpisodes)) {
			LevelModel level = episode.AllLevels.Find(e => e.objectCode == levelCode);
			if (level != null) {
				return level;
			}
		}
		return null;
	}

	/// <summary>
	/// The league whose point range holds the points, or null.
	/// </summary>
	public HonoryLeaguesModal GetHonorLeagueForPoints(int points)
	{
		// Both bounds are inclusive. With ranges 0–99 and 100–199, 100 points gives the second
		// league; overlapping ranges resolve to the first in file order.
		return leaguesInfo.Find(e => points >= e.minPoints && points <= e.maxPoints);
	}

	public DailyRewardsModal GetDailyRewardByObjectCode(string objectCode)
	{
		return dailyRewardsInfo.Find(e => e.objectCode == objectCode);
	}

	public bool IsDailyRewardActive(string objectCode)
	{
		DailyRewardsModal reward = GetDailyRewardByObjectCode(objectCode);
		// An unknown code counts as inactive.
		return reward != null && reward.visibilityState;
	}

	public DailyRewardsModal GetActiveDailyReward()
	{
		// The first visible reward in list order, or null when none is visible.
		return dailyRewardsInfo.Find(e => e.visibilityState);
	}

	/// <summary>
	/// Intel reward of a guard, looked up by the enemy's object code; 0 for an unknown code.
	/// </summary>
	public int GetDeathRewardForEnemyWithObjectCode(string objectCode)
	{
		SKGuardsModel guard = guardsInfo.Find(e => e.objectCode == objectCode);
		return guard != null ? guard.enemyDeathbonus : 0;
	}

	public int GetSearchCostForSecurityRoomLevel(int level)
	{
		// Without a row for the level, Find returns null and reading searchCost throws, so each
		// security room level needs a cost row.
		return searchCostInfo.Find(e => e.securityRoomLevel == level).searchCost;
	}
	#endregion

	#region Store
	public StoreModel GetStoreByProductID(string productID)
	{
		// Only storeInfo is searched; special, subscription and purchase packs are not matched
		// here.
		return storeInfo.Find(e => e.productIdentifier == productID);
	}

	/// <summary>
	/// Badge cost of intel pack type 1, 2, ... in file order; 0 when there is no such pack.
	/// </summary>
	public int GetPurchaseIntelCostPackOfType(int type)
	{
		// Type 1 reads storeIntelPacks[0]. Type 0, a negative type or one past Count gives 0
		// instead of throwing.
		return (type >= 1 && type <= storeIntelPacks.Count) ? storeIntelPacks[type - 1].badgesCost : 0;
	}

	public int GetPurchasedIntelRewardForType(int type)
	{
		// Same 1-based bounds as the cost lookup; intelRange is returned as stored.
		return (type >= 1 && type <= storeIntelPacks.Count) ? storeIntelPacks[type - 1].intelRange : 0;
	}
	#endregion
}
