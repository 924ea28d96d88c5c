using UnityEngine;

public class InAppModel
{
    public string productId;
    public string productName;
    public string ID;
    /// <summary>
    /// amount is a price that is later converted to currency. cash is the in-game amount, kept as a
    /// string.
    /// </summary>
    public float amount; //will be converted to currency
    public string cash; //ingame cash
    public string purchaseType;//non consumable // consumable
    public string categoryCode; // extra
    public string objectCode; // extra
}
