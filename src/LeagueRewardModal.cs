/*
 * Serializable wrapper holding one Cost value as a league reward.
 */
using UnityEngine;
[System.Serializable]
public class LeagueRewardModal
{
    public Cost reward;

    
}
