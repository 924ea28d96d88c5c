using UnityEngine;

/// <summary>
/// Price in the three currencies. Zero means that currency costs nothing.
/// </summary>
[System.Serializable]
public class Cost
{
    public int badges;
    public int intel;
    public int points;

    public Cost()
    {
    }

    public Cost(string costStr)
    {
        string[] nums = costStr.Split(',');
        badges = int.Parse(nums[0]);
        intel = int.Parse(nums[1]);
        points = int.Parse(nums[2]);
    }

    public override string ToString()
    {
        return badges + "," + intel + "," + points;
    }
}
