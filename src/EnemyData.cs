/// <summary>
///  Enemy data for replay.
/// </summary> 
using UnityEngine;

/// <summary>
/// Enemy movement data.
/// </summary>
public class EnemyData
{
	/// <summary>
	/// Each value is written as an integer under "at" and cast back on load, so member positions
	/// are the recorded numbers. Inserting or reordering members changes how stored replays decode,
	/// which is why new kinds belong at the end.
	/// </summary>
	public enum ActionType
	{
		None,
		Death,
		PatrolIdle,
		Walk,
		Alert,
		Aware,
		Search,
		SearchAware,
		ForceAlert,
		SuspiciousIdle,
		FastWalk,
		ForceMove,
		Shoot,
		Run,
		Kick,
		DeathRewardsCollected,
		DogRun,
		DogAttack,
		DogJump,
		DogJumpAndAttack
	}

	public ActionType actionType;
	public long enemyIndex;
	public bool patrolDisable;
	public EnemyType type;
	public Vector3 enemyPosition = Vector3.zero;
	public string triggerName;
	public int randomType;
	public Vector3 shootPosition = Vector3.zero;

	public bool facing;

	#region JSON 
	/// <summary>
	/// Gets the base json.
	/// </summary>
	/// <returns>The base json.</returns>
	/// <param name="Rhs">Rh.</param>
	public static WyrmTale.JSON GetBaseJson (EnemyData Rhs)
	{
		// If Rhs is null, the method returns an empty JSON object.
		WyrmTale.JSON model = new WyrmTale.JSON ();

		if (Rhs != null) {
			// These short keys form the replay record format. GetBaseModal must read each one back
			// under the same key and with a matching type.
			model ["ep"] = Utility.SerializeVector3 (Rhs.enemyPosition); 
			model ["at"] = (int)Rhs.actionType;
			model ["id"] = Rhs.enemyIndex;
			model ["rt"] = Rhs.randomType;
			model ["et"] = (int)Rhs.type;
			model ["tn"] = Rhs.triggerName;
			model ["pd"] = Rhs.patrolDisable;
			model ["sp"] = Utility.SerializeVector3 (Rhs.shootPosition); 
			model ["fc"] = Rhs.facing; 
		}

		return model;
	}

	/// <summary>
	/// Gets the base modal.
	/// </summary>
	/// <returns>The base modal.</returns>
	/// <param name="jsonData">Json data.</param>
	/// <param name="result">Result.</param>
	public static void GetBaseModal <T>(WyrmTale.JSON jsonData, ref T result) where T : EnemyData
	{
		// The order differs from GetBaseJson, which does no harm because every value is looked up
		// by key. result must already be constructed, since its fields are assigned in place.
		result.enemyPosition = Utility.DeserializeVector3 (jsonData.ToString ("ep"));
		result.actionType = (EnemyData.ActionType)jsonData.ToInt ("at");
		result.enemyIndex = jsonData.ToInt64 ("id");
		result.randomType = jsonData.ToInt ("rt");
		// Enum casts do no range check, so an unknown number becomes an unnamed enum value instead
		// of failing.
		result.type = (EnemyType)jsonData.ToInt ("et");
		result.triggerName = jsonData.ToString ("tn");
		result.shootPosition = Utility.DeserializeVector3 (jsonData.ToString ("sp"));
		result.patrolDisable = jsonData.ToBoolean ("pd");
		result.facing = jsonData.ToBoolean ("fc");
	}
	#endregion JSON 
}
