/*
 * Works out how much intel can be looted from the defender's base in a PvP or replay level.
 * InitializeBaseValues writes a reward onto each computer, server and the security room. Computers
 * get a non-collectible reward from intel generated since their timestamp. Servers and the
 * security room get a collectible reward from their share of the defender's stored intel, and the
 * security room also gets a non-collectible part from generated intel. The per-type helpers cap
 * the intel by level and apply a percentage from the lootInfo tables, and the sum goes to
 * totalIntel and the mainDriver texts.
 */
using System.Collections.Generic;
using UnityEngine;

public class BaseLootController
{
	public BaseLootController()
	{
	}

	public void InitializeBaseValues()
	{
		long availableLoot = 0L;
		long defenderIntel = GameManager.Instance.gameSessionHandler.pvpGameSession.intel;
		// Replays take the defender's intel from replayManager instead of the PvP session.
		if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.LEVEL_REPLAY)
		{
			defenderIntel = GameManager.Instance.replayManager.userIntel;
		}
		int num3 = 0;
		string opponentName = "BOT";
		if (GameManager.Instance.skPvPHandler.pvpUserList.Count > 0 && !GameManager.Instance.pvpController.isRevengeBattle)
		{
			Dictionary<string, object> opponent = GameManager.Instance.skPvPHandler.pvpUserList[0];
			opponentName = (opponent["name"] as string);
		}
		Debug.Log("pvpHonorPints" + GameManager.Instance.gameSessionHandler.pvpGameSession.honorPoints);
		Debug.Log("pvpUserIntel" + defenderIntel);
		List<GridItemModel> computers = GameManager.Instance.gameSessionHandler.ObjectOccurence("o13", "oc6", true);
		this.computersCount = computers.Count;
		List<GridItemModel> servers = GameManager.Instance.gameSessionHandler.ObjectOccurence("o14", "oc6", true);
		this.serversCount = servers.Count;
		List<GridItemModel> securityRooms = GameManager.Instance.gameSessionHandler.ObjectOccurence("o1", "oc3", true);
		// Takes the first "o1" item as the one security room.
		GridItemModel securityRoom = securityRooms[0];
		for (int i = 0; i < (int)this.computersCount; i++)
		{
			GridItemModel computer = computers[i];
			computer.collectiblePvpReward = 0L;
			computer.noncollectiblePvpReward = 0L;
			UpgradeInfoModal computerUpgradeInfo = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity(computer.categoryCode, computer.objectCode, computer.objectLevel);
			long generatedIntel = this.calculateGeneratedIntel(computerUpgradeInfo, computer);
			// The loot tables are indexed from zero, so object level 1 reads entry 0.
			computer.noncollectiblePvpReward = this.lootIntelForComputers(generatedIntel, computer.objectLevel - 1);
			computer.collectiblePvpReward = 0L;
			Debug.Log("CC_Loot" + computer.noncollectiblePvpReward);
			availableLoot += computer.noncollectiblePvpReward;
		}
		// Total storage is the servers' maxStorage plus the security room's. Example: 3000
		// defender intel over a capacity of 10000 gives a fillRatio of 0.3, so a server with a
		// maximum of 4000 holds 1200 before its cap and percentage.
		long storageCapacity = 0L;
		for (int j = 0; j < (int)this.serversCount; j++)
		{
			GridItemModel server = servers[j];
			UpgradeInfoModal serverUpgradeInfo = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity(server.categoryCode, server.objectCode, server.objectLevel);
			storageCapacity += serverUpgradeInfo.maxStorage.intel;
		}
		UpgradeInfoModal securityRoomCapacityInfo = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity(securityRoom.categoryCode, securityRoom.objectCode, securityRoom.objectLevel);
		storageCapacity += securityRoomCapacityInfo.maxStorage.intel;
		float fillRatio = (float)defenderIntel / (float)storageCapacity;
		for (int k = 0; k < (int)this.serversCount; k++)
		{
			GridItemModel server = servers[k];
			server.collectiblePvpReward = 0L;
			server.noncollectiblePvpReward = 0L;
			UpgradeInfoModal serverUpgradeInfo = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity(server.categoryCode, server.objectCode, server.objectLevel);
			// The cast to int truncates the fractional intel.
			int storedIntel = (int)(serverUpgradeInfo.maxStorage.intel * fillRatio);
			server.collectiblePvpReward = this.lootIntelForServers(storedIntel, server.objectLevel - 1);
			server.noncollectiblePvpReward = 0L;
			Debug.Log("Server_Loot" + server.collectiblePvpReward);
			availableLoot += server.collectiblePvpReward;
		}
		securityRoom.collectiblePvpReward = 0L;
		securityRoom.noncollectiblePvpReward = 0L;
		UpgradeInfoModal securityRoomUpgradeInfo = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity(securityRoom.categoryCode, securityRoom.objectCode, securityRoom.objectLevel);
		long storedSecurityRoomIntel = (int)(securityRoomUpgradeInfo.maxStorage.intel * fillRatio);
		long securityRoomLoot = 0L;
		int level = GameManager.Instance.gameSessionHandler.FetchLevel();
		// The security room's stored share goes through the level-gap penalty, using the player
		// level from FetchLevel against the room's objectLevel, not through a per-level cap table.
		securityRoomLoot = this.PenaltyLootIntel(storedSecurityRoomIntel, level, securityRoom.objectLevel);
		securityRoom.collectiblePvpReward = securityRoomLoot;
		Debug.Log("sr1:" + securityRoomLoot);
		long securityRoomIntel = this.calculateGeneratedIntel(securityRoomUpgradeInfo, securityRoom);
		if (securityRoomIntel > securityRoomUpgradeInfo.maxStorage.intel)
		{
			securityRoomIntel = securityRoomUpgradeInfo.maxStorage.intel;
		}
		securityRoom.noncollectiblePvpReward += this.lootIntelForSecurityRoom(securityRoomIntel, securityRoom.objectLevel - 1);
		Debug.Log("sr2:" + securityRoom.noncollectiblePvpReward);
		availableLoot += securityRoom.collectiblePvpReward;
		availableLoot += securityRoom.noncollectiblePvpReward;
		Debug.Log("availableLoot" + availableLoot);
		this.totalIntel = availableLoot;
		LevelManager.Instance.mainDriver.pvpuserIntel.text = availableLoot.ToString();
		// The counter starts at 0 out of the full available loot.
		LevelManager.Instance.mainDriver.pvpIntelAvailableText.text = "0/" + availableLoot.ToString();
	}

	/// <summary>
	/// When the opponent's level is at or above secLevel, entry 0 applies; otherwise the entry at
	/// the level gap does. Example: secLevel 5 and oppSecLevel 3 read penaltyLoot[2]; at 40% an
	/// intel of 1000 yields 400.
	/// </summary>
	private long PenaltyLootIntel(long intel, int secLevel, int oppSecLevel)
	{
		int num = secLevel - oppSecLevel;
		if (oppSecLevel >= secLevel)
		{
			float lootPercentage = GameManager.Instance.skDataHolder.lootInfo.penaltyLoot[0].lootPercentage;
			return (long)(intel * (lootPercentage / 100f));
		}
		int levelGap = secLevel - oppSecLevel;
		float lootPercentage2 = GameManager.Instance.skDataHolder.lootInfo.penaltyLoot[levelGap].lootPercentage;
		return (long)(intel * (lootPercentage2 / 100f));
	}

	/// <summary>
	/// Caps first, then applies the percentage. Example: intel 5000, cap 2000 and 25% give 500,
	/// truncated to int.
	/// </summary>
	private int lootIntelForComputers(long intel, int level)
	{
		int intelCap = GameManager.Instance.skDataHolder.lootInfo.computersLootInfo[level].intelCap;
		float lootPercentage = GameManager.Instance.skDataHolder.lootInfo.computersLootInfo[level].lootPercentage;
		if (intel > intelCap)
		{
			intel = intelCap;
		}
		return (int)(intel * (lootPercentage / 100f));
	}

	/// <summary>
	/// Same cap-then-percentage rule, using the servers' table.
	/// </summary>
	private int lootIntelForServers(int intel, int level)
	{
		int intelCap = GameManager.Instance.skDataHolder.lootInfo.serversLootinfo[level].intelCap;
		float lootPercentage = GameManager.Instance.skDataHolder.lootInfo.serversLootinfo[level].lootPercentage;
		if (intel > intelCap)
		{
			intel = intelCap;
		}
		return (int)(intel * (lootPercentage / 100f));
	}

	/// <summary>
	/// Same rule in long, using the security room's table.
	/// </summary>
	private long lootIntelForSecurityRoom(long intel, int level)
	{
		long intelCap = GameManager.Instance.skDataHolder.lootInfo.securityRoomLootInfo[level].intelCap;
		float lootPercentage = GameManager.Instance.skDataHolder.lootInfo.securityRoomLootInfo[level].lootPercentage;
		if (intel > intelCap)
		{
			intel = intelCap;
		}
		return (long)(intel * (lootPercentage / 100f));
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	/// <summary>
	/// Intel generated = elapsed server seconds × recurringIncom.intel / intelRate +
	/// previouslyRemainedIntel, clamped to 0..maxStorage; a null model gives 0. Multiplying in long
	/// before dividing keeps precision. Example: 3600 s × 60 / 3600 + 10 = 70.
	/// </summary>
	public long calculateGeneratedIntel(UpgradeInfoModal upgradelModel, GridItemModel gridItemModel)
	{
		long generatedIntel = 0L;
		LevelManager instance = LevelManager.Instance;
		if (upgradelModel != null)
		{
			int elapsedSeconds = 0;
			elapsedSeconds = (int)(ServerTimer.Instance.ServerTimeStamp - gridItemModel.timestamp);
			generatedIntel = (long)elapsedSeconds * upgradelModel.recurringIncom.intel / (long)GameManager.Instance.skDataHolder.masterValues.intelRate + gridItemModel.previouslyRemainedIntel;
			if (generatedIntel > upgradelModel.maxStorage.intel)
			{
				generatedIntel = upgradelModel.maxStorage.intel;
			}
			else if (generatedIntel < 0L)
			{
				generatedIntel = 0L;
			}
		}
		return generatedIntel;
	}

	private int currentDamage;

	private float computersCount;

	private float serversCount;

	private float camerasCount;

	private float sentryGunsCount;

	private float enemiesCount;

	/// <summary>
	/// Set at the end of InitializeBaseValues to the summed loot.
	/// </summary>
	public long totalIntel;

	private int securityRoomsCount = 1;
}
