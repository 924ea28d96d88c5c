/*
 * Adds a parent grid position, block number and elevator number on top of GridItemModel's JSON
 * fields, and layers its helpers over the base helpers so subclasses can call them for shared stop
 * data.
 */
using UnityEngine;
using WyrmTale;

#pragma warning disable 0660, 0661

public class StopModel : GridItemModel
{
    public Vector3 parentGridPosition;
    public int blockNumber;
    public int elevatorNumber;

    public StopModel()
    {
        // Both start at -1 rather than 0 until set or read from JSON.
        this.blockNumber = -1;
        this.elevatorNumber = -1;
    }

    public static JSON GetBaseJson1(StopModel Rhs)
    {
        JSON _MyJson = GridItemModel.GetBaseJson(Rhs);
        _MyJson["parentGridPosition"] = (string)Utility.SerializeVector3(Rhs.parentGridPosition);
        _MyJson["blockNumber"] = (int)Rhs.blockNumber;
        _MyJson["elevatorNumber"] = (int)Rhs.elevatorNumber;
        return _MyJson;
    }
    public static void GetBaseModel1<T>(JSON jsonData, ref T result) where T : StopModel
    {
        GridItemModel.GetBaseModel<T>(jsonData, ref result);
        // The position travels as a string from Utility.SerializeVector3, so reading relies on the
        // matching deserializer.
        result.parentGridPosition = Utility.DeserializeVector3(jsonData.ToString("parentGridPosition"));
        result.blockNumber = jsonData.ToInt("blockNumber");
        result.elevatorNumber = jsonData.ToInt("elevatorNumber");
    }
}
