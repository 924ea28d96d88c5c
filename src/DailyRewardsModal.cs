/*
 * Holds a daily-reward definition together with the player's reward progress, and converts to and
 * from WyrmTale JSON. The two conversions carry only objectCode, lastRewardDay and
 * lastRewardTimeStamp. The category, name, description, visibility and per-day rewardInfo list are
 * therefore left out of a JSON round trip and come back as defaults.
 */
using UnityEngine;
using System.Collections.Generic;
using WyrmTale;
using System;

[Serializable]
public class DailyRewardsModal
{

    public string categoryCode;
    public string objectCode;
    public string objectName;
    public string objectDescription;
    public bool visibilityState;
    public List<DailyRewardInfo> rewardInfo;

    public int lastRewardDay;
    public long lastRewardTimeStamp;

    [Serializable]
    public class DailyRewardInfo
    {
        public int day;
        public long intel;
        public int bedge;
        public int energy;
    }

    public static implicit operator JSON(DailyRewardsModal Rhs)
    {
        JSON json = new JSON();

        json["objectCode"] = Rhs.objectCode;
        json["lastRewardDay"] = Rhs.lastRewardDay;
        json["lastRewardTimeStamp"] = Rhs.lastRewardTimeStamp;

        return json;
    }

    public static explicit operator DailyRewardsModal(JSON Rhs)
    {
        DailyRewardsModal instance = new DailyRewardsModal();
        instance.objectCode = Rhs.ToString("objectCode");
        instance.lastRewardDay = Rhs.ToInt("lastRewardDay");
        // Read as a 64-bit value so that timestamps beyond int range keep their value.
        instance.lastRewardTimeStamp = Rhs.ToInt64("lastRewardTimeStamp");
        return instance;
    }
}
