/*
 * Holds a position and a secRoomLevel value and converts them to and from JSON. The position is
 * stored as the string from Utility.SerializeVector3 and read back with DeserializeVector3, so
 * both sides must use that format.
 */
using UnityEngine;
using WyrmTale;

public class EnemyPVPInfo {
    public Vector3 position;
    public int secRoomLevel;

    public EnemyPVPInfo() {
    }

    #region Overloaded Methods
    public static implicit operator JSON(EnemyPVPInfo Rhs) {
        JSON jsonData = new JSON();
        jsonData["secRoomLevel"] = Rhs.secRoomLevel;
        jsonData["position"] = Utility.SerializeVector3(Rhs.position);
        return jsonData;
    }

    public static explicit operator EnemyPVPInfo(JSON Rhs) {
        EnemyPVPInfo result = new EnemyPVPInfo();
        result.secRoomLevel = Rhs.ToInt("secRoomLevel");
        result.position = Utility.DeserializeVector3(Rhs.ToString("position"));
        return result;
    }
    #endregion
}
