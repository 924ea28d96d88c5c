/// <summary>
/// Serializable holder for a single integer cost.
/// </summary>
[System.Serializable]
public class SKColorCostModal{
    public int cost;
}
