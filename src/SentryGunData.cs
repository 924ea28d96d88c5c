/*
 * Describes one sentry gun action for a replay slot and converts it to and from compact JSON keys.
 */
using WyrmTale;

public class SentryGunData
{
    public enum ActionType
    {
        None,
        TurretShoot,
        TurretHack,
        WallTurretShoot,
        WallTurretHack
    }

    public ActionType actionType;
    public long sentryGunIndex;

    public SentryGunData()
    {

    }

    #region Json
    public static JSON GetBaseJson(SentryGunData Rhs)
    {
        JSON jsondata = new JSON();
        if (Rhs != null)
        {
            // The enum is stored as its int value under "at", so reordering ActionType members
            // changes how stored data reads back.
            jsondata["at"] = (int)Rhs.actionType;
            jsondata["id"] = Rhs.sentryGunIndex;
        }
        return jsondata;
    }

    public static void GetBaseModal<T>(JSON jsonData, ref T result) where T : SentryGunData
    {
        result.actionType = (ActionType)(jsonData.ToInt("at"));
        result.sentryGunIndex = jsonData.ToInt64("id");
    }
    #endregion
}
