/*
 * Serializable pair tying a security room level to a loot bonus.
 */
using UnityEngine;

[System.Serializable]
public class SKPVPDeathModal
{
    public int securityRoomLevel;
    public int lootBonus;
}
