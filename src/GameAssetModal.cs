/*
 * Takes a snapshot of the current level's props. It finds the level root object, reads each direct
 * child of its LevelAssets child, and stores each child's cleaned name, local position, rotation,
 * scale and a prefab path in LevelAssets. The chosen level name is kept in a field because
 * GetPathForLevel reads it afterwards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameAssetModal
{
    public GameSessionAsset[] LevelAssets;
    string selectedLevelName;
    public void LoadAssetsData()
    {
        selectedLevelName = GameManager.Instance.CurrentBaseName;
        // An empty CurrentBaseName falls back to the MissionBaseLoader's levelname.
        if (selectedLevelName.Length == 0)
        {
            MissionBaseLoader missionLoader = GameObject.FindObjectOfType<MissionBaseLoader>();
            selectedLevelName = missionLoader.levelname;
        }

        GameObject mLevelProps = GameObject.Find(selectedLevelName);
        if (mLevelProps == null)
        {
            // An instantiated copy has the (Clone) suffix in its name, so the search is retried
            // with that suffix.
            selectedLevelName = selectedLevelName + "(Clone)";
            mLevelProps = GameObject.Find(selectedLevelName);
        }
        GameObject assetsHandler = mLevelProps.transform.Find("LevelAssets").gameObject;
        List<GameObject> Assets = new List<GameObject>();
        foreach (Transform transform in assetsHandler.transform)
        {
            Assets.Add(transform.gameObject);
        }

        LevelAssets = new GameSessionAsset[Assets.Count];

        int index = 0;
        foreach (GameObject assetObj in Assets)
        {
            GameSessionAsset asset = new GameSessionAsset();
            string propName = GetProperAssetName(assetObj.name);
            asset.objectName = propName;
            asset.position = assetObj.transform.localPosition;
            asset.rotation = assetObj.transform.localEulerAngles;
            asset.scale = assetObj.transform.localScale;
            asset.path = GetPathForLevel(propName);
            LevelAssets[index] = asset;
            index = index + 1;
        }
    }

    /// <summary>
    /// Removes the copy suffixes " (1)" through " (29)", e.g. "Crate (3)" becomes "Crate"; higher
    /// numbers stay in the name.
    /// </summary>
    string GetProperAssetName(string assetname)
    {
        for (int i = 1; i < 30; i++)
        {
            string itypename = " (" + i + ")";
            assetname = assetname.Replace(itypename, string.Empty);
        }
        return assetname;
    }

    /// <summary>
    /// Maps the level to a prefab folder. Only the listed (Clone) names match, so any other level,
    /// and a level found without the suffix, gets an empty path.
    /// </summary>
    string GetPathForLevel(string assetName)
    {
        string path = string.Empty;
        if (selectedLevelName == "Factory_unit(Clone)")
            path = "Prefabs/WH1/" + assetName;
        else if (selectedLevelName == "Selratro_Base(Clone)")
            path = "Prefabs/KB1/" + assetName;
        else if (selectedLevelName == "KM_Base2(Clone)")
            path = "Prefabs/KB1/" + assetName;
        else if (selectedLevelName == "Stealth_Level1(Clone)")
            path = "Prefabs/KB1/" + assetName;
        else if (selectedLevelName == "WareHouseLevel(Clone)")
            path = "Prefabs/WH1/" + assetName;
        else if (selectedLevelName == "Combat_Level1(Clone)")
            path = "Prefabs/WH1/" + assetName;

        return path;
    }
}
