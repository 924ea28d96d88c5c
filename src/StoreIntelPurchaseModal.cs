/*
 * Maps a store intel purchase, its badge cost and intel range, to and from a WyrmTale JSON object
 * with one key per field.
 */
using UnityEngine;
using WyrmTale;

#pragma warning disable 0660, 0661

[System.Serializable]
public class StoreIntelPurchaseModal
{
    public int badgesCost;
    public int intelRange;

    public static implicit operator JSON(StoreIntelPurchaseModal Rhs)
    {
        JSON _MyJson = new JSON();
        _MyJson["intelRange"] = Rhs.intelRange;
        _MyJson["badgesCost"] = Rhs.badgesCost;

        return _MyJson;
    }

    public static explicit operator StoreIntelPurchaseModal(JSON Rhs)
    {
        StoreIntelPurchaseModal _tempModel = new StoreIntelPurchaseModal();
        // Keys are read by name, so this order need not match the writer's.
        _tempModel.badgesCost = Rhs.ToInt("badgesCost");
        _tempModel.intelRange = Rhs.ToInt("intelRange");
        return _tempModel;
    }
}
