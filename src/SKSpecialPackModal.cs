/// <summary>
/// Contents and price of a special or subscription pack.
/// </summary>
[System.Serializable]
public class SKSpecialPackModal
{
    public string objectCode;
    public string packName;
    public PackType packType;
    public string packIdentifier;
    public float cost;
    public int intelReward;
    public int badgesReward;
    public int energyReward;
    public string assetRewardString;
    public string bluePrintRewardString;
    public int minLevel;
    public int maxLevel;
    public string lastAvailability;
}
