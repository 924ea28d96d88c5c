/*
 * Serializable defense-object data: upgrade cost and unlock info entries added to SKBaseModal.
 */
using UnityEngine;


[System.Serializable]
public class SKDefenseObjModal : SKBaseModal
{
    public UpgradeInfoModal[] upgradeCost;
    public UnlockInfoModal[] unlockInfo;

    // Use this for initialization
    void Start()
    {

    }

}
