/*
 * Gives the game one entry point for platform features, backed by the AndroidNative instance the
 * constructor creates. Building it also finds or creates the scene object named Native and
 * subscribes to its NativeCallbackListener. Both the finish and the close callbacks from that
 * listener are forwarded to the static OnVideoFinished event. PlayVideo only starts native
 * playback when the file path exists. Otherwise it raises OnVideoFinished at once with the title,
 * so callers waiting on that event go on either way.
 */
using System;
using UnityEngine;
using System;


/// <summary>
/// Native handler.
/// </summary>
public class NativeHandler
{
    #region EventDelegates
    /// <summary>
    /// Raised when a video finishes or is closed.
    /// </summary>
    public static event MonoParameterDelegate OnVideoFinished;

    #endregion EventDelegates

    #region Init

    /// <summary>
    /// The _ native object.
    /// </summary>
    GameObject _NativeObject;

    INative _currentNative;
    /// <summary>
    /// Initializes _ native object.
    /// </summary>

	public NativeHandler()
    {
        _currentNative = new AndroidNative();
        Init();
    }

    public void Init()
    {
        _NativeObject = GameObject.Find("Native");
        // If no object named Native exists, the prefab is loaded and instantiated, then renamed so
        // that a later Find locates it instead of making a second copy.
        if (_NativeObject == null)
        {
            _NativeObject = Resources.Load("Prefabs/Ingame_Prefabs/Native") as GameObject;
            _NativeObject = UnityEngine.Object.Instantiate(_NativeObject) as GameObject;
            _NativeObject.name = "Native";
        }
        // Each Init call adds one more subscription, so after repeated calls every native callback
        // raises OnVideoFinished once per call.
        _NativeObject.GetComponent<NativeCallbackListener>().OnVideoFinished += new NativeCallbackListener.OnVideoWatchFinished(HandleOnVideoFinished);
        _NativeObject.GetComponent<NativeCallbackListener>().OnVideoClose += new NativeCallbackListener.OnVideoWatchSkip(HandleOnVideoSkip);
    }
    #endregion Init

    public string GetCurrentLanguage()
    {
        return _currentNative.GetCurrentLanguage();
    }

    public string GetCurrentBuildVersion()
    {
        return _currentNative.GetCurrentBuildVersion();
    }

    public string _GetCurrentBuildBundleVersion()
    {
        return _currentNative.GetCurrentBuildBundleVersion();
    }
    public void PlayVideo(string callBackObject,string title, string url,bool showSkip=false)
    {
        if (System.IO.File.Exists(url))
        {
            _currentNative.PlayVideo(callBackObject,title, url, showSkip);
        }
        else
        {
            HandleOnVideoFinished(title);
        }
    }

    public void ReleaseVideoPlayer(string name="")
    {
        _currentNative.ReleaseVideoPlayer(name);
    }

    #region Event Handles
    /// <summary>
    /// Handles the video finished event.
    /// </summary>
    void HandleOnVideoFinished(string value)
    {
        if (OnVideoFinished != null)
        {
            OnVideoFinished(value);
        }
    }


    void HandleOnVideoSkip(string value)
    {
        if (OnVideoFinished != null)
        {
            OnVideoFinished(value);
        }
    }
    #endregion Event Handles
}
