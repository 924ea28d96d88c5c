/*
 * Keeps the target and previous scene names and a fill duration for scene changes.
 * LoadLevelAsynchrounously records them, raises OnLoadStarted and, after 1.2 seconds, loads the
 * SceneSwitcher scene, where the loader reads CurrentLoadedLevel and GetProgressTime to load the
 * target. ConfirmLevelLoaded then raises OnLevelLoaded with the new active scene's name.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

//This class handles manually switching of 3D Scenes
public class SceneSwitcher
{
    # region Public Events
    // Events
    // Defining a delegate
    public delegate void LoadCompleteDelegate(string LevelName);
    public delegate void LoadStartedDelegate(string LevelName);

    // Creating Publish Subscribe Event for above delegate
    public event LoadCompleteDelegate OnLevelLoaded;
    public event LoadStartedDelegate OnLoadStarted;
    # endregion

    # region Private variables
    string currentLoadedLevel;
    string previousLoadedLevel;
    float currentTime;
    float previousTime;

    # region Loading
    private float progressTime = 1.5f; 
    #endregion
    # endregion

    public SceneSwitcher()
    {
        previousLoadedLevel = string.Empty;
        currentLoadedLevel = string.Empty;
    }

    public void LoadLevelAsynchrounously(string level, float _progressTime = 1.5f)
    {
        string FirstActiveLevel = SceneManager.GetActiveScene().name;
        // An empty or null name changes nothing and raises no event.
        if (!string.IsNullOrEmpty(level))
        {
            GameManager.Instance.uiManager.panelSwitcher.GoToHomeScreen();
            GameManager.Instance.EnableSceneLoadAnim(true);
            // The active scene becomes the previous one, so LoadPreviousLevel returns to it.
            previousLoadedLevel = FirstActiveLevel;
            currentLoadedLevel = level;

            //Raise Event
            if (OnLoadStarted != null)
            {
                OnLoadStarted(level);
            }

            progressTime = _progressTime;

            // Runs on GameManager because this class is not a MonoBehaviour and cannot start
            // coroutines itself.
            GameManager.Instance.StartCoroutine(StartLoadingScene());
        }
    }

    public IEnumerator StartLoadingScene()
    {
        yield return new WaitForSeconds(1.2f);
        SceneManager.LoadScene("SceneSwitcher");
    }

    public void LoadPreviousLevel()
    {
        // Uses the default 1.5 s duration. Calling it again swaps back, because each load stores
        // the scene it left.
        LoadLevelAsynchrounously(previousLoadedLevel);
    }

    /// <summary>
    /// Loads at once, without the loading scene, the events or a new current level.
    /// </summary>
    public void LoadLevelNormally(string level)
    {
        previousLoadedLevel = SceneManager.GetActiveScene().name;
        SceneManager.LoadScene(level);
    }

    public string PreviousLoadedLevel()
    {
        return previousLoadedLevel;
    }

    public string CurrentLoadedLevel()
    {
        return currentLoadedLevel;
    }

    # region Loading
    public float GetProgressTime()
    {
        return progressTime;
    } 
    #endregion

    public void ConfirmLevelLoaded(Scene scene, Scene scsene2)
    {
        // Unsubscribes on the first scene change, so each subscription raises OnLevelLoaded once.
        SceneManager.activeSceneChanged -= GameManager.Instance.sceneSwitcher.ConfirmLevelLoaded;
        if (OnLevelLoaded != null)
        {
            OnLevelLoaded(SceneManager.GetActiveScene().name);
        }
    }
}
