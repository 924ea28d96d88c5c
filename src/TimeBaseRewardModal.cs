/*
 * Describes one day of time-based rewards with four reward slots, but the JSON operators carry
 * only the day number, so an instance read from JSON has all four slots null.
 */
using System;
using WyrmTale;

#pragma warning disable 0660, 0661

[System.Serializable]
public class TimeBaseRewardModal
{
    /// <summary>
    /// Each value is fixed explicitly; Armor at 12 exists here but not in the spin-wheel reward
    /// enum.
    /// </summary>
    public enum TimelyRewardType
    {
        None = 0,
        Intel = 1,
        Badges = 2,
        AR = 3,
        Knife = 4,
        Pistol = 5,
        ShoeKnife = 6,
        UmbrellaGun = 7,
        AutomaticGun = 8,
        SleepingDart = 9,
        CufflinkMine = 10,
        Grenade = 11,
        Armor = 12,

    }

    public int day;
    public TimeRewardSlotModal reward1;
    public TimeRewardSlotModal reward2;
    public TimeRewardSlotModal reward3;
    public TimeRewardSlotModal reward4;

    public static implicit operator JSON(TimeBaseRewardModal Rhs)
    {
        JSON _MyJson = new JSON();
        _MyJson["day"] = Rhs.day;
        return _MyJson;
    }

    public static explicit operator TimeBaseRewardModal(JSON Rhs)
    {
        TimeBaseRewardModal _TempModel = new TimeBaseRewardModal();
        _TempModel.day = Rhs.ToInt("day");
        return _TempModel;
    }
}
