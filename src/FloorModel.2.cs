/*
 * Extends GridItemModel with a direction and a floor number, written and read on top of the shared
 * grid-item keys.
 */
using UnityEngine;
using WyrmTale;

public class FloorModel : GridItemModel {
	public Direction direction;
	public int floorNumber;

    public FloorModel() {
    }

    #region Overloaded Methods
    public static JSON GetBaseJson1(FloorModel Rhs) {
        JSON jsonData = GridItemModel.GetBaseJson(Rhs);
		// The direction is stored under the key "wallType", and the reader uses that same key, so
		// both must change together.
		jsonData["wallType"] = Rhs.direction;
		jsonData["floorNumber"] = Rhs.floorNumber;
        return jsonData;
    }

    public static new void GetBaseModel1<T>(JSON jsonData, ref T result) where T : FloorModel {
        GridItemModel.GetBaseModel<T>(jsonData, ref result);
		// A stored name that Direction does not define makes Enum.Parse throw.
		result.direction = (Direction)System.Enum.Parse(typeof(Direction), jsonData.ToString("wallType"));
		result.floorNumber = jsonData.ToInt("floorNumber");
    }
    #endregion
}
