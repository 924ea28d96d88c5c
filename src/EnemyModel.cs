/*
 * Extends GridItemModel with a facing direction, a patrol flag and the grid position of the
 * enemy's parent. GetBaseJson1 and GetBaseModel1 run the shared grid-item helpers first and then
 * add the enemy keys. MissionBaseModel calls these static helpers for its enemies list because
 * this type has no JSON operator.
 */
using UnityEngine;
using WyrmTale;

public class EnemyModel : GridItemModel {
	public Vector3 parentGridPosition;
	public Direction direction;

	public bool patrolStatus = true;

    public EnemyModel() {
    }

    #region Overloaded Methods
    public static JSON GetBaseJson1(EnemyModel Rhs) {
        JSON jsonData = GridItemModel.GetBaseJson(Rhs);
		jsonData["direction"] = Rhs.direction;
		jsonData["patrolStatus"] = Rhs.patrolStatus;
		// The vector is stored as the string from Utility.SerializeVector3 and read back with
		// DeserializeVector3.
		jsonData["parentGridPosition"] = Utility.SerializeVector3(Rhs.parentGridPosition);

        return jsonData;
    }

    /// <summary>
    /// result must already be constructed: the base fields are filled first, then the enemy fields.
    /// </summary>
    public static new void GetBaseModel1<T>(JSON jsonData, ref T result) where T : EnemyModel {
        GridItemModel.GetBaseModel<T>(jsonData, ref result);
		result.parentGridPosition = Utility.DeserializeVector3(jsonData.ToString("parentGridPosition"));
		result.direction = (Direction)System.Enum.Parse(typeof(Direction), jsonData.ToString("direction"));
		result.patrolStatus = jsonData.ToBoolean("patrolStatus");
    }
    #endregion
}
