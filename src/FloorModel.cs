/*
 * Base model for floor-type grid objects built on SKBaseModal. The constructor sets availability
 * to 0. GetBaseJson1 and GetBaseModel1 write and read the fields every floor shares, and
 * subclasses such as BalconyModel call them before handling their own keys. Costs travel as their
 * ToString text and come back through Cost's string constructor. Room position travels as its
 * integer value.
 */
using System;
using WyrmTale;


public class FloorModel : SKBaseModal
{
    public FloorModel()
    {
        availability = 0;
    }

    /// <summary>
    /// Builds a new JSON object each call. Callers add their own keys afterwards.
    /// </summary>
    public static WyrmTale.JSON GetBaseJson1(FloorModel Rhs)
    {
        WyrmTale.JSON t_json = new WyrmTale.JSON();
        t_json["objectCode"] = Rhs.objectCode;
        t_json["categoryCode"] = Rhs.categoryCode;
        t_json["objectLevel"] = Rhs.objectLevel;
        t_json["availability"] = Rhs.availability;
        t_json["buildTimestamp"] = Rhs.buildTimestamp;
        // Costs are written as strings to match the Cost(string) constructor used when reading.
        t_json["operationalCost"] = Rhs.operationalCost.ToString();
        t_json["upgradeCost"] = Rhs.upgradeCost.ToString();
        t_json["repairCost"] = Rhs.repairCost.ToString();
        t_json["upgradeTimestamp"] = Rhs.upgradeTimestamp;
        t_json["isDamaged"] = Rhs.isDamaged;
        t_json["roomPosition"] = (int)Rhs.roomPosition;

        return t_json;
    }

    public static void GetBaseModel1<T>(WyrmTale.JSON Rhs, ref T Result) where T : FloorModel
    {
        Result.categoryCode = Rhs.ToString("categoryCode");
        Result.objectCode = Rhs.ToString("objectCode");
        Result.objectLevel = Rhs.ToInt("objectLevel");
        Result.buildTimestamp = Rhs.ToLong("buildTimestamp");
        Result.availability = Rhs.ToInt("availability");
        Result.operationalCost = new Cost(Rhs.ToString("operationalCost"));
        Result.upgradeCost = new Cost(Rhs.ToString("upgradeCost"));
        Result.repairCost = new Cost(Rhs.ToString("repairCost"));
        Result.upgradeTimestamp = Rhs.ToInt("upgradeTimestamp");
        // isDamaged is parsed only when the key yields non-empty text, so a missing key leaves the
        // field unchanged. Boolean.Parse ignores case but throws on text other than true or false.
        string _str = Rhs.ToString("isDamaged");
        if(!string.IsNullOrEmpty(_str))
        	Result.isDamaged = Boolean.Parse(_str);
        // Casting an int to the enum accepts any value, even one with no named member.
        Result.roomPosition = (RoomPositions)Rhs.ToInt("roomPosition");
    }
}
