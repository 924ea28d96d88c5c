/// <summary>
/// Serializable reward entry pairing a count with the object code it applies to.
/// </summary>
[System.Serializable] 
public class CollectibleSafeAmmoReward {
    public int count;
    public string objectCode;

}
