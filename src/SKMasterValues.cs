/*
 * Serializable set of game-wide tuning values held as plain public fields, covering combat,
 * energy, video rewards, ad limits, alert intervals and chest and quest cycles. Field initializers
 * below supply defaults that serialized data can replace.
 */
using UnityEngine;

[System.Serializable]
public class SKMasterValues {

	public int intelRate;
	public int assetVersion;
	public int battleTime;
	public int playTestLevel;
	public int defaultHonorPoints;
	public int defaultEnergy;
	public int lvl_TotalAttack;
	public int lvl_TotalDefense;
	public int lvl_TotalStealth;
    public int videoIntelReward;
    public int videoEnergyReward;
    public int videoCoolDownTime;
    public int pvpUnlockLevel;
    public int playerHealth;
    public int enemyPunchDamage;
    public int playerKickDamage;
    public int revive;
    public int medikitHealth;
    public int fullEnergyCost;
    public int unlimitedTime;
    public string unlimitedCost;
    public string fullEnergyProductId;
    /// <summary>
    /// Default object id that stays in place unless loaded data gives another value.
    /// </summary>
    public string fullEnergyObjectId = "o146";
    public int defaultShieldTime;
    public string supportedAppVersions;
    public int iapCheck;

	//ADS
    public int adColonyMaxLimit;
    public int appLovinMaxLimit;
    public int nativexMaxLimit;
    public int dailyRewardsTime;
    public int localNotificationTime;
    public int videoRewardLimit;
	//Notifications
	public int[] weaponSlotsUnlockSecRoomLvlNo = new int[4];
	/// <summary>
	/// 24*60*60 evaluates to 86400, the number of seconds in a day. The two alert times below use
	/// the same product.
	/// </summary>
	public int secUpgradeAlertTime = 24*60*60;
	public int armoryPurchaseAlertTime = 24*60*60;
	public int armoryUpgradeAlertTime = 24*60*60;
	public string[] chestCycleArray;
	public string[] questChestCycle;
	public string[] questRewardLimits;
	// Use this for initialization
	void Start () {
		
	}
	
}
