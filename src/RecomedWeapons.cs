/// <summary>
/// Serializable pair of a weapon code and a level, held in LevelModel.recomedWeapons.
/// </summary>
[System.Serializable]
public class RecomedWeapons
{
    public string weaponCode;
    public int weaponLevelNo;

}
