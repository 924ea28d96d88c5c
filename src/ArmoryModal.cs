/*
 * Serializable data holders for ammo rewards, per-level armory stats and per-enemy damage, plus an
 * armory model built on SKBaseModal. The static pair GetBaseJson and GetBaseModel carry only
 * identity fields (objectCode, categoryCode, objectLevel) and ammo state through a WyrmTale.JSON
 * object. Every other field keeps whatever value the target instance already had.
 */
using System;
using WyrmTale;
using UnityEngine;

[Serializable]
public class AmmoRewardModal
{
    public string objectCode;
    public string rewardRangeString;
}

[Serializable]
public class ArmoryLevelData
{
    public int ammoCost;
    public int ammoUseLimit;
    public int ammoMaxStorage;
    public int damage;
    public DamageData[] damageData;
    public int upgradeCost;
    public int bluePrints;
    public string behaviour;
    public int energy;
    public int attack, defence, stealth;
}

[Serializable]
public class DamageData
{
    public string enemyObjectCode;
    public int damage;
}


[Serializable]
public class ArmoryModel : SKBaseModal
{
	public int unlockLevel;
	public int weaponCost;
	public int ammoCount;						// read from server
	public int usedAmmoCount;
	public int lastAmmoCost;					// read from server
	public float ammoTimeStamp;					// read from server
	public int visibilityState;

	// Extra properties
	public int availableAtLevelNo;				// level of the BaseBuilding where it can be unlocked
	public BluePrintModel.BluePrintType bluePrintType;
    
	//Misc
    public ArmoryLevelData[] armoryLevelData;


	#region Static methods

	/// <summary>
	/// Unlock level, weapon cost, used ammo, visibility, blueprint data and level data are not
	/// written, so they do not survive a round trip through GetBaseModel.
	/// </summary>
	public static WyrmTale.JSON GetBaseJson(ArmoryModel Rhs)
	{
		WyrmTale.JSON t_json = new WyrmTale.JSON();
		t_json["objectCode"] = Rhs.objectCode;
		t_json["categoryCode"] = Rhs.categoryCode;
		t_json["objectLevel"] = Rhs.objectLevel;
		t_json["ammoCount"] = Rhs.ammoCount;
		t_json["ammoTimeStamp"] = Rhs.ammoTimeStamp;
		t_json["lastAmmoCost"] = Rhs.lastAmmoCost;

		return t_json;
	}
	/// <summary>
	/// Fills an existing instance, which must be non-null. The generic ref parameter lets a
	/// subclass instance be filled in place without a cast.
	/// </summary>
	public static void GetBaseModel<T>(WyrmTale.JSON jsonData, ref T result) where T: ArmoryModel
	{
		result.categoryCode = jsonData.ToString("categoryCode");
		result.objectCode = jsonData.ToString("objectCode");
		result.objectLevel = jsonData.ToInt("objectLevel");
		result.ammoCount = jsonData.ToInt("ammoCount");
		// The float field is filled from an integer read, so it holds a whole number after
		// loading.
		result.ammoTimeStamp = jsonData.ToInt("ammoTimeStamp");
		result.lastAmmoCost = jsonData.ToInt("lastAmmoCost");
	}

	#endregion
}
