/*
 * Item entry with an integer id, a name and an ElementType, converted to and from JSON. The type
 * is parsed back from its name text.
 */
using UnityEngine;
using System;
using WyrmTale;

public class MBItemModel {
    public int id;
    public string name;
    public ElementType type;
    public MBItemModel() {
        id = 0;
        name = string.Empty;
        // Defaults are 0, an empty name and None.
        type = ElementType.None;
    }
    #region Overloaded Methods
    public static implicit operator JSON(MBItemModel Rhs) {
        JSON jsonData = new JSON();
        jsonData["id"] = Rhs.id;
        jsonData["name"] = Rhs.name;
        jsonData["type"] = Rhs.type;
        return jsonData;
    }

    public static explicit operator MBItemModel(JSON Rhs) {
        MBItemModel result = new MBItemModel();
        result.id = Rhs.ToInt("id");
        result.name = Rhs.ToString("name");
        // A type name that ElementType does not define makes Enum.Parse throw, which aborts
        // reading the whole store.
        result.type = (ElementType)System.Enum.Parse(typeof(ElementType), Rhs.ToString("type"));
        return result;
    }

    #endregion

}
