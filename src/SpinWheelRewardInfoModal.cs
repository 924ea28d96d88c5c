/*
 * Spin-wheel reward settings: a float multiplier and a list of reward items. Both are converted to
 * JSON and back, and each item goes through SpinWheelRewardItemInfoModal's own operators. No
 * constructor creates rewardsInfo, so a new instance needs the list set before it is written. The
 * reader always builds the list itself.
 */
using System.Collections.Generic;
using WyrmTale;
using System;
[System.Serializable]
public class SpinWheelRewardInfoModal
{
    public float rewardMultiplier;
    public List<SpinWheelRewardItemInfoModal> rewardsInfo;

    #region Overloaded Methods
    public static implicit operator JSON(SpinWheelRewardInfoModal Rhs)
    {
        JSON jsonData = new JSON();

        // rewardsInfo must be non-null here, because its Count is read to size the array.
        jsonData["rewardsInfo"] = new JSON[Rhs.rewardsInfo.Count];
        for (int i = 0; i < Rhs.rewardsInfo.Count; ++i)
        {
            (jsonData["rewardsInfo"] as JSON[])[i] = Rhs.rewardsInfo[i];
        }

        jsonData["rewardMultiplier"] = Rhs.rewardMultiplier;

        return jsonData;
    }

    public static explicit operator SpinWheelRewardInfoModal(JSON Rhs)
    {
        SpinWheelRewardInfoModal result = new SpinWheelRewardInfoModal();


        result.rewardMultiplier = Rhs.ToFloat("rewardMultiplier");

        // The reader creates the list, so an object read from JSON can be written back directly.
        result.rewardsInfo = new List<SpinWheelRewardItemInfoModal>();
        for (int i = 0; i < Rhs.ToArray<JSON>("rewardsInfo").Length; ++i)
        {
            SpinWheelRewardItemInfoModal interval = (SpinWheelRewardItemInfoModal)Rhs.ToArray<JSON>("rewardsInfo")[i];
            result.rewardsInfo.Add(interval);
        }

        return result;
    }
    #endregion
}
