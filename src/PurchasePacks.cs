/*
 * A purchasable pack described by an object code, a product identifier, a category code and a
 * name. The JSON operators copy all four strings one to one under keys that match the field names.
 * A field added to the class must be added to both operators to survive a round trip.
 */
using WyrmTale;
using System;
[System.Serializable]
public class PurchasePacks
{
    public string objectCode;
    public string productIdentifier;
    public string categoryCode;
    public string objectName;
    #region Overloaded Methods
    public static implicit operator JSON(PurchasePacks Rhs)
    {
        JSON jsonData = new JSON();
        jsonData["objectCode"] = Rhs.objectCode;
        jsonData["productIdentifier"] = Rhs.productIdentifier;
        jsonData["categoryCode"] = Rhs.categoryCode;
        jsonData["objectName"] = Rhs.objectName;
        return jsonData;
    }

    public static explicit operator PurchasePacks(JSON Rhs)
    {
        PurchasePacks result = new PurchasePacks();
        result.objectCode = Rhs.ToString("objectCode");
        result.productIdentifier = Rhs.ToString("productIdentifier");
        result.categoryCode = Rhs.ToString("categoryCode");
        result.objectName = Rhs.ToString("objectName");
        return result;
    }
    #endregion
}
