/*
 * A grid item with a count, which defaults to 1, and a list of extra string IDs. Writing stores
 * the base grid keys and then count and the extraIDs array. Reading sets count and the IDs first
 * and then the base fields; these touch different fields, so the order does not change the result.
 */
using UnityEngine;
using WyrmTale;
using System.Collections.Generic;

public class InventoryModel : GridItemModel {
	public int count;
	public List<string> extraIDs;

	public InventoryModel() {
		count = 1;
		extraIDs = new List<string>();
	}

	#region Overloaded Methods
	public static implicit operator JSON(InventoryModel Rhs) {
		JSON jsonData = GridItemModel.GetBaseJson(Rhs);
		jsonData["count"] = Rhs.count;
		// The IDs are copied into a plain string array in list order.
		jsonData["extraIDs"] = new string[Rhs.extraIDs.Count];
		for (int i = 0; i < Rhs.extraIDs.Count; ++i) {
			(jsonData["extraIDs"] as string[])[i] = Rhs.extraIDs[i];
		}
		return jsonData;
	}

	public static explicit operator InventoryModel(JSON Rhs) {
		InventoryModel result = new InventoryModel();
		result.count = Rhs.ToInt("count");
		for (int i = 0; i < Rhs.ToArray<string>("extraIDs").Length; ++i) {
			string interval = Rhs.ToArray<string>("extraIDs")[i];
			result.extraIDs.Add(interval);
		}
		GridItemModel.GetBaseModel<InventoryModel>(Rhs, ref result);
		return result;
	}
	#endregion
}
