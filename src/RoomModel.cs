/*
 * A room on the grid, built on GridItemModel, holding its props, balconies and walls plus a theme
 * index. Writing stores the base keys, then the three lists through each element type's JSON
 * operator, then themeIndex. Reading fills the base fields, then props, walls and balconies, then
 * themeIndex. Each list keeps its stored order.
 */
using UnityEngine;
using WyrmTale;
using System.Collections.Generic;

public class RoomModel : GridItemModel {
	public List<RoomPropModel> roomPropsList;
	public List<BalconyModel> balconyList;
	public List<WallsModel> wallsList;

	public int themeIndex;

    public RoomModel() {
		roomPropsList = new List<RoomPropModel>();
		balconyList = new List<BalconyModel>();
		wallsList = new List<WallsModel>();
		// New rooms start at theme index 4; reading replaces this with the stored value.
		themeIndex = 4;
    }

    #region Overloaded Methods
    public static implicit operator JSON(RoomModel Rhs) {
        JSON jsonData = GridItemModel.GetBaseJson(Rhs);
		jsonData["roomPropsList"] = new JSON[Rhs.roomPropsList.Count];
		for (int i = 0; i < Rhs.roomPropsList.Count; ++i) {
			(jsonData["roomPropsList"] as JSON[])[i] = Rhs.roomPropsList[i];
		}
		jsonData["balconyList"] = new JSON[Rhs.balconyList.Count];
		for (int i = 0; i < Rhs.balconyList.Count; ++i) {
			(jsonData["balconyList"] as JSON[])[i] = Rhs.balconyList[i];
		}
		jsonData["wallsList"] = new JSON[Rhs.wallsList.Count];
		for (int i = 0; i < Rhs.wallsList.Count; ++i) {
			(jsonData["wallsList"] as JSON[])[i] = Rhs.wallsList[i];
		}
		jsonData["themeIndex"] = Rhs.themeIndex;
        return jsonData;
    }

    public static explicit operator RoomModel(JSON Rhs) {
        RoomModel result = new RoomModel();
        GridItemModel.GetBaseModel<RoomModel>(Rhs, ref result);
		for (int i = 0; i < Rhs.ToArray<JSON>("roomPropsList").Length; ++i) {
			RoomPropModel interval = (RoomPropModel)Rhs.ToArray<JSON>("roomPropsList")[i];
			result.roomPropsList.Add(interval);
		}
		// Walls are read before balconies, the reverse of the write order. The keys are separate,
		// so the order does not change the result.
		for (int i = 0; i < Rhs.ToArray<JSON>("wallsList").Length; ++i) {
			WallsModel interval = (WallsModel)Rhs.ToArray<JSON>("wallsList")[i];
			result.wallsList.Add(interval);
		}
		for (int i = 0; i < Rhs.ToArray<JSON>("balconyList").Length; ++i) {
			BalconyModel interval = (BalconyModel)Rhs.ToArray<JSON>("balconyList")[i];
			result.balconyList.Add(interval);
		}
		result.themeIndex = Rhs.ToInt("themeIndex");
        return result;
    }
    #endregion
}
