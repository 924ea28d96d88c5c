/*
 * Implements INative on Android by calling into Java through Unity's JNI bridge. Video playback
 * goes through one Java player object that PlayVideo creates, and ReleaseVideoPlayer and Term
 * reach that same object through SafeCall. Those two calls therefore only get to Java after
 * PlayVideo has run at least once. The build version is read from the Android package manager,
 * while the language and bundle version come back as empty strings.
 */
using UnityEngine;

public class AndroidNative : INative
{
    private AndroidJavaObject mediaPlayer;
    #region Video Share
    /// <summary>
    /// Each read creates a new UnityPlayer class handle and fetches its static currentActivity
    /// field, so the activity is looked up fresh on every use rather than cached.
    /// </summary>
    private static AndroidJavaObject currentActivity { get { return new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity"); } }
    public void PlayVideo(string name, string title, string url, bool showSkip = false)
    {
        // Every call builds a new Java player and replaces the reference, so later calls only
        // reach the most recently created player.
        mediaPlayer = new AndroidJavaObject("com.ittipon.unityvideoview.VideoViewPlugin");

        SafeCall("Init", name, title, url, showSkip);
    }

    public void ReleaseVideoPlayer(string name = "")
    {
        SafeCall("CloseMediaPLayer", name);
    }

    public void Term()
    {
        SafeCall("Destroy");
    }

    /// <summary>
    /// Wrapper to enclose calls to mediaPlayer so that if it's null, a proper logged error
    /// is sent.
    /// </summary>
    /// <param name="method"></param>
    /// <param name="args"></param>
    private void SafeCall(string method, params object[] args)
    {
        if (mediaPlayer != null)
        {
            mediaPlayer.Call(method, args);
        }
        else
        {
            Debug.LogError("mediaPlayer is not created.  check 'Init' method");
        }
    }
    #endregion Video Share

    public string GetCurrentLanguage()
    {
        return string.Empty;
    }

    public string GetCurrentBuildVersion()
    {
        string packageName = currentActivity.Call<string>("getPackageName");
        // Flags 0 asks the package manager for the basic package record, whose versionName field
        // holds the readable version string.
        AndroidJavaObject packageInfo = currentActivity.Call<AndroidJavaObject>("getPackageManager").Call<AndroidJavaObject>("getPackageInfo", packageName, 0);
        string VERSION_NAME = packageInfo.Get<string>("versionName");
        return VERSION_NAME;
    }

    public string GetCurrentBuildBundleVersion()
    {
        return string.Empty;
    }
}
