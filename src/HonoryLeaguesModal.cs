/// <summary>
/// Serializable league entry: a points range, a name, an object code and its rewards.
/// </summary>
[System.Serializable]
public class HonoryLeaguesModal
{
    public int minPoints;
    public int maxPoints;
    public string LeagueName;
    public string objectCode;
    public LeagueRewardModal[] leagueRewards;
    
}
