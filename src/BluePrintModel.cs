/*
 * Holds a blueprint type and a count, and converts them to and from JSON. The type is stored as
 * its enum member name.
 */
using System;
using WyrmTale;

[Serializable]
public class BluePrintModel 
{
    public enum BluePrintType
    {
        None,
        Orange,
        Blue,
        Red,
        Yellow,
        knife,
        pistol,
        AR,
        shoeKnife,
        umbrellaGun,
        automaticGun,
        cufflinkMine,
        sleepDart,
        grenade,
        armor,
    }

    public BluePrintType type;
    public int count;

    #region Static Methods

    public static JSON GetBaseJson(BluePrintModel Rhs)
    {
        JSON t_json = new JSON();
        // The name is stored, not the number, so reordering enum members leaves saved data valid
        // but renaming one does not.
        t_json["type"] = Rhs.type.ToString();
        t_json["count"] = Rhs.count;
        return t_json;
    }

    public static void GetBaseModel<T>(JSON jsonData, ref T result) where T : BluePrintModel
    {
        string typeString = jsonData.ToString("type");
        // Enum.Parse is case-sensitive here. It throws when the stored text is null, empty or not
        // a BluePrintType member or number.
        result.type = (BluePrintModel.BluePrintType)Enum.Parse(typeof(BluePrintModel.BluePrintType), typeString);
        result.count = jsonData.ToInt("count");
    }
    #endregion
}
