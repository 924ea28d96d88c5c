/// <summary>
/// Intel cost of searching for a PvP opponent at a security room level.
/// </summary>
[System.Serializable]
public class SKPVPSearchCostModal
{
    public int securityRoomLevel;
    public int searchCost;
}
