/*
 * Persistent singleton that serves rewarded videos and interstitials from AdColony, AppLovin,
 * Fyber and the MVRewardAdsUnity SDK, reporting to one caller at a time. Initialize loads the
 * shown counts from the game session and starts the SDKs, or waits for internet and retries.
 * ShowAd enforces a per-window video limit, stores the caller's StatusCallback and picks the first
 * provider that passes its checks. Later close or reward events deliver that callback once through
 * RewardUser.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FyberPlugin;
using UnityEngine.UI;
using AssemblyCSharpMVpass;

public class AdManager : MonoBehaviour {

	/// <summary>
	/// Holds the pending result for the current ShowAd call. It is static, so only one request is
	/// tracked at a time.
	/// </summary>
	static StatusCallback OnVideoWatched;

	bool isInitialized;

    public int adColonyAdShownCount = 0;
    public int applovinAdShownCount = 0;
    public int totalAdsShownCount = 0;
    public int nativeXAdShownCount = 0;

    /// <summary>
    /// The last AdColony interstitial delivered by OnRequestInterstitial. It is null until one
    /// loads and becomes null again after it closes.
    /// </summary>
    AdColony.InterstitialAd Ad;
    FyberPlugin.Ad rewardedVideoAd;

    string appID = string.Empty;
    string zoneID = string.Empty;

#region MONOBEHAVIOUR METHODS
	private static AdManager mInstance;

    //native x
    AssemblyCSharpMVpass.MVRewardAdsUnity rewardVideoAd1;


	/// <summary>
	/// Looked up lazily by the GameObject name "AdManager", so the scene object must carry that
	/// exact name and this component. If Find returns null, the GetComponent call throws.
	/// </summary>
	public static AdManager Instance {
		get {
			if(mInstance == null)
			{
				mInstance = GameObject.Find("AdManager").GetComponent<AdManager>();
			}
			return mInstance;
		}
	}

	public bool IsReady {
		get {
			// True only after Initialize has taken its online path, and only while
			// InternetValidator still reports a connection.
			if (isInitialized && InternetValidator.Instance.IsInternetAvailable)
            {
				return true;
			} else {
				return false;
			}


		}
	}

    public delegate void StatusCallback(bool success);

    void Awake()
    {
    	DontDestroyOnLoad(this.gameObject);

    }

    void OnEnable()
    {
        // Each handler added here is removed in OnDisable, so a disabled manager gets no Fyber
        // callbacks and re-enabling adds no duplicates.
        FyberCallback.NativeError += OnNativeExceptionReceivedFromSDK;
        FyberCallback.AdAvailable += OnAdAvailable;
        FyberCallback.AdNotAvailable += OnAdNotAvailable;
        FyberCallback.RequestFail += OnRequestFail;
        FyberCallback.AdStarted += OnAdStarted;
        FyberCallback.AdFinished += OnAdFinished;
    }

    void OnDisable()
    {
        FyberCallback.NativeError -= OnNativeExceptionReceivedFromSDK;
        FyberCallback.AdAvailable -= OnAdAvailable;
        FyberCallback.AdNotAvailable -= OnAdNotAvailable;
        FyberCallback.RequestFail -= OnRequestFail;
        FyberCallback.AdStarted -= OnAdStarted;
        FyberCallback.AdFinished -= OnAdFinished;
    }

    public void Initialize()
    {

        // When offline, nothing is set up and isInitialized stays false until CheckForInternet
        // retries.
        if (InternetValidator.Instance.IsInternetAvailable)
        {
            Debug.Log("initialize ads");
            adColonyAdShownCount = GameManager.Instance.gameSessionHandler.gameSession.adColonyAdDisplayedCount;
            applovinAdShownCount = GameManager.Instance.gameSessionHandler.gameSession.applovinAdDisplayedCount;
            totalAdsShownCount = GameManager.Instance.gameSessionHandler.gameSession.totalAdsDisplayedCount;
            nativeXAdShownCount = GameManager.Instance.gameSessionHandler.gameSession.nativexAdDisplayedCount;
            InitializeAdColony();
            InitializeAppLovin();
            InitializeFyberSdk();
            isInitialized = true;
            Debug.Log("session:" + GameManager.Instance.gameSessionHandler.gameSession);
        }
        else
        {
            this.StartCoroutine(CheckForInternet());
        }
    }

    IEnumerator CheckForInternet()
    {
        Debug.Log("check for internet");
        // Polls every 30 seconds rather than every frame, then re-enters Initialize once the
        // connection is back.
        while (!InternetValidator.Instance.IsInternetAvailable)
        {
            Debug.Log("wait for 30 sec");
            yield return new WaitForSeconds(30.0f);
        }

        Initialize();

    }

    void InitializeYouAppi()
	{
	}

    public void InitializeFyberSdk()
    {
        Debug.Log("InitializeFyberSdk"); //SDK should be initialized only once, preferably on the start of your app
        Fyber.With("YOUR_FYBER_APP_ID").WithUserId("!@#")
        .WithSecurityToken("YOUR_FYBER_SECURITY_TOKEN")
        .Start();

        RewardedVideoRequester requester = RewardedVideoRequester.Create().NotifyUserOnCompletion(false);
        requester.Request(); 
    }

    public void ShowFyberAd()
    {
        Debug.Log("displayAd");
        // Plays the cached ad if there is one and drops the reference so it is not started twice.
        // A new request is always made so a later call can find a fresh ad.
        if (rewardedVideoAd != null)
        {
            rewardedVideoAd.Start();
            rewardedVideoAd = null;
        }
        RewardedVideoRequester requester = RewardedVideoRequester.Create().NotifyUserOnCompletion(false);
        requester.Request();
    }

    private void OnAdStarted(FyberPlugin.Ad ad)
    {
        if (ad.AdFormat == FyberPlugin.AdFormat.REWARDED_VIDEO)
        {
            rewardedVideoAd = null; // AD displayed, drop it
        }
    }

    private void OnAdFinished(AdResult result)
    {
        if (result.AdFormat == FyberPlugin.AdFormat.REWARDED_VIDEO)
        {
            Debug.Log("Rewarded video closed with result: " + result.Status + " and message: " + result.Message);
        }
    }


    private void InitializeAppLovin()
	{
		AppLovin.SetSdkKey ("YOUR_APPLOVIN_SDK_KEY");
		AppLovin.InitializeSdk ();
		AppLovin.SetUnityAdListener (this.gameObject.name);
		AppLovin.PreloadInterstitial ();
		AppLovin.SetRewardedVideoUsername (GameManager.Instance.skApiHandler.Username);
	}

    void InitializeAdColony()
    {
        appID = "YOUR_ADCOLONY_APP_ID";
        zoneID = "YOUR_ADCOLONY_ZONE_ID";

        ConfigureAdcolonyAds();

        // The handlers form a chain. A completed configuration requests an interstitial, a loaded
        // one is cached in Ad, opening pauses sound, and closing pays the pending caller, resumes
        // sound and clears Ad.
        AdColony.Ads.OnConfigurationCompleted += (List<AdColony.Zone> zones_) =>
        {
            RequestAd();
        };

        AdColony.Ads.OnRequestInterstitial += (AdColony.InterstitialAd ad_) =>
        {
            Ad = ad_;
        };

        AdColony.Ads.OnRequestInterstitialFailed += () =>
        {
        };

        AdColony.Ads.OnOpened += (AdColony.InterstitialAd ad_) =>
        {
            SoundManager.Instance.PauseAllSound();

        };
        AdColony.Ads.OnClosed += (AdColony.InterstitialAd ad_) =>
        {
            RewardUser(true);
            SoundManager.Instance.ResumeAllSound();
            Ad = null;
        };
    }

    void InitializeNativeXSDK()
    {
        string appid = null;
        string apiKey = null;
        string applicationId = null;
        appid = "YOUR_MOBVISTA_APP_ID";
        apiKey = "YOUR_MOBVISTA_API_KEY";
        applicationId = string.Empty;      

        Debug.Log("*** MOBVISTA  appid: " + appid);
        Debug.Log("*** MOBVISTA  apiKey set: " + !string.IsNullOrEmpty(apiKey));
        Debug.Log("*** MOBVISTA  applicationId: " + applicationId);

        AssemblyCSharpMVpass.MVUnity.InitMVSDKInUnity(appid, apiKey, applicationId);
        
        // Invoke calls by method name after one second, so PreloadNativeXAds must keep that exact
        // name.
        Invoke("PreloadNativeXAds", 1);

    }


    void PreloadNativeXAds()
    {

        Debug.Log("*** MOBVISTA PreloadNativeXAds");
        // Creates the object that LoadNativeXAds and ShowNativeXAds use; until this runs,
        // rewardVideoAd1 is null.
        rewardVideoAd1 = new AssemblyCSharpMVpass.MVRewardAdsUnity();

        string unitId = "YOUR_MOBVISTA_UNIT_ID";
        rewardVideoAd1.sharedInstanceForAndroid(unitId);

        LoadNativeXAds();

    }

    public void LoadNativeXAds()
    {
        string unitId = null;

        unitId = "YOUR_MOBVISTA_UNIT_ID";
        rewardVideoAd1.LoadVideoInUnity(unitId);

    }
    void addAdEventListenForiOS()
    {
    }

    void removeAdEventListenForiOS()
    {
    }
    private bool IsNativeXAdVideoAvailable()
    {
        return false;
    }

    void Log(string s)
    {
        s = "RewardAdsScene Log==============:  " + s;
        Debug.Log(s);
    }

    //reward ad
    void onVideoLoadSuccess(string message)
    {
        Log("RewardWallLoadSuccess:" + message);
    }

    void onShowFail(string errorMessage)
    {
        Log("RewardWallShowFail:" + errorMessage);
    }
    void onVideoLoadFail(string message)
    {
        Log("RewardWallVideoLoadFail:" + message);
    }

    void onAdShow(string message)
    {
        Log("RewardWallAdShow:" + message);
    }

    void onAdClose(string message)
    {
        // The caller is paid on every close, before the message is parsed and whatever the
        // converted value is. The converted check only changes what is logged.
        RewardUser(true);
        MVRewardAdInfo mvinfo = new MVRewardAdInfo();
        mvinfo = JsonUtility.FromJson<MVRewardAdInfo>(message);
        SoundManager.Instance.ResumeAllSound();
        if (mvinfo.converted=="1")
        {
            Log("RewardWallOnVideoAdClosed:" + mvinfo.rewardName);
        }
        else
        {
            Log("RewardWallOnVideoAdClosed:" + "No Reward");
        }

    }

    void onVideoAdClicked(string unitId)
    {
        Log("RewardWallAdDidClick,unitId:" + unitId);
    }

    public void ShowNativeXAds()
    {


        string unitId = null;
        string balanceId = null;
        string extraParams = String.Empty;
        unitId = "YOUR_MOBVISTA_UNIT_ID";
        balanceId = "YOUR_MOBVISTA_BALANCE_ID";

        // If no video is ready, a load starts and nothing plays, and any pending OnVideoWatched
        // stays set until a later close event.
        if (rewardVideoAd1.IsVideoReadyToPlayInUnity(unitId))
        {
            rewardVideoAd1.ShowVideoInUnity(unitId, balanceId, extraParams);
        }
        else
        {
            this.LoadNativeXAds();
        }



    }


        #endregion

    private bool IsAppLovinVideoAvailable()
    {
        // The check uses <=, so with appLovinMaxLimit 3 a video is allowed while the count is 0 to
        // 3, which is four shows. It then returns true only if an interstitial is already loaded
        // at that moment.
        if (applovinAdShownCount <= GameManager.Instance.skDataHolder.masterValues.appLovinMaxLimit)
        {
            AppLovin.PreloadInterstitial();
            if (AppLovin.HasPreloadedInterstitial())
            {
                return true;
            }
        } 

        return false;
    }

 	/// <summary>
 	/// AESCryptography uses the UTF-8 bytes of this string as its AES key, so its byte length must
 	/// be a valid key size.
 	/// </summary>
 	public string TEST_TEST = "YOUR_32_CHAR_AES_KEY_PLACEHOLDER";

    public void ShowInterstitialAd()
    {
        // Shows only an interstitial that is already loaded, and leaves the counters and
        // OnVideoWatched untouched.
        AppLovin.PreloadInterstitial();
        bool appLovinVideoAvailable = AppLovin.HasPreloadedInterstitial();

        if (appLovinVideoAvailable)
        {
            AppLovin.ShowInterstitial();
        }
    }

    #region AD METHODS

    public void ShowAd(StatusCallback onVideoWatched)
    {
        // In offline mode it returns before the callback is stored, so the caller gets no result.
        if (GameManager.Instance.isOfflineMode) return;

        //start of validate watch video

        int videoWatchedCount = GameManager.Instance.gameSessionHandler.userInfo.videoWatchedCount;
        long preVideoWatchTime = GameManager.Instance.gameSessionHandler.userInfo.videoWatchedtime;
        long currentTime = ServerTimer.Instance.ServerTimeStamp;



        // videoWatchedtime marks the start of the current limit window; 0 means no window exists
        // yet, so one starts now.
        if (preVideoWatchTime == 0)
        {
            GameManager.Instance.gameSessionHandler.userInfo.videoWatchedtime = currentTime;
        }
        else
        {
            long diff = currentTime - preVideoWatchTime;
            // When more than 86400 timestamp units have passed since the window start, the count
            // is reset and a new window starts at currentTime.
            if (diff > 86400)
            {
                videoWatchedCount = 0;
                GameManager.Instance.gameSessionHandler.userInfo.videoWatchedCount = 0;
                GameManager.Instance.gameSessionHandler.userInfo.videoWatchedtime = currentTime;
            }
            else
            {
                // Within the window, reaching videoRewardLimit shows an alert and returns without
                // storing the callback. For example, with a limit of 5, a count of 5 is blocked,
                // while a count of 4 continues and becomes 5 below.
                if (videoWatchedCount >= GameManager.Instance.skDataHolder.masterValues.videoRewardLimit)
                {
                    GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(
                       LocalizationManager.Instance.GetText("alert"), LocalizationManager.Instance.GetText("videosUnavailable"),
                            LocalizationManager.Instance.GetText("okay"), LocalizationManager.Instance.GetText("okay"), AlertType.NormalOkAlert,null);
                   
                    return;
                }
            }
        }

        // The count rises before any provider is checked, so a request that finds no ad still uses
        // up one of the window's videos.
        GameManager.Instance.gameSessionHandler.userInfo.videoWatchedCount = ++videoWatchedCount;
        OnVideoWatched = onVideoWatched;

        //end of validate watch video


        ResetAdsShownLimit();

        // Providers are tried in a fixed order. First AdColony within its limit, then the NativeX
        // check, then AppLovin within its limit, then any loaded AppLovin interstitial regardless
        // of limit, then a cached AdColony Ad, then rewardVideoAd1. If none applies, the caller
        // gets a failed result.
        if (IsAdColonyVideoAvailable())
        {
            // The AdColony check passes on the count alone. If Ad is still null, ShowAdcolonyAd
            // only requests one, and the callback waits.
            adColonyAdShownCount++;
            totalAdsShownCount++;
            ShowAdcolonyAd();
        }
        else if (IsNativeXAdVideoAvailable())
        {
            nativeXAdShownCount++;
            totalAdsShownCount++;
            SoundManager.Instance.PauseAllSound();
            ShowNativeXAds();
            Debug.Log("*** show native x add");
        }
        else if (IsAppLovinVideoAvailable())
        {
            applovinAdShownCount++;
            totalAdsShownCount++;
            AppLovin.ShowInterstitial();
            SoundManager.Instance.PauseAllSound();
        }
        else if(AppLovin.HasPreloadedInterstitial())
        {
            // This branch shows a loaded interstitial even when the AppLovin count is past its
            // limit.
            applovinAdShownCount++;
            totalAdsShownCount++;
            AppLovin.ShowInterstitial();
            SoundManager.Instance.PauseAllSound();
        }

        else if (Ad != null)
        {
            // This is reached only when AdColony is past its limit, because the first check fails
            // only then; a cached Ad still plays. The rewardVideoAd1 branch below does not raise
            // any counter.
            adColonyAdShownCount++;
            totalAdsShownCount++;
            ShowAdcolonyAd();
        }

        else if (rewardVideoAd1 != null)
        {
            ShowNativeXAds();
        }
   else
        {
            RewardUser(false);
            GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(
                        LocalizationManager.Instance.GetText("alert"), LocalizationManager.Instance.GetText("videosUnavailable"),
                        LocalizationManager.Instance.GetText("okay"), LocalizationManager.Instance.GetText("okay"), AlertType.NormalOkAlert,null);

        }
    }

    #region AppLOVIN
    private void OnVideoStarted()
    {
        SoundManager.Instance.PauseAllSound();
    }

    void OnV4VCResult(bool success, string name, int amount)
    {
        if (success)
        {
        }
    }

    private void OnAdAvailabilityChange(bool availability, string _zoneID)
    {
    }

    void onAppLovinEventReceived(string ev)
    {
        // Events are matched by substring. An interstitial hide pays the caller, preloads the next
        // interstitial and resumes sound, then falls through to the checks below.
        if (ev.Contains("HIDDENINTER"))
        {
            RewardUser(true);
            AppLovin.PreloadInterstitial();
            SoundManager.Instance.ResumeAllSound();
        }

        if (ev.Contains("REWARDAPPROVEDINFO"))
        {
            RewardUser(true);
            return;
        }

        if (ev.Contains("LOADEDREWARDED") || ev.Contains("LOADREWARDEDFAILED"))
        {
            return;
        }

        if (ev.Contains("HIDDENREWARDED"))
        {
            // After a rewarded video is hidden, the next one is loaded; this path does not pay the
            // caller.
            AppLovin.LoadRewardedInterstitial();
            return;
        }
    }

    private void RewardUser(bool isAdShown)
    {
        // Delivery is one-shot: the callback is cleared after it runs, so a hide followed by a
        // reward event, or any repeated close, does not pay twice.
        if (OnVideoWatched != null)
        {
            OnVideoWatched(isAdShown);
            OnVideoWatched = null;
        }
    }

    void ShowNoVideosAlert()
    {

        GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(
                         LocalizationManager.Instance.GetText("alert"), LocalizationManager.Instance.GetText("videosUnavailable"),
                         LocalizationManager.Instance.GetText("okay"), LocalizationManager.Instance.GetText("okay"), AlertType.NormalOkAlert,null);

    }
    #endregion

    #region Fyber
    private void OnAdAvailable(FyberPlugin.Ad ad)
    {
        Debug.Log("FYBERSDK_OnAdAvailable");
        if (ad.AdFormat == FyberPlugin.AdFormat.REWARDED_VIDEO)
        {
            rewardedVideoAd = ad;
        }
    }

    private void OnAdNotAvailable(FyberPlugin.AdFormat adFormat)
    {
        Debug.Log("FYBERSDK_OnAdNotAvailable");
        if (adFormat == FyberPlugin.AdFormat.REWARDED_VIDEO)
        {
            rewardedVideoAd = null;
        }
    }

    private void OnRequestFail(RequestError error)
    {
        Debug.Log("FYBERSDK_OnRequestFail");
        Debug.Log("OnRequestError: " + error.Description);
    }

    public void OnNativeExceptionReceivedFromSDK(string message)
    {
        Debug.Log("FYBERSDK_MESSAGE:" + message);
    }
    #endregion

    #region AdColony
    void ConfigureAdcolonyAds()
    {
        AdColony.AppOptions options = new AdColony.AppOptions();
        options.UserId = GameManager.Instance.skApiHandler.Username;
        options.AdOrientation = AdColony.AdOrientationType.AdColonyOrientationAll;
        // AdColony is configured for the single zone in zoneID, which RequestAd also uses.
        string[] zoneIds_ = new string[] { zoneID };
        AdColony.Ads.Configure(appID, options, zoneIds_);
    }

    void RequestAd()
    {
        AdColony.AdOptions adOptions = new AdColony.AdOptions();
        adOptions.ShowPrePopup = true;
        adOptions.ShowPostPopup = true;
        AdColony.Ads.RequestInterstitialAd(zoneID, adOptions);

    }

    void ShowAdcolonyAd()
    {
        if (Ad != null)
        {
            AdColony.Ads.ShowAd(Ad);
        }
        // A new request is made whether or not an ad was shown, so OnRequestInterstitial refills
        // Ad for the next call.
        RequestAd();
    }
    #endregion

    private bool IsAdColonyVideoAvailable()
    {
       
        // The result depends only on the count, not on whether Ad holds an interstitial, and
        // RequestAd runs as a side effect. Because it uses <=, a limit of 2 allows three shows.
        if (adColonyAdShownCount <= GameManager.Instance.skDataHolder.masterValues.adColonyMaxLimit)
        {
            RequestAd();
            return true;
        }
        return false;
        
    }

    void ResetAdsShownLimit()
    {
        // After ten total shows, the AdColony and AppLovin counts restart at zero, but
        // nativeXAdShownCount is not reset. For example, a total of 10 becomes 0 before the next
        // provider is picked.
        if (totalAdsShownCount >= 10)
        {
            totalAdsShownCount = 0;
            adColonyAdShownCount = 0;
            applovinAdShownCount = 0;
        }
    }
    #endregion
}
