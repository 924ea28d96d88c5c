using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Works out how much intel each computer, server and the security room of the defending base can
/// yield, and shows the total in the attack UI.
/// </summary>
public class BaseLootController
{
	public BaseLootController()
	{
	}

	public void InitializeBaseValues()
	{
		long num = 0L;
		long num2 = GameManager.Instance.gameSessionHandler.pvpGameSession.intel;
		if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.LEVEL_REPLAY)
		{
			num2 = GameManager.Instance.replayManager.userIntel;
		}
		int num3 = 0;
		string text = "BOT";
		// Defaults to "BOT" unless a fetched opponent exists and this is not a revenge battle.
		if (GameManager.Instance.skPvPHandler.pvpUserList.Count > 0 && !GameManager.Instance.pvpController.isRevengeBattle)
		{
			Dictionary<string, object> dictionary = GameManager.Instance.skPvPHandler.pvpUserList[0];
			text = (dictionary["name"] as string);
		}
		Debug.Log("pvpHonorPints" + GameManager.Instance.gameSessionHandler.pvpGameSession.honorPoints);
		Debug.Log("pvpUserIntel" + num2);
		List<GridItemModel> list = GameManager.Instance.gameSessionHandler.ObjectOccurence("o13", "oc6", true);
		this.computersCount = (float)list.Count;
		List<GridItemModel> list2 = GameManager.Instance.gameSessionHandler.ObjectOccurence("o14", "oc6", true);
		this.serversCount = (float)list2.Count;
		List<GridItemModel> list3 = GameManager.Instance.gameSessionHandler.ObjectOccurence("o1", "oc3", true);
		// Assumes the base always has a security room; an empty list throws here.
		GridItemModel gridItemModel = list3[0];
		for (int i = 0; i < (int)this.computersCount; i++)
		{
			GridItemModel gridItemModel2 = list[i];
			gridItemModel2.collectiblePvpReward = 0L;
			gridItemModel2.noncollectiblePvpReward = 0L;
			UpgradeInfoModal upgradeInfoForEntity = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity(gridItemModel2.categoryCode, gridItemModel2.objectCode, gridItemModel2.objectLevel);
			long num4 = this.calculateGeneratedIntel(upgradeInfoForEntity, gridItemModel2);
			// Loot tables are indexed from zero while object levels start at 1, hence level - 1.
			long num5 = (long)this.lootIntelForComputers(num4, gridItemModel2.objectLevel - 1);
			gridItemModel2.noncollectiblePvpReward = num5;
			gridItemModel2.collectiblePvpReward = 0L;
			Debug.Log("CC_Loot" + gridItemModel2.noncollectiblePvpReward);
			num += gridItemModel2.noncollectiblePvpReward;
		}
		long num6 = 0L;
		for (int j = 0; j < (int)this.serversCount; j++)
		{
			GridItemModel gridItemModel3 = list2[j];
			UpgradeInfoModal upgradeInfoForEntity2 = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity(gridItemModel3.categoryCode, gridItemModel3.objectCode, gridItemModel3.objectLevel);
			long intel = upgradeInfoForEntity2.maxStorage.intel;
			num6 += intel;
		}
		UpgradeInfoModal upgradeInfoForEntity3 = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity(gridItemModel.categoryCode, gridItemModel.objectCode, gridItemModel.objectLevel);
		// The capacity is the sum of every server plus the security room, so the defender's stored
		// intel is spread across them in proportion to storage.
		num6 += upgradeInfoForEntity3.maxStorage.intel;
		// Share of each storage that is filled. Example: 3000 intel over 10000 capacity gives 0.3,
		// so a 2000-storage server holds 600.
		float num7 = (float)num2 / (float)num6;
		for (int k = 0; k < (int)this.serversCount; k++)
		{
			GridItemModel gridItemModel4 = list2[k];
			gridItemModel4.collectiblePvpReward = 0L;
			gridItemModel4.noncollectiblePvpReward = 0L;
			UpgradeInfoModal upgradeInfoForEntity4 = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity(gridItemModel4.categoryCode, gridItemModel4.objectCode, gridItemModel4.objectLevel);
			int num8 = (int)((float)upgradeInfoForEntity4.maxStorage.intel * num7);
			int num9 = this.lootIntelForServers(num8, gridItemModel4.objectLevel - 1);
			gridItemModel4.collectiblePvpReward = (long)num9;
			gridItemModel4.noncollectiblePvpReward = 0L;
			Debug.Log("Server_Loot" + gridItemModel4.collectiblePvpReward);
			num += gridItemModel4.collectiblePvpReward;
		}
		gridItemModel.collectiblePvpReward = 0L;
		gridItemModel.noncollectiblePvpReward = 0L;
		UpgradeInfoModal upgradeInfoForEntity5 = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity(gridItemModel.categoryCode, gridItemModel.objectCode, gridItemModel.objectLevel);
		long num10 = (long)((int)((float)upgradeInfoForEntity5.maxStorage.intel * num7));
		long num11 = 0L;
		int level = GameManager.Instance.gameSessionHandler.FetchLevel();
		// Only the security room's stored share is scaled by the level gap between attacker and
		// defender; the servers are not.
		long num12 = this.PenaltyLootIntel(num10, level, gridItemModel.objectLevel);
		num11 = num12;
		gridItemModel.collectiblePvpReward = num11;
		Debug.Log("sr1:" + num11);
		long num13 = this.calculateGeneratedIntel(upgradeInfoForEntity5, gridItemModel);
		// calculateGeneratedIntel already clamps to storage, so this repeats the same cap.
		if (num13 > upgradeInfoForEntity5.maxStorage.intel)
		{
			num13 = upgradeInfoForEntity5.maxStorage.intel;
		}
		long num14 = this.lootIntelForSecurityRoom(num13, gridItemModel.objectLevel - 1);
		gridItemModel.noncollectiblePvpReward += num14;
		Debug.Log("sr2:" + gridItemModel.noncollectiblePvpReward);
		num += gridItemModel.collectiblePvpReward;
		num += gridItemModel.noncollectiblePvpReward;
		Debug.Log("availableLoot" + num);
		this.totalIntel = num;
		LevelManager.Instance.mainDriver.pvpuserIntel.text = num.ToString();
		LevelManager.Instance.mainDriver.pvpIntelAvailableText.text = "0/" + num.ToString();
	}

	private long PenaltyLootIntel(long intel, int secLevel, int oppSecLevel)
	{
		int num = secLevel - oppSecLevel;
		// An equal or stronger defender uses entry 0. Otherwise the level gap indexes the table
		// directly, so the table must be longer than the largest gap.
		if (oppSecLevel >= secLevel)
		{
			float lootPercentage = GameManager.Instance.skDataHolder.lootInfo.penaltyLoot[0].lootPercentage;
			return (long)((float)intel * (lootPercentage / 100f));
		}
		int num2 = secLevel - oppSecLevel;
		float lootPercentage2 = GameManager.Instance.skDataHolder.lootInfo.penaltyLoot[num2].lootPercentage;
		return (long)((float)intel * (lootPercentage2 / 100f));
	}

	private int lootIntelForComputers(long intel, int level)
	{
		int intelCap = GameManager.Instance.skDataHolder.lootInfo.computersLootInfo[level].intelCap;
		float lootPercentage = GameManager.Instance.skDataHolder.lootInfo.computersLootInfo[level].lootPercentage;
		// The stored amount is capped first and the percentage is applied to the capped value.
		// Example: cap 500 at 20% yields at most 100.
		if ((long)intel > (long)intelCap)
		{
			intel = intelCap;
		}
		float num = lootPercentage / 100f;
		return (int)((float)intel * num);
	}

	private int lootIntelForServers(int intel, int level)
	{
		int intelCap = GameManager.Instance.skDataHolder.lootInfo.serversLootinfo[level].intelCap;
		float lootPercentage = GameManager.Instance.skDataHolder.lootInfo.serversLootinfo[level].lootPercentage;
		if ((long)intel > (long)intelCap)
		{
			intel = intelCap;
		}
		float num = lootPercentage / 100f;
		return (int)((float)intel * num);
	}

	private long lootIntelForSecurityRoom(long intel, int level)
	{
		long intelCap = (long)GameManager.Instance.skDataHolder.lootInfo.securityRoomLootInfo[level].intelCap;
		float lootPercentage = GameManager.Instance.skDataHolder.lootInfo.securityRoomLootInfo[level].lootPercentage;
		if (intel > intelCap)
		{
			intel = intelCap;
		}
		float num = lootPercentage / 100f;
		return (long)((float)intel * num);
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	/// <summary>
	/// Intel produced since the item's timestamp plus leftover intel, clamped to 0..max storage. It
	/// returns 0 when there is no upgrade info.
	/// </summary>
	public long calculateGeneratedIntel(UpgradeInfoModal upgradelModel, GridItemModel gridItemModel)
	{
		long num = 0L;
		LevelManager instance = LevelManager.Instance;
		if (upgradelModel != null)
		{
			int num2 = 0;
			// Elapsed seconds are truncated to int, which wraps on very large gaps; a negative gap
			// is caught by the clamp to 0 below.
			num2 = (int)(ServerTimer.Instance.ServerTimeStamp - gridItemModel.timestamp);
			num = (long)num2 * upgradelModel.recurringIncom.intel / (long)GameManager.Instance.skDataHolder.masterValues.intelRate + gridItemModel.previouslyRemainedIntel;
			if (num > upgradelModel.maxStorage.intel)
			{
				num = upgradelModel.maxStorage.intel;
			}
			else if (num < 0L)
			{
				num = 0L;
			}
		}
		return num;
	}

	private int currentDamage;

	private float computersCount;

	private float serversCount;

	private float camerasCount;

	private float sentryGunsCount;

	private float enemiesCount;

	public long totalIntel;

	private int securityRoomsCount = 1;
}
