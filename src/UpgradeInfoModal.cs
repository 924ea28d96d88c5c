using UnityEngine;

/// <summary>
/// One upgrade row of a base object; level is the 1-based row position.
/// </summary>
[System.Serializable]
public class UpgradeInfoModal
{
    public int level;
    public Vector2 gridSize;
    public int upgradeTime;
    public float hackTime;
    public int damage;
    public int health;
    public string behaviour;
    public Cost upgradeCost = new Cost();
    public Cost repairCost = new Cost();
    public Cost resaleCost = new Cost();
    public Cost income = new Cost();
    public Cost maxStorage = new Cost();
    public Cost recurringIncom = new Cost();
}
