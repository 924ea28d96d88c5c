/*
 * Serializable guard data: upgrade cost and unlock info entries plus an enemy death bonus, added
 * to SKBaseModal.
 */
using UnityEngine;

[System.Serializable]
public class SKGuardsModel : SKBaseModal {
    public UpgradeInfoModal[] upgradeCost;
    public UnlockInfoModal[] unlockInfo;

    public int enemyDeathbonus;
    // Use this for initialization
    void Start () {
		
	}
	
}
