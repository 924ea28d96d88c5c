/*
 * Serializable cost record holding badge, intel and point amounts.
 */
using UnityEngine;

[System.Serializable]
public class Cost
{
    public int badges;
    public int intel;
    public int points;
}
