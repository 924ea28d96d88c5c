/*
 * Briefcase data: type, timing, rating, unlock flags and reward ranges. Conversion to and from
 * JSON carries only the type, open timestamp, star rating and unlock flag. A converted model gets
 * default values for everything else, such as a null name and null rewards.
 */
using System;
using WyrmTale;

[Serializable]
public class BriefCaseModal
{
    public enum BriefCaseType
    {
        None,
        Wooden,
        Silver,
        Leather,
        Gold,
        Epic,
    }

    public string objectCode;
    public BriefCaseType type;
    public string name;
    public int unlockTime;
    public int speedUpBadges;
    public int currentTime;
    /// <summary>
    /// Open and unlocked states are kept as ints rather than bools.
    /// </summary>
    public int isOpen;
    public int isUnlocked;
    public int starRating;
    public long openTimeStamp;
    public BriefCaseRewardModal[] rewardsModal;

    public static implicit operator WyrmTale.JSON(BriefCaseModal Rhs)
    {
        WyrmTale.JSON t_json = new WyrmTale.JSON();
        t_json["type"] = Rhs.type;
        t_json["openTimeStamp"] = Rhs.openTimeStamp;
        t_json["starRating"] = Rhs.starRating;
        t_json["isUnlocked"] = Rhs.isUnlocked;
        return t_json;
    }

    /// <summary>
    /// Enum.Parse accepts the member name or its numeric value as text, so the type reads back
    /// either way it was stored. Unknown or missing text throws.
    /// </summary>
    public static explicit operator BriefCaseModal(WyrmTale.JSON Rhs)
    {
        BriefCaseModal briefcaseModel = new BriefCaseModal();

        string typeString = Rhs.ToString("type");
        briefcaseModel.type = (BriefCaseModal.BriefCaseType)Enum.Parse(typeof(BriefCaseModal.BriefCaseType), typeString);
        briefcaseModel.openTimeStamp = Rhs.ToInt("openTimeStamp");
        briefcaseModel.starRating = Rhs.ToInt("starRating");
        briefcaseModel.isUnlocked = Rhs.ToInt("isUnlocked");
        return briefcaseModel;
    }
}

[Serializable]
public class BriefCaseRewardModal
{
    public int type;
    public string intelRange;
    public string badgesRange;
    public string bluePrints;
    public string bluePrintsRange;
}
