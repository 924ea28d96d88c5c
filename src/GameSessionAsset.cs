/*
 * Serializable record of one placed object: name, transform values and resource path.
 */
using UnityEngine;

[System.Serializable]
public class GameSessionAsset
{
    public string objectName;
    public Vector3 position;
    public Vector3 scale;
    public Vector3 rotation;
    public string path;

}
