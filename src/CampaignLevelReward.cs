/// <summary>
/// Serializable reward entry: a required star count plus intel, badges, XP and blueprint rewards
/// held as strings.
/// </summary>
[System.Serializable] 
public class CampaignLevelReward {
    public int requiredStars;
    public string intelReward;
    public string badgesReward;
    public string xpReward;
    public string bluePrintStr;

}
