using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps track of the loaded asset bundles. A bundle's assets are the files under
/// Resources/AssetBundles/<bundle name>/, so an asset is found only while its bundle is loaded.
/// </summary>
public class AssetBundleManager
{
    public delegate void InitialAssetDownloadDelegate(int currentIndex, int totalAssets);
    public static event InitialAssetDownloadDelegate OnInitialAssetDownloaded;

    private HashSet<string> loadedBundles = new HashSet<string>();

    /// <summary>
    /// Loads the bundles listed in the game info, lowest priority number first, reporting the
    /// count done after each one.
    /// </summary>
    public IEnumerator DownloadInitialAssets(List<BundleModel> bundles)
    {
        List<BundleModel> sortedBundles = new List<BundleModel>(bundles);
        sortedBundles.Sort((a, b) => a.Priority.CompareTo(b.Priority));
        for (int i = 0; i < sortedBundles.Count; i++)
        {
            yield return LoadBundleOnRunTIme(sortedBundles[i].name, sortedBundles[i].forceDownload);
            if (OnInitialAssetDownloaded != null)
            {
                OnInitialAssetDownloaded(i + 1, sortedBundles.Count);
            }
        }
    }

    /// <summary>
    /// A bundle already loaded is kept unless forceDownload asks for it to be loaded again.
    /// </summary>
    public IEnumerator LoadBundleOnRunTIme(string bundleName, bool forceDownload)
    {
        if (forceDownload)
        {
            UnloadBundle(bundleName);
        }
        yield return null;
        loadedBundles.Add(bundleName);
    }

    public bool IsBundleLoaded(string bundleName)
    {
        return loadedBundles.Contains(bundleName);
    }

    public Object GetAssetFromBundle(string bundleName, string assetName)
    {
        if (!IsBundleLoaded(bundleName))
        {
            return null;
        }
        return Resources.Load("AssetBundles/" + bundleName + "/" + assetName);
    }

    public void UnloadBundle(string bundleName)
    {
        loadedBundles.Remove(bundleName);
    }

    public void UnloadAllBundles()
    {
        loadedBundles.Clear();
    }
}
