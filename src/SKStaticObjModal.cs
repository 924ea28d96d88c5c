/// <summary>
/// Adds upgrade rows and unlock-limit rows, both serialized arrays, to SKBaseModal.
/// </summary>
[System.Serializable]
public class SKStaticObjModal : SKBaseModal
{
    public UpgradeInfoModal[] upgradeCost;
    public UnlockInfoModal[] unlockInfo;
}
