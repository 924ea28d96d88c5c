/*
 * Pairs a TimelyRewardType with an amount and converts both to and from JSON, storing the type by
 * its enum name, e.g. Armor as "Armor" rather than 12.
 */
using WyrmTale;

#pragma warning disable 0660, 0661

[System.Serializable]
public class TimeRewardSlotModal
{
    public TimeBaseRewardModal.TimelyRewardType rewardType;
    public int rewardValue;

    public static implicit operator JSON(TimeRewardSlotModal Rhs)
    {
        JSON _MyJson = new JSON();
        _MyJson["rewardValue"] = Rhs.rewardValue;
        _MyJson["rewardType"] = (string)Rhs.rewardType.ToString();
        return _MyJson;
    }

    public static explicit operator TimeRewardSlotModal(JSON Rhs)
    {
        TimeRewardSlotModal _tempModel = new TimeRewardSlotModal();
        string _RewardItemValue = Rhs.ToString("rewardType");
        // Enum.Parse throws when the stored name is missing or not a TimelyRewardType member.
        _tempModel.rewardType = (TimeBaseRewardModal.TimelyRewardType)System.Enum.Parse(typeof(TimeBaseRewardModal.TimelyRewardType), _RewardItemValue);
        _tempModel.rewardValue = Rhs.ToInt("rewardValue");
        return _tempModel;
    }
}
