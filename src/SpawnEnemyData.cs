/*
 * Describes an enemy spawn for a replay slot and converts it to and from short-key JSON: position
 * (ep), index (id), type (et), facing (fd) and patrol flag (pd).
 */
using UnityEngine;
using WyrmTale;

public class SpawnEnemyData
{
    public Vector3 enemyPosition = Vector3.zero;
    public bool facingDirection;
    public int enemyIndex;
    public EnemyType type;
    public bool patrolDisable;

    public SpawnEnemyData()
    {

    }
    #region Json
    public static JSON GetBaseJson(SpawnEnemyData Rhs)
    {
        JSON jsondata = new JSON();
        if (Rhs != null)
        {
            // Position goes through Utility.SerializeVector3 as a string and comes back through
            // DeserializeVector3 on read.
            jsondata["ep"] = Utility.SerializeVector3(Rhs.enemyPosition);
            jsondata["id"] = Rhs.enemyIndex;
            jsondata["et"] = (int)Rhs.type;
            jsondata["fd"] = Rhs.facingDirection;
            jsondata["pd"] = Rhs.patrolDisable;
        }
        return jsondata;
    }

    /// <summary>
    /// Fills the caller's instance, so result must already exist.
    /// </summary>
    public static void GetBaseModal<T>(JSON jsonData, ref T result) where T : SpawnEnemyData
    {
        result.enemyPosition = Utility.DeserializeVector3(jsonData.ToString("ep"));
        result.facingDirection = jsonData.ToBoolean("fd");
        result.enemyIndex = jsonData.ToInt("id");
        result.type = (EnemyType)(jsonData.ToInt("et"));
        result.patrolDisable = jsonData.ToBoolean("pd");
    }
    #endregion
}
