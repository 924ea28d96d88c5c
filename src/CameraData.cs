/// <summary>
///  Camera data for replay.
/// </summary> 
using UnityEngine;

/// <summary>
/// Camera data.
/// </summary>
public class CameraData
{
	/// <summary>
	/// Stored as an int under "at", so reordering or inserting values changes the meaning of
	/// recorded replays.
	/// </summary>
	public enum ActionType
	{
		None,
		Shoot,
		Hack,
		Detection,
		PlayerExit
	}

	public ActionType actionType;
	public long cameraIndex;

	#region JSON 
	/// <summary>
	/// Gets the base json.
	/// </summary>
	/// <returns>The base json.</returns>
	/// <param name="Rhs">Rh.</param>
	public static WyrmTale.JSON GetBaseJson (CameraData Rhs)
	{
		// A null record yields an empty JSON object.
		WyrmTale.JSON model = new WyrmTale.JSON ();

		if (Rhs != null) {
			model ["at"] = (int)Rhs.actionType;
			model ["id"] = Rhs.cameraIndex;
		}

		return model;
	}

	/// <summary>
	/// Gets the base modal.
	/// </summary>
	/// <returns>The base modal.</returns>
	/// <param name="jsonData">Json data.</param>
	/// <param name="result">Result.</param>
	public static void GetBaseModal <T>(WyrmTale.JSON jsonData, ref T result) where T : CameraData
	{
		result.actionType = (CameraData.ActionType)jsonData.ToInt ("at");
		// The id is written as a long and read with ToInt64 to keep its full range.
		result.cameraIndex = jsonData.ToInt64 ("id");
	}

	#endregion JSON 
}
