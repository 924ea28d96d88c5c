/// <summary>
/// Serializable loot settings: object level, loot percentage, intel cap and type.
/// </summary>
[System.Serializable]
public class PvpLootInfoModal
{
    public int objectLevel;
    public int lootPercentage;
    public int intelCap;
    public int type;
}
