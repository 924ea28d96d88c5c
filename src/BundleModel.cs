/// <summary>
/// One asset bundle listed in the game info: name, download priority and version.
/// </summary>
[System.Serializable]
public class BundleModel
{
    public string name;
    public bool forceDownload;
    public int Priority;
    public string Version;
    public string Path;
}
