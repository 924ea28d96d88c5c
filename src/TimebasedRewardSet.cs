/*
 * Serializes a time-slot string and a list of daily reward entries, converting each entry through
 * TimeBaseRewardModal's operators so the list becomes a JSON array under rewardsInfo and back.
 */
using System;
using System.Collections.Generic;
using WyrmTale;

#pragma warning disable 0660, 0661

[System.Serializable]
public class TimebasedRewardSet
{
    public string timeSlots;
    public List<TimeBaseRewardModal> rewardsInfo;

    public static implicit operator JSON(TimebasedRewardSet Rhs)
    {
        JSON _MyJson = new JSON();

        // The array is sized from Count before filling; a null rewardsInfo throws here.
        _MyJson["rewardsInfo"] = new JSON[Rhs.rewardsInfo.Count];
        for (int i = 0; i < Rhs.rewardsInfo.Count; ++i)
        {
            ((JSON[])_MyJson["rewardsInfo"])[i] = (JSON)Rhs.rewardsInfo[i];
        }
        _MyJson["timeSlots"] = Rhs.timeSlots;
        return _MyJson;
    }

    public static explicit operator TimebasedRewardSet(JSON Rhs)
    {
        TimebasedRewardSet _TempModel = new TimebasedRewardSet();
        _TempModel.timeSlots = Rhs.ToString("timeSlots");
        _TempModel.rewardsInfo = new List<TimeBaseRewardModal>();
        // The array is fetched anew for each bound check and element read; each entry comes back
        // with only its day set.
        for (int i = 0; i < Rhs.ToArray<JSON>("rewardsInfo").Length; i = checked(i + 1))
        {
            TimeBaseRewardModal TimeBaseRewardModal = (TimeBaseRewardModal)Rhs.ToArray<JSON>("rewardsInfo")[i];
            _TempModel.rewardsInfo.Add(TimeBaseRewardModal);
        }
        return _TempModel;
    }


}
