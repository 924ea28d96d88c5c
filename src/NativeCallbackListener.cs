/*
 * Turns the onVideoFinish and onVideoClose callbacks into C# events, and raises nothing when no
 * handler has subscribed.
 */
using UnityEngine;

public class NativeCallbackListener : MonoBehaviour {


    public delegate void OnVideoWatchFinished(string value);
    public event OnVideoWatchFinished OnVideoFinished;

    public delegate void OnVideoWatchSkip(string value);
    public event OnVideoWatchSkip OnVideoClose;

    // Use this for initialization
    void Start ()
    {
        // Keeps the listener alive across scene loads, so callbacks that arrive after a scene
        // change still find it.
        DontDestroyOnLoad(gameObject);
    }
	
    public void onVideoFinish(string value)
    {
        if (OnVideoFinished != null)
        {
            OnVideoFinished(value);
        }

    }

    public void onVideoClose(string value)
    {
        if (OnVideoClose != null)
        {
            OnVideoClose(value);
        }

    }
}
