/// <summary>
/// PvP loot tables, one row per security room level.
/// </summary>
[System.Serializable]
public class SKPvpModal
{
    public PvpLootInfoModal[] computersLootInfo;
    public PvpLootInfoModal[] serversLootinfo;
    public PvpLootInfoModal[] securityRoomLootInfo;
    public PvpLootInfoModal[] penaltyLoot;
}
