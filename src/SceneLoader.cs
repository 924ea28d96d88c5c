/*
 * Runs a loading screen that loads the scene chosen by the scene switcher. Start reads the target
 * scene and fill duration, then Load runs LoadAsync, which frees memory, loads any bundles the
 * target needs, and starts the scene load with activation held back. Each frame, Update fills the
 * loading image by elapsed time over the duration and releases the scene once loading reaches 0.9.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SceneLoader : MonoBehaviour
{
    public GameObject loadingImage;
    private AsyncOperation m_ptrAsyncOperation;
    private float _progress;
    public float LoadingProgress
    {
        get
        {
            // Scales progress by 1.11 and inverts it, so a progress of 0.5 gives 1 - 0.555 =
            // 0.445.
            return 1 - (_progress + (_progress * 0.11f));
        }
    }

    private string sceneToBeLoaded;

    private float time;
    private float launchProgress;

    #region Loading
    private float loadingProgressValue = 1.5f;
    #endregion

    // Use this for initialization
    private void Start()
    {
        // ConfirmLevelLoaded removes itself on its first call, so OnLevelLoaded is raised once, on
        // the first active scene change after this subscription.
        SceneManager.activeSceneChanged += GameManager.Instance.sceneSwitcher.ConfirmLevelLoaded;

        m_ptrAsyncOperation = null;

        sceneToBeLoaded = GameManager.Instance.sceneSwitcher.CurrentLoadedLevel();
        loadingProgressValue = GameManager.Instance.sceneSwitcher.GetProgressTime();

        // A duration of exactly 2.5 seconds is stretched to 4.
        if (loadingProgressValue == 2.5f)
        {
            loadingProgressValue = 4;
        }

        // Load is invoked by name, so renaming it stops loading without a compile error.
        Invoke("Load", 0.1f);
    }

    private void Update()
    {
        CheckForSceneActivation();

        if (loadingImage == null)
        {
            return;
        }

        time += Time.deltaTime;
        // The fill target is seconds elapsed over the duration: with 1.5, after 0.9 s the target
        // is 0.6.
        UpdateProgress(time / loadingProgressValue);
    }

    private void CheckForSceneActivation()
    {
        if (m_ptrAsyncOperation == null)
        {
            return;
        }

        // While activation is held, progress stops at 0.9, so reaching 0.9 marks a finished load.
        if (m_ptrAsyncOperation.progress >= 0.9f)
        {
            m_ptrAsyncOperation.allowSceneActivation = true;
        }
    }

    private void UpdateProgress(float _time)
    {
        if (m_ptrAsyncOperation == null)
        {
            return;
        }

        // The fill never moves backward. Up to 0.9 it follows time alone, and past that only once
        // the scene has loaded. At 1 it clamps and allows activation.
        if (loadingImage.GetComponent<Image>().fillAmount >= _time)
        {
            return;
        }

        if (_time <= 0.9f)
        {
            loadingImage.GetComponent<Image>().fillAmount = _time;
            return;
        }

        if (m_ptrAsyncOperation.progress >= 0.9f)
        {
            loadingImage.GetComponent<Image>().fillAmount = _time;

            if (_time >= 1.0f)
            {
                loadingImage.GetComponent<Image>().fillAmount = 1.0f;
                m_ptrAsyncOperation.allowSceneActivation = true;
            }
        }
    }

    void Load()
    {
        StartCoroutine("LoadAsync");
    }

    IEnumerator LoadAsync()
    {
        // Frees bundles, unused assets and garbage before the new bundles and the scene are
        // loaded.
        GameManager.Instance.assetBundleManager.UnloadAllBundles();

        Resources.UnloadUnusedAssets();
        System.GC.Collect();

        yield return StartCoroutine(LoadAssetBundleData());

        m_ptrAsyncOperation = SceneManager.LoadSceneAsync(sceneToBeLoaded);
        // Activation stays held until CheckForSceneActivation or UpdateProgress sets this flag to
        // true.
        m_ptrAsyncOperation.allowSceneActivation = false;
        yield return m_ptrAsyncOperation;
    }

    IEnumerator LoadAssetBundleData()
    {
        // Only Mission loads bundles. Replays load the replay hero bundle and other levels load
        // the standard one, and manual campaign and tutorial levels also load the base bundle.
        if (sceneToBeLoaded == "Mission")
        {
            if (GameManager.Instance.levelStates != null && GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.LEVEL_REPLAY)
            {
                yield return StartCoroutine(GameManager.Instance.assetBundleManager.LoadBundleOnRunTIme("Hero_Replay", false));
            }
            else
            {
                yield return StartCoroutine(GameManager.Instance.assetBundleManager.LoadBundleOnRunTIme("Hero", false));
            }

            // Reads LevelType only when levelStates is set, as the check above does.
            if (GameManager.Instance.levelStates != null && (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL 
                || GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_TUTORIAL))
            {
                yield return StartCoroutine(GameManager.Instance.assetBundleManager.LoadBundleOnRunTIme(GameManager.Instance.CurrentBaseName, false));
            }
        }
    }
}
