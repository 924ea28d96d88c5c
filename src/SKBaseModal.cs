/*
 * Holds the fields shared by store items, but converts only category code, object code and ID to
 * and from a JSON object; other fields are not read or written here.
 */
using System;
using WyrmTale;

[Serializable]
public class SKBaseModal {
	public string categoryCode;
	public string objectCode;
	public string objectName;
	public string objectDescription;
	public bool activeStatus;
	public string prefabName;
	public Cost purchaseCost;
	public Cost incomeReward;
	public int availableObjCount;
	public int objectLevel = 1;
	public float costMultiplier;
	public float damageValue;
	public int storeVisibility;
	public long ID;
	public string storeLayout;
	public bool isPremiumResource;

	/// <summary>
	/// Builds a new JSON object holding only those three keys, so the result cannot restore the
	/// other fields.
	/// </summary>
	public static JSON GetBaseJson(SKBaseModal Rhs) {
		JSON jsonResult = new JSON();
		jsonResult["categoryCode"] = Rhs.categoryCode;
		jsonResult["objectCode"] = Rhs.objectCode;
		jsonResult["ID"] = Rhs.ID;
		return jsonResult;
	}

	/// <summary>
	/// Copies the same three keys into the passed result in place; the constraint lets any subclass
	/// instance be filled.
	/// </summary>
	public static void GetBaseModel<T>(JSON jsonData, ref T result)
		where T: SKBaseModal {
		result.categoryCode = jsonData.ToString("categoryCode");
		result.objectCode = jsonData.ToString("objectCode");
		result.ID = jsonData.ToInt64("ID");
	}
}
