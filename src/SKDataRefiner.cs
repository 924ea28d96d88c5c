/*
 * Builds the game's configuration store from a local GameInfo.json. RefineGameInfo reads and
 * parses the file with MiniJSON into nested Dictionary<string, object> and List<object> values,
 * then runs a fixed sequence of Create…FromGameInfo steps. Each step takes one part of that tree,
 * usually an entity group found by its code through GetEntityInfoWithCategoryCode, turns its rows
 * into model objects and adds them to one new SKDataHolder. Many steps keep only entities whose
 * status text parses to 1. The maxSecurityRoomLevel field, set while security rooms are read,
 * sizes the unlock tables built by later steps, so call order matters. When every step has
 * finished, the holder goes to GameManager.Instance.skDataHolder and is written out with
 * SKDataHolder.SaveToFile.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using MiniJSON;

public class SKDataRefiner : MonoBehaviour
{
	/// <summary>
	/// Number of upgrade rows of the last active security-room entity read by
	/// CreateSecurityRoomsFromGameInfo. Rooms, defence items, resources, guards and special rooms
	/// use it as the length of their unlockInfo arrays, one entry per security-room level. If no
	/// active security room exists it stays 0 and those arrays come out empty. Being a field on the
	/// component, it also keeps its value from one RefineGameInfo call to the next.
	/// </summary>
	int maxSecurityRoomLevel;

	/// <summary>
	/// Runs the whole import. The order of the calls below is part of the contract. Security rooms
	/// go first because they set maxSecurityRoomLevel. Armory entries are created before the level
	/// step calls UpdateArmoryAvailableLevel. Generic quests are added just before in-game quests,
	/// which look them up as templates. Any exception from a step ends the method before the new
	/// holder is published or saved, so the holder already on GameManager stays in place.
	/// </summary>
	public void RefineGameInfo()
	{
		SKDataHolder localData;

		// A fresh holder is filled and only handed to GameManager at the end. While the steps run,
		// readers of GameManager.Instance.skDataHolder still see the earlier data.
		localData = SKDataHolder.CreateNewDataHolder();

		//Parse in our local gameinfoJSON...

		Dictionary< string, object > _serverInfo;

		// Synchronous read from Utility.DataPathWithDirectory("GameInfo") plus "/GameInfo.json". A
		// missing directory or file raises the usual File.ReadAllText IO exception, which is not
		// caught here.
		string _json = File.ReadAllText(Utility.DataPathWithDirectory("GameInfo") + "/GameInfo.json");

		// MiniJSON yields dictionaries, lists, strings, long or double numbers, bools and null. If
		// the text is not a JSON object, the as cast leaves _serverInfo null and the first Create
		// step throws. Most values below are read with int.Parse(x.ToString()), which accepts both
		// a JSON number and a numeric string. Reads that use "as string" accept only JSON strings.
		_serverInfo = MiniJSON.Json.Deserialize( _json ) as Dictionary< string, object >;
		
		//Fill in our data...

		//creating security rooms..
		CreateSecurityRoomsFromGameInfo(_serverInfo, localData);
		
		//creating defence rooms...
		CreateRoomsFromGameInfo(_serverInfo, localData);
		
		//creating defence portals...
		CreatePortalsFromGameInfo(_serverInfo, localData);
		
		//creating defence items...
		CreateDefenceItemsFromGameInfo(_serverInfo, localData);
		
		//creating resource creation..
		CreateResourceObjectsFromGameInfo(_serverInfo, localData);
		//creating static objects...
		CreateStaticObjectsFromGameInfo(_serverInfo, localData);
		//create guards info...
		CreateGuardsFromGameInfo (_serverInfo, localData);

		//creating armory...
		CreateArmoryFromGameInfo(_serverInfo, localData);

		//create store info...
		CreateStoreFromGameInfo(_serverInfo, localData);

		//create episode data...
		CreateEpisodeFromGameInfo(_serverInfo, localData);	

		//creating war zone..
		CreatePvpLootValuesFromGameInfo(_serverInfo, localData);

		//creating breif-case rewards info...
		CreateBriefCaseValuesFromGameInfo(_serverInfo, localData);

		//creating master values
		CreateMasterValuesFromGameInfo(_serverInfo, localData);

		//creating serach values 
		CreatePvpSearchValuesFromGameInfo(_serverInfo, localData);

		//creating player death values 
		CreatePvpDeathBonusValuesFromGameInfo(_serverInfo, localData);

		//Create level up quests...
		CreateQuestsFromGameInfo(_serverInfo, localData);

		//Create League Info...
		CreateLeaguesFromGameInfo(_serverInfo, localData);

		//Create Level setup info...
		CreateLevelsFromGameInfo(_serverInfo, localData);

		//create special pack info...
		CreateSpecialPacksFromGameInfo(_serverInfo, localData);

		//create daily rewards info
		CreateDailyRewardsFromGameInfo(_serverInfo, localData);

		//create episode related data...
		CreateEpisodeFromServerInfo (_serverInfo, localData);

		//create store intel packs
		CreateStoreIntelPacksFromGameInfo (_serverInfo, localData);

		//create pvp reward values...
		CreatePVPRewardsFromGameInfo (_serverInfo, localData);

		//create special rooms info...
		CreateSpecialRoomsFromGameInfo (_serverInfo, localData);

		//create color cost info
		CreateColorCostsFromGameInfo (_serverInfo, localData);

		//create timeBased rewards info
		CreateTimeBasedRewardsFromGameInfo (_serverInfo, localData);

		//create AssetBundles info
		CreateAssetBundlesInfo(_serverInfo,localData);

		//create spin wheel rewards info...
		CreateSpinWheelRewardsFromGameInfo(_serverInfo, localData);

		//create purchase pack info...
		CreatePurchasePacksFromGameInfo (_serverInfo, localData);

		//create SubscriptionsFromGameInfo...
		CreateSubscriptionsFromGameInfo (_serverInfo, localData);

		//create genericQuests...
		CreateGenericQuestsFromGameInfo (_serverInfo, localData);

		//create inGame quests from info...
		CreateInGameQuestsFromGameInfo (_serverInfo, localData);

		//store the data...
		GameManager.Instance.skDataHolder = localData;

		// Persists the holder that was just published. SaveToFile receives the same instance that
		// GameManager now holds.
		SKDataHolder.SaveToFile(GameManager.Instance.skDataHolder);
	}

	/// <summary>
	/// Reads the top-level "levels" array, not an entity group. One SKLevelsInfo is added per
	/// element, in array order. The level number comes from the element's position (first element
	/// is level 1), not from any field in the data.
	/// </summary>
	void CreateLevelsFromGameInfo (Dictionary< string, object > serverInfo, SKDataHolder localData)
	{
		// The "levels" key must exist; the Dictionary indexer throws KeyNotFoundException
		// otherwise.
		List<object> levels = serverInfo["levels"] as List<object>;
		// Counts every element, so level numbers stay aligned with array positions.
		int levelNo = 1;
		// The foreach casts each element to a dictionary, so a non-object entry in the array
		// throws InvalidCastException.
		foreach (Dictionary<string, object> level in levels) 
		{
			SKLevelsInfo levelsInfo = new SKLevelsInfo();
			levelsInfo.lable = level["label"].ToString();
			levelsInfo.points = int.Parse (level["points"].ToString());
			levelsInfo.energytime = int.Parse (level["energyTime"].ToString());
			levelsInfo.energySlots = int.Parse (level["energySlots"].ToString());
			// The "income" key must be present, but a JSON null skips it. A value that is not an
			// object is also skipped by the as cast below, leaving income unset.
			if (level["income"] != null) {
				Dictionary<string, object> income = level["income"] as Dictionary<string, object>;
				if (income !=null) {
					levelsInfo.income = new Cost();	
					levelsInfo.income.intel = int.Parse (income["intel"].ToString());
					levelsInfo.income.badges = int.Parse (income["badges"].ToString());
				}

			}

			// Entities are optional per level. Each entity group that carries a catCode key,
			// whatever its value, is treated as naming a reward weapon through its code.
			if (level.ContainsKey("entities")) {
				List<object> entityGroups = level["entities"] as List<object>;	
				for (int i=0; i<entityGroups.Count; i++) {
					Dictionary<string, object> thisEntity = entityGroups[i] as Dictionary<string, object>;
					if (thisEntity.ContainsKey("catCode")) {
						// The "as string" read treats a non-string code like a missing one, so it
						// is ignored.
						string weaponCode = thisEntity["code"] as string;
						if (!string.IsNullOrEmpty(weaponCode)) {
							// With several matching entities, rewardWeaponCode ends up holding the
							// last one. UpdateArmoryAvailableLevel is still called for each of
							// them.
							levelsInfo.rewardWeaponCode = weaponCode;
							// Passes the 1-based level number. The armory step has already added
							// its entries by this point in RefineGameInfo.
							localData.UpdateArmoryAvailableLevel (weaponCode, levelNo);
						}
					}
				}
			}
			localData.AddLevelInfo (levelsInfo);

			// Runs for every element, so with levels A, B, C the level numbers are 1, 2, 3.
			levelNo++;
		}
	}


	/// <summary>
	/// Builds SKSecurityRoomModal objects from the oc3 entity group. Each active entity yields
	/// upgrade tiers from its upgradeInfo rows and an unlock table from its levels rows. As a side
	/// effect this method sets maxSecurityRoomLevel, which later steps depend on.
	/// </summary>
	void CreateSecurityRoomsFromGameInfo (Dictionary< string, object > serverInfo, SKDataHolder localData)
	{
		// Returns null when no group has code oc3, and the next line then throws a
		// NullReferenceException.
		Dictionary<string, object> entityInfo = GetEntityInfoWithCategoryCode (serverInfo, "oc3");
		List<object> securityRoomsInfo = entityInfo["entities"] as List<object>;	
		int index=0;
		// List.ForEach runs the delegate once per entity in list order. The running index counts
		// only active rooms.
		securityRoomsInfo.ForEach (delegate (object info) {
			Dictionary<string, object> entity = info as Dictionary<string, object>;
			// GetValueIntForKey reads status only when it is a JSON string. A numeric 1 reads as
			// the default 0, so such an entity is skipped just like an inactive one.
			int status = this.GetValueIntForKey (entity, "status");

			if (status == 1) {
				SKSecurityRoomModal securityRoom = new SKSecurityRoomModal ();
				securityRoom.objectCode = entity ["code"].ToString ();
				securityRoom.categoryCode = "oc3";
				securityRoom.prefabName = entity ["prefabName"].ToString ();
				// The key must exist (the indexer throws otherwise), but a JSON null leaves
				// costMultiplier at its default.
				if (entity ["costmultiplier"] != null) {
					securityRoom.costMultiplier = float.Parse (entity ["costmultiplier"].ToString ());
				}
				securityRoom.activeStatus = true;
				securityRoom.purchaseCost = new Cost ();
				securityRoom.incomeReward = new Cost ();
				// visibilityState is required here, unlike description and costmultiplier in other
				// categories.
				int storeVisibility = int.Parse (entity ["visibilityState"].ToString ());
				securityRoom.storeVisibility = storeVisibility;
				List<object> upgradeInfo = entity ["upgradeInfo"] as List<object>;
				// The upgradeInfo list must exist. Its length fixes both the tier array and
				// maxSecurityRoomLevel.
				int upgradesCount = upgradeInfo.Count;
				securityRoom.upgradeCost = new UpgradeInfoModal[upgradesCount];		
				// Assigned once per active room, so the last active oc3 entity in list order wins.
				// With rooms of 10 and then 12 tiers, later steps size their unlock tables to 12.
				maxSecurityRoomLevel = upgradesCount;
				// With no upgrade rows the tier array stays empty and no purchase cost or income
				// reward is filled.
				if (upgradesCount > 0) {
					for (int i=0; i<upgradesCount; i++) {
						Dictionary< string, object > upgradeData = upgradeInfo [i] as Dictionary<string, object>;
						UpgradeInfoModal upgradeInfoModal = new UpgradeInfoModal ();
						Cost repairCost = new Cost ();
						Cost resellCost = new Cost ();
						Cost incomecost = new Cost ();
						Cost upgradecost = new Cost ();
						Cost maxStoragecost = new Cost ();
						Cost recurringIncomecost = new Cost ();
						// Tier levels are 1-based: row 0 becomes level 1.
						upgradeInfoModal.level = i+1;
						Vector2 grid = new Vector2 ();
						// gridRow feeds x and gridColumn feeds y. The whole numbers are stored in
						// the float fields of a Vector2.
						grid.x = int.Parse (upgradeData["gridRow"].ToString());
						grid.y = int.Parse (upgradeData["gridColumn"].ToString());
						upgradeInfoModal.gridSize = grid;
						// The upgrade price is stored as intel on a fresh Cost. Each tier gets its
						// own Cost objects, so no two tiers share one.
						int costInfo = int.Parse (upgradeData ["upgradeCost"].ToString ());
						// upgradeTime is optional through a JSON null, but the key itself must
						// exist.
						if(upgradeData ["upgradeTime"]!=null)
						{
							upgradeInfoModal.upgradeTime =int.Parse (upgradeData ["upgradeTime"].ToString ());
						}
						// MaxCap becomes maxStorage.intel, XPGained becomes income.points and
						// IntelRate becomes recurringIncom.intel. HackTime may hold a fraction
						// here.
						int MaxCap = int.Parse (upgradeData ["MaxCap"].ToString ());
						int XPGained = int.Parse (upgradeData ["XPGained"].ToString ());
						float hackTime = float.Parse (upgradeData ["HackTime"].ToString ());
						int IntelRate = int.Parse (upgradeData ["IntelRate"].ToString ());
						upgradecost.intel = costInfo;
						recurringIncomecost.intel = IntelRate;
						maxStoragecost.intel = MaxCap;
						incomecost.points = XPGained;
						upgradeInfoModal.hackTime = hackTime;
						// The first tier also fixes the purchase price, taken from the entity's
						// itemCost rather than the row, and the XP reward on purchase, taken from
						// the row's XPGained.
						if (i == 0) {
							//for first level..
							int purchaseCostInfo = int.Parse (entity ["itemCost"].ToString ());
							int xpGained = XPGained;	
							securityRoom.purchaseCost.intel = purchaseCostInfo;
							securityRoom.incomeReward.points = xpGained;
						}
						upgradeInfoModal.recurringIncom = recurringIncomecost;
						upgradeInfoModal.income = incomecost;
						upgradeInfoModal.resaleCost = resellCost;
						upgradeInfoModal.repairCost = repairCost;
						upgradeInfoModal.maxStorage = maxStoragecost;
						upgradeInfoModal.upgradeCost = upgradecost;
						securityRoom.upgradeCost [i] = upgradeInfoModal;
					}
				}
				// Each levels row pairs a level_id with a count. The rows are turned into unlock
				// entries in the same order.
				List<object> arrayOfLevelsInfo = entity["levels"] as List<object>;
				int levelsInfoCount = arrayOfLevelsInfo.Count;
				securityRoom.unlockInfo = new UnlockInfoModal[levelsInfoCount];
				string maxUpgradesString = null;
				if(entity.ContainsKey("maxupgrade"))
				{
					maxUpgradesString = entity["maxupgrade"] as string;
				}
				int unlockInfoIndex = 0;
				foreach( object levelInfo in arrayOfLevelsInfo )
				{
					Dictionary<string, object> levelData = levelInfo as Dictionary<string, object>;
					UnlockInfoModal unlockInfo = new UnlockInfoModal ();
					// Unlike other categories, the unlock level here is taken directly from
					// level_id, not from a loop counter.
					unlockInfo.level = int.Parse(levelData["level_id"].ToString());
					// count is fixed at 1 for security rooms, while the row's own count becomes
					// maxUpgradeLimit.
					unlockInfo.count = 1;
					unlockInfo.maxUpgradeLimit = int.Parse(levelData["count"].ToString());
					// Scans the rows in list order for the first one whose count is larger than
					// this row's, or equal to -1. Example with rows (1,2), (3,4), (5,-1): the row
					// at level 1 gets 3, and the row at level 3 gets 5.
					unlockInfo.nextUpgradeUnlockLevel = GetNexObjecttUnlockLevel(arrayOfLevelsInfo, unlockInfo.maxUpgradeLimit, unlockInfo.level);
					securityRoom.unlockInfo[unlockInfoIndex] = unlockInfo;
					unlockInfoIndex++;
				}
				// Security rooms take their display name from label.
				securityRoom.objectName = entity["label"].ToString ();
				// The room is added only after its tier and unlock arrays are fully filled.
				localData.AddSecurityRoom (securityRoom);
				index++;
			}
		});
	}
		//OC3 category
		
	void CreateRoomsFromGameInfo (Dictionary< string, object > serverInfo, SKDataHolder localData)
	{
		// Builds SKRoomModal objects from the oc4 entity group. The unlock table has one entry per
		// security-room level from 1 to maxSecurityRoomLevel. Each entry is taken from the levels
		// row that applies at that level, found through GetCostInfoForRequiredLevel.
		Dictionary<string, object> entityInfo = GetEntityInfoWithCategoryCode(serverInfo, "oc4");
		List<object> roomsInfo = entityInfo["entities"] as List<object>;	
		int index=0;
		roomsInfo.ForEach (delegate (object info) {//creating rooms..
			Dictionary<string, object> entity = info as Dictionary<string, object>;
			// Same status rule as security rooms: only a string status of "1" is kept.
			int status = this.GetValueIntForKey (entity, "status");
			if (status == 1) {
				SKRoomModal room = new SKRoomModal ();
				room.objectCode = entity ["code"].ToString ();
				if (entity ["description"] != null) {
					room.objectDescription = entity ["description"].ToString ();
				}
				room.categoryCode = "oc4";
				room.prefabName = entity ["prefabName"].ToString ();
				if (entity ["costmultiplier"] != null) {
				   room.costMultiplier = float.Parse (entity ["costmultiplier"].ToString ());
				}
				List<object> cost = entity ["cost"] as List<object>;
				room.activeStatus = true;
				room.purchaseCost = new Cost ();
				room.incomeReward = new Cost ();
				// Rooms carry a flat purchase price from itemCost and an XP reward from XPGained,
				// with no upgrade rows parsed.
				room.purchaseCost.intel = int.Parse (entity ["itemCost"].ToString ());
				int storeVisibility = int.Parse (entity ["visibilityState"].ToString ());
				room.storeVisibility = storeVisibility;
				room.incomeReward.points = int.Parse (entity ["XPGained"].ToString ());
				room.upgradeCost = new UpgradeInfoModal[5];
				// When maxSecurityRoomLevel is above 0 this list needs at least one row.
				// GetCostInfoForRequiredLevel returns null for an empty list, and reading count
				// from it would throw.
				List<object> arrayOfLevelsInfo = entity["levels"] as List<object>;
				int levelsInfoCount = arrayOfLevelsInfo.Count;
				// Sized by the security-room tier count, not by the number of levels rows. With
				// maxSecurityRoomLevel 0 the table is empty.
				room.unlockInfo = new UnlockInfoModal[this.maxSecurityRoomLevel];
				// Example with rows (level_id 1, count 1), (3, 2), (6, 4) and 6 security levels.
				// Levels 1 and 2 get count 1 with next level 3. Levels 3 to 5 get count 2 with
				// next level 6. Level 6 gets count 4 with next level 0.
				for(int securityRoomLevelProgression = 0; securityRoomLevelProgression < this.maxSecurityRoomLevel; securityRoomLevelProgression++)
				{
					int securityProgression = securityRoomLevelProgression+1;
					// Gets the exact row for this level, or the nearest earlier row, or the last
					// row once past them all. A level below the first level_id gets a copy of the
					// first row with count 0.
					Dictionary<string, object> requiredLevelInfo = this.GetCostInfoForRequiredLevel(arrayOfLevelsInfo, securityProgression);					
					UnlockInfoModal unlockInfo = new UnlockInfoModal ();
					unlockInfo.level = securityProgression;
					// count is how many of this room the row allows at this security level.
					unlockInfo.count = int.Parse(requiredLevelInfo["count"].ToString());
					// Returns 0 when no later row raises the count, as at the top level in the
					// example above.
					unlockInfo.nextObjectUnlockLevel = GetNexObjecttUnlockLevel(arrayOfLevelsInfo, unlockInfo.count, unlockInfo.level);
					room.unlockInfo[securityRoomLevelProgression] = unlockInfo;
				}
				// Rooms take their display name from roomName, not label.
				room.objectName = entity["roomName"].ToString ();
				localData.AddRoomsInfo (room);
				index++;
			}
		});
	}//OC4 category

	/// <summary>
	/// Builds SKPortalModel objects from the oc8 entity group. Unlike rooms, the unlock table has
	/// one entry per levels row, covering security levels 1 to the row count. Those levels are then
	/// looked up by number, not by the rows' own level_id values.
	/// </summary>
	void CreatePortalsFromGameInfo (Dictionary< string, object > serverInfo, SKDataHolder localData)
	{
		Dictionary<string, object> entityInfo = GetEntityInfoWithCategoryCode(serverInfo, "oc8");
		List<object> portalsInfo = entityInfo["entities"] as List<object>;	
		int index=0;
		portalsInfo.ForEach (delegate (object info) {//creating portals...
			Dictionary<string, object> entity = info as Dictionary<string, object>;
			int status = this.GetValueIntForKey (entity, "status");
			if (status == 1) {
				SKPortalModel portal = new SKPortalModel ();
				portal.objectCode = entity ["code"].ToString ();
				portal.categoryCode = "oc8";
				if (entity ["description"] != null) {
					portal.objectDescription = entity ["description"].ToString ();
				}
				portal.prefabName = entity ["prefabName"].ToString ();
				if (entity ["costmultiplier"] != null) {
					portal.costMultiplier = float.Parse (entity ["costmultiplier"].ToString ());
				}
				int storeVisibility = int.Parse (entity ["visibilityState"].ToString ());
				portal.storeVisibility = storeVisibility;
				// The entity must have a non-empty cost list whose first element is an object with
				// a cost key. Otherwise one of these reads throws.
				List<object> cost = entity ["cost"] as List<object>;
				Dictionary<string, object> newInfo = cost [0] as Dictionary<string, object>;
				Dictionary<string, object> costInfo = newInfo ["cost"] as Dictionary<string, object>;
				portal.activeStatus = true;
				portal.purchaseCost = new Cost ();
				portal.incomeReward = new Cost ();
				portal.upgradeCost = new UpgradeInfoModal[5];
				portal.purchaseCost.intel = int.Parse (entity ["itemCost"].ToString ());
				portal.incomeReward.points = int.Parse (entity ["XPGained"].ToString ()); 
				List<object> arrayOfLevelsInfo = entity["levels"] as List<object>;
				int levelsInfoCount = arrayOfLevelsInfo.Count;
				// With rows at level_id 1, 4 and 8, this gives three entries for security levels
				// 1, 2 and 3. Levels 2 and 3 resolve to the level 1 row.
				portal.unlockInfo = new UnlockInfoModal[levelsInfoCount];
				for(int securityRoomLevelProgression = 0; securityRoomLevelProgression < levelsInfoCount; securityRoomLevelProgression++)
				{
					int securityProgression = securityRoomLevelProgression+1;
					Dictionary<string, object> requiredLevelInfo = this.GetCostInfoForRequiredLevel(arrayOfLevelsInfo, securityProgression);					
					UnlockInfoModal unlockInfo = new UnlockInfoModal ();
					unlockInfo.level = securityProgression;
					// Taken from the row GetCostInfoForRequiredLevel picks. It is 0 only for a
					// level below every level_id.
					unlockInfo.count = int.Parse(requiredLevelInfo["count"].ToString());
					unlockInfo.nextObjectUnlockLevel = GetNexObjecttUnlockLevel(arrayOfLevelsInfo, unlockInfo.count, unlockInfo.level);
					portal.unlockInfo[securityRoomLevelProgression] = unlockInfo;
				}
				// Portals take their display name from label.
				portal.objectName = entity["label"].ToString ();
				localData.AddPortalsInfo (portal);
				index++;
			}
		});	
	}//OC8 category
		
	/// <summary>
	/// Builds SKDefenseObjModal objects from the oc5 entity group. Upgrade tiers carry combat
	/// stats. The unlock table spans the security-room levels and can also carry per-level upgrade
	/// caps from an optional comma-separated maxupgrade string.
	/// </summary>
	void CreateDefenceItemsFromGameInfo (Dictionary< string, object > serverInfo, SKDataHolder localData)
	{		
		Dictionary<string, object> entityInfo = GetEntityInfoWithCategoryCode(serverInfo, "oc5");
		List<object> defenceItemsInfo = entityInfo["entities"] as List<object>;	
		int index=0;
		defenceItemsInfo.ForEach (delegate (object info) {//creating defence items..
			Dictionary<string, object> entity = info as Dictionary<string, object>;
			int status = this.GetValueIntForKey (entity, "status");
			if (status == 1) {
				SKDefenseObjModal defenceItem = new SKDefenseObjModal ();
				defenceItem.objectCode = entity ["code"].ToString ();
				defenceItem.categoryCode = "oc5";
				if (entity ["description"] != null) {
					defenceItem.objectDescription = entity ["description"].ToString ();
				}
				
				defenceItem.prefabName = entity ["prefabName"].ToString ();
				if (entity ["costmultiplier"] != null) {
					defenceItem.costMultiplier = float.Parse (entity ["costmultiplier"].ToString ());
				}
				defenceItem.activeStatus = true;
				defenceItem.purchaseCost = new Cost ();
				defenceItem.incomeReward = new Cost ();
				int storeVisibility = int.Parse (entity ["visibilityState"].ToString ());
				defenceItem.storeVisibility = storeVisibility;
				// storelayout is required for defence items, as it is for resources and guards.
				defenceItem.storeLayout = entity ["storelayout"].ToString ();
				List<object> upgradeInfo = entity ["upgradeInfo"] as List<object>;
				int upgradesCount=upgradeInfo.Count;
				defenceItem.upgradeCost = new UpgradeInfoModal[upgradesCount];
				if (upgradesCount > 0) {
					for (int i=0; i<upgradesCount; i++) {
						Dictionary< string, object > upgradeData = upgradeInfo [i] as Dictionary<string, object>;
						UpgradeInfoModal upgradeInfoModal = new UpgradeInfoModal ();
						Cost repairCost = new Cost ();
						Cost resellCost = new Cost ();
						Cost incomeCost = new Cost ();
						Cost upgradeCost = new Cost ();
						Cost maxStorageCost = new Cost ();
						// Tier levels are 1-based, as in security rooms.
						upgradeInfoModal.level = i+1;
						int upgradeCost_i = int.Parse (upgradeData ["upgradeCost"].ToString ());
						if(upgradeData ["upgradeTime"]!=null)
						{
							upgradeInfoModal.upgradeTime =int.Parse (upgradeData ["upgradeTime"].ToString ());
						}
						int Damage = int.Parse (upgradeData ["Damage"].ToString ());
						int Health = int.Parse (upgradeData ["Health"].ToString ());
						int XPGained = int.Parse (upgradeData ["XPGained"].ToString ());

						// HackTime must be whole-number text here. It is parsed as int, while
						// security rooms and resources accept a fraction.
						int hackTime = int.Parse (upgradeData ["HackTime"].ToString ());
						int RepairCost = int.Parse (upgradeData ["RepairCost"].ToString ());
						// behaviour is kept as raw text. The key must exist and must not be null.
						string behaviour = upgradeData ["behaviour"].ToString ();
						upgradeCost.intel = upgradeCost_i;
						upgradeInfoModal.damage = Damage;
						upgradeInfoModal.health = Health;
						upgradeInfoModal.behaviour = behaviour;
						incomeCost.points = XPGained;
						repairCost.intel = RepairCost;
						upgradeInfoModal.hackTime = hackTime;
						// As in the other tiered categories, the first tier also sets the purchase
						// price from itemCost and the purchase XP from its own XPGained.
						if (i == 0) {
							//for first level..
							int purchaseCostInfo = int.Parse (entity ["itemCost"].ToString ());
							int xpGained = XPGained;	
							defenceItem.purchaseCost.intel = purchaseCostInfo;
							defenceItem.incomeReward.points = xpGained;
						}
						upgradeInfoModal.repairCost = repairCost;
						upgradeInfoModal.income = incomeCost;
						upgradeInfoModal.resaleCost = resellCost;
						upgradeInfoModal.repairCost = repairCost;
						upgradeInfoModal.maxStorage = maxStorageCost;
						upgradeInfoModal.upgradeCost = upgradeCost;
						defenceItem.upgradeCost [i] = upgradeInfoModal;
					}
				}
				List<object> arrayOfLevelsInfo = entity["levels"] as List<object>;
				int levelsInfoCount = arrayOfLevelsInfo.Count;
				string maxUpgradesString = null;
				if(entity.ContainsKey("maxupgrade"))
				{
					maxUpgradesString = entity["maxupgrade"] as string;
					
				}
				string[] maxUpgradesArray = maxUpgradesString != null ? maxUpgradesString.Split(',') : new string[0];
				// One unlock entry per security-room level, so this step depends on the
				// security-room step having run first.
				defenceItem.unlockInfo = new UnlockInfoModal[this.maxSecurityRoomLevel];
				for(int securityRoomLevelProgression = 0; securityRoomLevelProgression < this.maxSecurityRoomLevel; securityRoomLevelProgression++)
				{
					int securityProgression = securityRoomLevelProgression+1;
					// Same row lookup as for rooms. When maxSecurityRoomLevel is above 0, the
					// levels list must have at least one row.
					Dictionary<string, object> requiredLevelInfo = this.GetCostInfoForRequiredLevel(arrayOfLevelsInfo, securityProgression);					
					UnlockInfoModal unlockInfo = new UnlockInfoModal ();
					unlockInfo.level = securityProgression;
					unlockInfo.count = int.Parse(requiredLevelInfo["count"].ToString());
					unlockInfo.nextObjectUnlockLevel = GetNexObjecttUnlockLevel(arrayOfLevelsInfo, unlockInfo.count, unlockInfo.level);
					
					if(entity.ContainsKey("maxupgrade"))
					{
						maxUpgradesString = entity["maxupgrade"] as string;
					}
					
					// Upgrade caps are applied only when maxupgrade is a non-empty string. A
					// missing key or a non-string value leaves maxUpgradeLimit and
					// nextUpgradeUnlockLevel unset.
					if(maxUpgradesString!=null && maxUpgradesString.Length>0)
					{
						string[] maxUpgradesArr = maxUpgradesString.Split(',');
						// A maxupgrade string shorter than the number of security levels is
						// allowed here. The extra levels simply get no cap.
						if(securityRoomLevelProgression<maxUpgradesArr.Length)
						{
							// Entry n of the string belongs to security level n+1, so "1,1,2,3"
							// caps level 1 at 1 and level 4 at 3.
							string arr = maxUpgradesArr[securityRoomLevelProgression];	
							int arrInt = int.Parse(arr);
							unlockInfo.maxUpgradeLimit = arrInt;
							// With "1,1,2,3" and a cap of 1, the first larger entry is "2" at
							// position 3, so the next upgrade unlock is at security level 3.
							unlockInfo.nextUpgradeUnlockLevel = GetNextUpgradeUnlockLevel(maxUpgradesArr, unlockInfo.maxUpgradeLimit, unlockInfo.level);
						}
					}
					defenceItem.unlockInfo[securityRoomLevelProgression] = unlockInfo;
				}
				// Defence items take their display name from label.
				defenceItem.objectName = entity["label"].ToString ();
				localData.AddDefenceItems (defenceItem);
				index++;
			}
		});
	}//OC5 category

			
	/// <summary>
	/// Builds SKResourceObjModal objects from the oc6 entity group. Tiers have the same shape as
	/// security rooms: storage cap, recurring intel and hack time. Each resource also has a premium
	/// flag and an unlock table over the security-room levels with optional upgrade caps.
	/// </summary>
	void CreateResourceObjectsFromGameInfo (Dictionary< string, object > serverInfo, SKDataHolder localData)
	{
		Dictionary<string, object> entityInfo = GetEntityInfoWithCategoryCode(serverInfo, "oc6");
		List<object> resourceObjectInfo = entityInfo["entities"] as List<object>;	
		int index=0;
		resourceObjectInfo.ForEach (delegate (object info) {
			Dictionary<string, object> entity = info as Dictionary<string, object>;
			int status = this.GetValueIntForKey (entity, "status");
			if (status == 1) {
				SKResourceObjModal resourceObject = new SKResourceObjModal ();
				resourceObject.objectCode = entity ["code"].ToString ();
				resourceObject.categoryCode = "oc6";
				if (entity ["description"] != null) {
					resourceObject.objectDescription = entity ["description"].ToString ();
				}
				resourceObject.prefabName = entity ["prefabName"].ToString ();
				if (entity ["costmultiplier"] != null) {
					resourceObject.costMultiplier = float.Parse (entity ["costmultiplier"].ToString ());
				}
				resourceObject.activeStatus = true;
				resourceObject.purchaseCost = new Cost ();
				resourceObject.incomeReward = new Cost ();
				int storeVisibility = int.Parse (entity ["visibilityState"].ToString ());
				resourceObject.storeVisibility = storeVisibility;
				resourceObject.storeLayout = entity ["storelayout"].ToString ();
				resourceObject.isPremiumResource = false;
				// premium must be present and whole-number text. Only the value 1 marks the
				// resource as premium.
				int isPremium = int.Parse (entity ["premium"].ToString ());
				if (isPremium == 1)
				{
					resourceObject.isPremiumResource = true;
				}
				List<object> upgradeInfo = entity ["upgradeInfo"] as List<object>;
				int upgradesCount=upgradeInfo.Count;
				resourceObject.upgradeCost = new UpgradeInfoModal[upgradesCount];
				if (upgradesCount > 0) {
					for (int i=0; i<upgradesCount; i++) {
						Dictionary< string, object > upgradeData = upgradeInfo [i] as Dictionary<string, object>;
						UpgradeInfoModal upgradeInfoModal = new UpgradeInfoModal ();
						Cost repairCost = new Cost ();
						Cost resellCost = new Cost ();
						Cost incomeCost = new Cost ();
						Cost upgradeCost = new Cost ();
						Cost maxStorageCost = new Cost ();
						Cost recurringIncomeCost = new Cost ();
						upgradeInfoModal.level = i+1;
						int upgradeCost_i = int.Parse (upgradeData ["upgradeCost"].ToString ());
						if(upgradeData ["upgradeTime"]!=null)
						{
							upgradeInfoModal.upgradeTime =int.Parse (upgradeData ["upgradeTime"].ToString ());
						}
						int MaxCap = int.Parse (upgradeData ["MaxCap"].ToString ());
						int XPGained = int.Parse (upgradeData ["XPGained"].ToString ());
						// HackTime may be fractional for resources.
						float hackTime = float.Parse (upgradeData ["HackTime"].ToString ());
						int IntelRate = int.Parse (upgradeData ["IntelRate"].ToString ());
						upgradeCost.intel = upgradeCost_i;
						recurringIncomeCost.intel = IntelRate;
						maxStorageCost.intel = MaxCap;
						incomeCost.points = XPGained;
						upgradeInfoModal.hackTime = hackTime;
						if (i == 0) {
							//for first level..
							int purchaseCostInfo = int.Parse (entity ["itemCost"].ToString ());
							int xpGained = XPGained;	
							resourceObject.purchaseCost.intel = purchaseCostInfo;
							resourceObject.incomeReward.points = xpGained;
						}

						upgradeInfoModal.recurringIncom = recurringIncomeCost;
						upgradeInfoModal.income = incomeCost;
						upgradeInfoModal.resaleCost = resellCost;
						upgradeInfoModal.repairCost = repairCost;
						upgradeInfoModal.maxStorage = maxStorageCost;
						upgradeInfoModal.upgradeCost = upgradeCost;

						resourceObject.upgradeCost [i] = upgradeInfoModal;
					}
				}
				List<object> arrayOfLevelsInfo = entity["levels"] as List<object>;
				int levelsInfoCount = arrayOfLevelsInfo.Count;
				string maxUpgradesString = null;
				if(entity.ContainsKey("maxupgrade"))
				{
					maxUpgradesString = entity["maxupgrade"] as string;
					
				}
				string[] maxUpgradesArray = maxUpgradesString != null ? maxUpgradesString.Split(',') : new string[0];
				// One entry per security-room level, as for defence items.
				resourceObject.unlockInfo = new UnlockInfoModal[this.maxSecurityRoomLevel];
				// Unlike defence items, nextObjectUnlockLevel is only filled when maxupgrade is a
				// non-empty string.
				for(int securityRoomLevelProgression = 0; securityRoomLevelProgression < this.maxSecurityRoomLevel; securityRoomLevelProgression++)
				{
					int securityProgression = securityRoomLevelProgression+1;
					Dictionary<string, object> requiredLevelInfo = this.GetCostInfoForRequiredLevel(arrayOfLevelsInfo, securityProgression);					
					UnlockInfoModal unlockInfo = new UnlockInfoModal ();
					unlockInfo.level = securityProgression;
					unlockInfo.count = int.Parse(requiredLevelInfo["count"].ToString());
					// Without maxupgrade, each entry gets just its level and count.
					if(maxUpgradesString!=null && maxUpgradesString.Length>0)
					{
						string[] maxUpgradesArr = maxUpgradesString.Split(',');
						// There is no length check here. When maxupgrade is used, it must list at
						// least maxSecurityRoomLevel entries, or indexing past its end throws
						// IndexOutOfRangeException.
						string arr = maxUpgradesArr[securityRoomLevelProgression];	
						int arrInt = int.Parse(arr);
						unlockInfo.maxUpgradeLimit = arrInt;
												
						// Finds the first levels row whose count is larger than the current count,
						// or is -1.
						unlockInfo.nextObjectUnlockLevel = GetNexObjecttUnlockLevel(arrayOfLevelsInfo, unlockInfo.count, unlockInfo.level);
						// Returns the 1-based position of the first cap above the current one, or
						// 0 when none is higher.
						unlockInfo.nextUpgradeUnlockLevel = GetNextUpgradeUnlockLevel(maxUpgradesArr, unlockInfo.maxUpgradeLimit, unlockInfo.level);
					}
					resourceObject.unlockInfo[securityRoomLevelProgression] = unlockInfo;
				}
				// Resources take their display name from label.
				resourceObject.objectName = entity["label"].ToString ();
				localData.AddResourceObject (resourceObject);
				index++;
			}
		});
	}

	/// <summary>
	/// Builds SKStaticObjModal objects from the oc7 entity group. The flat price and XP are taken
	/// from the entity, and the unlock table has one entry per levels row, as for portals.
	/// </summary>
	void CreateStaticObjectsFromGameInfo (Dictionary< string, object > serverInfo, SKDataHolder localData)
	{
		Dictionary<string, object> entityInfo = GetEntityInfoWithCategoryCode(serverInfo, "oc7");
		List<object> staticObjectsInfo = entityInfo["entities"] as List<object>;	
		int index=0;
		staticObjectsInfo.ForEach (delegate (object info) {
			Dictionary<string, object> entity = info as Dictionary<string, object>;
			int status = this.GetValueIntForKey (entity, "status");
			if (status == 1) {
				SKStaticObjModal staticObj = new SKStaticObjModal ();
				staticObj.objectCode = entity ["code"].ToString ();
				staticObj.categoryCode = "oc7";
				staticObj.prefabName = entity ["prefabName"].ToString ();
				if (entity ["description"] != null) {
					staticObj.objectDescription = entity ["description"].ToString ();
				}
				if (entity ["costmultiplier"] != null) {
					staticObj.costMultiplier = float.Parse (entity ["costmultiplier"].ToString ());
				}
				staticObj.activeStatus = true;
				staticObj.purchaseCost = new Cost ();
				staticObj.incomeReward = new Cost ();
				int storeVisibility = int.Parse (entity ["visibilityState"].ToString ());
				staticObj.storeVisibility = storeVisibility;
				staticObj.upgradeCost = new UpgradeInfoModal[5];
				staticObj.purchaseCost.intel = int.Parse (entity ["itemCost"].ToString ());
				staticObj.incomeReward.points = int.Parse (entity ["XPGained"].ToString ());
				List<object> arrayOfLevelsInfo = entity["levels"] as List<object>;
				int levelsInfoCount = arrayOfLevelsInfo.Count;
				// Sized by the number of levels rows, so a static object with three rows covers
				// security levels 1 to 3 only.
				staticObj.unlockInfo = new UnlockInfoModal[levelsInfoCount];
				// Security levels are looked up by number. Rows with gaps in level_id resolve to
				// the nearest earlier row.
				for(int securityRoomLevelProgression = 0; securityRoomLevelProgression < levelsInfoCount; securityRoomLevelProgression++)
				{
					int securityProgression = securityRoomLevelProgression+1;
					Dictionary<string, object> requiredLevelInfo = this.GetCostInfoForRequiredLevel(arrayOfLevelsInfo, securityProgression);					
					UnlockInfoModal unlockInfo = new UnlockInfoModal ();
					unlockInfo.level = securityProgression;
					unlockInfo.count = int.Parse(requiredLevelInfo["count"].ToString());
					unlockInfo.nextObjectUnlockLevel = GetNexObjecttUnlockLevel(arrayOfLevelsInfo, unlockInfo.count, unlockInfo.level);
					staticObj.unlockInfo[securityRoomLevelProgression] = unlockInfo;
				}
				// Static objects take their display name from label.
				staticObj.objectName = entity["label"].ToString ();
				localData.AddStaticObject (staticObj);
				index++;
			}
		});
	}//OC7 category

	/// <summary>
	/// Fills one SKMasterValues object. Scalars come from the masterValues object, a few values are
	/// fixed in code, and energy purchase prices come from the oc18 entity group. Every key read
	/// with the indexer must be present, or KeyNotFoundException is thrown.
	/// </summary>
	void CreateMasterValuesFromGameInfo (Dictionary< string, object > serverInfo, SKDataHolder localData)
	{
		//Master information - get...
		Dictionary<string, object> masterInfo = serverInfo["masterValues"] as Dictionary<string, object>;
		SKMasterValues values = new SKMasterValues();
		
		// JSON keys and model fields are named differently. For example, resetSpritesTs feeds
		// assetVersion and medKit feeds medikitHealth.
		values.assetVersion = int.Parse (masterInfo ["resetSpritesTs"].ToString ());
		values.intelRate = int.Parse (masterInfo ["intelGenerationRate"].ToString ());
		values.defaultHonorPoints = int.Parse (masterInfo ["defaultHonorPoints"].ToString ());
		values.battleTime = int.Parse (masterInfo ["battleTime"].ToString ());
		values.defaultEnergy = int.Parse (masterInfo ["defaultEnergy"].ToString ());
		values.videoIntelReward = int.Parse (masterInfo ["videoRewardIntel"].ToString ());
		values.videoEnergyReward = int.Parse (masterInfo ["videoRewardEnergy"].ToString ());
		values.videoCoolDownTime = int.Parse (masterInfo ["videoAdCoolDownTime"].ToString ());
		values.defaultShieldTime = int.Parse (masterInfo ["defaultShield"].ToString ());
		values.playTestLevel = int.Parse (masterInfo ["playTestLevel"].ToString ());
		values.videoRewardLimit = int.Parse (masterInfo ["maxVideoLimit"].ToString ());
		values.medikitHealth = int.Parse (masterInfo ["medKit"].ToString ());
		
		
		// chestCycle is split into one string per character. "ABAC" gives ["A","B","A","C"], and
		// an empty string gives an empty array.
		string chestValues = masterInfo ["chestCycle"].ToString ();
		string[] chestArr = new string[chestValues.Length];
		int count = 0;
		// count and i advance together, so each Substring takes the character at position i.
		for (int i = 0; i<chestValues.Length; i++) {
			chestArr [i] = chestValues.Substring (count, 1);
			count++;
		} 
		values.chestCycleArray = chestArr;
		// playerProperties is a comma list read by position: health, enemy punch damage, player
		// kick damage and revive.
		string playerPropertiesStr = masterInfo["playerProperties"].ToString();
		string[] playerProp = new String[4];
		// The array allocated on the line above is replaced by the Split result. Fewer than four
		// entries throw IndexOutOfRangeException below, and extra entries are ignored.
		playerProp= playerPropertiesStr.Split(',');
		// Example: "100,10,15,2" gives health 100, punch damage 10, kick damage 15 and revive 2.
		values.playerHealth = int.Parse (playerProp [0].ToString ());
		values.enemyPunchDamage = int.Parse (playerProp [1].ToString ());
		values.playerKickDamage = int.Parse (playerProp [2].ToString ());
		values.revive = int.Parse (playerProp [3].ToString ());
		
		
		
		// questChestCycle has two parts joined by '|': a comma list of reward limits, then a
		// string of one-character chest codes.
		string questChestValues = masterInfo ["questChestCycle"].ToString ();
		// There must be a '|'. Without it the [1] reads below throw IndexOutOfRangeException.
		string[] questChestCycle = questChestValues.Split ('|');
		
		// Limits are stored as strings, not parsed. "5,10,20|ABA" gives ["5","10","20"].
		string[] questRewardLimit = questChestCycle [0].Split (',');
		values.questRewardLimits = (questRewardLimit);
		
		// The part after the '|' is split per character like chestCycle. In the same example it
		// gives ["A","B","A"].
		string[] questChestArr = new string[questChestCycle [1].Length];
		int questCount = 0;
		string questChest = questChestCycle [1];
		for (int i = 0; i < questChest.Length; i++) {
			questChestArr [i] = questChest.Substring (questCount, 1);
			questCount++;
		}   
		
		values.questChestCycle = questChestArr;
		// Only the appLovin key is tested, but when it is present all three video limit keys must
		// be present.
		if (masterInfo.ContainsKey ("appLovinVideoLimitCount")) {
			values.adColonyMaxLimit = int.Parse(masterInfo ["adColonyVideoLimitCount"].ToString ());
			values.appLovinMaxLimit = int.Parse (masterInfo ["appLovinVideoLimitCount"].ToString ());
			values.nativexMaxLimit = int.Parse(masterInfo ["nativeXVideoLimitCount"].ToString ());
		}
		// Fixed in code rather than read from JSON, and lowered to 0 when
		// GameConstants.SKIP_TUTORIAL is set.
		values.pvpUnlockLevel = 8; //default
		if (GameConstants.SKIP_TUTORIAL) {
			values.pvpUnlockLevel = 0;
		}
		// battleTime is also kept in PlayerPrefs under the key "battleTime", apart from the
		// holder.
		PlayerPrefs.SetInt("battleTime",values.battleTime);
		
		// These totals and the object id below are constants in code and are not read from the
		// data.
		values.lvl_TotalAttack = 40;
		values.lvl_TotalDefense = 40;
		values.lvl_TotalStealth = 40;
		values.fullEnergyObjectId = "o146"; // energy...
		
		//purchase ids from energy to store..
		values.fullEnergyProductId = masterInfo["EnergyPurchaseID"].ToString();
		// Called before the remaining fields are assigned. Those assignments below go to the same
		// values variable.
		localData.SetMasterValues (values);

		// supportedVersions is kept as raw text, and iapValidation is parsed as a number.
		values.supportedAppVersions = masterInfo["supportedVersions"].ToString(); 
		values.iapCheck = int.Parse(masterInfo["iapValidation"].ToString());
		values.dailyRewardsTime = int.Parse(masterInfo["DailyRewardsTime"].ToString());
		values.localNotificationTime = int.Parse(masterInfo["LocalNotificationTime"].ToString());

		#region "ENERGY COST"
		// The oc18 group is also read by CreatePurchasePacksFromGameInfo. Here only the energy
		// pricing of active entities is used.
		Dictionary<string, object> costInfo = GetEntityInfoWithCategoryCode(serverInfo, "oc18");
		List<object> purchaceInfo = costInfo["entities"] as List<object>;	
		// Later active entities overwrite values set by earlier ones, so the last active entity
		// with a positive price wins.
		purchaceInfo.ForEach (delegate (object info) {
			Dictionary<string, object> entity = info as Dictionary<string, object>;
			int status = this.GetValueIntForKey (entity, "status");
			if (status == 1) {
				string purchaseType = entity["code"] as string;
				List<object> infoList = entity["purchaseInfo"] as List<object>;
				// The first purchaseInfo element is required and must be an object.
				Dictionary<string, object> energyInfo = infoList[0] as Dictionary<string, object>;
				int cost = int.Parse (energyInfo["FullCost"].ToString());
				// A FullCost of 0 or less leaves fullEnergyCost as it was.
				if (cost > 0) {
					values.fullEnergyCost = cost;
				}
				// The unlimited option is recorded only when UnlimitedTime is positive.
				// UnlimitedCost is then kept as text.
				int uTime =  int.Parse(energyInfo["UnlimitedTime"].ToString());
				if ( uTime > 0) {
					values.unlimitedCost = energyInfo["UnlimitedCost"].ToString();
					values.unlimitedTime = uTime;
				} 
			}
		});

		#endregion

		// Slot unlock security levels are fixed in code, by slot index: 1, 1, 3, 5.
		// weaponSlotsUnlockSecRoomLvlNo must already hold at least four entries for these writes.
		values.weaponSlotsUnlockSecRoomLvlNo[0] = 1;
		values.weaponSlotsUnlockSecRoomLvlNo[1] = 1;
		values.weaponSlotsUnlockSecRoomLvlNo[2] = 3;
		values.weaponSlotsUnlockSecRoomLvlNo[3] = 5;


	}

	/// <summary>
	/// Fills one SKPvpModal with loot tables from the oc11 group. Four entity codes each select one
	/// table. Every lootTable row becomes a PvpLootInfoModal tagged with that table's type number,
	/// and the whole model is added once at the end.
	/// </summary>
	void CreatePvpLootValuesFromGameInfo (Dictionary< string, object > serverInfo, SKDataHolder localData)
	{
		Dictionary<string, object> lootInfo = GetEntityInfoWithCategoryCode(serverInfo, "oc11");
		List<object> entitiesList = lootInfo["entities"] as List<object>;

		// A single model is shared by every entity handled in the delegate.
		SKPvpModal pvpInfo = new SKPvpModal ();
		entitiesList.ForEach (delegate (object info) {
			Dictionary<string, object> entity = info as Dictionary<string, object>;
			int status = this.GetValueIntForKey (entity, "status");
			if (status == 1) {
				// Stays null for any other code, so those entities are skipped. The same group
				// also holds the search and death-bonus entities read by later steps.
				PvpLootInfoModal[] lootValues = null;
				string code = entity["code"] as string;
				List<object> lootTableList = entity["lootTable"] as List<object>;
				int entitesCount = lootTableList.Count;
				int lootType = 0;
				// o63 fills computersLootInfo with type 1, o64 serversLootinfo with type 2, o72
				// securityRoomLootInfo with type 3 and o65 penaltyLoot with type 4. A repeated
				// code replaces the earlier array.
				if (code == "o63") {
					lootType = 1;
					pvpInfo.computersLootInfo = new PvpLootInfoModal[entitesCount];
					lootValues = pvpInfo.computersLootInfo;

				}
				if (code == "o64") {
					lootType = 2;
					pvpInfo.serversLootinfo = new PvpLootInfoModal[entitesCount];
					lootValues = pvpInfo.serversLootinfo;
					
				}
				if (code == "o72") {
					lootType = 3;
					pvpInfo.securityRoomLootInfo = new PvpLootInfoModal[entitesCount];
					lootValues = pvpInfo.securityRoomLootInfo;
				}
				if (code == "o65") {
					lootType = 4;
					pvpInfo.penaltyLoot = new PvpLootInfoModal[entitesCount];
					lootValues = pvpInfo.penaltyLoot;
				}
				// lootValues refers to the array just stored on pvpInfo, so filling it fills the
				// model's table.
				if (lootValues != null) {
					for (int i=0;i<lootTableList.Count; i++) {
						Dictionary<string, object> values = lootTableList[i] as Dictionary<string, object>;
						PvpLootInfoModal infoModal = new PvpLootInfoModal ();
						// Max_Cap must be a JSON string here. Empty text maps to an intel cap of
						// 0.
						string maxLoot = values["Max_Cap"] as string;
						// Example: "500" gives intelCap 500, and "" gives 0.
						if (maxLoot.Length > 0) {
							infoModal.intelCap = int.Parse(values["Max_Cap"].ToString());
						} else {
							infoModal.intelCap = 0;
						}
						// Security_Room_Level may be a number or numeric text.
						infoModal.objectLevel = int.Parse (values["Security_Room_Level"].ToString());
						// The key must exist. A JSON null leaves lootPercentage unset. Otherwise
						// the value must be a string, with empty text mapping to 0.
						if (values["Loot_Percentage"] != null) {
							string lootPercent = values["Loot_Percentage"] as string;
							if (lootPercent.Length > 0) {
								infoModal.lootPercentage = int.Parse(values["Loot_Percentage"].ToString());
							} else {
								infoModal.lootPercentage = 0;
							}
						}

						// Every row in a table gets the same type number as its table.
						infoModal.type = lootType;
						lootValues[i] = infoModal;
					}
				}
			}
		});
		// Added once, even when no loot entity matched and all four tables are unset.
		localData.AddLootInfo (pvpInfo);
	}
		
	/// <summary>
	/// Finds an entity group by its code in the top-level entityGroups list. Returns null when no
	/// group matches; most callers then index the result directly and throw.
	/// </summary>
	Dictionary<string, object> GetEntityInfoWithCategoryCode (Dictionary< string, object > gameInfo, string key)
	{
		// The entityGroups key must exist and hold a list.
		List<object> secRoomObjList = gameInfo["entityGroups"] as List<object>;
		// Find returns the first match in list order, using an exact, case-sensitive string
		// comparison. Each element must be an object, or the lambda throws.
		Dictionary<string, object> securityRoomObj = secRoomObjList.Find(e=>(e as Dictionary<string, object>)["code"] as string==key) as Dictionary<string, object>;
		return securityRoomObj;
	}
	
	/// <summary>
	/// Reads an integer that is stored as JSON text. It returns defaultValue when the key is
	/// missing, when the value is not a string (including JSON numbers and null), or when the text
	/// is empty.
	/// </summary>
	int GetValueIntForKey (Dictionary<string, object> dict, string key, int defaultValue = 0)//default value incase key value in dict is empty string
	{
		int valueObtained = defaultValue;
		// Examples: {"status":"1"} gives 1, {"status":1} gives 0, {"status":""} gives 0, and a
		// missing key gives 0.
		if (dict.ContainsKey (key)) {
			// The "as string" cast is what turns a numeric JSON value into the default.
			string valueString = dict[key] as string;
			if (string.IsNullOrEmpty (valueString)) {
				valueObtained = defaultValue;
			} else {	
				// Non-numeric text such as "x" throws FormatException, and an out-of-range value
				// throws OverflowException.
				valueObtained = Convert.ToInt32 (valueString);
			}
		}
		return valueObtained;
	}
	
	/// <summary>
	/// Returns the row whose level_id equals requiredLevel. Otherwise it returns the row just
	/// before the first larger level_id (a copy of the first row with count 0 when no row is
	/// before it), or the last row when requiredLevel is past them all. It
	/// returns null only for an empty list. Rows must be sorted by level_id for this to hold.
	/// </summary>
	Dictionary<string, object> GetCostInfoForRequiredLevel (List<object> levelsCost, int requiredLevel)
	{
		// Example with rows at level_id 2 and 5. Level 1 gives a copy of the row for 2 with count
		// 0. Level 3 gives the row for 2, level 5 gives the row for 5, and level 7 gives the row
		// for 5.
		for (int i=0; i<levelsCost.Count; i++) {
			Dictionary<string, object> cost = levelsCost [i] as Dictionary<string, object>;
			int levelCount = int.Parse (cost ["level_id"].ToString ());
			// Any row before a match or a larger level_id must still carry numeric level_id text,
			// or the parse throws.
			if (requiredLevel == levelCount) {
				return cost;
			} else if (requiredLevel < levelCount) {
				//use previous element...
				int index=i-1;
				if (index < 0) {
					// The copy is what lets count be set to 0 without changing the shared JSON
					// row. Later lookups on the same list still see the real count.
					Dictionary<string, object> noneCost = new Dictionary<string, object>(cost);
					noneCost["count"] = 0;
					return noneCost;
				}
				// The previous row in list order is taken to be the one in force at this level.
				Dictionary<string, object> rCost = levelsCost [index] as Dictionary<string, object>;
				return rCost;
			}
		}
		// Reached when every level_id is below requiredLevel, so the highest row, if sorted,
		// applies.
		int count = levelsCost.Count-1;
		if (count >= 0) {
			Dictionary<string, object> costi = levelsCost [count] as Dictionary<string, object>;	
			return costi;
		}
		// Callers that read count from the result throw on this null.
		return null;
	}
	
	//OC9 category
	void CreateGuardsFromGameInfo (Dictionary< string, object > serverInfo, SKDataHolder localData)
	{
		// Builds SKGuardsModel objects from the oc9 entity group. Tiers carry damage, health, XP
		// and repair cost, and the unlock table spans the security-room levels with optional
		// upgrade caps from maxupgrade.
		Dictionary<string, object> entityInfo = GetEntityInfoWithCategoryCode(serverInfo, "oc9");
		List<object> guardsInfo = entityInfo["entities"] as List<object>;	
		int index=0;
		
		guardsInfo.ForEach (delegate (object info) {//creating guards...
			Dictionary<string, object> entity = info as Dictionary<string, object>;
			int status = this.GetValueIntForKey (entity, "status");
			if (status == 1) {
				SKGuardsModel guard = new SKGuardsModel ();
				guard.objectCode = entity ["code"].ToString ();
				guard.categoryCode = "oc9";
				if (entity ["description"] != null) {
					guard.objectDescription = entity ["description"].ToString ();
				}
				guard.prefabName = entity ["prefabName"].ToString ();
				if (entity ["costmultiplier"] != null) {
					guard.costMultiplier = float.Parse (entity ["costmultiplier"].ToString ());
				}
				// Like portals, a guard needs a non-empty cost list whose first element has a cost
				// key, or these reads throw.
				List<object> cost = entity ["cost"] as List<object>;
				Dictionary<string, object> newInfo = cost [0] as Dictionary<string, object>;
				Dictionary<string, object> costInfo = newInfo ["cost"] as Dictionary<string, object>;
				guard.activeStatus = true;	
				guard.purchaseCost = new Cost ();
				guard.incomeReward = new Cost ();
				// deathreward is required and whole-number text. It becomes enemyDeathbonus.
				int enemyDeathBonus = int.Parse (entity ["deathreward"].ToString ());
				guard.enemyDeathbonus = enemyDeathBonus;
				int storeVisibility = int.Parse (entity ["visibilityState"].ToString ());
				guard.storeVisibility = storeVisibility;
				// storelayout is required.
				guard.storeLayout = entity ["storelayout"].ToString ();
				List<object> upgradeInfo = entity ["upgradeInfo"] as List<object>;
				int upgradesCount=upgradeInfo.Count;
				guard.upgradeCost = new UpgradeInfoModal[upgradesCount];
				if (upgradesCount > 0) {
					for (int i=0; i<upgradesCount; i++) {
						Dictionary< string, object > upgradeData = upgradeInfo [i] as Dictionary<string, object>;
						UpgradeInfoModal upgradeInfoModal = new UpgradeInfoModal ();
						Cost repairCost = new Cost ();
						Cost resellCost = new Cost ();
						Cost incomeCost = new Cost ();
						Cost upgradeCost = new Cost ();
						Cost maxStorageCost = new Cost ();
						upgradeInfoModal.level = i+1;
						int upgradeCost_i = int.Parse (upgradeData ["upgradeCost"].ToString ());
						if(upgradeData ["upgradeTime"]!=null)
						{
							upgradeInfoModal.upgradeTime =int.Parse (upgradeData ["upgradeTime"].ToString ());
						}
						int Damage = int.Parse (upgradeData ["Damage"].ToString ());
						int Health = int.Parse (upgradeData ["Health"].ToString ());
						int XPGained = int.Parse (upgradeData ["XPGained"].ToString ());
						// RepairCost becomes repairCost.intel on the tier. Guards read no
						// HackTime.
						int RepairCost = int.Parse (upgradeData ["RepairCost"].ToString ());
						upgradeCost.intel = upgradeCost_i;
						upgradeInfoModal.damage = Damage;

						upgradeInfoModal.health = Health;

						incomeCost.points = XPGained;

						repairCost.intel = RepairCost;
						// The first tier also sets the guard's purchase price from itemCost and
						// the purchase XP from its own XPGained.
						if (i == 0) {
							//for first level..
							int purchaseCostInfo = int.Parse (entity ["itemCost"].ToString ());
							int xpGained = XPGained;	
							guard.purchaseCost.intel = purchaseCostInfo;
							guard.incomeReward.points = xpGained;
						}
						upgradeInfoModal.repairCost = repairCost;
						upgradeInfoModal.income = incomeCost;
						upgradeInfoModal.resaleCost = resellCost;
						upgradeInfoModal.repairCost = repairCost;
						upgradeInfoModal.maxStorage = maxStorageCost;
						upgradeInfoModal.upgradeCost = upgradeCost;
						guard.upgradeCost [i] = upgradeInfoModal;
					}
				}

				//OC9 sub categories...
				List<object> arrayOfLevelsInfo = entity["levels"] as List<object>;
				int levelsInfoCount = arrayOfLevelsInfo.Count;
				string maxUpgradesString = null;
				if(entity.ContainsKey("maxupgrade"))
				{
					maxUpgradesString = entity["maxupgrade"] as string;

				}
				string[] maxUpgradesArray = maxUpgradesString != null ? maxUpgradesString.Split(',') : new string[0];
				// One entry per security-room level, so this depends on the security-room step
				// having run first.
				guard.unlockInfo = new UnlockInfoModal[this.maxSecurityRoomLevel];
				for(int securityRoomLevelProgression = 0; securityRoomLevelProgression < this.maxSecurityRoomLevel; securityRoomLevelProgression++)
				{
					int securityProgression = securityRoomLevelProgression+1;
					Dictionary<string, object> requiredLevelInfo = this.GetCostInfoForRequiredLevel(arrayOfLevelsInfo, securityProgression);					
					UnlockInfoModal unlockInfo = new UnlockInfoModal ();
					unlockInfo.level = securityProgression;
					// The levels list must have a row for this lookup to return one.
					unlockInfo.count = int.Parse(requiredLevelInfo["count"].ToString());
					unlockInfo.nextObjectUnlockLevel = GetNexObjecttUnlockLevel(arrayOfLevelsInfo, unlockInfo.count, unlockInfo.level);

					// Caps apply only for a non-empty maxupgrade string.
					if(maxUpgradesString!=null && maxUpgradesString.Length>0)
					{
						string[] maxUpgradesArr = maxUpgradesString.Split(',');
						// No length check: maxupgrade must list at least maxSecurityRoomLevel
						// entries, or this throws IndexOutOfRangeException.
						string arr = maxUpgradesArr[securityRoomLevelProgression];	
						int arrInt = int.Parse(arr);
						unlockInfo.maxUpgradeLimit = arrInt;
						unlockInfo.nextUpgradeUnlockLevel = GetNextUpgradeUnlockLevel(maxUpgradesArr, unlockInfo.maxUpgradeLimit, unlockInfo.level);
					}
					guard.unlockInfo[securityRoomLevelProgression] = unlockInfo;
				}
				// Guards take their display name from label.
				guard.objectName = entity["label"].ToString ();
				localData.AddGuardInfo (guard);
				index++;
			}
		});
	}
		
	//OC10 category
	void CreateArmoryFromGameInfo (Dictionary< string, object > serverInfo, SKDataHolder localData)
	{
		// Builds ArmoryModel objects from the oc10 entity group. Each upgradeInfo row becomes an
		// ArmoryLevelData with ammo, damage, per-enemy damage, costs, blueprints, energy and
		// optional attack, defence and stealth stats.
		Dictionary<string, object> entityInfo = GetEntityInfoWithCategoryCode(serverInfo, "oc10");
		List<object> armoriesInfo = entityInfo["entities"] as List<object>;	
		int index=0;
		
		armoriesInfo.ForEach (delegate (object info) {
			Dictionary<string, object> entity = info as Dictionary<string, object>;
			// Only string status "1" entities are kept.
			int status = this.GetValueIntForKey (entity, "status");
			if (status == 1) {
			ArmoryModel armory = new ArmoryModel();
			armory.objectCode = entity["code"].ToString ();
			armory.categoryCode = "oc10";
			// Convert.ToString turns a JSON null into an empty string, so label and description
			// may be null but their keys must exist.
			armory.objectName = Convert.ToString(entity["label"]);
			int storeVisibility = int.Parse (entity ["visibilityState"].ToString ());
			armory.storeVisibility = storeVisibility;
			armory.objectDescription = Convert.ToString(entity["description"]);
			// defaultAmmoCount and unlockLevel are required, as whole numbers or numeric text.
			armory.ammoCount = int.Parse(entity["defaultAmmoCount"].ToString()); //default ammo count... 
			armory.unlockLevel = int.Parse(entity["unlockLevel"].ToString());

			// bluePrintType is optional. Empty or null text leaves the field unset.
			string blueprintMode = Convert.ToString(entity["bluePrintType"]);
			if(!string.IsNullOrEmpty(blueprintMode))
			{
				// Enum.Parse needs a case-sensitive BluePrintModel.BluePrintType member name or a
				// number, and throws ArgumentException otherwise.
				armory.bluePrintType = (BluePrintModel.BluePrintType)Enum.Parse(typeof(BluePrintModel.BluePrintType),blueprintMode);
			}
	
			// weaponCost is required here.
			armory.weaponCost = int.Parse(entity["weaponCost"].ToString()); // for ammo...

			blueprintMode = entity["visibilityState"].ToString();
			if(!string.IsNullOrEmpty(blueprintMode))
			{
				armory.visibilityState = int.Parse(entity["visibilityState"].ToString());
			}
			List<object> upgradeInfo = entity["upgradeInfo"] as List<object>;
			
			// One ArmoryLevelData per upgrade row, in row order. An empty upgradeInfo gives an
			// empty array.
			armory.armoryLevelData = new ArmoryLevelData[upgradeInfo.Count];
			for(int j=0;j<upgradeInfo.Count;j++)
			{
				armory.armoryLevelData[j] = new ArmoryLevelData();
				Dictionary<string, object> upgradeDefenceInfo = upgradeInfo[j] as Dictionary<string, object>;
				armory.armoryLevelData[j].ammoCost = int.Parse(upgradeDefenceInfo["ammoCost"].ToString());
				armory.armoryLevelData[j].ammoUseLimit = int.Parse(upgradeDefenceInfo["ammoUseLimit"].ToString());
					armory.armoryLevelData[j].ammoMaxStorage = int.Parse(upgradeDefenceInfo["ammoMaxStorage"].ToString());
					armory.armoryLevelData[j].damage = int.Parse(upgradeDefenceInfo["damage"].ToString());
					// enemyDamage is optional. Null or empty text leaves damageData unset.
					string damageData = Convert.ToString(upgradeDefenceInfo["enemyDamage"]);
					if(damageData!=null && damageData.Length>0)
					{
						// Example: "o17-20,o99" gives two entries, o17 with damage 20 and o99 also
						// with 20.
						armory.armoryLevelData[j].damageData = GetDamageInfo(damageData);
					}
					
					armory.armoryLevelData[j].upgradeCost = int.Parse(upgradeDefenceInfo["upgradeCost"].ToString());
					armory.armoryLevelData[j].bluePrints = int.Parse(upgradeDefenceInfo["bluePrints"].ToString());
					armory.armoryLevelData[j].behaviour = upgradeDefenceInfo["behaviour"].ToString();
					// Energy must be a JSON string to count. A numeric value or empty text leaves
					// energy unset.
					string energy = upgradeDefenceInfo["Energy"] as string;
					if(!string.IsNullOrEmpty(energy))
					{
						armory.armoryLevelData[j].energy = int.Parse(energy);
					}
					
					// Stats is optional and may be missing as a key.
					if(upgradeDefenceInfo.ContainsKey("Stats"))
					{
						string statsData = upgradeDefenceInfo["Stats"] as string;
						if(!string.IsNullOrEmpty(statsData))
						{
							// Stats is a comma list, for example "10,5". The first entry sets
							// attack, the second defence and a third stealth. Missing or empty
							// entries are skipped.
							string[] mValues = Convert.ToString(statsData).Split(',');
							if(mValues!=null)
							{
								if(mValues.Length>0 && !string.IsNullOrEmpty(mValues[0]))
								{
									armory.armoryLevelData[j].attack = int.Parse(mValues[0].ToString());
								}
								if(mValues.Length>1 && !string.IsNullOrEmpty(mValues[1]))
								{
									armory.armoryLevelData[j].defence = int.Parse(mValues[1].ToString());
								}
								if(mValues.Length>2 && !string.IsNullOrEmpty(mValues[2]))
								{
									armory.armoryLevelData[j].stealth = int.Parse(mValues[2].ToString());
								}
							}
						}
					}
				
				armory.armoryLevelData[j].behaviour = Convert.ToString(upgradeDefenceInfo["behaviour"]);
			}
				
			localData.AddArmory(armory);
			}
		});
	}
	
	/// <summary>
	/// Turns "code-damage,code-damage" text into DamageData entries, one per comma part, in order.
	/// A part with no '-' takes the damage of the part before it.
	/// </summary>
	DamageData[] GetDamageInfo(string damageData)
	{
		// Split keeps empty parts, so "a-5,,b-6" gives three entries, and the middle one has an
		// empty code.
		string[] damages = damageData.Split(',');
		DamageData[] dData = new DamageData[damages.Length];
		
		for(int i=0; i<damages.Length; i++)
		{
			// Only the first two pieces are used. The code comes before the first '-' and the
			// damage after it.
			string[] damageInfoArr = damages[i].Split('-');
			dData[i] = new DamageData();
			dData[i].enemyObjectCode = damageInfoArr[0];
			// A part with a damage value must hold whole-number text after the '-'.
			if(damageInfoArr.Length>1)
			{
				dData[i].damage = int.Parse(damageInfoArr[1].ToString());
			}
			else
			{
				// The first part must carry a damage value, since it has no earlier entry to copy
				// from.
				dData[i].damage = dData[i-1].damage;
			}
		}
		return dData;
	}
	//OC13
	void CreateStoreFromGameInfo (Dictionary< string, object > serverInfo, SKDataHolder localData)
	{
		// Builds StoreModel objects from the oc13 entity group. Each active entity holds the store
		// type, price, counts, order and an optional product identifier.
		Dictionary<string, object> storeInfo = GetEntityInfoWithCategoryCode(serverInfo, "oc13");
		List<object> storeDBList = storeInfo["entities"] as List<object>;
		int index = 0;
		
		storeDBList.ForEach (delegate (object info) {
			Dictionary<string, object> entity = info as Dictionary<string, object>;
            // Only string status "1" entities are kept.
            int status = this.GetValueIntForKey (entity, "status");
            if (status == 1) {
                StoreModel model = new StoreModel ();
                model.objectCode = entity ["code"].ToString ();
                model.categoryCode = "oc13";
                int storeVisibility = int.Parse (entity ["visibilityState"].ToString ());
                model.storeVisibility = storeVisibility;
                model.objectName = Convert.ToString (entity ["label"]);
                // type is optional. When set, it must name a StoreModel.StoreType member or be a
                // number.
                string storeTypeInfo = Convert.ToString (entity ["type"]);
                if (!string.IsNullOrEmpty (storeTypeInfo)) {
                    // Enum.Parse is case-sensitive and throws ArgumentException on an unknown
                    // name.
                    model.storeType = (StoreModel.StoreType)Enum.Parse (typeof(StoreModel.StoreType), storeTypeInfo);
                }
                // Convert.ToInt32 accepts a JSON number or numeric text, and turns null into 0.
                model.count = Convert.ToInt32 (entity ["count"]);
                model.premiumCurrency = int.Parse (entity ["premiumCurrency"].ToString ());
                // The cool-down time is read from the behaviour key.
                model.coolDownTime = int.Parse (entity ["behaviour"].ToString ());
                // realCost is optional. Empty or null leaves cost unset, and otherwise it is
                // parsed as a float.
                string costInfo = Convert.ToString (entity ["realCost"]);
                if (!string.IsNullOrEmpty (costInfo)) {
                    model.cost = float.Parse (costInfo);
                }

                // order is required and must be a whole number.
                model.order = int.Parse (entity ["order"].ToString ());
                storeTypeInfo = Convert.ToString (entity ["visibilityState"]);
                if (!string.IsNullOrEmpty (storeTypeInfo)) {
                    model.visualState = int.Parse (storeTypeInfo);
                }
                // packIdentifier must be a non-empty JSON string to be copied.
                string productIdentifierStr = entity ["packIdentifier"] as string;
                if (!string.IsNullOrEmpty (productIdentifierStr)) {
                    model.productIdentifier = productIdentifierStr;
                }
                // Added in entity order, so the holder sees the store in JSON order, not by the
                // order field.
                localData.AddStore (model);
            }
		});

	}
	//OC21
	void CreateEpisodeFromServerInfo (Dictionary< string, object > serverInfo, SKDataHolder localData)
	{
		// Builds one EpisodeModel from the optional oc21 group, with one LevelModel per active
		// entity, holding objectives, star rewards and recommended weapons.
		Dictionary<string, object> epsodeInfo = GetEntityInfoWithCategoryCode(serverInfo, "oc21");
		// A missing oc21 group simply adds no episode.
		if (epsodeInfo != null) {
            EpisodeModel episodeModel = new EpisodeModel ();
            // The episode's codes and names are fixed in code, so every level in this group
            // belongs to that one episode.
            episodeModel.categoryCode = "E1";
            episodeModel.objectCode = "E1";
            episodeModel.objectDescription = "EPISODE-1";
            episodeModel.objectName = "EPISODE-1";
            episodeModel.AllLevels = new List<LevelModel> ();
            // The levels are the group's entities, in list order.
            List<object> allLevels = epsodeInfo ["entities"] as List<object>;
            for (int i = 0; i < allLevels.Count; i++) {
                Dictionary<string, object> thisLevel = allLevels [i] as Dictionary<string, object>;
                // Inactive levels are skipped, and the rest keep their relative order.
                int status = this.GetValueIntForKey (thisLevel, "status");
                if (status == 1) {
                    Dictionary<string, object> levelInfo = allLevels [i] as Dictionary<string, object>;
                    LevelModel levelModel = new LevelModel ();
                    levelModel.categoryCode = levelInfo ["categoryCode"].ToString ();
                    // The level code is "L" followed by levelnumber, so 7 gives "L7".
                    levelModel.objectCode = "L" + levelInfo ["levelnumber"].ToString ();
                    levelModel.objectName = levelInfo ["missionname"].ToString ();
                    levelModel.objectDescription = levelInfo ["objectdescription"].ToString ();
                    // The region is fixed to "None" for levels in this group.
                    levelModel.region = "None";
                    levelModel.difficultyType = levelInfo ["difficultytype"].ToString ();
                    levelModel.prefabName = levelInfo ["prefabname"].ToString ();
                    // recomdweapons is optional, given as semicolon-separated "code-level" pairs.
                    if (levelInfo.ContainsKey ("recomdweapons")) {
                        // Example: "w1-2;w2-3" gives (w1, 2) then (w2, 3). Each part needs a '-'
                        // followed by a whole number, and an empty part throws.
                        string[] weaponstr = levelInfo ["recomdweapons"].ToString ().Split (';');
                        levelModel.recomedWeapons = new List<RecomedWeapons> ();
                        for (int j = 0; j < weaponstr.Length; j++) {
                            RecomedWeapons rWeapons = new RecomedWeapons ();
                            // Each part is split once for the code and once for the level number.
                            rWeapons.weaponCode = weaponstr [j].Split ('-') [0];
                            rWeapons.weaponLevelNo = int.Parse (weaponstr [j].Split ('-') [1]);
                            levelModel.recomedWeapons.Add (rWeapons);
                            rWeapons = null;
                        }
                    }
					// episodename is optional.
					if (levelInfo.ContainsKey("episodename")) {
						levelModel.episodeName = levelInfo["episodename"].ToString();
					}
                    List<object> objectives = levelInfo ["objectivesinfo"] as List<object>;
                    levelModel.AllObjectives = new Objective[objectives.Count];
                    int objectiveIndex = 0;
                    for (int j = 0; j < objectives.Count; j++) {
                        
                        Dictionary<string, object> objInfo = objectives [j] as Dictionary<string, object>;
                        Objective objective = new Objective ();
                        objective.name = objInfo ["name"].ToString ();
                        objective.description = objInfo ["description"].ToString ();
                        // objectiveType must be an ObjectiveType member name or a number, or
                        // Enum.Parse throws.
                        objective.objectiveType = (ObjectiveType)Enum.Parse (typeof(ObjectiveType), objInfo ["objectiveType"].ToString ());
                        objective.totalCount = int.Parse (objInfo ["totalCount"].ToString ());
                        // A totalCount of 0 is raised to 1, so an objective always needs at least
                        // one step.
                        if (objective.totalCount == 0) {
                            objective.totalCount = 1;
                        }
                        levelModel.AllObjectives [objectiveIndex] = objective;
                        objectiveIndex++;
                    }
                    // Each star tier keeps its intel, badge, XP and blueprint rewards as raw
                    // strings. Only the stars value is parsed.
                    List<object> rewardsInfo = levelInfo ["rewardInfo"] as List<object>;
                    levelModel.starRewards = new CampaignLevelReward[rewardsInfo.Count];
                    int rewardsIndex = 0;
                    for (int j = 0; j < rewardsInfo.Count; j++) {
                        Dictionary<string, object> rewardInfo = rewardsInfo [j] as Dictionary<string, object>;
                        CampaignLevelReward reward = new CampaignLevelReward ();
                        reward.requiredStars = int.Parse (rewardInfo ["stars"].ToString ());
                        reward.intelReward = rewardInfo ["Intel"].ToString ();
                        reward.badgesReward = rewardInfo ["Badge"].ToString ();
                        reward.xpReward = rewardInfo ["XPGained"].ToString ();
                        reward.bluePrintStr = rewardInfo ["BluePrint"].ToString ();
                        levelModel.starRewards [rewardsIndex] = reward;
                        rewardsIndex++;
                    }
                    episodeModel.AllLevels.Add (levelModel);
                }
            }
            // Logs through the model's ToString.
            Debug.Log ("episodeData;" + episodeModel);
            // Added even when no level in the group was active, so the episode can have an empty
            // level list.
            localData.AddEpisode (episodeModel);
        }
	}


	/// <summary>
	/// Reads bundled episode data from a Resources text asset, not from GameInfo.json. The
	/// serverInfo parameter is not read here. Each episode is added to the local episodes, keeping
	/// only its BaseBuilder and PVP levels.
	/// </summary>
	void CreateEpisodeFromGameInfo (Dictionary< string, object > serverInfo, SKDataHolder localData)
	{
		// A Resources path without extension, resolved by Resources.Load.
		string episodePath = "DataFiles/AllEpisods";
		
		// Returns null when the asset does not exist, and the whole step then does nothing.
		TextAsset textAsset = Resources.Load<TextAsset>(episodePath);
		if (textAsset != null) {
			Dictionary<string, object> episodeInfo = Json.Deserialize  (textAsset.text) as Dictionary< string, object >;
			
			// The AllEpisods key must exist in the asset's JSON object.
			List<object> allEpisodes = episodeInfo ["AllEpisods"] as List<object>;
			for (int i = 0; i < allEpisodes.Count; i++) {
				Dictionary<string, object> episodeData = allEpisodes [i] as Dictionary<string, object>;
				EpisodeModel episodeModel = new EpisodeModel ();
				episodeModel.categoryCode = episodeData ["categoryCode"].ToString ();
				episodeModel.objectCode = episodeData ["objectCode"].ToString ();
				episodeModel.objectDescription = episodeData ["objectDescription"].ToString ();
				episodeModel.objectName = episodeData ["objectName"].ToString ();
				episodeModel.AllLevels = new List<LevelModel> ();
				List<object> Alllevels = episodeData ["AllLevels"] as List<object>;
				for (int j=0; j<Alllevels.Count; j++) {
					Dictionary<string, object> levelInfo = Alllevels [j] as Dictionary<string, object>;
					LevelModel levelModel = new LevelModel ();
					levelModel.categoryCode = levelInfo ["categoryCode"].ToString ();
					levelModel.objectCode = levelInfo ["objectCode"].ToString ();
					levelModel.objectName = levelInfo ["objectName"].ToString ();
					levelModel.objectDescription = levelInfo ["objectDescription"].ToString ();
					levelModel.region = levelInfo ["region"].ToString ();
					
					levelModel.difficultyType = levelInfo ["difficultyType"].ToString ();
					levelModel.prefabName = levelInfo ["prefabName"].ToString ();

					if (levelInfo.ContainsKey("episodename")) {
						levelModel.episodeName = levelInfo["episodename"].ToString();
					}
					// Objectives are parsed for every level, so an invalid objective throws even
					// in a level that is later dropped.
					List<object> AllObjectives = levelInfo ["AllObjectives"] as List<object>;
					
					levelModel.AllObjectives = new Objective[AllObjectives.Count];
					
					int counter = 0;
					for (int k = 0; k <AllObjectives.Count; k++) {
						Dictionary<string, object> Objectives = AllObjectives [k] as Dictionary<string, object>;
						Objective objective = new Objective ();
						objective.name = Objectives ["name"].ToString ();
						objective.description = Objectives ["description"].ToString ();
						
						objective.objectiveType = (ObjectiveType)Enum.Parse (typeof(ObjectiveType), Objectives ["objectiveType"].ToString ());
						
						objective.totalCount = int.Parse (Objectives ["totalCount"].ToString ());
						if (objective.totalCount == 0) {
							objective.totalCount = 1;
						}
						levelModel.AllObjectives [counter] = objective;
						counter++;
					}
					
					// Only the objectCode decides whether the level is kept.
					string objectCode = levelInfo ["objectCode"].ToString ();
					
					// Only levels coded BaseBuilder or PVP join the episode. Any other level is
					// built and then discarded.
					if (objectCode == "BaseBuilder" || objectCode == "PVP") {
						
						episodeModel.AllLevels.Add (levelModel);
					}
				}
				
	
					// Called for every episode in the asset, including one whose level list ended
					// up empty.
					localData.AddLocalEpisodes (episodeModel);
				
			}
		}
	} 

	/// <summary>
	/// Returns the level_id of the first row, in list order, whose count is above currentCount or
	/// is -1. Returns 0 if no row qualifies. With rows (1,1), (3,2), (6,4): current count 1 gives
	/// 3, 2 gives 6, and 4 gives 0.
	/// </summary>
	int GetNexObjecttUnlockLevel(List<object> levelsInfo, int currentCount, int currentLevel)
	{
		int nextLevel = 0;
		// The scan restarts at the first row, so rows must be in rising level order for the result
		// to be the next level.
		for(int i=0; i<levelsInfo.Count; i++)
		{
			Dictionary<string, object> levelInfo = levelsInfo [i] as Dictionary<string, object>;
			int level_Id = int.Parse (levelInfo ["level_id"].ToString ());
			
			int count = int.Parse (levelInfo ["count"].ToString ());
			// A count of -1 matches whatever the current count is. For a row whose own count is
			// -1, the first row with a count of 0 or more is returned instead.
			if (count > currentCount || count == -1) {
				nextLevel = level_Id;
				break;
			}
		}
		
		// 0 means no further unlock.
		return nextLevel;
	}
	
	/// <summary>
	/// Finds the first entry in the maxupgrade list whose value is above currentCount and returns
	/// its 1-based position, which is the security level where the cap rises. Returns 0 when none
	/// is higher.
	/// </summary>
	int GetNextUpgradeUnlockLevel(string[] maxUpgradesArray, int currentCount, int currentLevel)
	{
		int upgradeNextLevel = 0;
		// Each entry must be whole-number text. A blank or non-numeric entry throws
		// FormatException.
		for (int i=0; i<maxUpgradesArray.Length; i++) {
			string temp = maxUpgradesArray [i];
			int count = int.Parse (temp);
			if (count > currentCount) {
				// IndexOf finds position i itself. Any earlier entry with the same text would have
				// passed the same test and been returned first. Example: "1,1,2,3" with current 2
				// gives 4.
				upgradeNextLevel = System.Array.IndexOf<string>(maxUpgradesArray, temp)+1;
				break;
			}
		}
		
		// With "1,1,2,3" and current 3, no entry is higher, so the result is 0.
		return upgradeNextLevel;
	}
		
	//OC12
	void CreateBriefCaseValuesFromGameInfo (Dictionary< string, object > serverInfo, SKDataHolder localData)
	{
		// Builds one SKBriefCaseModal from the oc12 group. Five entity codes each fill one
		// briefcase slot with its unlock time, speed-up cost and reward table.
		Dictionary<string, object> lootInfo = GetEntityInfoWithCategoryCode(serverInfo, "oc12");
		List<object> entitiesList = lootInfo["entities"] as List<object>;
		
		// One model holds every slot, and it is added once at the end.
		SKBriefCaseModal caseModal = new SKBriefCaseModal ();

		entitiesList.ForEach (delegate (object info) {
			Dictionary<string, object> entity = info as Dictionary<string, object>;
			int status = this.GetValueIntForKey (entity, "status");
			if (status == 1) {

				BriefCaseModal briefCase = null;
				
				string code = entity["code"] as string;
				int type = 0;
				// The type numbers are not in code order: o68 gives 1, o69 gives 3, o70 gives 2,
				// o71 gives 4 and o73 gives 5. Other codes leave briefCase null and are skipped.
				if (code == "o68") {
					type = 1;
					caseModal.woodenBriefCase = new BriefCaseModal ();
					briefCase = caseModal.woodenBriefCase;
				} else if (code == "o69") {
					type = 3;
					caseModal.leatherBriefCase = new BriefCaseModal ();
					briefCase = caseModal.leatherBriefCase;
					
				} else if (code == "o70") {
					type = 2;
					caseModal.silverBriefCase = new BriefCaseModal ();
					briefCase = caseModal.silverBriefCase;
					
				} else if (code == "o71") {
					type = 4;
					caseModal.goldBriefCase = new BriefCaseModal ();
					briefCase = caseModal.goldBriefCase;
					
				} else if (code == "o73") {
					type = 5;
					caseModal.epicBriefCase = new BriefCaseModal ();
					briefCase = caseModal.epicBriefCase;
				}
				if (briefCase != null) {
					briefCase.objectCode = code;
					// The number is converted back to text and parsed, so type 3 becomes the
					// BriefCaseType with value 3. Enum.Parse accepts the number even if no member
					// has that value.
					briefCase.type = (BriefCaseModal.BriefCaseType)Enum.Parse (typeof(BriefCaseModal.BriefCaseType), type.ToString());
					briefCase.name = entity ["label"] as string;
					// unlocktime and unlockbadge must be JSON strings. A number makes the "as
					// string" cast null, and int.Parse then throws ArgumentNullException.
					briefCase.unlockTime = int.Parse (entity ["unlocktime"] as string);
					briefCase.speedUpBadges = int.Parse (entity ["unlockbadge"] as string);
					
					// Each reward row keeps its intel and badge values as text.
					List<object> rewardsInfo = entity ["rewardtable"] as List<object>;
					briefCase.rewardsModal = new BriefCaseRewardModal[rewardsInfo.Count];
					for(int i=0; i<rewardsInfo.Count; i++)
					{
						BriefCaseRewardModal rewardsModal = new BriefCaseRewardModal();
						Dictionary<string, object> dictInfo = rewardsInfo[i] as Dictionary<string, object>;
						string intelReward = dictInfo["Intel"].ToString();
						string badgesReward = dictInfo["Badge"].ToString();
						string rewardsBluePrints = dictInfo["BluePrint"].ToString();
						rewardsModal.intelRange = intelReward;
						rewardsModal.badgesRange = badgesReward;
						// BluePrint must contain a '|'. For a value "A|B" the range is A and the
						// list is B, and without the '|' the [1] read throws.
						string[] blueprints = rewardsBluePrints.Split('|');
						rewardsModal.bluePrintsRange = blueprints[0];
						rewardsModal.bluePrints = blueprints[1];
						briefCase.rewardsModal[i] = rewardsModal;
					}

				}
			}
		});
		// Added even when no active briefcase entity matched.
		localData.AddBriefCaseInfo (caseModal);
	}
	
	void CreatePvpDeathBonusValuesFromGameInfo (Dictionary< string, object > serverInfo, SKDataHolder localData)
	{
		// Reads the same oc11 group as the loot step, using only the active entity coded o67.
		Dictionary<string, object> lootInfo = GetEntityInfoWithCategoryCode(serverInfo, "oc11");
		List<object> entitiesList = lootInfo["entities"] as List<object>;
		
		// If several active o67 entities exist, the delegate leaves the last one here.
		Dictionary<string, object> coinsInfo = null;
		
		entitiesList.ForEach (delegate (object info) {
			Dictionary<string, object> entity = info as Dictionary<string, object>;
			int status = this.GetValueIntForKey (entity, "status");
			if (status == 1) {
				string code = entity["code"] as string;
				// Any other code in the group is ignored by this step.
				if (code == "o67") {
					coinsInfo = entity;
				}
			}
		});
		
		// Without an active o67 entity, no death bonus rows are added.
		if(coinsInfo != null)
		{
			List<object> lootTableList = coinsInfo["lootTable"] as List<object>;
			int count = lootTableList.Count;
			
			for(int i=0; i<lootTableList.Count; i++)
			{
				Dictionary<string, object> lootInfoValues = lootTableList[i] as Dictionary<string, object>;

				SKPVPDeathModal deathInfo = new SKPVPDeathModal();
				// Here Max_Cap is parsed through ToString, so a JSON number works. Empty text
				// throws, unlike in the loot step where it maps to 0.
				deathInfo.lootBonus = int.Parse(lootInfoValues["Max_Cap"].ToString());
				deathInfo.securityRoomLevel = int.Parse(lootInfoValues["Security_Room_Level"].ToString());
				localData.AddDeathLootInfo (deathInfo);
			}
		}
	}
	
	
	void CreatePvpSearchValuesFromGameInfo (Dictionary< string, object > serverInfo, SKDataHolder localData)
	{
		// Same pattern as the death bonus step, but it selects the active o66 entity and turns
		// each row into a search cost.
		Dictionary<string, object> lootInfo = GetEntityInfoWithCategoryCode(serverInfo, "oc11");//PVP
		List<object> entitiesList = lootInfo["entities"] as List<object>;
		
		Dictionary<string, object> searchInfo = null;
		
		entitiesList.ForEach (delegate (object info) {
			Dictionary<string, object> entity = info as Dictionary<string, object>;
			int status = this.GetValueIntForKey (entity, "status");
			if (status == 1) {
				string code = entity["code"] as string;
				// The last active o66 entity wins if there are several.
				if (code == "o66") {
					searchInfo = entity;
				}
			}
		});
		
		if(searchInfo != null)
		{
			List<object> lootTableList = searchInfo["lootTable"] as List<object>;
			
			int count = lootTableList.Count;
			
			for(int i=0; i<lootTableList.Count; i++)
			{
				Dictionary<string, object> lootInfoValues = lootTableList[i] as Dictionary<string, object>;

				SKPVPSearchCostModal searchCostInfo = new SKPVPSearchCostModal();
				// One SKPVPSearchCostModal per row, giving the search cost at a security-room
				// level.
				searchCostInfo.searchCost = int.Parse(lootInfoValues["Max_Cap"].ToString());
				searchCostInfo.securityRoomLevel = int.Parse(lootInfoValues["Security_Room_Level"].ToString());
				localData.AddSearchCostInfo (searchCostInfo);
			}
		}
	}
		
	//OC14
	void CreateQuestsFromGameInfo (Dictionary< string, object > serverInfo, SKDataHolder localData)
	{
		// Builds level-up QuestModal objects from the oc14 group, numbering them in list order.
		Dictionary<string, object> questsInfo = GetEntityInfoWithCategoryCode(serverInfo, "oc14");
		List<object> questsData = questsInfo["entities"] as List<object>;	
		// orderKey starts at 1 and counts only active quests, so skipped entities leave no gaps.
		int order = 1;
		
		questsData.ForEach (delegate (object info) {
			Dictionary<string, object> entity = info as Dictionary<string, object>;
			int status = this.GetValueIntForKey (entity, "status");
			if (status == 1) {
				QuestModal quest = new QuestModal ();
				quest.questType = int.Parse (entity ["questtype"].ToString ());
				quest.questCode = entity ["code"].ToString ();
				quest.questName = entity ["label"].ToString ();
				quest.questDescription = entity ["questdescription"].ToString ();
				// Example: with active, inactive and active entities, the kept quests get orderKey
				// 1 and 2.
				quest.orderKey = order;
				quest.currentCount = 0;
				quest.totalCount = int.Parse (entity ["totalcount"].ToString ());
				quest.isCompleted = false;
				quest.reward = new Cost ();
				quest.reward.intel = int.Parse (entity ["rewardintel"].ToString ());
				quest.reward.badges = int.Parse (entity ["rewardbadges"].ToString ());
				quest.reward.points = int.Parse (entity ["rewardpoints"].ToString ());
				localData.AddQuestInfo (quest);
				// Incremented only inside the status check.
				order++;
			}
		});
	}
		
	//OC15
	void CreateLeaguesFromGameInfo (Dictionary< string, object > serverInfo, SKDataHolder localData)
	{
		// Builds HonoryLeaguesModal objects from the oc15 group. Unlike most steps there is no
		// status filter, so every entity becomes a league.
		Dictionary<string, object> leaguesInfo = GetEntityInfoWithCategoryCode(serverInfo, "oc15");
		List<object> leaguesList = leaguesInfo["entities"] as List<object>;	
		
		// Leagues are added in list order.
		leaguesList.ForEach (delegate (object info) {
			Dictionary<string, object> entity = info as Dictionary<string, object>;
			
			HonoryLeaguesModal leagueModal = new HonoryLeaguesModal ();
			
			leagueModal.objectCode = entity ["code"] as string;
			leagueModal.LeagueName = entity ["label"] as string;
			// range must be a JSON string in "min-max" form. "100-499" gives minPoints 100 and
			// maxPoints 499.
			string rangeObject = entity ["range"] as string;
			// A negative bound would add an extra '-' and break this split. A range without '-'
			// throws at the [1] read.
			string[] rangeArray = rangeObject.Split ('-');
			string minRangeString = rangeArray [0];
			int minRange = int.Parse (minRangeString);
			string maxRangeString = rangeArray [1];
			int maxRange = int.Parse (maxRangeString);
			leagueModal.minPoints = minRange;
			leagueModal.maxPoints = maxRange;
			
			// One LeagueRewardModal per weeklyreward row, whatever its type.
			List<object> rewardInfo = entity ["weeklyreward"] as List<object>;
			leagueModal.leagueRewards = new LeagueRewardModal[rewardInfo.Count];
			
			for (int i=0; i<rewardInfo.Count; i++) {
				object reward = rewardInfo [i];
				Dictionary<string, object> rInfo = reward as Dictionary<string, object>;

				LeagueRewardModal rewardModal = new LeagueRewardModal();
				rewardModal.reward = new Cost();
				// Type "Intel" sets intel and type "Badge" sets badges from the row's count, which
				// must be a JSON string. Any other type leaves the new Cost as constructed.
				if(rInfo["type"].ToString()=="Intel")
				{
					string rewardInt = rInfo["count"] as string;
					rewardModal.reward.intel = int.Parse (rewardInt);
				}
				// The type checks are exact and case-sensitive.
				if(rInfo["type"].ToString()=="Badge")
				{
					string rewardInt = rInfo["count"] as string;
					rewardModal.reward.badges = int.Parse(rewardInt);
				}

				leagueModal.leagueRewards[i] = rewardModal;
			}
			localData.AddLeagueInfo (leagueModal);
		});
	}
		
	//special packs
	void CreateSpecialPacksFromGameInfo (Dictionary< string, object > serverInfo, SKDataHolder localData)
	{
		// Builds special packs from the oc16 group with no status filter. Each entity becomes an
		// SKSpecialPackModal wrapped in a StoreModel, and the wrapper is what reaches the holder.
		Dictionary<string, object> storeInfo = GetEntityInfoWithCategoryCode(serverInfo, "oc16");
		List<object> specialPackList = storeInfo["entities"] as List<object>;

		// Entities are handled in list order, and each adds one wrapper.
		specialPackList.ForEach (delegate (object info) {
		                        		Dictionary<string, object> entity = info as Dictionary<string, object>;
			// The wrapper gets the pack's code and price, and its product identifier once
			// packdetails is read.
			StoreModel storeModal = new StoreModel();
			SKSpecialPackModal model = new SKSpecialPackModal ();
				model.objectCode = entity ["code"] as string;
		storeModal.objectCode = entity ["code"] as string;
			model.cost = float.Parse (entity ["itemCost"].ToString ());
			model.packName = entity ["label"].ToString ();
			
			storeModal.cost = float.Parse (entity ["itemCost"].ToString ());
			
			
			string levelLimit = entity ["levelLimit"] as string;
			// packtype must name a PackType member or be a number, or Enum.Parse throws.
			model.packType = (PackType)Enum.Parse (typeof(PackType),entity["packtype"].ToString());
			// A non-empty levelLimit in "min-max" form limits the pack by level. "5-10" gives
			// minLevel 5 and maxLevel 10.
			if (levelLimit != null && levelLimit.Length > 0) {
				string[] levelArr = levelLimit.Split('-');
				string levelArr0 = levelArr [0];
				int minLevel = int.Parse (levelArr0);
				string levelArr1 = levelArr [1];
				int maxLevel = int.Parse (levelArr1);
				model.minLevel = minLevel;
				model.maxLevel = maxLevel;
			}
			else {
				// Packs without a level limit must have a lastDate key. It is kept as text in
				// lastAvailability.
				model.lastAvailability = entity["lastDate"].ToString();
			}
			 model.cost = float.Parse (entity ["itemCost"].ToString ());
			// The packdetails key must exist. A null or non-list value skips the rewards and
			// leaves the product identifier unset.
			List<object> savageInfo = entity ["packdetails"] as List<object>;
			if (savageInfo != null) {
				// Only the first details row is read, and it must have Intel, Badge, Energy,
				// Assets and BluePrint keys.
				Dictionary<string, object> saveInfoi = savageInfo [0] as Dictionary<string, object>;
				if (saveInfoi != null) {
					model.intelReward = int.Parse (saveInfoi ["Intel"].ToString ());
					model.badgesReward = int.Parse (saveInfoi ["Badge"].ToString ());
					model.energyReward = int.Parse (saveInfoi ["Energy"].ToString ());
					model.assetRewardString = saveInfoi ["Assets"].ToString (); 
					model.bluePrintRewardString = saveInfoi ["BluePrint"].ToString ();
					model.cost = float.Parse (entity ["itemCost"].ToString ());
					// The identifier is required once details exist, and it is copied to the
					// wrapper as its productIdentifier.
					model.packIdentifier = entity["packIdentifier"].ToString();
					storeModal.productIdentifier = model.packIdentifier;
				}
			}
			// The pack model is attached to the wrapper before it is added.
			storeModal.specialPack = model;
			localData.AddSpecialPackInfo (storeModal);
		});
	}
		
	void CreateDailyRewardsFromGameInfo (Dictionary< string, object > serverInfo, SKDataHolder localData)
	{
		// Builds DailyRewardsModal objects from the oc19 group with no status filter. Each entity
		// becomes one reward set with a row per listed day.
		Dictionary<string, object> dailyRewardInfo = GetEntityInfoWithCategoryCode(serverInfo, "oc19");
		List<object> dailyRewardList = dailyRewardInfo["entities"] as List<object>;	
		
		// Entities are added in list order.
		for (int i = 0; i < dailyRewardList.Count; i++) {
			Dictionary<string, object> thisInfo = dailyRewardList [i] as Dictionary<string, object>;
			DailyRewardsModal rewardsModal = new DailyRewardsModal ();
			List<DailyRewardsModal.DailyRewardInfo> totalRewards = new List<DailyRewardsModal.DailyRewardInfo> ();
			rewardsModal.categoryCode = "oc19";
			rewardsModal.objectCode = thisInfo ["code"] as string;
			rewardsModal.objectName = thisInfo ["label"] as string;
			int visibilityState = int.Parse (thisInfo ["visibilityState"].ToString ());
			// Any non-zero visibilityState becomes true and 0 becomes false.
			rewardsModal.visibilityState =Convert.ToBoolean (visibilityState);
			
			// The key is spelled rewardInfro in the data and must match it exactly.
			List<object> rewardInfo = thisInfo ["rewardInfro"] as List<object>;
			for (int j = 0; j < rewardInfo.Count; j++) {
				DailyRewardsModal.DailyRewardInfo dailyRewardModel = new DailyRewardsModal.DailyRewardInfo ();
				Dictionary<string, object> day_i = rewardInfo [j] as Dictionary<string, object>;
				// Convert.ToInt32 accepts a number or numeric text and turns null into 0, so a
				// missing day value gives 0 but a missing key throws.
				dailyRewardModel.day = Convert.ToInt32 (day_i ["Day"]);
				dailyRewardModel.intel = Convert.ToInt32 (day_i ["Intel"]);
				dailyRewardModel.bedge = Convert.ToInt32 (day_i ["Badge"]);
				dailyRewardModel.energy = Convert.ToInt32 (day_i ["Energy"]);

				totalRewards.Add (dailyRewardModel);
			}
			rewardsModal.rewardInfo = totalRewards;
			localData.AddDailyRewardInfo (rewardsModal);
		}
	}
		
	void CreateStoreIntelPacksFromGameInfo (Dictionary< string, object > serverInfo, SKDataHolder localData)
	{
		// Turns every categoryInfo row of each active oc22 entity into a StoreIntelPurchaseModal
		// of intel amount and badge price.
		Dictionary<string, object> dailyRewardInfo = GetEntityInfoWithCategoryCode(serverInfo, "oc22");
		List<object> entitiesInfo = dailyRewardInfo["entities"] as List<object>;	
		entitiesInfo.ForEach (delegate (object info) {
			Dictionary<string, object> entity = info as Dictionary<string, object>;
			int status = this.GetValueIntForKey (entity, "status");
			if (status == 1) {
				// Rows from several active entities are all added, in order.
				List<object> infoList = entity["categoryInfo"] as List<object>;
				infoList.ForEach (delegate (object category) {
					Dictionary<string, object> rewardInfo = category as Dictionary<string, object>;
					StoreIntelPurchaseModal modal = new StoreIntelPurchaseModal ();
					modal.intelRange = int.Parse (rewardInfo ["IntelRange"].ToString ());
					modal.badgesCost = int.Parse (rewardInfo ["badgetCost"].ToString ());
					localData.AddStoreIntelPack (modal);
				});
			}
		});
	}
		
	void CreatePVPRewardsFromGameInfo (Dictionary< string, object > serverInfo, SKDataHolder localData)
	{
		// For each active oc24 entity, builds ten PVPRewardModal objects, one per security level
		// key slevel01 to slevel10, in that order.
		Dictionary<string, object> dailyRewardInfo = GetEntityInfoWithCategoryCode(serverInfo, "oc24");
		List<object> entitiesInfo = dailyRewardInfo["entities"] as List<object>;	
		entitiesInfo.ForEach (delegate (object info) {
			Dictionary<string, object> entity = info as Dictionary<string, object>;
			int status = this.GetValueIntForKey (entity, "status");
			if (status == 1) {
				// Runs for levels 1 to 10 inclusive, so each active entity adds exactly ten
				// modals.
				for (int j=1; j<=10; j++) {
					int slevel = j;
					string levelString = j.ToString ();
					// Levels below 10 are padded to two digits: 3 gives "slevel03" and 10 gives
					// "slevel10".
					if (j < 10) {
						levelString = "0" + j.ToString ();
					}
					string levelNo = "slevel" + levelString;
					// All ten keys must exist, and each must hold a list.
					List<object> infoList = entity[levelNo] as List<object>;
					PVPRewardModal modal = new PVPRewardModal ();
					// Room for three reward rows. A fourth row throws IndexOutOfRangeException,
					// and with fewer rows the remaining entries stay null.
					modal.rewards = new CampaignLevelReward[3];
					int index = 0;
					foreach (object info1 in infoList) {
						Dictionary<string, object> rewardInfo = info1 as Dictionary<string, object>;
						CampaignLevelReward _campaignMission = new CampaignLevelReward ();
						_campaignMission.intelReward = rewardInfo ["Intel"].ToString ();
						_campaignMission.bluePrintStr = rewardInfo ["BluePrint"].ToString ();		
						_campaignMission.xpReward = rewardInfo ["XPGained"].ToString();		
						_campaignMission.badgesReward = rewardInfo ["Badge"].ToString ();
						// Each row's rewards are kept as raw strings.
						modal.rewards [index] = _campaignMission;
						index++;
					}
					// Added in level order, so a holder that keeps insertion order holds security
					// level n at position n-1 for the first entity.
					localData.AddPvpRewardModal (modal);
				}
			}
		});
	}
		
	void CreateSpecialRoomsFromGameInfo (Dictionary< string, object > serverInfo, SKDataHolder localData)
	{
		// Builds SKSpecialRoomModal objects from the oc23 group, in the same way as rooms: a flat
		// price, an XP reward and an unlock table over the security-room levels.
		Dictionary<string, object> entityInfo = GetEntityInfoWithCategoryCode(serverInfo, "oc23");
		List<object> specialRoomsInfo = entityInfo["entities"] as List<object>;	
		int index=0;
		specialRoomsInfo.ForEach (delegate (object info) {
			Dictionary<string, object> entity = info as Dictionary<string, object>;
			int status = this.GetValueIntForKey (entity, "status");
			if (status == 1) {
				SKSpecialRoomModal specialRoom = new SKSpecialRoomModal ();
				specialRoom.objectCode = entity ["code"].ToString ();
				if (entity ["description"] != null) {
				    specialRoom.objectDescription = entity ["description"].ToString ();
				}
				specialRoom.categoryCode = "oc23";
				specialRoom.prefabName = entity ["prefabName"].ToString ();
				if (entity ["costmultiplier"] != null) {
					specialRoom.costMultiplier = float.Parse (entity ["costmultiplier"].ToString ());
				}
				List<object> cost = entity ["cost"] as List<object>;
				specialRoom.activeStatus = true;
				specialRoom.purchaseCost = new Cost ();
				specialRoom.incomeReward = new Cost ();
				specialRoom.purchaseCost.intel = int.Parse (entity ["itemCost"].ToString ());
				int storeVisibility = int.Parse (entity ["visibilityState"].ToString ());
				specialRoom.storeVisibility = storeVisibility;
				// The XP key is lowercase xpgained here, unlike XPGained in other categories.
				specialRoom.incomeReward.points = int.Parse (entity ["xpgained"].ToString ());
				specialRoom.upgradeCost = new UpgradeInfoModal[5];
				List<object> arrayOfLevelsInfo = entity["levels"] as List<object>;
				int levelsInfoCount = arrayOfLevelsInfo.Count;
				// Sized by maxSecurityRoomLevel, so the security-room step must run first.
				specialRoom.unlockInfo = new UnlockInfoModal[this.maxSecurityRoomLevel];
				for(int securityRoomLevelProgression = 0; securityRoomLevelProgression < this.maxSecurityRoomLevel; securityRoomLevelProgression++)
				{
					int securityProgression = securityRoomLevelProgression+1;
					Dictionary<string, object> requiredLevelInfo = this.GetCostInfoForRequiredLevel(arrayOfLevelsInfo, securityProgression);					
					UnlockInfoModal unlockInfo = new UnlockInfoModal ();
					unlockInfo.level = securityProgression;
					unlockInfo.count = int.Parse(requiredLevelInfo["count"].ToString());
					unlockInfo.nextObjectUnlockLevel = GetNexObjecttUnlockLevel(arrayOfLevelsInfo, unlockInfo.count, unlockInfo.level);
					specialRoom.unlockInfo[securityRoomLevelProgression] = unlockInfo;
				}
				// Special rooms take their name from roomName.
				specialRoom.objectName = entity["roomName"].ToString ();
				localData.AddSpecialRoomsInfo (specialRoom);
				index++;
			}
		});
	}
		
	void CreateColorCostsFromGameInfo (Dictionary< string, object > serverInfo, SKDataHolder localData)
	{
		// Turns the colourInfo rows of each active oc20 entity into SKColorCostModal prices.
		Dictionary<string, object> colorCostInfo = GetEntityInfoWithCategoryCode(serverInfo, "oc20");
		List<object> entitiesInfo = colorCostInfo["entities"] as List<object>;	
		entitiesInfo.ForEach (delegate (object info) {
			Dictionary<string, object> entity = info as Dictionary<string, object>;
			int status = this.GetValueIntForKey (entity, "status");
			if (status == 1) {
				// The key is spelled colourInfo. Each row's Cost must be a whole number.
				List<object> infoList = entity["colourInfo"] as List<object>;
				infoList.ForEach (delegate (object category) {
					Dictionary<string, object> infoI = category as Dictionary<string, object>;


					
					SKColorCostModal modal = new SKColorCostModal();
					modal.cost = int.Parse(infoI["Cost"].ToString());
					localData.AddColorCostInfo(modal);
				});
			}
		});
	}
		
	void CreateTimeBasedRewardsFromGameInfo (Dictionary< string, object > serverInfo, SKDataHolder localData)
	{
		// Builds one TimebasedRewardSet per oc27 entity, with no status filter. Each set keeps its
		// raw interval text and one TimeBaseRewardModal per day row.
		Dictionary<string, object> rewIntervalInfo = GetEntityInfoWithCategoryCode(serverInfo, "oc27");
		List<object> rewardRows = rewIntervalInfo["entities"] as List<object>;	
		// Each entity adds its own set, in list order.
		rewardRows.ForEach (delegate (object info) {
			Dictionary<string, object> entity = info as Dictionary<string, object>;
			TimebasedRewardSet rewardSetInfo = new TimebasedRewardSet ();
			//1-5,6-11,12-17,18-23
			rewardSetInfo.timeSlots = entity["rewardinterval"].ToString();
			rewardSetInfo.rewardsInfo = new System.Collections.Generic.List<TimeBaseRewardModal> ();
			// Each rewardtable row has a day and four reward01 to reward04 slots.
			List<object> secRoomObjList = entity ["rewardtable"] as List<object>;
			secRoomObjList.ForEach (delegate (object rewardTemp) {
				Dictionary<string, object> rewardInfo = rewardTemp as Dictionary<string, object>;
				TimeBaseRewardModal rewardModal = new TimeBaseRewardModal();
				rewardModal.day = int.Parse(rewardInfo["day"].ToString());
				string reward1 = rewardInfo["reward01"].ToString();
				string reward2 = rewardInfo["reward02"].ToString();
				string reward3 = rewardInfo["reward03"].ToString();
				string reward4 = rewardInfo["reward04"].ToString();
				// Each slot is "TYPE-value". "INT-500" gives type Intel and value 500, and an
				// unknown type gives None with its value still parsed.
				string[] reward1Values = reward1.Split('-');
				string[] reward2Values = reward2.Split('-');
				string[] reward3Values = reward3.Split('-');
				string[] reward4Values = reward4.Split('-');
				rewardModal.reward1 = new TimeRewardSlotModal();
				// The type text is mapped by GetRewardTypeForString. The value must be
				// whole-number text after the first '-', or the parse throws.
				rewardModal.reward1.rewardType = GetRewardTypeForString(reward1Values[0]);
				rewardModal.reward1.rewardValue = int.Parse(reward1Values[1].ToString());
				rewardModal.reward2 = new TimeRewardSlotModal();
				rewardModal.reward2.rewardType = GetRewardTypeForString(reward2Values[0]);
				rewardModal.reward2.rewardValue = int.Parse(reward2Values[1].ToString());
				rewardModal.reward3 = new TimeRewardSlotModal();
				rewardModal.reward3.rewardType = GetRewardTypeForString(reward3Values[0]);
				rewardModal.reward3.rewardValue = int.Parse(reward3Values[1].ToString());
				rewardModal.reward4 = new TimeRewardSlotModal();
				rewardModal.reward4.rewardType = GetRewardTypeForString(reward4Values[0]);
				rewardModal.reward4.rewardValue = int.Parse(reward4Values[1].ToString());
				rewardSetInfo.rewardsInfo.Add(rewardModal);
			});
		// Added once the whole day table for this entity has been read.
		localData.AddTimebasedRewardsInfo (rewardSetInfo);
		});
	}//oc27

	/// <summary>
	/// Reads the optional unityAssets list and adds a BundleModel for each entry whose assetType
	/// matches the fixed platform text, straight into localData.assetBundles.
	/// </summary>
	void CreateAssetBundlesInfo(Dictionary< string, object > serverInfo, SKDataHolder localData){
		// Without the key, no bundles are added.
		if (serverInfo.ContainsKey ("unityAssets")) {
			List<object> assetGroups = serverInfo ["unityAssets"] as List<object>; 
			// Compared exactly, with this spelling, against each entry's assetType.
			string assetType = "Andriod";
			int count = assetGroups.Count;
			for (int i=0; i<count; i++) {
				Dictionary<string ,object> assetInfo = assetGroups [i] as Dictionary<string ,object>;
				// assetType must be a non-null JSON string, or the Equals call throws.
				string type = assetInfo ["assetType"] as string;
				if (type.Equals (assetType)) {
					BundleModel model = new BundleModel ();
					model.name = assetInfo ["type"] as string;
					// force_download must be a JSON string such as "0" or "1". Any non-zero value
					// becomes true.
					int forceDownloadNo = int.Parse (assetInfo ["force_download"] as string);
					model.forceDownload = Convert.ToBoolean (forceDownloadNo);
					// Convert.ToInt32 accepts a number or numeric text for the priority.
					model.Priority = Convert.ToInt32 (assetInfo ["download_priority"]);
					// lastReset is kept only when it is a JSON string. A number becomes a null
					// Version.
					model.Version = assetInfo ["lastReset"] as string;
					model.Path = Convert.ToString (assetInfo ["hdUrl"]);
					// assetBundles must already be a list on the holder.
					localData.assetBundles.Add (model);
				}
			}
		}

	}

	/// <summary>
	/// Maps a short reward code to a TimelyRewardType. Unknown or differently cased codes give
	/// None.
	/// </summary>
	TimeBaseRewardModal.TimelyRewardType GetRewardTypeForString (string serverString)
	{
		TimeBaseRewardModal.TimelyRewardType timerType = TimeBaseRewardModal.TimelyRewardType.None;
		// The switch matches case-sensitively, so "int" gives None.
		switch (serverString) {
		case "INT":
			timerType = TimeBaseRewardModal.TimelyRewardType.Intel;
			break;
		case "BDG":
			timerType = TimeBaseRewardModal.TimelyRewardType.Badges;
			break;
		case "AR":
			timerType = TimeBaseRewardModal.TimelyRewardType.AR;
			break;		
		case "K":
			timerType = TimeBaseRewardModal.TimelyRewardType.Knife;
			break;		
		case "P":
			timerType = TimeBaseRewardModal.TimelyRewardType.Pistol;
			break;	
		case "SK":
			timerType = TimeBaseRewardModal.TimelyRewardType.ShoeKnife;
			break;
		case "UG":
			timerType = TimeBaseRewardModal.TimelyRewardType.UmbrellaGun;
			break;
		case "AG":
			timerType = TimeBaseRewardModal.TimelyRewardType.AutomaticGun;
			break;
		case "SD":
			timerType = TimeBaseRewardModal.TimelyRewardType.SleepingDart;
			break;
		case "CM":
			timerType = TimeBaseRewardModal.TimelyRewardType.CufflinkMine;
			break;
		case "G":
			timerType = TimeBaseRewardModal.TimelyRewardType.Grenade;
			break;
		}
		// The spin wheel step parses this enum's name again, so the names must also exist in
		// SpinWheelRewardType.
		return timerType;
	}

	/// <summary>
	/// Maps an EnemyType to its entity object code string.
	/// </summary>
	public string getEnemyCode(EnemyType type){
		string code = string.Empty;

		switch(type){
			case EnemyType.kNormal1:
				code = "o17";
				break;
			case EnemyType.kNormal2:
				code = "o116";
				break;
			case EnemyType.kNormal3:
				code = "o117";
				break;
			case EnemyType.kNormal4:
				code = "o118";
				break;
			case EnemyType.kBernal:
				code = "o99";
				break;
			// The two Vincentius types share one code, and so do the two Bartolo types.
			case EnemyType.kVincentius:			
			case EnemyType.kVincentius2:
				code = "o101";
				break;
			case EnemyType.kBartolo1:
			case EnemyType.kBartolo2:
				code = "o100";
				break;
			case EnemyType.kDave:
				code = "o102";
				break;
			case EnemyType.kMeetGazelle:
				code = "o103";
				break;
			case EnemyType.kCharlie:
				code = "o104";
				break;
			case EnemyType.kRobotDogs:
				code = "o105";
				break;
			case EnemyType.kDogs:
				code = "o205";
				break;
			// Any other EnemyType falls back to the same code as kNormal1.
			default:
				code = "o17";
				break;
		}
		return code;
	}

	/// <summary>
	/// Builds a SpinWheelRewardInfoModal for each oc28 entity, with no status filter. It keeps the
	/// reward multiplier and eight slot rewards from each wheel table row, then passes the model to
	/// SetSpinWheelRewardsInfo.
	/// </summary>
	void CreateSpinWheelRewardsFromGameInfo(Dictionary< string, object > serverInfo, SKDataHolder localData)
	{
		Dictionary<string, object> rewIntervalInfo = GetEntityInfoWithCategoryCode(serverInfo, "oc28");
		List<object> rewardRows = rewIntervalInfo["entities"] as List<object>;	
		rewardRows.ForEach (delegate (object info) {
			Dictionary<string, object> entity = info as Dictionary<string, object>;
			SpinWheelRewardInfoModal spinWheelInfo = new SpinWheelRewardInfoModal ();
			// rewardmultiplier may be a number or numeric text, parsed as a float.
			string rMulti= entity["rewardmultiplier"].ToString();
			spinWheelInfo.rewardMultiplier = float.Parse(rMulti);
		
			spinWheelInfo.rewardsInfo = new System.Collections.Generic.List<SpinWheelRewardItemInfoModal> ();
			List<object> secRoomObjList = entity ["wheelrewardtable"] as List<object>;
			// Every row adds eight items, so two rows give sixteen items in row then slot order.
			secRoomObjList.ForEach (delegate (object rewardTemp) {
				Dictionary<string, object> rewardInfo = rewardTemp as Dictionary<string, object>;
				
				// Slots 1 to 8 only, so the "slot0" prefix always gives two-digit keys slot01 to
				// slot08.
				for(int i=1; i<=8; i++){
					SpinWheelRewardItemInfoModal item = new SpinWheelRewardItemInfoModal();
					// Each slot key must exist in the row.
					string slotInfo = "slot0"+i;
					string reward = rewardInfo[slotInfo].ToString();
					string[] rewardInfoStr = reward.Split('-');
					// The slot text is "TYPE-value". Its type code goes through the timed-reward
					// mapping first.
					TimeBaseRewardModal.TimelyRewardType type = GetRewardTypeForString(rewardInfoStr[0]);
						string rewardTypeStr = type.ToString();
					// The mapped name, such as Intel or None, must be a SpinWheelRewardType
					// member, or Enum.Parse throws ArgumentException.
					SpinWheelRewardItemInfoModal.SpinWheelRewardType rewardType = 
						(SpinWheelRewardItemInfoModal.SpinWheelRewardType)Enum.Parse(typeof(SpinWheelRewardItemInfoModal.SpinWheelRewardType),rewardTypeStr);
					item.rewardType = rewardType;
					item.rewardValue = int.Parse(rewardInfoStr[1].ToString());
					spinWheelInfo.rewardsInfo.Add(item);
				}
				
			});
			// Called once per entity, after all of that entity's rows are read.
			localData.SetSpinWheelRewardsInfo(spinWheelInfo);
		});
	}

	//18
	void CreatePurchasePacksFromGameInfo (Dictionary< string, object > serverInfo, SKDataHolder localData)
	{
		// Reads the same oc18 group as the master-values energy pricing, here with no status
		// filter, and turns each entity into a PurchasePacks entry.
		Dictionary<string, object> serverEntity = GetEntityInfoWithCategoryCode(serverInfo, "oc18");
		List<object> energyPacks = serverEntity["entities"] as List<object>;
		// One pack per entity, in list order.
		energyPacks.ForEach (delegate (object tempEntity) {
			Dictionary<string, object>	serverPack = tempEntity as Dictionary<string, object>;
			PurchasePacks pack = new PurchasePacks();
			// objectId, iapidentifier, categoryCode and label are all required, and categoryCode
			// comes from the entity itself.
			pack.objectCode = serverPack["objectId"].ToString();
			pack.productIdentifier = serverPack["iapidentifier"].ToString();
			pack.categoryCode = serverPack["categoryCode"].ToString();
			pack.objectName = serverPack["label"].ToString();
			localData.AddPurchasePack(pack);
		});
	}

	/// <summary>
	/// Builds subscription packs from the oc29 group with no status filter. Each entity becomes an
	/// SKSpecialPackModal inside a StoreModel tagged oc29, with intel and badge rewards taken from
	/// a semicolon-separated reward list.
	/// </summary>
	void CreateSubscriptionsFromGameInfo (Dictionary< string, object > serverInfo, SKDataHolder localData){
		Dictionary<string, object> storeInfo = GetEntityInfoWithCategoryCode(serverInfo, "oc29");
		List<object> specialPackList = storeInfo["entities"] as List<object>;		
		specialPackList.ForEach (delegate (object info) {
			
			Dictionary<string, object> entity = info as Dictionary<string, object>;
			StoreModel storeModal = new StoreModel();
			SKSpecialPackModal model = new SKSpecialPackModal ();
			model.objectCode = entity ["code"] as string;
			storeModal.categoryCode = "oc29";
			// subcost sets the price on both the pack and the wrapper.
			model.cost = float.Parse (entity ["subcost"].ToString ());
			model.packName = entity ["label"].ToString ();
			
			storeModal.objectCode = entity ["code"] as string;
			storeModal.objectName = entity ["label"].ToString ();
			storeModal.cost = float.Parse (entity ["subcost"].ToString ());
			model.packType = (PackType)Enum.Parse (typeof(PackType),entity["packtype"].ToString());
			model.cost = float.Parse (entity ["subcost"].ToString ());
			// rewarddetails must be a JSON string for rewards, days and bundle id to be read.
			// Otherwise only the price, name and type are set.
			string savageInfo = entity ["rewarddetails"] as string;
			if (savageInfo != null) {
				// Example: "INT-100;BDG-5" gives intelReward 100 and badgesReward 5. Parts with
				// any other prefix are ignored.
				foreach (string reward in savageInfo.Split (';')) {
					string[] rewardItem = reward.Split ('-');
					// A part starting with INT or BDG must have a whole number after '-', or the
					// [1] read or parse throws.
					if (rewardItem [0] == "INT") {
						model.intelReward = int.Parse (rewardItem [1]);
					} else if (rewardItem [0] == "BDG") {
						model.badgesReward = int.Parse (rewardItem [1]);
					}

				}
				// days and bundleid are required whenever reward details are present.
				model.lastAvailability = entity["days"].ToString ();
				model.packIdentifier = entity ["bundleid"].ToString ();
				storeModal.productIdentifier = model.packIdentifier;
			}
			storeModal.specialPack = model;
			localData.AddSubscriptionPackInfo (storeModal);
		});
	}

	//OC30 category
	void CreateGenericQuestsFromGameInfo (Dictionary< string, object > serverInfo, SKDataHolder localData){
		// Builds generic QuestModal templates from the active oc30 entities. The quest type comes
		// from the entity code without its first character. These templates are what
		// CreateInGameQuestsFromGameInfo copies.
		Dictionary<string, object> questsInfo = GetEntityInfoWithCategoryCode(serverInfo, "oc30");
		List<object> questsData = questsInfo["entities"] as List<object>;		
		questsData.ForEach (delegate (object info) {
			Dictionary<string, object> entity = info as Dictionary<string, object>;
			int status = this.GetValueIntForKey (entity, "status");
			if (status == 1) {
				QuestModal quest = new QuestModal ();
				string questCode = entity["code"].ToString();
				// Drops the first character. The code must be at least one character long, since
				// an empty code makes Substring throw.
				string actualQuestCode = questCode.Substring(1);
				// A one-character code leaves genericQuestType unset. Otherwise the rest must be a
				// GenericQuestType member name or a number.
				if(!string.IsNullOrEmpty(actualQuestCode)){
					quest.genericQuestType = (GenericQuestType)Enum.Parse (typeof(GenericQuestType),actualQuestCode);
				}
				quest.questCode = entity ["code"].ToString ();
				quest.questName = entity ["label"].ToString ();
				quest.questDescription = entity ["questdescription"].ToString ();
				quest.currentCount = 0;
				quest.isCompleted = false;
				// Templates get an empty Cost. The in-game step fills intel itself and zeroes
				// badges and points.
				quest.reward = new Cost ();
				localData.AddGenericQuestInfo (quest);
			}
		});
	}

	//oc31
	void CreateInGameQuestsFromGameInfo (Dictionary< string, object > serverInfo, SKDataHolder localData){
		// Builds in-game quests from the gamequestlist of the first oc31 entity. Each row copies a
		// generic quest template chosen by qCode, then sets its own count, code, intel reward and
		// bonus points, and fills the description placeholders.
		Dictionary<string, object> questsInfo = GetEntityInfoWithCategoryCode(serverInfo, "oc31");
		List<object> questsData = questsInfo["entities"] as List<object>;	
		// The group must have at least one entity. Further entities are not read.
		Dictionary<string, object> firstElement = questsData[0] as Dictionary<string, object>;
		// gamequestlist must be present and hold a list of objects.
		List<object> questListData = firstElement["gamequestlist"] as List<object>;

		// Counts every row, since this step has no status filter.
		int orderValue = 1;
		
		questListData.ForEach (delegate (object info) {
			Dictionary<string, object> entity = info as Dictionary<string, object>;
			string questType = entity["qCode"].ToString();
			// Gets a fresh copy, so the changes below do not touch the template in
			// localData.genericQuests.
			QuestModal quest = GetQuestModalForObjectCode(questType, localData);

			// Order starts at 1, like the level-up quests, as QuestManager offers orderKey 1 first.
			quest.orderKey = orderValue;
			quest.currentCount = 0;
			quest.totalCount = int.Parse (entity ["qCount"].ToString ());
			// The copied code is replaced with qNumber. Only the lookup above uses qCode.
			quest.questCode = entity ["qNumber"].ToString ();
			// Intel comes from the row, and badges and points are reset to 0 whatever the template
			// held.
			quest.reward.intel = int.Parse (entity ["intelReward"].ToString ());
			quest.reward.badges = 0;
			quest.reward.points = 0;
			quest.reqdObjectCode = string.Empty;

			// Placeholders are replaced in a fixed order: [x], then [y], then a[n]. The article
			// step can only see the weapon name after [y] has been filled in.
			string descr = quest.questDescription;
			// [x] becomes the row's qCount text.
			if(descr.Contains("[x]")){
				string count =  entity ["qCount"].ToString ();
				descr = descr.Replace("[x]", count); 
			}
			// [y] becomes the weapon name for qObject. qObject is read only when the template text
			// contains [y].
			if(descr.Contains("[y]")){
				string typeStr = entity["qObject"].ToString();
				string weaponStr = GetWeaponNameforStr(typeStr);
				// Also records the blueprint the quest asks for, unless the code maps to None.
				BluePrintModel.BluePrintType blueprint = GetBluePrintModalForStr(typeStr);
				if(blueprint!=BluePrintModel.BluePrintType.None){
					quest.reqdBluePrintType = blueprint;
				}

				// An unknown qObject code gives an empty name, so [y] is removed.
				descr = descr.Replace("[y]", weaponStr); 
			}

			// Example: "Collect [x] for a[n] [y]" with qCount 3 and qObject AR becomes "Collect 3
			// for an AUTOMATIC RIFLE".
			if(descr.Contains("a[n]")){
				if(descr.Contains("AR GLASSES") || descr.Contains("AUTOMATIC RIFLE")){
					descr = descr.Replace("a[n]", "an"); 
				}
				// Runs after the "an" replacement, so it changes only the a[n] placeholders that
				// are left.
				descr = descr.Replace("a[n]", "a"); 
			}
			quest.questDescription = descr;

			// qRewardPoint is required. It replaces the template's bonus points.
			quest.bonusPoints = int.Parse (entity ["qRewardPoint"].ToString ());
		
			localData.AddIngameQuestInfo (quest);
			orderValue++;
		});
	}

	/// <summary>
	/// Returns a new QuestModal with the fields of the generic quest whose questCode equals
	/// objectCode. Its reward is a new Cost, so edits to the copy leave the template unchanged.
	/// </summary>
	QuestModal GetQuestModalForObjectCode (string objectCode, SKDataHolder localData)
	{
		// A new instance is filled field by field instead of sharing the template object.
		QuestModal model = new QuestModal ();
		// Takes the first match. With no match, info is null and the reads below throw
		// NullReferenceException, so every qCode must match a generic quest's full code.
		QuestModal info = localData.genericQuests.Where (temp => temp.questCode == objectCode).FirstOrDefault ();
		model.questType = info.questType;
		model.questCode = info.questCode;
		model.questDescription = info.questDescription;
		model.questName = info.questName;
		// A separate Cost with the same three amounts, so changing the copy's reward does not
		// change the template's.
		model.reward = new Cost ();
		model.reward.intel = info.reward.intel;
		model.reward.badges = info.reward.badges;
		model.reward.points = info.reward.points;
		model.orderKey = info.orderKey;
		model.currentCount = info.currentCount;
		model.totalCount = info.totalCount;
		model.isCompleted = info.isCompleted;
		model.bonusPoints = info.bonusPoints;

		model.genericQuestType = info.genericQuestType;
		model.reqdBluePrintType = info.reqdBluePrintType;
		model.reqdWeaponType = info.reqdWeaponType;
		return model;
	}

	/// <summary>
	/// Turns a short weapon code into the upper-case name used in quest descriptions. The codes
	/// match those of GetRewardTypeForString and GetBluePrintModalForStr.
	/// </summary>
	string GetWeaponNameforStr(string str){
		string weaponStr = string.Empty;

		if(str == "AR"){
			weaponStr = "AUTOMATIC RIFLE";
		}
		else if(str == "K"){
			weaponStr = "KNIFE";
		}
		else if(str == "P"){
			weaponStr = "PISTOL";
		}
		else if(str == "SK"){
			weaponStr = "SHOE KNIFE";
		}
		else if(str == "UG"){
			weaponStr = "UMBRELLA GUN";
		}
		else if(str == "AG"){
			weaponStr = "AUTOMATIC GUN";
		}
		else if(str == "SD"){
			weaponStr = "SLEEPING DART";
		}
		else if(str == "CM"){
			weaponStr = "CUFFLINK MINE";
		}
		else if(str == "G"){
			weaponStr = "GRENADE";
		}
		// Returns an empty string for an unknown or differently cased code.
		return weaponStr;
	}
	
	/// <summary>
	/// Maps the same short weapon codes to a BluePrintModel.BluePrintType. Any other value gives
	/// None, which the in-game quest step then skips.
	/// </summary>
	BluePrintModel.BluePrintType GetBluePrintModalForStr(string str){
		BluePrintModel.BluePrintType type = BluePrintModel.BluePrintType.None;
		if(str == "AR"){
			type = BluePrintModel.BluePrintType.AR;
		}
		else if(str == "K"){
			type = BluePrintModel.BluePrintType.knife;
		}
		else if(str == "P"){
			type = BluePrintModel.BluePrintType.pistol;
		}
		else if(str == "SK"){
			type = BluePrintModel.BluePrintType.shoeKnife;
		}
		else if(str == "UG"){
			type = BluePrintModel.BluePrintType.umbrellaGun;
		}
		else if(str == "AG"){
			type = BluePrintModel.BluePrintType.automaticGun;
		}
		else if(str == "SD"){
			type = BluePrintModel.BluePrintType.sleepDart;
		}
		else if(str == "CM"){
			type = BluePrintModel.BluePrintType.cufflinkMine;
		}
		else if(str == "G"){
			type = BluePrintModel.BluePrintType.grenade;
		}
		else{
			// Unknown codes end here as None.
			type = BluePrintModel.BluePrintType.None;
		}
		return type;
	}
}
