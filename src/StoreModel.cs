/*
 * Holds store item data typed by StoreType, while its two static helpers work on ArmoryModel
 * objects, writing and reading six armory fields under fixed keys; none of StoreModel's own fields
 * pass through them.
 */
using WyrmTale;

#pragma warning disable 0660, 0661

[System.Serializable]
public class StoreModel : SKBaseModal
{
    /// <summary>
    /// Explicit values set the numbering: None is -2, Intel -1, Badge 0, Briefcase 1, then Shield
    /// restarts at 6, so Energy is 7 and SubscriptionPack 10.
    /// </summary>
    public enum StoreType
    {
        None=-2,
        Intel=-1,
        Badge,
        Briefcase,
        Shield=6,
        Energy,
        StarterPack,
        BonusSpin,
        SubscriptionPack
    }

    public StoreType storeType;
    public int count;
    public int premiumCurrency;
    public float cost;
    public int order = 0;
    public int visualState;
    public string productIdentifier;
    public int coolDownTime;
    public SKSpecialPackModal specialPack;

    public StoreModel()
    {
    }

    public static JSON GetBaseJson(ArmoryModel Rhs)
    {
        JSON _MyJson = new JSON();
        _MyJson["objectCode"] = Rhs.objectCode;
        _MyJson["categoryCode"] = Rhs.categoryCode;
        _MyJson["objectLevel"] = (int)Rhs.objectLevel;
        _MyJson["ammoCount"] = (int)Rhs.ammoCount;
        _MyJson["ammoTimeStamp"] = (int)Rhs.ammoTimeStamp;
        _MyJson["lastAmmoCost"] = (int)Rhs.lastAmmoCost;
        return _MyJson;
    }

    /// <summary>
    /// Fills the caller's instance in place instead of creating one, so result must already be
    /// non-null.
    /// </summary>
    public static void GetBaseModel<T>(JSON jsonData, ref T result) where T : ArmoryModel
    {
        result.categoryCode = jsonData.ToString("categoryCode");
        result.objectCode = jsonData.ToString("objectCode");
        result.objectLevel = jsonData.ToInt("objectLevel");
        result.ammoCount = jsonData.ToInt("ammoCount");
        result.ammoTimeStamp = jsonData.ToInt("ammoTimeStamp");
        result.lastAmmoCost = jsonData.ToInt("lastAmmoCost");
    }
}
