/// <summary>
/// What a security room level allows for one object: how many may be placed and how far it may be
/// upgraded.
/// </summary>
[System.Serializable]
public class UnlockInfoModal
{
    public int level;
    public int count;
    public int maxUpgradeLimit;
    public int nextUpgradeUnlockLevel;
    public int nextObjectUnlockLevel;
}
