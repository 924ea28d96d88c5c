/*
 * Base data for any object placed on the grid: asset, category and object codes, an ID, world and
 * grid positions, a level, timestamps and purchase state. GetBaseJson and GetBaseModel write and
 * read the shared keys. The room, prop, floor, enemy and inventory models call them before they
 * handle their own keys. previouslyRemainedIntel, collectiblePvpReward and noncollectiblePvpReward
 * are not part of this JSON, so they come back at their defaults after a round trip.
 */
using WyrmTale;
using UnityEngine;

public class GridItemModel {
	public string assetName;
	public string categoryCode;
	public string objectCode;
	public long ID;
	public Vector3 position;
	public Vector3 gridPosition;
	public int objectLevel;
	public long timestamp;
	public long upgradeTimeStamp;
	public long previouslyRemainedIntel;
	public bool isPurchased;
	public bool isDamaged;
	public long collectiblePvpReward;
	public long noncollectiblePvpReward;

    /// <summary>
    /// New items start at level 1 with a zero timestamp.
    /// </summary>
    public GridItemModel(){
		objectLevel = 1;
		timestamp = 0;
    }

    #region Overloaded Methods
    public static JSON GetBaseJson(GridItemModel Rhs) {
        JSON jsonData = new JSON();
		jsonData["assetName"] = Rhs.assetName;
		jsonData["categoryCode"] = Rhs.categoryCode;
		jsonData["objectCode"] = Rhs.objectCode;
		jsonData["timestamp"] = Rhs.timestamp;
		jsonData["upgradeTimeStamp"] = Rhs.upgradeTimeStamp;
		jsonData["objectLevel"] = Rhs.objectLevel;
		jsonData["ID"] = Rhs.ID;
		jsonData["isPurchased"] = Rhs.isPurchased;
		// isDamaged is written as false whatever the field holds, and the reader also sets false,
		// so damage state does not pass through JSON.
		jsonData["isDamaged"] = false;
		jsonData["position"] = Utility.SerializeVector3(Rhs.position);
		jsonData["gridPosition"] = Utility.SerializeVector3(Rhs.gridPosition);

        return jsonData;
    }

    /// <summary>
    /// result must be a constructed instance; it is filled in place, so subclasses can pass their
    /// own type.
    /// </summary>
    public static void GetBaseModel<T>(JSON jsonData, ref T result) where T : GridItemModel {
        result.assetName = jsonData.ToString("assetName");
		result.categoryCode = jsonData.ToString("categoryCode");
		result.objectCode = jsonData.ToString("objectCode");
		result.timestamp = jsonData.ToInt("timestamp");
		result.upgradeTimeStamp = jsonData.ToInt("upgradeTimeStamp");
		result.objectLevel = jsonData.ToInt("objectLevel");
		// ID is read as a 64-bit value to match its long field.
		result.ID = jsonData.ToInt64("ID");
		result.isPurchased = jsonData.ToBoolean("isPurchased");
		result.isDamaged = false;
		result.position = Utility.DeserializeVector3(jsonData.ToString("position"));
		result.gridPosition = Utility.DeserializeVector3(jsonData.ToString("gridPosition"));
    }
    #endregion
}
