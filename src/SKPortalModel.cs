/*
 * Serializable portal data: upgrade cost and unlock info entries added to SKBaseModal.
 */
using UnityEngine;

[System.Serializable]
public class SKPortalModel : SKBaseModal {
    public UpgradeInfoModal[] upgradeCost;
    public UnlockInfoModal[] unlockInfo;

    // Use this for initialization
    void Start () {
	}
}
