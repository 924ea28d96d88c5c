/// <summary>
///  Player data for replay.
/// </summary>
using UnityEngine;

/// <summary>
/// Player data.
/// </summary>
public class PlayerData
{
	/// <summary>
	/// Written as an integer under "mt" and cast back on load, so member positions are the recorded
	/// numbers and new kinds belong at the end.
	/// </summary>
	public enum MovementType
	{
		None,
		DoorOpen,
		DoorClose,
		ElevatorIn,
		ElevatorOut,
		ElevatorUp,
		ElevatorDown,
		LadderIn,
		LadderOut,
		ComputerHack,
		SafeCollection,
		CameraShoot,
		CameraHack,
		HideIn,
		HideOut,
		Hang,
		ClimbUp,
		FallFromHang,
		ArIn,
		ArOut,
		WeaponSelection,
		Death,
		EnemyShoot,
		Stealth,
		MeleeStab,
		ShoeKnifeStab,
		KnifeStab,
		Lasso,
		HandAction,
		CufflinkMine,
		JumpAttack,
		Health,
		Granade
	}

	/// <summary>
	/// Written as an integer under "at". IM_PlayerReplay picks its handler from this value, and
	/// None matches no handler.
	/// </summary>
	public enum ActionType
	{
		None,
		Movement,
		Trajectory,
		Level_Fail,
		Level_Complete,
		Attack
	}

	public Vector2 movementDirection;
	public Vector2 trajectoryTouchPosition;
	public Vector2 cufflinkMinePosition;
	public bool isTrajectoryOnScreen;
	public Vector3 playerPosition;
	public ActionType actionType;
	public MovementType movementType;
	public TouchState touchState;
	public long attackedEnemyIndex;
	public int attackType;
	public string weaponObjectCode;
	public bool sentryGunHit;
	public string triggerName;
	public int lifes;
	public EnemyType enemyType;

	#region JSON    
	/// <summary>
	/// Gets the base json.
	/// </summary>
	/// <returns>The base json.</returns>
	/// <param name="Rhs">Rh.</param>
	/// 
	public static WyrmTale.JSON GetBaseJson (PlayerData Rhs)
	{
		// If Rhs is null, the method returns an empty JSON object.
		WyrmTale.JSON model = new WyrmTale.JSON ();

		if (Rhs != null) {
			// The Vector2 fields pass through SerializeVector3 by Unity's implicit
			// Vector2-to-Vector3 conversion, which sets z to 0. On load the implicit
			// Vector3-to-Vector2 conversion drops z again.
			model ["md"] = Utility.SerializeVector3 (Rhs.movementDirection); 
			model ["tp"] = Utility.SerializeVector3 (Rhs.trajectoryTouchPosition);
			model ["cmp"] = Utility.SerializeVector3 (Rhs.cufflinkMinePosition);
			model ["tos"] = Rhs.isTrajectoryOnScreen;

			model ["pp"] = Utility.SerializeVector3 (Rhs.playerPosition); 

			// Enums are stored as plain integers. GetBaseModal casts them back without a range
			// check, so an unknown number becomes an unnamed enum value.
			model ["at"] = (int)Rhs.actionType;
			model ["mt"] = (int)Rhs.movementType;
			model ["ts"] = (int)Rhs.touchState;
			model ["ei"] = Rhs.attackedEnemyIndex;
			model ["ty"] = Rhs.attackType;
			model ["wc"] = Rhs.weaponObjectCode;
			model ["tn"] = Rhs.triggerName;
			model ["sgh"] = Rhs.sentryGunHit;
			model ["lf"] = Rhs.lifes;
			model ["et"] = (int)Rhs.enemyType;
		}

		return model;
	}

	/// <summary>
	/// Gets the base modal.
	/// </summary>
	/// <returns>The base modal.</returns>
	/// <param name="jsonData">Json data.</param>
	/// <param name="result">Result.</param>
	public static void GetBaseModal <T>(WyrmTale.JSON jsonData, ref T result) where T : PlayerData
	{
		// result must already be constructed, since its fields are set in place. Each field is
		// read under the key GetBaseJson wrote, so renaming a key means changing it in both
		// methods.
		result.movementDirection = Utility.DeserializeVector3 (jsonData.ToString ("md"));
		result.trajectoryTouchPosition = Utility.DeserializeVector3 (jsonData.ToString ("tp"));
		result.cufflinkMinePosition = Utility.DeserializeVector3 (jsonData.ToString ("cmp"));
		result.isTrajectoryOnScreen = jsonData.ToBoolean ("tos");
		result.playerPosition = Utility.DeserializeVector3 (jsonData.ToString ("pp"));
		result.actionType = (PlayerData.ActionType)jsonData.ToInt ("at");
		result.movementType = (PlayerData.MovementType)jsonData.ToInt ("mt");
		result.touchState = (TouchState)jsonData.ToInt ("ts");
		result.attackedEnemyIndex = jsonData.ToInt64 ("ei");
		result.attackType = jsonData.ToInt ("ty");
		result.weaponObjectCode = jsonData.ToString ("wc");
		result.triggerName = jsonData.ToString ("tn");
		result.lifes = jsonData.ToInt ("lf");
		result.sentryGunHit = jsonData.ToBoolean ("sgh");
		result.enemyType = (EnemyType)jsonData.ToInt ("et");
	}
	#endregion JSON 
}
