/// <summary>
/// Serializable reward entry pairing a count with a blueprint type.
/// </summary>
[System.Serializable] 
public class CollectibleSafeBluePrintReward {
    public int count;
    public BluePrintModel.BluePrintType type;
}
