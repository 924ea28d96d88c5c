/*
 * Runs the startup sequence. Start prepares the splash image, flags a first run when the local
 * game info file is missing, and follows the initial asset download in the loading text.
 * InitProcess stores the completion callback and asks the native handler to play the intro video.
 * A finish event is routed by title: the intro leads to the splash screen, which after 2.5 s
 * invokes the callback, and the title video leads to the logo animation. Animation events on the
 * logo and intro prefabs then call the public handlers, which drive the hero animator or invoke
 * the callback, and RemoveSplashImage tears the splash UI down.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SplashLoader : MonoBehaviour
{
    private OnSplashAnimationDidComplete splashAnimCallBack;
    private GameObject logoAnim;
    private GameObject introAnim;
    private GameObject splashAnim;

    public Animator streetAnimator;
    [HideInInspector]
    public Animator heroAnim;

    public GameObject splashImage;
    public GameObject loadingImage;
    public GameObject versionText;
    public GameObject rightsText;
    public Text loadingText;
    private bool isNewUser = false;

    void Start()
    {
        // When no splash image is assigned, builds one from the Splash_Screen sprite in Resources
        // and parents it with its local layout kept.
        if (splashImage == null)
        {
            splashImage = new GameObject();
            var image = splashImage.AddComponent<Image>();
            image.sprite = Resources.Load<Sprite>("Sprites/Splash_Screen");
            splashImage.transform.SetParent(gameObject.transform, false);
        }

        // A missing RefinedGameInfo.json marks a first run, and OnSplashAnimationCompleted then
        // withholds the callback.
        if (System.IO.File.Exists(Utility.DataPathWithDirectory("LocalDB") + "/RefinedGameInfo.json") == false)
        {
            isNewUser = true;
        }

        AssetBundleManager.OnInitialAssetDownloaded += UpdateLoadingPercenatge;
    }

    void UpdateLoadingPercenatge(int currentIndex, int totalAssets)
    {
        // The product is formed in integers before the double division, and Math.Round rounds
        // halves to even: 1 of 8 gives 12.5, shown as 12, and 3 of 8 gives 37.5, shown as 38.
        // Results above 100 are clamped.
        int percentCompleted = (int)System.Math.Round((double)(100 * currentIndex) / totalAssets);
        if (percentCompleted > 100)
            percentCompleted = 100;
        if (loadingText != null)
        {
            loadingText.text = "DOWNLOADING ASSETS....  " + percentCompleted + "%";
        }
    }

    public void InitProcess(OnSplashAnimationDidComplete callBack1)
    {
        // The coroutine waits 0.4 s before doing anything, so the callback stored on the next line
        // is in place before any later step can invoke it.
        StartCoroutine(PlayYGIntroVideo());
        splashAnimCallBack = callBack1;
    }

    //Play Intro Video
    IEnumerator PlayYGIntroVideo()
    {
        yield return new WaitForSeconds(0.4f);
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "Logo", false, false, 1.0f);
        GameManager.Instance.nativeHandler.PlayVideo("Native", "YGIntro", Utility.DataPathWithDirectory("StreamingFiles/") + "YGIntro.mp4");
        // OnVideoFinishInDevice unsubscribes on its first call, so each subscription handles one
        // finished video; PlayTitleVideo subscribes again for the next one.
        NativeHandler.OnVideoFinished += OnVideoFinishInDevice;
    }

    IEnumerator OnVideoFinishInEditor(string videoName)
    {
        // Waits a second, then routes the title the same way a device finish does, without
        // touching the NativeHandler event.
        yield return new WaitForSeconds(1.0f);
        OnVideoFinish(videoName);
    }

    private void OnVideoFinishInDevice(string videoTitle)
    {
        NativeHandler.OnVideoFinished -= OnVideoFinishInDevice;
        OnVideoFinish(videoTitle);
    }

    private void OnVideoFinish(string videoTitle)
    {
        // The title video leads to the logo animation and the YGIntro video to the splash screen;
        // any other title is ignored.
        if (videoTitle == "TitleAnimVideo")
        {
            StartCoroutine(ShowLogoFadeInAnimation());
        }
        else if (videoTitle == "YGIntro")
        {
            ShowSpalshScreen();
        }
    }

    void ShowSpalshScreen()
    {
        if (versionText != null)
            versionText.GetComponent<Text>().text = GameManager.Instance.currentGameVersion;

        // On Android, missing write-storage permission shows a Quit alert and returns before the
        // splash is shown, so the callback never runs on that path.
        if (Application.platform == RuntimePlatform.Android)
        {
            bool permissionValue = Prime31.EtceteraAndroid.checkSelfPermission("android.permission.WRITE_EXTERNAL_STORAGE");
            Debug.Log("checkSelfPermission: " + permissionValue);
            if (!permissionValue)
            {
                AlertController _alertControllerInstance = GameManager.Instance.uiManager.AlertControllerInstance;
                _alertControllerInstance.AlertDismissAction += onAlertDismissAction;
                GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert("Alert", "Please enable WRITE EXTERNAL STORAGE permissions in your device’s app settings to continue playing the game.", "Quit", string.Empty, AlertType.NormalOkAlert, null);
                return;
            }
        }
            if (splashImage != null)
            {
                splashImage.SetActive(true);
            }

            if (versionText != null)
            {
                versionText.SetActive(true);
            }

            if(rightsText != null)
            {
                rightsText.SetActive(true);
            }

            if (loadingText != null)
            {
                loadingText.gameObject.SetActive(true);
            }

        // The splash stays up for 2.5 s, then SplashDidShown stops the logo sound and hands
        // control back through the stored callback.
        StartCoroutine(SplashDidShown());
    }

    private void onAlertDismissAction(bool isRightButton, bool isBackButton)
    {
        // Either button, including back, quits the application after the handler unsubscribes
        // itself.
        AlertController _alertControllerInstance = GameManager.Instance.uiManager.AlertControllerInstance;
        _alertControllerInstance.AlertDismissAction -= onAlertDismissAction;
        Application.Quit();
    }

    IEnumerator SplashDidShown()
    {
        yield return new WaitForSeconds(2.5f);
        SoundManager.Instance.Stop("Logo");
        if (splashAnimCallBack != null)
        {
            splashAnimCallBack();
        }
    }

    /// <summary>
    /// Each element is deactivated first so it disappears at once, then destroyed; Unity completes
    /// Destroy at the end of the frame.
    /// </summary>
    public void RemoveSplashImage()
    {
        if (splashImage != null)
        {
            splashImage.SetActive(false);
        }

        if (versionText != null)
        {
            versionText.SetActive(false);
        }

        if(rightsText != null)
        {
            rightsText.SetActive(false);
        }

        if (loadingText != null)
        {
            loadingText.gameObject.SetActive(false);
        }

        if (splashImage != null)
        {
            Destroy(splashImage);
        }

        if (versionText != null)
        {
            Destroy(versionText);
        }

        if (rightsText != null)
        {
            Destroy(rightsText);
        }

        if (loadingText != null)
        {
            Destroy(loadingText.gameObject);
        }
    }

    public void SetStreetAnimator(Animator anim)
    {
        streetAnimator = anim;
    }

    IEnumerator PlayTitleVideo()
    {
        // Waits for the end of the frame before requesting the title video; its finish arrives as
        // "TitleAnimVideo" through OnVideoFinishInDevice.
        yield return new WaitForEndOfFrame();
        GameManager.Instance.nativeHandler.PlayVideo("Native", "TitleAnimVideo", Utility.DataPathWithDirectory("StreamingFiles/") + "TitleAnimVideo.mp4");
        NativeHandler.OnVideoFinished += OnVideoFinishInDevice;
    }

    IEnumerator ShowLogoFadeInAnimation()
    {
        yield return new WaitForSeconds(0.1f);
        // Reuses the logo object if it is already loaded; otherwise LoadLogoStartAnimPrefab
        // creates it after a further 0.1 s and plays the same state.
        if (logoAnim != null)
        {
            logoAnim.SetActive(true);
            logoAnim.GetComponent<Animator>().Play("KM_Logo_Start");
        }
        else
        {
            StartCoroutine(LoadLogoStartAnimPrefab(true));
        }
    }

    IEnumerator LoadLogoStartAnimPrefab(bool activate)
    {
        yield return new WaitForSeconds(0.1f);
        logoAnim = Instantiate(Resources.Load("Prefabs/Ingame_Prefabs/KM_Logo_Start")) as GameObject;
        logoAnim.transform.SetParent(gameObject.transform, false);
        logoAnim.SetActive(activate);
        if (activate == true)
        {
            logoAnim.GetComponent<Animator>().Play("KM_Logo_Start");
        }
    }

    IEnumerator LoadIntroPrefab(bool activate)
    {
        yield return new WaitForSeconds(0.5f);
        // The intro prefab is created after 0.5 s, and the street animation plays only when the
        // intro is activated and an animator has been set.
        introAnim = Instantiate(Resources.Load("Prefabs/Assets_Prefabs/Intro")) as GameObject;
        introAnim.transform.SetParent(gameObject.transform, false);
        introAnim.SetActive(activate);
        if (activate == true)
        {
            if (streetAnimator != null)
            {
                streetAnimator.Play("SM_Street01_anim");
            }
        }
    }

    //ANIMATOR CALLBACKS
    //========================
    public void OnLogoStartAnimDidCompleted()
    {
        // With SKIP_INTRO the callback runs at once; otherwise the intro is shown, and loaded
        // first if needed, while the logo switches to its opening state.
        if (GameConstants.SKIP_INTRO)
        {
            if (splashAnimCallBack != null)
            {
                splashAnimCallBack();
            }
        }
        else
        {
            if (introAnim != null)
            {
                introAnim.SetActive(true);
                if (streetAnimator != null)
                {
                    streetAnimator.Play("SM_Street01_anim");
                }
            }
            else
            {
                StartCoroutine(LoadIntroPrefab(true));
            }

            Animator anim = logoAnim.GetComponent<Animator>();
            anim.Play("KM_Logo_Open_Anim");
        }
    }

    public void OnLogoDoorCloseDidCompleted()
    {
    }

    public void OnLogoDoorOpenDidCompleted()
    {
    }

    public void OnPlayerWalkPause()
    {
        // Setting speed to zero freezes the hero in the back pose until the resume or back-walk
        // handler sets speed back to 1.
        heroAnim.SetTrigger("BackPose");
        heroAnim.speed = 0f;
    }

    public void OnPlayerWalkResume()
    {
        heroAnim.SetTrigger("Walk");
        heroAnim.speed = 1;
    }

    public void OnPlayerBackWalk()
    {
        heroAnim.SetTrigger("BackWalk");
        heroAnim.speed = 1f;
    }

    public void OnIntroAnimationCompleted()
    {
        if (splashAnimCallBack != null)
        {
            splashAnimCallBack();
        }
    }

    public void OnSplashAnimationCompleted()
    {
        // Only returning users get the callback here; a first run, with no local game info file,
        // skips it.
        if (!isNewUser && splashAnimCallBack != null)
        {
            splashAnimCallBack();
        }
    }

    void OnDestroy()
    {
        // Removes the static download subscription so the event stops calling into this destroyed
        // loader.
        AssetBundleManager.OnInitialAssetDownloaded -= UpdateLoadingPercenatge;
    }
}
