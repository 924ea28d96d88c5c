/// <summary>
/// Adds to SKBaseModal serialized arrays of upgrade rows and unlock-limit rows.
/// </summary>
[System.Serializable]
public class SKResourceObjModal : SKBaseModal
{
    public UpgradeInfoModal[] upgradeCost;
    public UnlockInfoModal[] unlockInfo;
}
