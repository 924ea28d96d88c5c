/*
 * Serializable holder for an array of CampaignLevelReward entries.
 */
using UnityEngine;
using System;
[System.Serializable]
public class PVPRewardModal
{
    public CampaignLevelReward[] rewards;
}
