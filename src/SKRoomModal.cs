/// <summary>
/// Extends SKBaseModal with serialized upgrade rows and per-level unlock-limit rows.
/// </summary>
[System.Serializable]
public class SKRoomModal : SKBaseModal
{
    public UpgradeInfoModal[] upgradeCost;
    public UnlockInfoModal[] unlockInfo;
}
