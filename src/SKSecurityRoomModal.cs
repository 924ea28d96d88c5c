/// <summary>
/// Adds to SKBaseModal two serialized arrays: upgrade rows and unlock limits.
/// </summary>
[System.Serializable]
public class SKSecurityRoomModal : SKBaseModal
{
    public UpgradeInfoModal[] upgradeCost;
    public UnlockInfoModal[] unlockInfo;
}
