/*
 * Converts a spin-wheel reward between object form and WyrmTale JSON: the implicit operator writes
 * the value and the reward type's enum name, and the explicit operator reads both back, so the
 * enum name is the shared key on both sides.
 */
using UnityEngine;
using WyrmTale;

#pragma warning disable 0660, 0661

[System.Serializable]
public class SpinWheelRewardItemInfoModal
{
    public int rewardValue;
    public SpinWheelRewardType rewardType;

    public static implicit operator JSON(SpinWheelRewardItemInfoModal Rhs)
    {
        JSON _MyJson = new JSON();
        _MyJson["rewardValue"] = Rhs.rewardValue;
        _MyJson["rewardType"] = (string)Rhs.rewardType.ToString();

        return _MyJson;
    }

    public static explicit operator SpinWheelRewardItemInfoModal(JSON Rhs)
    {
        SpinWheelRewardItemInfoModal _tempModel = new SpinWheelRewardItemInfoModal();
        _tempModel.rewardValue = Rhs.ToInt("rewardValue");
        string _RewardItemValue = Rhs.ToString("rewardType");
        // Enum.Parse throws when the name is missing or unknown, and names are matched
        // case-sensitively.
        _tempModel.rewardType = (SpinWheelRewardType)System.Enum.Parse(typeof(SpinWheelRewardType), _RewardItemValue);
        return _tempModel;
    }

    public enum SpinWheelRewardType
    {
        None = 0,
        Intel = 1,
        Badges,
        AR,
        Knife,
        Pistol,
        ShoeKnife,
        UmbrellaGun,
        AutomaticGun,
        SleepingDart,
        CufflinkMine,
        Grenade
    }
}
