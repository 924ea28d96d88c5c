/*
 * A room prop is a plain grid item with no extra fields, so its JSON operators only call the
 * GridItemModel helpers.
 */
using UnityEngine;
using WyrmTale;

public class RoomPropModel : GridItemModel {

    public RoomPropModel() {
	}

	#region Overloaded Methods
	public static implicit operator JSON(RoomPropModel Rhs) {
        JSON jsonData = GridItemModel.GetBaseJson(Rhs);
        return jsonData;
    }

    public static explicit operator RoomPropModel(JSON Rhs) {
        RoomPropModel result = new RoomPropModel();
        GridItemModel.GetBaseModel<RoomPropModel>(Rhs, ref result);
        return result;
    }
    #endregion
}
