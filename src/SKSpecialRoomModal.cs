/// <summary>
/// Extends SKBaseModal with serialized arrays of upgrade rows and unlock limits.
/// </summary>
[System.Serializable]
public class SKSpecialRoomModal : SKBaseModal
{
    public UpgradeInfoModal[] upgradeCost;
    public UnlockInfoModal[] unlockInfo;
}
