/*
 * Runs the game's startup handshake with the game server and a set of later server calls, all as
 * Unity coroutines on this component. ProcessSkOperations stores a completion callback and fetches
 * the player's details. An unknown player is registered first. Then the game-info archive is
 * downloaded and unzipped if it is stale or missing, and the player's saved session is downloaded
 * or uploaded for the first time. Only then is the launch completion callback fired. Every step
 * reports through SKStatusCallback, which picks the next step and records the failed one in
 * currentlyFailedRequest so retry and offline-launch prompts can resume there. All requests share
 * a single timeoutCoroutine field, and several coroutines are reached by Invoke with their method
 * name as a string, so those names must not change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using MiniJSON;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Every request here is a coroutine started on this component, so it only makes progress while the
/// component's GameObject is active.
/// </summary>
public class SKApiHandler : MonoBehaviour {
    /// <summary>
    /// Completion callback for the launch flow. ProcessSkOperations sets it, and it runs only when
    /// READYTO_LAUNCH_GAME passes the app-version check.
    /// </summary>
    private OnSkUserSessionOperationsCompletion callBack;
    /// <summary>
    /// IsSuccess and IsAPISuccess search for this literal substring in the raw response text,
    /// without parsing JSON, so the server must write it with exactly this spacing.
    /// </summary>
    private static string s_RequestSuccessString = "\"status\":\"success\"";
    

    /// <summary>
    /// Game-info version reported by latest-version. CheckAndDownloadGameInfo compares it with the
    /// locally saved version, and it is copied into userInfo after a successful download.
    /// </summary>
    private string serverGameInfoVersion = "0";
    public string serverDeviceID         = string.Empty;

    /// <summary>
    /// These flags and counters are filled from the latest-version response in InitUserDetailsAPI.
    /// CheckAndDownloadSession and IsValidSession read them to decide what to download.
    /// </summary>
    public bool isUserExists;
    public bool isSessionExists;
    /// <summary>
    /// Stored as an int (1 means under attack) because it goes into the session upload URL as a
    /// number. InitUserDetailsAPI resets it to 0 once the attack window is over.
    /// </summary>
    public int isUnderAttack;
    public int serverSessionCount;
    public int sessionSaveCountFromServer;
    public int manuallyModified;
    public int serverLevel;

    /// <summary>
    /// The step that most recently failed. RetryForTheFailedRequest switches on it to re-run
    /// exactly that step after a retry alert or a reconnect.
    /// </summary>
    private APIStatus currentlyFailedRequest;
    /// <summary>
    /// Holds only the timer of the request started most recently. Each new request replaces this
    /// handle, so any StopCoroutine call through it reaches whichever request started last.
    /// </summary>
    private Coroutine timeOutCoroutine    = null;
    /// <summary>
    /// Saved by UploadReplay so that retryFailedRequestForVideoUpload can resend the same battle
    /// without the caller passing it again.
    /// </summary>
    private string currentBattleId        = string.Empty;
    /// <summary>
    /// The three leaderboard fields are replaced wholesale with the parsed JSON of their latest
    /// successful response. Readers get the raw server dictionary.
    /// </summary>
    public  Dictionary<string, object> leaderBoardInfo;
    public  Dictionary<string, object> leagueLeaderBoardInfo;
    public  Dictionary<string, object> globalLeaderBoardInfo;


    /// <summary>
    /// Counts failed replay uploads since the last UploadReplay call, which resets it to 0. A retry
    /// is only made while it stays at most 1.
    /// </summary>
    private int retryApiCount             = 0;

    /// <summary>
    /// Honor and league values come from latest-version, both at startup and in RefreshuserDetails.
    /// </summary>
    public int  serverHonorPoints;
    public int  serverWHP;
    public long leagueEndTime;
    public string leagueCode;
    public int  leagueRank;

    /// <summary>
    /// Seconds left in the current attack window. It is substituted for "#" in the under-attack
    /// alert text.
    /// </summary>
    private int underAttackTime;

    /// <summary>
    /// Blocks overlapping RefreshuserDetails calls. It is set before the request starts and cleared
    /// once a response arrives, or right away when offline.
    /// </summary>
    bool leaderboardRequestRunning;
    #region Initialiy methods
    /// <summary>
    /// Drops the launch callback and stops the pending timeout timer, so a late timeout cannot
    /// report a status into a torn-down flow.
    /// </summary>
    private void Destroy()
    {
        callBack = null;
        if (timeOutCoroutine != null)
        {
            StopCoroutine(timeOutCoroutine);
        }
        timeOutCoroutine = null;
    }

    private void Start()
    {

    }

    /// <summary>
    /// Identity sent as "username" on every request. A non-empty third-party id wins over skUDID,
    /// and empty is returned when neither is set or userInfo is null. Example: with thirdPartyUDId
    /// "" and skUDID "abc", the result is "abc".
    /// </summary>
    public string Username
    {
        get
        {
            UserInfo tempUserInfo = GameManager.Instance.gameSessionHandler.userInfo;

            if (tempUserInfo != null)
            {
                if (!string.IsNullOrEmpty(tempUserInfo.thirdPartyUDId))
                    return tempUserInfo.thirdPartyUDId;
                if (!string.IsNullOrEmpty(tempUserInfo.skUDID))
                    return tempUserInfo.skUDID;
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// True only when the server knows the user, holds a session for them, and reports level 2 or
    /// higher. With level 1, or before InitUserDetailsAPI has run (all values false or 0), it
    /// returns false.
    /// </summary>
    public bool IsValidSession()
    {
        if (isUserExists && isSessionExists && serverLevel >= 2)
            return true;
        else
            return false;
    }

    /// <summary>
    /// Unlike Username, this ignores any third-party id and returns the server-assigned id, or
    /// empty when userInfo is null.
    /// </summary>
    public string GetSKUDID()
    {
        UserInfo tempUserInfo = GameManager.Instance.gameSessionHandler.userInfo;
        if (tempUserInfo != null)
        {
            return tempUserInfo.skUDID;
        }

        return string.Empty;
    }

    /// <summary>
    /// Entry point of the launch flow. The callback is kept until READYTO_LAUNCH_GAME, so it does
    /// not fire on a failure or while an alert is waiting for the user.
    /// </summary>
    public void ProcessSkOperations(OnSkUserSessionOperationsCompletion _callBack)
    {
        callBack = _callBack;
        GetCurrentUserDetails();
    }

    private void LoadBasicUserDetailsFromSession()
    {

    }

    #endregion

    #region GetUserDetails
    /// <summary>
    /// Reached directly at startup, and by name through Invoke from the retry and under-attack
    /// handlers. Offline, it skips the request and goes straight to the USER_DETAILS_FAILED
    /// handling, which leads to the offline-launch check.
    /// </summary>
    public void GetCurrentUserDetails()
    {
        if (InternetValidator.Instance.IsInternetAvailable == true)
        {
            StartCoroutine(InitUserDetailsAPI());
        }
        else
        {
            currentlyFailedRequest = APIStatus.USER_DETAILS_FAILED;
            SKStatusCallback(APIStatus.USER_DETAILS_FAILED);
        }
    }

    /// <summary>
    /// Ignores its argument and re-runs whichever step is recorded in currentlyFailedRequest.
    /// </summary>
    public void ServerDownError(bool status)
    {
        RetryForTheFailedRequest();
    }

    /// <summary>
    /// Dismiss handler for the offline-launch alert. It unsubscribes first so it runs once per
    /// alert. A true status switches the game to offline mode, loads the saved game info and
    /// launches. Otherwise the failed request is retried.
    /// </summary>
    public void OfflineCheck(bool Status, bool isBack)
    {
        GameManager.Instance.uiManager.AlertControllerInstance.AlertDismissAction -= OfflineCheck;

        if (Status)
        {
            AnalyticsManager.FireAnalyticsEvent("OFFLINE_GAME_LAUNCH");

            GameManager.Instance.isOfflineMode = true;
            ReadGameInfo();
            SKStatusCallback(APIStatus.READYTO_LAUNCH_GAME);
        }
        else
        {
            RetryForTheFailedRequest();
        }
    }

    /// <summary>
    /// Three outcomes, when offline launch is allowed: the connection is back, so the failed step
    /// is retried; there is no connection but saved data allows offline play, so the player is
    /// asked whether to retry or continue; otherwise a retry error is shown. With
    /// ALLOW_OFFLINE_LAUNCH false, the error alert is shown even when online.
    /// </summary>
    private void CheckAndLaunchGameInOfflineMode()
    {
        if (GameConstants.ALLOW_OFFLINE_LAUNCH == true)
        {
            if (InternetValidator.Instance.IsInternetAvailable == true)
            {
                RetryForTheFailedRequest();
                return;
            }
            else if (Utility.CanPlayOffline() == true)
            {
                GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("noInternet"),
                                    LocalizationManager.Instance.GetText("launchInOffline"),
                                    LocalizationManager.Instance.GetText("retry"),
                                    LocalizationManager.Instance.GetText("continue"),
                                    AlertType.NormalOkCancelAlert);
                // OfflineCheck receives the player's choice when the alert closes.
                GameManager.Instance.uiManager.AlertControllerInstance.AlertDismissAction += OfflineCheck;
                return;
            }
        }
        ShowErrorMessage(LocalizationManager.Instance.GetText("noInternet"), LocalizationManager.Instance.GetText("networkFirstLaunch"));
    }

    /// <summary>
    /// Dismiss handler that launches from the game info bundled in Resources instead of the
    /// downloaded copy.
    /// </summary>
    private void LocalGameInfoLaunchAction(bool status, bool isBack)
    {
        GameManager.Instance.uiManager.AlertControllerInstance.AlertDismissAction -= LocalGameInfoLaunchAction;
        ReadLocalGameInfo();
        SKStatusCallback(APIStatus.READYTO_LAUNCH_GAME);
    }

    /// <summary>
    /// Calls latest-version and copies the server's view of the player into this component's
    /// fields. It then routes on three cases: an active attack shows an alert, a known user goes on
    /// to the game-info check, and an unknown user is registered.
    /// </summary>
    IEnumerator InitUserDetailsAPI()
    {
        // Sent empty in the query string. The server receives "useridfa=" with no value.
        string idfa = string.Empty;

        UserInfo info = GameManager.Instance.gameSessionHandler.userInfo;
        string url = GameConstants.URL_PREFIX + "/game-info/latest-version.json?" + 
                "username="
           + Username
            + "&useridfa=" + idfa
            + "&language=" + LocalizationManager.Instance.GetCurrentLanguage()
            + "&userudid=" + SystemInfo.deviceUniqueIdentifier;
        
        WWW www = new WWW(url);

        // If the response does not arrive within REQUEST_TIMEOUT, the timer reports
        // USER_DETAILS_FAILED itself and disposes the request.
        timeOutCoroutine = StartCoroutine(SetTimeOutForRequest(www, APIStatus.USER_DETAILS_FAILED));

        yield return www;
        if (www != null)
        {
            if (string.IsNullOrEmpty(www.error) && IsSuccess(www.text))
            {
                Dictionary<string, object> dictionary = Json.Deserialize(www.text) as Dictionary<string, object>;
                // The timer is stopped only after the body is parsed as success. A transport error
                // or a non-success body also stops it, in the else branch below.
                StopCoroutine(timeOutCoroutine);
                if (www != null)
                    www.Dispose();
                www = null;

                if (dictionary.ContainsKey("ts"))
                {
                    // Server start-up timestamp, used by ServerTimer to derive ServerTimeStamp for
                    // the attack window check below.
                    ServerTimer.Instance.ServerStartupTime = Convert.ToInt32(dictionary["ts"]);
                }

                // "isLogin", "version", "isUserSessionExists", "manuallyModified" and "level" are
                // read without ContainsKey. If any is missing, the indexer throws and the
                // coroutine ends with no status reported.
                isUserExists = Convert.ToBoolean(dictionary["isLogin"]);
                isUnderAttack = 0;
                if (dictionary.ContainsKey("underAttack"))
                {
                    isUnderAttack = int.Parse(dictionary["underAttack"].ToString());
                }
                
                // Honor points are zeroed before parsing, so a response without these keys leaves
                // them at 0. RefreshuserDetails instead keeps the previous values.
                serverHonorPoints = 0;
                serverWHP         = 0;
                if (dictionary.ContainsKey("honorPoints"))
                {
                    serverHonorPoints = int.Parse(dictionary["honorPoints"].ToString());
                }
                if(dictionary.ContainsKey("whp"))
                {
                    serverWHP         = int.Parse(dictionary["whp"].ToString());
                }

                if (dictionary.ContainsKey("LeagueExpiry"))
                {
                    leagueEndTime = long.Parse(dictionary["LeagueExpiry"].ToString());
                }
                if (dictionary.ContainsKey("lRank"))
                {
                    leagueRank    = int.Parse(dictionary["lRank"].ToString());
                }
                if (dictionary.ContainsKey("lgid"))
                {
                    leagueCode   = dictionary["lgid"].ToString();
                }

                // The window ends at battleTS plus the saved battle length plus 30 seconds.
                // Example: battleTS 1000 with no saved battleTime gives 1000 + 180 + 30 = 1210. At
                // server time 1100, underAttackTime becomes 110. At 1300, the attack is treated as
                // over.
                if (isUnderAttack == 1)
                {
                    long currentStamp = ServerTimer.Instance.ServerTimeStamp;
                    long battleTimeStmp = long.Parse(dictionary["battleTS"].ToString());
                    // PlayerPrefs.GetInt returns 0 for a missing key, which is why 0 falls back to
                    // the 180-second default.
                    long battleTime = PlayerPrefs.GetInt("battleTime");
                    if (battleTime == 0)
                    {
                        battleTime = 180;
                    }

                    long bufferTime = battleTime + 30;

                    long actualStamp = battleTimeStmp + bufferTime;

                    if (actualStamp > currentStamp)
                    {
                        underAttackTime = (int)(actualStamp - currentStamp);
                        SKStatusCallback(APIStatus.USER_UNDER_ATTACK);
                    }
                    else
                        isUnderAttack = 0;
                }

                // The server-assigned id replaces the local one both in PlayerPrefs and in
                // userInfo, so later Username calls use it when no third-party id is set.
                if (dictionary.ContainsKey("skUDID"))
                {
                    string tempSkUDID = System.Convert.ToString(dictionary["skUDID"]);

                    if (tempSkUDID.Length >= 0)
                    {
                        PlayerPrefs.SetString("Username", tempSkUDID);
                        info.skUDID = tempSkUDID;
                    }
                }
                
                serverGameInfoVersion = System.Convert.ToString(dictionary["version"]);

                isSessionExists = Convert.ToBoolean(dictionary["isUserSessionExists"]);
                manuallyModified = Convert.ToInt32(dictionary["manuallyModified"]);
                serverLevel = int.Parse(dictionary["level"].ToString());

                if (dictionary.ContainsKey("sessionCount"))
                {
                    serverSessionCount = Convert.ToInt32(dictionary["sessionCount"]);
                }
                if (dictionary.ContainsKey("sessionSaveCount"))
                {
                    sessionSaveCountFromServer = Convert.ToInt32(dictionary["sessionSaveCount"]);
                }

                // While under attack nothing more happens here. If time remains, the
                // USER_UNDER_ATTACK alert's retry re-runs this request, and launch continues once
                // the window has passed.
                if (isUnderAttack == 1)
                {
                    
                } else if (isUserExists)
                {
                    // The success status saves userInfo to file before the game-info check starts.
                    SKStatusCallback(APIStatus.USER_DETAILS_SUCCESS);
                    CheckAndDownloadGameInfo();
                }
                else
                {
                    AddUser();
                }

            }
            else
            {
                // Failure reports USER_DETAILS_FAILED. SKStatusCallback then records it as the
                // failed step and runs the offline-launch check.
                StopCoroutine(timeOutCoroutine);
                string errorMessage = www.error;

                if (www != null)
                    www.Dispose();
                www = null;
                SKStatusCallback(APIStatus.USER_DETAILS_FAILED, errorMessage, "/game-info/latest-version.");
            }
        }
    }

    #endregion

    #region Add User
    /// <summary>
    /// When offline, ADD_USER_FAILED is recorded as the step to retry, but the NO_INTERNET alert is
    /// shown. Its dismissal re-runs the offline check after 8 seconds.
    /// </summary>
    public void AddUser()
    {
        if (InternetValidator.Instance.IsInternetAvailable == true)
        {
            StartCoroutine(AddingUser());
        }
        else
        {
            currentlyFailedRequest = APIStatus.ADD_USER_FAILED;
            SKStatusCallback(APIStatus.NO_INTERNET);
        }
    }

    /// <summary>
    /// Registers this device with the server. The response's userDet entry supplies the profile
    /// name and the new username, which becomes skUDID.
    /// </summary>
    IEnumerator AddingUser()
    {
        UserInfo info = GameManager.Instance.gameSessionHandler.userInfo;
        string udidValue = SystemInfo.deviceUniqueIdentifier;

        string idfa = string.Empty;

        string url = null;

        url = GameConstants.URL_PREFIX + "/users/login.json?username=" + Username +
           "&deviceId=" + udidValue + "&facebookId=" + WWW.EscapeURL(string.Empty) + "&installAppVersion=" + GameManager.Instance.currentGameVersion +
           "&useridfa=" + idfa + "&deviceType=" + WWW.EscapeURL(SystemInfo.deviceModel);

        // The platform is fixed to Android for every registration.
        url += "&platform=" + WWW.EscapeURL("Android");
        
        WWW www = new WWW(url);
        timeOutCoroutine = StartCoroutine(SetTimeOutForRequest(www, APIStatus.ADD_USER_FAILED));

        yield return www;
        if (www != null)
        {
            if (string.IsNullOrEmpty(www.error) && IsSuccess(www.text))
            {
                Dictionary<string, object> root   = Json.Deserialize(www.text) as Dictionary<string, object>;
                // "userDet", "name" and "username" must all be present. A missing key throws here,
                // before the timer is stopped.
                Dictionary<string, object> userDetails = root["userDet"] as Dictionary<string, object>;
                info.profileName = userDetails["name"] as string;
                info.skUDID = userDetails["username"] as string;
                PlayerPrefs.SetString("Username", info.skUDID);

                root = null;

                StopCoroutine(timeOutCoroutine);
                if (www != null)
                    www.Dispose();
                www = null;
                // ADD_USER_SUCCESS continues the flow with CheckAndDownloadGameInfo.
                SKStatusCallback(APIStatus.ADD_USER_SUCCESS);
            }
            else
            {

                StopCoroutine(timeOutCoroutine);
                if (www != null)
                    www.Dispose();
                www = null;
                SKStatusCallback(APIStatus.ADD_USER_FAILED);
            }
        }
    }
    #endregion

    #region Game Info
    /// <summary>
    /// Offline, DOWNLOAD_GAMEINFO_FAILED is recorded for retry and the NO_INTERNET alert is shown.
    /// </summary>
    public void DownloadGameInfo()
    {
        if (InternetValidator.Instance.IsInternetAvailable == true)
        {
            StartCoroutine(DownloadingGameInfo());
        }
        else
        {
            currentlyFailedRequest = APIStatus.DOWNLOAD_GAMEINFO_FAILED;
            SKStatusCallback(APIStatus.NO_INTERNET);
        }
    }

    /// <summary>
    /// Downloads game info unless all of the following hold: a refined copy of at least 6 bytes
    /// exists, its version matches the server's, the language is unchanged and not flagged as
    /// switched, and the app version is the one that saved it. Only then is the saved copy read and
    /// the flow moved on to the session check. Example: versions "12" and "12" with
    /// LanguageSwitched 1 still downloads.
    /// </summary>
    private void CheckAndDownloadGameInfo()
    {
        UserInfo info = GameManager.Instance.gameSessionHandler.userInfo;
        string refinedGameInfo = Utility.DataPathWithDirectory("LocalDB") + "/RefinedGameInfo.json";
        // PlayerPrefs returns 0 when this key was never set. DOWNLOAD_GAMEINFO_SUCCESS writes it
        // back to 0.
        int isLanguageSwitched = PlayerPrefs.GetInt("LanguageSwitched");

        if (File.Exists(refinedGameInfo) && new FileInfo(refinedGameInfo).Length >= 6)
        {
            if (serverGameInfoVersion != info.gameInfoVersion)
            {
                DownloadGameInfo();
            }
            else if (info.currentLanguage != LocalizationManager.Instance.GetCurrentLanguage() || 
                isLanguageSwitched == 1)
            {
                DownloadGameInfo();
            }
            else if (GameManager.Instance.currentGameVersion != info.gameVersion)
            {
                DownloadGameInfo();
            }
            else
            {
                ReadGameInfo();
                CheckAndDownloadSession();
            }
        }
        else
        {
            DownloadGameInfo();
        }
    }

    /// <summary>
    /// The body is a zip archive, not JSON, so only the transport error is checked here and not
    /// IsSuccess. The archive is written to Zip/gameInfo.zip and extracted into GameInfo/.
    /// </summary>
    IEnumerator DownloadingGameInfo()
    {
        string url = GameConstants.URL_PREFIX + "/game-info/download.json?username=" + Username 
            + "&language=" + LocalizationManager.Instance.GetCurrentLanguage();

        WWW www = new WWW(url);
        timeOutCoroutine = StartCoroutine(SetTimeOutForRequest(www, APIStatus.DOWNLOAD_GAMEINFO_FAILED));

        yield return www;
        if (www != null)
        {
            if (string.IsNullOrEmpty(www.error))
            {
                File.WriteAllBytes(Utility.DataPathWithDirectory("Zip") + "/gameInfo.zip", www.bytes);
                // The old announcements file is removed before extraction, so it exists afterwards
                // only if the new archive contains one.
                if (File.Exists(Utility.DataPathWithDirectory("GameInfo") + "/announcements.json"))
                {
                    File.Delete(Utility.DataPathWithDirectory("GameInfo") + "/announcements.json");
                }

                if (File.Exists(Utility.DataPathWithDirectory("Zip") + "/gameInfo.zip"))
                {
                    // Waiting on UnzipFile means extraction is complete before success is reported
                    // and RefineGameInfo reads the files.
                    yield return StartCoroutine(UnzipFile(Utility.DataPathWithDirectory("Zip") + "/gameInfo.zip",
                        Utility.DataPathWithDirectory("GameInfo/")));
                    // The timer is stopped only after extraction. A slow unzip could therefore let
                    // the timeout fire first.
                    StopCoroutine(timeOutCoroutine);
                    if (www != null)
                        www.Dispose();
                    www = null;
                    SKStatusCallback(APIStatus.DOWNLOAD_GAMEINFO_SUCCESS);

                }
                else
                {
                    StopCoroutine(timeOutCoroutine);
                    if (www != null)
                        www.Dispose();
                    www = null;
                    SKStatusCallback(APIStatus.DOWNLOAD_GAMEINFO_FAILED);
                }
            }
            else
            {
                StopCoroutine(timeOutCoroutine);
                if (www != null)
                    www.Dispose();
                www = null;
                SKStatusCallback(APIStatus.DOWNLOAD_GAMEINFO_FAILED);
            }

        }
    }

    /// <summary>
    /// Builds the refined data from the extracted files. It runs on DOWNLOAD_GAMEINFO_SUCCESS,
    /// before the version and language are recorded.
    /// </summary>
    private void RefineGameInfo()
    {
        GameManager.Instance.skDataRefiner.RefineGameInfo();
    }

    /// <summary>
    /// Loads the previously refined data from disk. Used for an up-to-date cache and for offline
    /// launch.
    /// </summary>
    private void ReadGameInfo()
    {
        GameManager.Instance.skDataHolder = SKDataHolder.LoadSavedData();
    }

    /// <summary>
    /// Loads the copy bundled with the app in Resources, not the downloaded one.
    /// </summary>
    private void ReadLocalGameInfo()
    {
        GameManager.Instance.skDataHolder = SKDataHolder.LoadDataFromResources();
    }
    #endregion

    #region Session
    /// <summary>
    /// Used when the server holds no session for this player, so the local session is sent up
    /// before launch.
    /// </summary>
    private void UploadSessionForFirstTime()
    {
        GameManager.Instance.gameSessionHandler.SaveAndUploadSession(true, false);
    }

    /// <summary>
    /// Offline, DOWNLOAD_SESSION_FAILED is recorded for retry and the NO_INTERNET alert is shown.
    /// </summary>
    private void DownloadUserSession()
    {
        if (InternetValidator.Instance.IsInternetAvailable == true)
        {
            StartCoroutine(DownloadingSession());
        }
        else
        {
            currentlyFailedRequest = APIStatus.DOWNLOAD_SESSION_FAILED;
            SKStatusCallback(APIStatus.NO_INTERNET);
        }
    }

    /// <summary>
    /// Downloads the server session in any of these cases: the previous launch was offline, the
    /// server marks it manually modified, a local file is missing or at most 6 bytes, or the server
    /// is ahead. The server is ahead on level, then on session count at equal level, then on save
    /// count at equal level and count. Example: local 5/10/3 against server 5/10/4 downloads, while
    /// server 4/20/9 against local 5/10/3 does not.
    /// </summary>
    private void CheckAndDownloadSession()
    {
        UserInfo info = GameManager.Instance.gameSessionHandler.userInfo;
        string sessionDb = Utility.DataPathWithDirectory("ServerDB") + "/GameSession.json";
        string baseSession1 = Utility.DataPathWithDirectory("ServerDB") + "/BaseSession1.json";

        if (isSessionExists)
        {
            if (GameManager.Instance.gameSessionHandler.userInfo.isOfflineModeInPreviousLaunch == true)
            {
                DownloadUserSession();
            }
            else if (manuallyModified != 0)
            {
                DownloadUserSession();
            }
            else if (!File.Exists(Utility.DataPathWithDirectory("ServerDB") + "/GameSession.json"))
            {
                DownloadUserSession();
            }
            else if (new FileInfo(sessionDb).Length <= 6 || !File.Exists(baseSession1) || new FileInfo(baseSession1).Length <= 6)
            {
                DownloadUserSession();
            }
            else if (serverLevel > info.userGameLevel)
            {
                DownloadUserSession();
            }
            else if (serverLevel == info.userGameLevel && serverSessionCount > info.sessionNumber)
            {
                DownloadUserSession();
            }
            else if (serverLevel == info.userGameLevel && serverSessionCount == info.sessionNumber &&
                 sessionSaveCountFromServer > info.sessionSaveNumber)
            {
                DownloadUserSession();
            }
            else
            {
                SKStatusCallback(APIStatus.READYTO_LAUNCH_GAME);
            }
        }
        else
        {
            // With no server session, the local one is uploaded and launch proceeds without
            // waiting for the upload's result.
            UploadSessionForFirstTime();
            SKStatusCallback(APIStatus.READYTO_LAUNCH_GAME);
        }
    }

    /// <summary>
    /// Downloads the player's session archive into ServerDB. With a callback, only the callback
    /// learns the result. Without one, the result drives the launch flow: success reports
    /// DOWNLOAD_SESSION_SUCESS and then READYTO_LAUNCH_GAME, and failure reports
    /// DOWNLOAD_SESSION_FAILED.
    /// </summary>
    public IEnumerator DownloadingSession(Action<bool> callBack = null)
    {
        string url = GameConstants.URL_PREFIX + "/users/get-static-session.json?username=" + Username;

        WWW www = new WWW(url);

        timeOutCoroutine = StartCoroutine(SetTimeOutForRequest(www, APIStatus.DOWNLOAD_SESSION_FAILED));

        yield return www;

        if (www != null)
        {
            Debug.Log("DownloadingSession URL : " );

            if (string.IsNullOrEmpty(www.error))
            {
                File.WriteAllBytes(Utility.DataPathWithDirectory("Zip") + "/Session.zip", www.bytes);

                if (File.Exists(Utility.DataPathWithDirectory("Zip") + "/Session.zip"))
                {
                    yield return StartCoroutine(UnzipFile(Utility.DataPathWithDirectory("Zip") + "/Session.zip",
                        Utility.DataPathWithDirectory("ServerDB/")));

                    // Extracted files are plain text. When file encryption is on, each one that
                    // exists is encrypted in place, so files on disk stay in the encrypted form
                    // that ZipTheSessionFiles decrypts before uploading.
                    string baseSession1 = Utility.DataPathWithDirectory("ServerDB") + "/BaseSession1.json";
                    if (File.Exists(baseSession1))
                    {
                        string baseUser1Data = File.ReadAllText(baseSession1);

                        if (GameConstants.FILE_ENCRYPTION_ENABLED == true)
                            baseUser1Data = AESCryptography.Encrypt(baseUser1Data);

                        File.WriteAllText(baseSession1, baseUser1Data);
                    }

                    string inactiveBase1 = Utility.DataPathWithDirectory("ServerDB") + "/InactiveBase1.json";
                    if (File.Exists(inactiveBase1))
                    {
                        string inactiveBase1Data = File.ReadAllText(inactiveBase1);

                        if (GameConstants.FILE_ENCRYPTION_ENABLED == true)
                            inactiveBase1Data = AESCryptography.Encrypt(inactiveBase1Data);

                        File.WriteAllText(inactiveBase1, inactiveBase1Data);
                    }

                    string gameSession = Utility.DataPathWithDirectory("ServerDB") + "/GameSession.json";
                    if (File.Exists(gameSession))
                    {
                        string gameSessionData = File.ReadAllText(gameSession);

                        if (GameConstants.FILE_ENCRYPTION_ENABLED == true)
                            gameSessionData = AESCryptography.Encrypt(gameSessionData);

                        File.WriteAllText(gameSession, gameSessionData);
                    }

                    StopCoroutine(timeOutCoroutine);
                    if (www != null)
                        www.Dispose();
                    www = null;

                    // A caller's callback replaces both status reports. Launch then does not
                    // continue from here.
                    if (callBack != null)
                    {
                        callBack(true);
                    }
                    else
                    {
                        SKStatusCallback(APIStatus.DOWNLOAD_SESSION_SUCESS);
                        SKStatusCallback(APIStatus.READYTO_LAUNCH_GAME);
                    }

                }
                else
                {
                    StopCoroutine(timeOutCoroutine);
                    if (www != null)
                        www.Dispose();
                    www = null;

                    if (callBack != null)
                    {
                        callBack(false);
                    }
                    else
                    {
                        SKStatusCallback(APIStatus.DOWNLOAD_SESSION_FAILED);
                    }
                }
            }
            else
            {
                StopCoroutine(timeOutCoroutine);
                if (www != null)
                    www.Dispose();
                www = null;

                if(callBack != null)
                {
                    callBack(false);
                }
                else
                {
                    SKStatusCallback(APIStatus.DOWNLOAD_SESSION_FAILED);
                }
            }
        }
    }

    private string GetURLStringForSessionUpload()
    {
        string url = null;

        UserInfo info = GameManager.Instance.gameSessionHandler.userInfo;

        url = GameConstants.URL_PREFIX + "/users/add-static-session.json?" +
                 "username=" + Username;

        //Base
        int baseLevel = 0;
        if (GameManager.Instance.gameSessionHandler.gameSession != null)
        {
            bool isBuilder1Completed = (GameManager.Instance.gameSessionHandler.gameSession.BBCompletedStage == GameSession.BaseBuilderStages.StageII);
            bool isBuilderTutorialFinished = GameManager.Instance.gameSessionHandler.BaseBuilderTutorialFinished;
            baseLevel = (isBuilder1Completed == true || isBuilderTutorialFinished == true) == true ? 1 : 0;
        }

        string deviceName = SystemInfo.deviceName;
        string ShieldTimer = string.Empty;
        if (GameManager.Instance.gameSessionHandler.gameSession != null)
            ShieldTimer = WWW.EscapeURL(GameManager.Instance.gameSessionHandler.gameSession.shieldEndTime.ToString());

        // Some devices report an empty name or "<unknown>", so the device model is sent instead.
        if (string.IsNullOrEmpty(deviceName) || deviceName.Equals("<unknown>"))
        {
            deviceName = SystemInfo.deviceModel;
        }

        string pName = GameManager.Instance.gameSessionHandler.userInfo.profileName;
        string hpoints = GameManager.Instance.gameSessionHandler.weeklyHonorPoints.ToString();

        // Both score and points carry xp. underAttack sends the current 0 or 1 flag from the last
        // latest-version check.
        url = url + "&name=" + WWW.EscapeURL(Convert.ToString(info.profileName)) +
            "&score=" + WWW.EscapeURL(GameManager.Instance.gameSessionHandler.xp.ToString()) +
            "&level=" + WWW.EscapeURL(GameManager.Instance.gameSessionHandler.level.ToString()) +
            "&points=" + WWW.EscapeURL(GameManager.Instance.gameSessionHandler.xp.ToString()) +
            "&badges=" + WWW.EscapeURL(GameManager.Instance.gameSessionHandler.badges.ToString()) +
            "&intel=" + WWW.EscapeURL(GameManager.Instance.gameSessionHandler.intel.ToString()) +
            "&honorPoints=" + WWW.EscapeURL(GameManager.Instance.gameSessionHandler.honorPoints.ToString()) +
            "&appVersion=" + WWW.EscapeURL(GameManager.Instance.currentGameVersion) +
            "&deviceName=" + WWW.EscapeURL(deviceName) +
            "&fbname=" + WWW.EscapeURL(string.Empty) +
            "&facebookId=" + WWW.EscapeURL(string.Empty) +
            "&facebooknm=" + WWW.EscapeURL(string.Empty) +
            "&sessionCount=" + info.sessionNumber.ToString() +
            "&activeBase=" + WWW.EscapeURL(baseLevel.ToString()) +
            "&sessionSaveCount=" + info.sessionSaveNumber.ToString() +
            "&udid=" + WWW.EscapeURL(SystemInfo.deviceUniqueIdentifier) +
            "&idfa=" + info.idfa +
            "&deviceType=" + WWW.EscapeURL(SystemInfo.deviceModel) +
            "&shieldEndTime=" + ShieldTimer.ToString() +
            "&underAttack=" + isUnderAttack.ToString() +
            "&profileName=" + pName +
            "&weeklyHonorPoints=" + hpoints +
            "&country=" + GameManager.Instance.countryCode;

        return url;
    }

    /// <summary>
    /// Gets the three session files into plain text, zips them into Zip/Session.zip, then
    /// re-encrypts them. Decryption must come first so the archive holds plain JSON, and the
    /// re-encryption keeps the files on disk in their stored form. Content shorter than 6
    /// characters is left as it is, both before and after zipping.
    /// </summary>
    private void ZipTheSessionFiles()
    {
        string baseSession1 = Utility.DataPathWithDirectory("ServerDB") + "/BaseSession1.json";
        if (File.Exists(baseSession1))
        {
            string baseUser1Data = File.ReadAllText(baseSession1);

            if (baseUser1Data.Length >= 6)
            {
                if (GameConstants.FILE_ENCRYPTION_ENABLED == true)
                    baseUser1Data = AESCryptography.Decrypt(baseUser1Data);

                File.WriteAllText(baseSession1, baseUser1Data);
            }
        }

        string inactiveBase1 = Utility.DataPathWithDirectory("ServerDB") + "/InactiveBase1.json";
        if (File.Exists(inactiveBase1))
        {
            string inactiveBase1Data = File.ReadAllText(inactiveBase1);

            if (inactiveBase1Data.Length >= 6)
            {
                if (GameConstants.FILE_ENCRYPTION_ENABLED == true)
                    inactiveBase1Data = AESCryptography.Decrypt(inactiveBase1Data);

                File.WriteAllText(inactiveBase1, inactiveBase1Data);
            }
        }

        string gameSession = Utility.DataPathWithDirectory("ServerDB") + "/GameSession.json";
        if (File.Exists(gameSession))
        {
            string gameSessionData = File.ReadAllText(gameSession);

            if (gameSessionData.Length >= 6)
            {
                if (GameConstants.FILE_ENCRYPTION_ENABLED == true)
                    gameSessionData = AESCryptography.Decrypt(gameSessionData);

                File.WriteAllText(gameSession, gameSessionData);
            }
        }


        // All three paths are passed whether or not each file exists.
        ZipUtil.Zip(Utility.DataPathWithDirectory("Zip") + "/Session.zip",
            new string[] { Utility.DataPathWithDirectory("ServerDB") + "/GameSession.json",
                            Utility.DataPathWithDirectory("ServerDB") + "/BaseSession1.json",
                            Utility.DataPathWithDirectory("ServerDB") + "/InactiveBase1.json" });


        if (File.Exists(Utility.DataPathWithDirectory("ServerDB") + "/BaseSession1.json"))
        {
            if (File.Exists(baseSession1))
            {
                string baseUser1Data = File.ReadAllText(baseSession1);

                if (baseUser1Data.Length >= 6)
                {
                    if (GameConstants.FILE_ENCRYPTION_ENABLED == true)
                        baseUser1Data = AESCryptography.Encrypt(baseUser1Data);

                    File.WriteAllText(baseSession1, baseUser1Data);
                }
            }
        }

        if (File.Exists(Utility.DataPathWithDirectory("ServerDB") + "/InactiveBase1.json"))
        {
            if (File.Exists(inactiveBase1))
            {
                string inactiveBase1Data = File.ReadAllText(inactiveBase1);

                if (inactiveBase1Data.Length >= 6)
                {
                    if (GameConstants.FILE_ENCRYPTION_ENABLED == true)
                        inactiveBase1Data = AESCryptography.Encrypt(inactiveBase1Data);

                    File.WriteAllText(inactiveBase1, inactiveBase1Data);
                }
            }
        }

        if (File.Exists(Utility.DataPathWithDirectory("ServerDB") + "/GameSession.json"))
        {
            if (File.Exists(gameSession))
            {
                string gameSessionData = File.ReadAllText(gameSession);

                if (gameSessionData.Length >= 6)
                {
                    if (GameConstants.FILE_ENCRYPTION_ENABLED == true)
                        gameSessionData = AESCryptography.Encrypt(gameSessionData);

                    File.WriteAllText(gameSession, gameSessionData);
                }
            }
        }
    }

    public void SaveOffline()
    {
        StartCoroutine(SaveOfflineCoroutine());
    }

    IEnumerator SaveOfflineCoroutine()
    {
        yield return null;
    }

    /// <summary>
    /// Completion half of the non-coroutine upload. On success it stops the timer, disposes the
    /// request and reports UPLOAD_SESSION_SUCCESS. On failure it reports nothing.
    /// SetTimeOutForRequest has no case for UPLOAD_SESSION_FAILED, so a timed-out upload is only
    /// disposed.
    /// </summary>
    private IEnumerator WaitForRequest(WWW www)
    {
        yield return www;
        if (www != null)
        {
            if (string.IsNullOrEmpty(www.error) && IsSuccess(www.text))
            {
                if (timeOutCoroutine != null)
                {
                    StopCoroutine(timeOutCoroutine);
                }

                if (www != null)
                    www.Dispose();
                www = null;
                SKStatusCallback(APIStatus.UPLOAD_SESSION_SUCCESS);
            }
            // Waits 10 seconds after the response before the coroutine ends. No status depends on
            // this delay.
            yield return new WaitForSeconds(10);
        }
    }
    /// <summary>
    /// Same upload as UploadUserSessionWithCoroutine, but it returns at once and leaves completion
    /// to WaitForRequest, so the caller cannot wait on it.
    /// </summary>
    private void UploadingSessionWithoutCoroutine()
    {
        ZipTheSessionFiles();

        WWWForm form = new WWWForm();

        if (File.Exists(Utility.DataPathWithDirectory("Zip") + "/Session.zip"))
        {
            form.AddBinaryData("staticFile", File.ReadAllBytes(Utility.DataPathWithDirectory("Zip") + "/Session.zip"), "GameSession.zip");
        }

        string url = GetURLStringForSessionUpload();

        WWW www = new WWW(url, form);
        timeOutCoroutine = StartCoroutine(SetTimeOutForRequest(www, APIStatus.UPLOAD_SESSION_FAILED));
        StartCoroutine(WaitForRequest(www));
    }

    /// <summary>
    /// true runs the version that reports both success and failure. false runs the fire-and-forget
    /// version.
    /// </summary>
    public void UploadUserSession(bool useCoroutine)
    {
        if(useCoroutine == true)
        {
            StartCoroutine(UploadUserSessionWithCoroutine());
        }
        else
        {
            UploadingSessionWithoutCoroutine();
        }
    }
    
    /// <summary>
    /// Public so that callers can yield on it and wait for the upload. It zips the session,
    /// attaches the archive as "staticFile", and reports UPLOAD_SESSION_SUCCESS or
    /// UPLOAD_SESSION_FAILED.
    /// </summary>
    public IEnumerator UploadUserSessionWithCoroutine()
    {
        ZipTheSessionFiles();

        WWWForm form = new WWWForm();

        // When no archive was produced, the request is still sent, with stats only and no file.
        if (File.Exists(Utility.DataPathWithDirectory("Zip") + "/Session.zip"))
        {
            form.AddBinaryData("staticFile", File.ReadAllBytes(Utility.DataPathWithDirectory("Zip") + "/Session.zip"), "GameSession.zip");
        }

        string url = GetURLStringForSessionUpload();

        WWW www = new WWW(url, form);
        timeOutCoroutine = StartCoroutine(SetTimeOutForRequest(www, APIStatus.UPLOAD_SESSION_FAILED));

        yield return www;
        if (www != null)
        {
            Debug.Log("UploadingSession URL : " + www.text);
            

            if (string.IsNullOrEmpty(www.error) && IsSuccess(www.text) )
            {
                StopCoroutine(timeOutCoroutine);
                if (www != null)
                    www.Dispose();
                www = null;
                SKStatusCallback(APIStatus.UPLOAD_SESSION_SUCCESS);
            }
            else
            {
                StopCoroutine(timeOutCoroutine);
                if (www != null)
                    www.Dispose();
                www = null;
                SKStatusCallback(APIStatus.UPLOAD_SESSION_FAILED);
            }
        }
    }
    #endregion

    #region Launch

    /// <summary>
    /// Runs once launch is allowed. It resumes the session, stamps the running app version, starts
    /// a new session number with its save count reset (7 becomes 8 with save count 0), saves
    /// userInfo, and removes the Zip working folder with everything in it.
    /// </summary>
    private void OnGameSceneLoadingStart()
    {
        GameManager.Instance.gameSessionHandler.ResumeUserSession();

        UserInfo info = GameManager.Instance.gameSessionHandler.userInfo;
        info.gameVersion = GameManager.Instance.currentGameVersion;
        info.sessionNumber = info.sessionNumber + 1;
        info.sessionSaveNumber = 0;
        UserInfo.SaveToFile(info);

        Directory.Delete(Utility.DataPathWithDirectory("Zip"), true);
    }

    #endregion

    #region Error Handling

    /// <summary>
    /// The single button retries the recorded failed step through TryAgainAction, 8 seconds after
    /// dismissal.
    /// </summary>
    private void ShowErrorMessage(string title, string message)
    {
        GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(title, message, null, "RETRY", AlertType.NormalOkAlert);
        GameManager.Instance.uiManager.AlertControllerInstance.AlertDismissAction += TryAgainAction;
    }

    /// <summary>
    /// Dismiss handler for the NO_INTERNET alert. It unsubscribes, then re-runs the offline check
    /// after 8 seconds. That check retries the failed step if the connection has returned.
    /// </summary>
    private void NetworkRetry(bool status, bool isBack)
    {
        GameManager.Instance.uiManager.AlertControllerInstance.AlertDismissAction -= NetworkRetry;
        Debug.Log("retry for network");
        // Invoke looks the method up by name, so renaming CheckAndLaunchGameInOfflineMode breaks
        // this retry.
        Invoke("CheckAndLaunchGameInOfflineMode", 8);
    }
    
    private void TryAgainAction(bool status, bool isBack)
    {
        GameManager.Instance.uiManager.AlertControllerInstance.AlertDismissAction -= TryAgainAction;
        // Invoke by name, like NetworkRetry, so RetryForTheFailedRequest must keep this name.
        Invoke("RetryForTheFailedRequest", 8);
    }

    /// <summary>
    /// Re-runs the step recorded in currentlyFailedRequest. User-details failures wait 1 second
    /// through Invoke, and USER_OFFLINE_FAILED also re-runs user details rather than the logout
    /// call. Any status not listed here does nothing. That covers uploads, support mail,
    /// leaderboards and replays.
    /// </summary>
    private void RetryForTheFailedRequest()
    {
        switch (currentlyFailedRequest)
        {
            case APIStatus.USER_DETAILS_FAILED:
                Invoke("GetCurrentUserDetails", 1);
                break;
            case APIStatus.USER_OFFLINE_FAILED:
                Invoke("GetCurrentUserDetails", 1);
                break;
            
            case APIStatus.ADD_USER_FAILED:
                AddUser();
                break;
            // Without a connection, saved game info allows an offline launch. Otherwise the error
            // alert is shown again, and its retry comes back here.
            case APIStatus.DOWNLOAD_GAMEINFO_FAILED:
                if (InternetValidator.Instance.IsInternetAvailable == true)
                    DownloadGameInfo();
                else
                {
                    if (Utility.CanPlayOffline() == true)
                    {
                        ReadGameInfo();
                        SKStatusCallback(APIStatus.READYTO_LAUNCH_GAME);
                    }
                    else
                    {
                        currentlyFailedRequest = APIStatus.DOWNLOAD_GAMEINFO_FAILED;
                        ShowErrorMessage(LocalizationManager.Instance.GetText("alert"), LocalizationManager.Instance.GetText("internetUnavailable"));
                    }
                }
                break;
            // Offline without saved data for offline play, nothing is shown and the flow waits for
            // another trigger.
            case APIStatus.DOWNLOAD_SESSION_FAILED:
                if (InternetValidator.Instance.IsInternetAvailable == true)
                    DownloadUserSession();
                else
                {
                    if (Utility.CanPlayOffline() == true)
                    {
                        ReadGameInfo();
                        SKStatusCallback(APIStatus.READYTO_LAUNCH_GAME);
                    }
                }
                break;
        }
    }

    #endregion

    #region Status Callback
    /// <summary>
    /// Central dispatcher. Success statuses start the next launch step. Failure statuses record the
    /// failed step and go to the offline-launch check. Statuses not listed, such as
    /// USER_OFFLINE_SUCCESS, leaderboard, replay and support-mail results, have no effect. The
    /// message and url arguments are not read.
    /// </summary>
    private void SKStatusCallback(APIStatus status, string message = null, string url = null)
    {
        UserInfo info = GameManager.Instance.gameSessionHandler.userInfo;
        switch (status)
        {
            case APIStatus.USER_DETAILS_SUCCESS:
                if (info != null)
                {
                    UserInfo.SaveToFile(info);
                }
                break;
            case APIStatus.USER_DETAILS_FAILED:
                currentlyFailedRequest = APIStatus.USER_DETAILS_FAILED;
                CheckAndLaunchGameInOfflineMode();
                break;
            case APIStatus.ADD_USER_SUCCESS:
                CheckAndDownloadGameInfo();
                break;
            case APIStatus.ADD_USER_FAILED:
                currentlyFailedRequest = APIStatus.ADD_USER_FAILED;
                CheckAndLaunchGameInOfflineMode();
                break;
            // Records the downloaded version and current language and clears the language-switch
            // flag. Without this, CheckAndDownloadGameInfo would download again on the next
            // launch.
            case APIStatus.DOWNLOAD_GAMEINFO_SUCCESS:
                RefineGameInfo();
                info.gameInfoVersion = serverGameInfoVersion;
                info.currentLanguage = LocalizationManager.Instance.GetCurrentLanguage();
                PlayerPrefs.SetInt("LanguageSwitched", 0);
                CheckAndDownloadSession();
                break;
            case APIStatus.DOWNLOAD_GAMEINFO_FAILED:
                currentlyFailedRequest = APIStatus.DOWNLOAD_GAMEINFO_FAILED;
                CheckAndLaunchGameInOfflineMode();
                break;
            case APIStatus.UPLOAD_SESSION_SUCCESS:
                {
                    if (File.Exists(Utility.DataPathWithDirectory("Zip")))
                    {
                        File.Delete(Utility.DataPathWithDirectory("Zip"));
                    }
                }
                break;
            case APIStatus.UPLOAD_SESSION_FAILED:
                break;
            // Adopts the server's session count. OnGameSceneLoadingStart then adds one, so server
            // count 12 becomes 13 locally at launch.
            case APIStatus.DOWNLOAD_SESSION_SUCESS:
                info.sessionNumber = serverSessionCount;
                break;
            case APIStatus.DOWNLOAD_SESSION_FAILED:
                currentlyFailedRequest = APIStatus.DOWNLOAD_SESSION_FAILED;
                CheckAndLaunchGameInOfflineMode();
                break;
            // Shows the no-connection alert. NetworkRetry handles its dismissal, and any PvP
            // search animation is hidden because this status is also reached from PvP-related
            // calls.
            case APIStatus.NO_INTERNET:
                GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("noInternet"),
                    LocalizationManager.Instance.GetText("internetUnavailable"), LocalizationManager.Instance.GetText("retry"),
                    LocalizationManager.Instance.GetText("retry"), AlertType.NormalOkAlert);
                GameManager.Instance.uiManager.AlertControllerInstance.AlertDismissAction += NetworkRetry;
                GameManager.Instance.pvpController.HideSearchAnim();
                break;
            // The version check runs before OnGameSceneLoadingStart, so a blocked launch neither
            // bumps the session number nor calls the launch callback.
            case APIStatus.READYTO_LAUNCH_GAME:
                if (CheckIfGameNotAllowedOnLaunch())
                {
                    return;
                }
                OnGameSceneLoadingStart();
                if (callBack != null)
                    callBack();
                break;
            // The localized text is upper-cased and "#" is replaced with the remaining seconds.
            // Example: with underAttackTime 110, "... # ..." becomes "... 110 ...".
            case APIStatus.USER_UNDER_ATTACK:
                string origContent = LocalizationManager.Instance.GetText("youAreUnderAttack").ToUpper();
                string newContent  = origContent;
                newContent         = newContent.Replace("#", underAttackTime.ToString());
                GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("alert"),
                    newContent, LocalizationManager.Instance.GetText("retry"),
                    LocalizationManager.Instance.GetText("retry"), AlertType.NormalOkAlert);
                GameManager.Instance.uiManager.AlertControllerInstance.AlertDismissAction += UnderAttackRetry;
                break;
        }
    }

    /// <summary>
    /// Polls user details again 1 second after the under-attack alert closes. This repeats until
    /// the attack window has passed.
    /// </summary>
    private void UnderAttackRetry(bool status, bool isBack)
    {
        GameManager.Instance.uiManager.AlertControllerInstance.AlertDismissAction -= UnderAttackRetry;
        Invoke("GetCurrentUserDetails", 1);
    }

    /// <summary>
    /// ZipUtil runs synchronously on the coroutine's first step, so the frame that starts it does
    /// all the work. The yield only lets callers wait on it as a coroutine.
    /// </summary>
    public IEnumerator ZipFile(string outputZipFilePath, string[] filesToZip)
    {
        ZipUtil.Zip(outputZipFilePath, filesToZip);
        yield return true;
    }

    /// <summary>
    /// Extraction happens synchronously on the first step. Callers that yield on
    /// StartCoroutine(UnzipFile(...)) therefore resume with the files already written.
    /// </summary>
    public IEnumerator UnzipFile(string filePath, string outputUnzipPath)
    {
        ZipUtil.Unzip(filePath, outputUnzipPath);
        yield return null;
    }

    /// <summary>
    /// Clears every PlayerPrefs key at once, before the server replies. Local data files are
    /// removed only if the server reports success.
    /// </summary>
    public void DeleteUser()
    {
        PlayerPrefs.DeleteAll();
        StartCoroutine(DeletingUser());
    }

    /// <summary>
    /// No timeout timer is attached. On success the whole persistent data folder is deleted
    /// recursively.
    /// </summary>
    private IEnumerator DeletingUser()
    {
        string url = null;
        url = GameConstants.URL_PREFIX + "/users/delete.json?username=" + Username;

        WWW www = new WWW(url);
        yield return www;
        if (string.IsNullOrEmpty(www.error) && IsSuccess(www.text))
        {
            Debug.Log("DeletingUser URL : " + www.text);
            Directory.Delete(Application.persistentDataPath, true);
        }
    }

    #endregion


    /// <summary>
    /// With a callback, the caller gets true or false. Without one, the SEND_SUPPORT_MAIL statuses
    /// have no case in SKStatusCallback, so nothing visible happens. Offline, the NO_INTERNET alert
    /// is shown.
    /// </summary>
    public void SendSupportMail(string emailId, string subject, string description, Action<bool> callBack = null)
    {
        if (InternetValidator.Instance.IsInternetAvailable == true)
        {
            StartCoroutine(SendingSupportMail(emailId, subject, description, callBack));
        }
        else
        {
            currentlyFailedRequest = APIStatus.SEND_SUPPORT_MAIL_FAILED;
            SKStatusCallback(APIStatus.NO_INTERNET);
        }
    }

    public IEnumerator SendingSupportMail(string emailId, string subject, string description, Action<bool> callBack = null)
    {
        string devOS = SystemInfo.operatingSystem.ToString();
        string deviceType = SystemInfo.deviceType.ToString();

        string url = GameConstants.URL_PREFIX + "/support/send.json?"
                     + "username=" + Username
             + "&udid=" + GameManager.Instance.gameSessionHandler.userInfo.udid
             + "&name=" + GameManager.Instance.gameSessionHandler.userInfo.profileName
             + "&email=" + WWW.EscapeURL(emailId)
             + "&subject=" + subject
             + "&description=" + WWW.EscapeURL(description)
             + "&appVersion=" + GameManager.Instance.currentGameVersion
             + "&level=" + GameManager.Instance.gameSessionHandler.level.ToString()
             + "&deviceType=" + WWW.EscapeURL(deviceType);

        WWW www = new WWW(url);
        timeOutCoroutine = StartCoroutine(SetTimeOutForRequest(www, APIStatus.SEND_SUPPORT_MAIL_FAILED));

        yield return www;
        if (www != null)
        {
            // Both outcomes stop the shared timer. If another request started after this one, that
            // request's timer is the one stopped.
            Debug.Log("Send SupportMail URL : ");

            if (string.IsNullOrEmpty(www.error) && IsSuccess(www.text))
            {
                StopCoroutine(timeOutCoroutine);
                if (www != null)
                    www.Dispose();
                www = null;
                
                if (callBack != null)
                    callBack(true);
                else
                    SKStatusCallback(APIStatus.SEND_SUPPORT_MAIL_SUCCESS);
            }
            else
            {
                StopCoroutine(timeOutCoroutine);
                if (www != null)
                    www.Dispose();
                www = null;
                
                if (callBack != null)
                    callBack(false);
                else
                    SKStatusCallback(APIStatus.SEND_SUPPORT_MAIL_FAILED);
            }
        }
    }

    #region Helpers
    /// <summary>
    /// A plain substring test on the raw body. Example: {"status":"success","x":1} passes, but
    /// {"status": "success"}, with a space, fails.
    /// </summary>
    public bool IsSuccess(string status)
    {
        return status.Contains(s_RequestSuccessString);
    }

    /// <summary>
    /// Same test, but any body containing the two characters "PK" also counts as success.
    /// UpdateUserIdWithSKName uses this looser check.
    /// </summary>
    public static bool IsAPISuccess(string status)
    {
        bool retVal = status.Contains(s_RequestSuccessString);

        if (retVal == false)
        {
            retVal = status.Contains("PK");
        }
        return retVal;
    }
    #endregion

    #region Check App Version
    /// <summary>
    /// Returns true to block launch. An empty app version blocks without any alert. A version
    /// absent from supportedAppVersions shows the update alert, whose dismissal opens the store
    /// page. The check is a substring test: "1.3" passes against "1.2.0,1.3.0".
    /// </summary>
    private bool CheckIfGameNotAllowedOnLaunch()
    {
        if (GameManager.Instance.currentGameVersion.Length <= 0)
        {
            return true;
        }
        string supportVersions = GameManager.Instance.skDataHolder.masterValues.supportedAppVersions;
        Debug.Log("CheckIfGameNotAllowedOnLaunch ..... " + GameManager.Instance.currentGameVersion);
        if (!supportVersions.Contains(GameManager.Instance.currentGameVersion))
        {
            string title   = LocalizationManager.Instance.GetText("updateRequired").ToUpper();
            string message = LocalizationManager.Instance.GetText("newVersionAvailable").ToUpper();
            GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(title,
                    message, LocalizationManager.Instance.GetText("okay").ToUpper(),
                    LocalizationManager.Instance.GetText("okay").ToUpper(), AlertType.NormalOkAlert);
            GameManager.Instance.uiManager.AlertControllerInstance.AlertDismissAction += RedirectToStore;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Opens the app's store listing once the update-required alert closes. Launch stays blocked.
    /// </summary>
    private void RedirectToStore(bool status, bool isBack)
    {
        GameManager.Instance.uiManager.AlertControllerInstance.AlertDismissAction -= RedirectToStore;
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.fenrerio.kingsman");
    }

    private void GameBlockCallBack(bool status)
    {
		
    }
    #endregion

    #region TimeOut
    /// <summary>
    /// Waits REQUEST_TIMEOUT seconds. It only acts if the request's coroutine did not stop it
    /// first: it disposes the request and reports the matching failure. Statuses with no case, such
    /// as uploads, replays, assets, curse checks and leaderboard sessions, are disposed silently.
    /// For NONE, the callback parameter receives false, and the class-level callBack used by launch
    /// is cleared.
    /// </summary>
    private IEnumerator SetTimeOutForRequest(WWW www, APIStatus status, Action<bool> callback = null)
    {
        yield return new WaitForSeconds(GameConstants.REQUEST_TIMEOUT);
        
        Debug.Log("Req Gone @: " + status + ">>>>>" +  www.url);
        if (www != null)
        {
            www.Dispose();
            www = null;
            switch (status)
            {
                case APIStatus.USER_DETAILS_FAILED:
                    SKStatusCallback(APIStatus.USER_DETAILS_FAILED);
                    break;
                case APIStatus.ADD_USER_FAILED:
                    SKStatusCallback(APIStatus.ADD_USER_FAILED);
                    break;
                case APIStatus.DOWNLOAD_GAMEINFO_FAILED:
                    SKStatusCallback(APIStatus.DOWNLOAD_GAMEINFO_FAILED);
                    break;
                case APIStatus.DOWNLOAD_SESSION_FAILED:
                    SKStatusCallback(APIStatus.DOWNLOAD_SESSION_FAILED);
                    break;
                case APIStatus.SEND_SUPPORT_MAIL_FAILED:
                    SKStatusCallback(APIStatus.SEND_SUPPORT_MAIL_FAILED);
                    break;
                case APIStatus.NONE:
                    if (callback != null)
                    {
                        callback(false);
                    }
                    callBack = null;
                    break;
            }
        }
    }
    #endregion

    #region LoginStatus
    /// <summary>
    /// Quick re-check for when the game becomes active. It calls back true when game info changed
    /// or the server session is ahead, and false otherwise or on error. It uses the same ordering
    /// as CheckAndDownloadSession but without the offline-flag and file-size checks. Locals shadow
    /// the fields, so only ServerStartupTime is updated here. No timeout timer is used.
    /// </summary>
    public IEnumerator CheckForUpdatesFromSkOnGameActive(Action<bool> callBack)
    {
        UserInfo info = GameManager.Instance.gameSessionHandler.userInfo;
        string idfa = string.Empty;
        string url = GameConstants.URL_PREFIX + "/game-info/latest-version.json?" +
                "username=" + Username + "&useridfa=" + idfa;
        WWW www = new WWW(url);
        yield return www;
        if (www != null)
        {
            if (string.IsNullOrEmpty(www.error) && IsSuccess(www.text))
            {
                Dictionary<string, object> response = Json.Deserialize(www.text) as Dictionary<string, object>;
                string gameInfoVersion = Convert.ToString(response["version"]);

                // "version", "manuallyModified", "level" and "isUserSessionExists" must be
                // present, or the parse throws and the callback never runs.
                int manuallyModified = int.Parse(response["manuallyModified"].ToString());
                int serverLevel = int.Parse(response["level"].ToString());

                int serverSessionCount = 0;
                int sessionSaveCountFromServer = 0;
                
                if (response.ContainsKey("sessionCount"))
                {
                    serverSessionCount = int.Parse(response["sessionCount"].ToString());
                }
                if (response.ContainsKey("sessionSaveCount"))
                {
                    sessionSaveCountFromServer = int.Parse(response["sessionSaveCount"].ToString());
                }
                bool isUserSessionExists = Convert.ToBoolean(response["isUserSessionExists"]);

                if (response.ContainsKey("ts"))
                {
                    ServerTimer.Instance.ServerStartupTime = Convert.ToInt32(response["ts"]);
                }

                // A different game-info version alone is enough to answer true, before any session
                // comparison.
                if (!gameInfoVersion.Equals(info.gameInfoVersion))
                {
                    if(callBack != null)
                    {
                        callBack(true);
                    }
                    callBack = null;
                }
                else if (isUserSessionExists)
                {
                    bool fetchFromServer = false;
                    if (manuallyModified != 0)
                    {
                        fetchFromServer = true;
                    }
                    else if (!File.Exists(Utility.DataPathWithDirectory("ServerDB") + "/GameSession.json"))
                    {
                        fetchFromServer = true;
                    }
                    else if (serverLevel > info.userGameLevel)
                    {
                        fetchFromServer = true;
                    }
                    else if (serverLevel == info.userGameLevel && serverSessionCount > info.sessionNumber)
                    {
                        fetchFromServer = true;
                    }
                    else if (serverLevel == info.userGameLevel && serverSessionCount == info.sessionNumber &&
                             sessionSaveCountFromServer > info.sessionSaveNumber)
                    {
                        fetchFromServer = true;
                    }
                    else
                    {
                        fetchFromServer = false;
                    }

                    if (fetchFromServer)
                    {
                        if (callBack != null)
                        {
                            callBack(true);
                        }
                        callBack = null;
                    }
                    else
                    {
                        if (callBack != null)
                        {
                            callBack(false);
                        }
                        callBack = null;
                    }
                }
                else
                {
                    if (callBack != null)
                    {
                        callBack(false);
                    }
                    callBack = null;
                }
            }
            else
            {
                if (callBack != null)
                {
                    callBack(false);
                }
                callBack = null;
            }
        }
        else
        {
            if (callBack != null)
            {
                callBack(false);
            }
            callBack = null;
        }
    }

    /// <summary>
    /// Links updatedId to the current account through the login endpoint's facebookId parameter. It
    /// only does this when no third-party id is set and updatedId differs from the device udid;
    /// otherwise it calls back false at once. Any running timer is stopped and replaced by one
    /// carrying the caller's status and callback, so for NONE a timeout also reports false.
    /// </summary>
    private IEnumerator UpdateUserIdWithSKName(string currentId, string updatedId, APIStatus apiStatus, System.Action<bool> callBack)
    {
        UserInfo info = GameManager.Instance.gameSessionHandler.userInfo;

        if (string.IsNullOrEmpty(info.thirdPartyUDId) && updatedId != info.udid)
        {
            string url = GameConstants.URL_PREFIX + "/users/login.json?username=" + currentId +
                 "&deviceId=" + info.udid + "&facebookId=" + updatedId;

          
            url += "&platform=" + WWW.EscapeURL("Android");

            WWW www = new WWW(url);

            if (timeOutCoroutine != null)
            {
                StopCoroutine(timeOutCoroutine);
            }
            timeOutCoroutine = null;

            timeOutCoroutine = StartCoroutine(SetTimeOutForRequest(www, apiStatus, callBack));

            yield return www;
            if (www != null)
            {
                if (timeOutCoroutine != null)
                {
                    StopCoroutine(timeOutCoroutine);
                }
                timeOutCoroutine = null;
                Debug.Log("AddingUser URL : " );

                if (string.IsNullOrEmpty(www.error) && IsAPISuccess(www.text))
                {
                    if (www != null)
                        www.Dispose();
                    www = null;

                    if (callBack != null)
                    {
                        callBack(true);
                    }
                }
                else
                {
                    if (www != null)
                        www.Dispose();
                    www = null;

                    if(callBack != null)
                    {
                        callBack(false);
                    }
                }
            }
            else
            {
                if(callBack != null)
                {
                    callBack(false);
                }
            }
        }
        else
        {
            if(callBack != null)
            {
                callBack(false);
            }
        }
    }
    #endregion LoginStatus

    #region UpdateOfflineStatusToSK
    /// <summary>
    /// Offline, USER_OFFLINE_FAILED is recorded and reported. SKStatusCallback has no case for it,
    /// and a later retry re-runs user details.
    /// </summary>
    public void updateOfflineStatus()
    {
        if (InternetValidator.Instance.IsInternetAvailable == true)
        {
            StartCoroutine(UpdateOfflineStatusToSK());
        }
        else
        {
            currentlyFailedRequest = APIStatus.USER_OFFLINE_FAILED;
            SKStatusCallback(APIStatus.USER_OFFLINE_FAILED);
        }
    }

    /// <summary>
    /// Logout call with no timeout timer. Neither result status has a handler in SKStatusCallback.
    /// </summary>
    IEnumerator UpdateOfflineStatusToSK()
    {
        string url = GameConstants.URL_PREFIX + "/users/logoutUser.json?"
         + "username=" + Username;

        WWW www = new WWW(url);

        yield return www;
        if (www != null)
        {
            if (string.IsNullOrEmpty(www.error) && IsSuccess(www.text))
            {
                if (www != null)
                    www.Dispose();
                www = null;
                SKStatusCallback(APIStatus.USER_OFFLINE_SUCCESS);

            }
            else
            {
                if (www != null)
                    www.Dispose();
                www = null;
                SKStatusCallback(APIStatus.USER_OFFLINE_FAILED);
            }
        }
        else
        {
            SKStatusCallback(APIStatus.USER_OFFLINE_FAILED);
        }
    }

    #endregion

    #region Assets

    /// <summary>
    /// Downloads the HD sprite archive for one object code and extracts it into SK_Images/. Its
    /// result statuses have no handler in SKStatusCallback.
    /// </summary>
    private IEnumerator DownloadImageWithObjectCode(string objectCode)
    {
        string url = GameConstants.URL_PREFIX + "/sprites/get.json?" +
          "username=" + Username + "&code=" + objectCode + "&quality=hd";
        WWW www = new WWW(url);
        timeOutCoroutine = StartCoroutine(SetTimeOutForRequest(www, APIStatus.DOWNLOAD_GAME_ASSET_FAILED));

        yield return www;
        if (www != null)
        {
            if (string.IsNullOrEmpty(www.error))
            {
                File.WriteAllBytes(Utility.DataPathWithDirectory("Zip") + "/Images.zip", www.bytes);

                if (File.Exists(Utility.DataPathWithDirectory("Zip") + "/Images.zip"))
                {
                    yield return StartCoroutine(UnzipFile(Utility.DataPathWithDirectory("Zip") + "/Images.zip",
                        Utility.DataPathWithDirectory("SK_Images/")));
                    StopCoroutine(timeOutCoroutine);
                    if (www != null)
                        www.Dispose();
                    www = null;
                    SKStatusCallback(APIStatus.DOWNLOAD_GAME_ASSET_SUCCESS);

                }
                else
                {
                    StopCoroutine(timeOutCoroutine);
                    if (www != null)
                        www.Dispose();
                    www = null;
                    SKStatusCallback(APIStatus.DOWNLOAD_GAME_ASSET_FAILED);
                }
            }
            else
            {
                StopCoroutine(timeOutCoroutine);
                if (www != null)
                    www.Dispose();
                www = null;
                SKStatusCallback(APIStatus.DOWNLOAD_GAME_ASSET_FAILED);
            }
        }
    }
    #endregion Assets

  

   #region cursewords
    /// <summary>
    /// Without a connection, the callback gets true, so the word is treated as containing a curse
    /// word when it cannot be checked.
    /// </summary>
    public void CheckForCurseInWord(string word,Action<bool> callBack = null)
    {
        if (InternetValidator.Instance.IsInternetAvailable == true)
        {
            StartCoroutine(CheckCurseWord(word, callBack));
        }
        else
        {
            if (callBack != null)
                callBack(true);
        }
    }

    /// <summary>
    /// Sends the text to an external profanity-filter service and treats any "*" in the returned
    /// "result" as a match. Example: "hello" back unchanged gives false, and a masked reply gives
    /// true. Input that already contains "*" also gives true. On error or timeout the callback is
    /// never called.
    /// </summary>
    private IEnumerator CheckCurseWord(string objectCode, Action<bool> callBack)
    {
        string url = "http://www.purgomalum.com/service/json?text=" + objectCode;
        WWW www = new WWW(url);
        timeOutCoroutine = StartCoroutine(SetTimeOutForRequest(www, APIStatus.CHECK_CURSE_WORD));
        
        yield return www;

        if (www != null && string.IsNullOrEmpty(www.error) && www.text != null)
        {
            Dictionary<string, object> response = Json.Deserialize(www.text) as Dictionary<string, object>;
            string result = response["result"] as string;
            bool foundCurseWord = false;

            if (result.Contains("*")) foundCurseWord = true;
                
            if (callBack != null)
            {
                callBack(foundCurseWord);
            }
        }
    }
    #endregion cursewords

    #region LeaderBoardInfo
    /// <summary>
    /// Offline, DOWNLOAD_LEADERBOARD is reported, which SKStatusCallback does not handle, and the
    /// callback is not called.
    /// </summary>
    public void GetLeaderBoardInfo(Action<bool> callBack = null)
    {
        if (InternetValidator.Instance.IsInternetAvailable == true)
            StartCoroutine(GetLeaderBoardInfoFromServer(callBack));
        else
        {
            currentlyFailedRequest = APIStatus.DOWNLOAD_LEADERBOARD;
            SKStatusCallback(APIStatus.DOWNLOAD_LEADERBOARD);
        }
    }

    /// <summary>
    /// Requests page 1 with count 1. On success the parsed response replaces leaderBoardInfo and
    /// the callback gets true. On failure nothing is called. No timeout timer is used.
    /// </summary>
    private IEnumerator GetLeaderBoardInfoFromServer(System.Action<bool> callBack)
    {
        string page = "1";
        string count = "1";

        string url = GameConstants.URL_PREFIX + "/users/leader-board.json?username=" + Username + "&page=" + page + "&count=" + count;

        WWW www = new WWW(url);
        yield return www;
        if (www != null && string.IsNullOrEmpty(www.error) && www.text != null )
        {
            Dictionary<string, object> response = Json.Deserialize(www.text) as Dictionary<string, object>;
            if (www != null)
                www.Dispose();
            www = null;
            leaderBoardInfo = new Dictionary<string, object>();
            leaderBoardInfo = response;
            if (callBack != null)
            {
                callBack(true);
            }
        }
    }

    /// <summary>
    /// Offline, the failure status is reported, which SKStatusCallback does not handle, and the
    /// callback is not called.
    /// </summary>
    public void CheckAndDownloadLeaderBoardSession(string id, System.Action<bool> callBack = null)
    {
        if (InternetValidator.Instance.IsInternetAvailable == true)
        {
            StartCoroutine(DownloadingLeaderBoardSession(id, callBack));
        }
        else
        {
            currentlyFailedRequest = APIStatus.DOWNLOAD_LEADERBOARD_SESSION_FAILED;
            SKStatusCallback(APIStatus.DOWNLOAD_LEADERBOARD_SESSION_FAILED);
        }
    }

    /// <summary>
    /// Fetches another player's session through the same endpoint used for this player's own
    /// session, and extracts it into LocalDB/PvpUsers without re-encrypting. It writes to the same
    /// Zip/Session.zip path as the player's own session transfers.
    /// </summary>
    public IEnumerator DownloadingLeaderBoardSession(string user, System.Action<bool> callBack = null)
    {
        string url = GameConstants.URL_PREFIX + "/users/get-static-session.json?username=" + user;

        WWW www = new WWW(url);

        timeOutCoroutine = StartCoroutine(SetTimeOutForRequest(www, APIStatus.DOWNLOAD_LEADERBOARD_SESSION_FAILED));

        yield return www;

        if (www != null)
        {
            Debug.Log("DownloadingSession URL : ");

            if (string.IsNullOrEmpty(www.error))
            {
                File.WriteAllBytes(Utility.DataPathWithDirectory("Zip") + "/Session.zip", www.bytes);

                if (File.Exists(Utility.DataPathWithDirectory("Zip") + "/Session.zip"))
                {
                    yield return StartCoroutine(UnzipFile(Utility.DataPathWithDirectory("Zip") + "/Session.zip",
                        Utility.DataPathWithDirectory("LocalDB/PvpUsers")));
                    
                    StopCoroutine(timeOutCoroutine);
                    if (www != null)
                        www.Dispose();
                    www = null;

                    if (callBack != null)
                    {
                        callBack(true);
                    }
                    else
                    {
                        SKStatusCallback(APIStatus.DOWNLOAD_LEADERBOARD_SESSION);
                    }


                }
                else
                {
                    StopCoroutine(timeOutCoroutine);
                    if (www != null)
                        www.Dispose();
                    www = null;

                    if (callBack != null)
                    {
                        callBack(false);
                    }
                    else
                    {
                        SKStatusCallback(APIStatus.DOWNLOAD_LEADERBOARD_SESSION_FAILED);
                    }
                }
            }
            else
            {
                StopCoroutine(timeOutCoroutine);
                if (www != null)
                    www.Dispose();
                www = null;
                
                if (callBack != null)
                {
                    callBack(false);
                }
                else
                {
                    SKStatusCallback(APIStatus.DOWNLOAD_LEADERBOARD_SESSION_FAILED);
                }
            }
        }
    }
    #endregion

    #region Upload Replay
    /// <summary>
    /// Resets the retry counter so each call gets one automatic retry. Offline,
    /// UPLOAD_REPLAY_FAILED is reported, which SKStatusCallback does not handle, and the callback
    /// is not called.
    /// </summary>
    public void UploadReplay(string battleId, Action<bool> callback = null)
    {
        currentBattleId = battleId;
        retryApiCount = 0;
        if (InternetValidator.Instance.IsInternetAvailable == true)
        {
            StartCoroutine(UploadingReplayForBattleId(battleId, callback));
        }
        else
        {
            currentlyFailedRequest = APIStatus.UPLOAD_REPLAY_FAILED;
            SKStatusCallback(APIStatus.UPLOAD_REPLAY_FAILED);
        }
    }

    /// <summary>
    /// The stale Replay.zip is deleted first so the form never carries an older archive. Without
    /// ReplayFile.json the callback gets false and nothing is sent. Otherwise ReplayFile.json and
    /// the Replay copy of BaseSession1.json are zipped and posted as "replayFile". No timeout timer
    /// is used.
    /// </summary>
    IEnumerator UploadingReplayForBattleId(string battleId, Action<bool> callback = null)
    {
        if (File.Exists(Utility.DataPathWithDirectory("Zip") + "/Replay.zip"))
        {
            File.Delete(Utility.DataPathWithDirectory("Zip") + "/Replay.zip");
        }
        
        if (!File.Exists(Utility.DataPathWithDirectory("Replay") + "/ReplayFile.json"))
        {
            if (callback != null)
                callback(false);
        }
        else
        {
            ZipUtil.Zip(Utility.DataPathWithDirectory("Zip") + "/Replay.zip",
            new string[] { Utility.DataPathWithDirectory("Replay") + "/BaseSession1.json",
                Utility.DataPathWithDirectory("Replay") + "/ReplayFile.json" });


            WWWForm form = new WWWForm();

            if (File.Exists(Utility.DataPathWithDirectory("Zip") + "/Replay.zip"))
            {
                form.AddBinaryData("replayFile", File.ReadAllBytes(Utility.DataPathWithDirectory("Zip") + "/Replay.zip"), "Replay.zip");
            }

            string url = GameConstants.URL_PREFIX + "/battle/uploadReplayFile.json?username=" + Username 
                + "&battleId=" + battleId;

            WWW www = new WWW(url, form);

            yield return www;
            if (www != null)
            {
                if (string.IsNullOrEmpty(www.error) && IsSuccess(www.text))
                {
                    Dictionary<string, object> response = Json.Deserialize(www.text) as Dictionary<string, object>;
                    Debug.Log("upload opponent replay success");

                    if (www != null)
                        www.Dispose();
                    www = null;
                    
                    if (callback != null)
                        callback(true);
                }
                else
                {
                    // The caller hears about the failure before the single automatic retry starts.
                    if (callback != null)
                        callback(false);

                    Debug.Log("upload opponent replay failed: " + www.text + " " + www.error);
                    retryFailedRequestForVideoUpload();
                }
            }
            else
            {
                Debug.Log("upload opponent replay failed: error");
                retryFailedRequestForVideoUpload();
            }
        }
    }

    /// <summary>
    /// Retries only on the first failure after UploadReplay: the count goes 0 to 1 and a retry is
    /// made, then 1 to 2 and it stops. It also needs a battle id longer than one character and a
    /// connection. The retry's callback refreshes the attack logs whatever the result.
    /// </summary>
    private void retryFailedRequestForVideoUpload()
    {
        Debug.Log("retryFailedRequestForVideoUpload");
        retryApiCount++;
        if (retryApiCount <= 1)
        {
            if (currentBattleId.Length > 1)
            {
                if (InternetValidator.Instance.IsInternetAvailable == true)
                {
                    StartCoroutine(UploadingReplayForBattleId(currentBattleId, UploadReplayForBattleIdComplete));
                }

            }
        }
    }

    private void UploadReplayForBattleIdComplete(bool status)
    {
        GameManager.Instance.pvpController.GetBattlesAttackedLogsForPlayer();
    }
    #endregion Upload

    #region Download Replay
    /// <summary>
    /// Offline, DOWNLOAD_REPLAY_FAILED is reported without a handler, and the callback is not
    /// called.
    /// </summary>
    public void DownloadReplayFile(string battleId, Action<bool> callback)
    {
        if (InternetValidator.Instance.IsInternetAvailable == true)
        {
            StartCoroutine(DownloadingReplayForBattleId(battleId, callback));
        }
        else
        {
            currentlyFailedRequest = APIStatus.DOWNLOAD_REPLAY_FAILED;
            SKStatusCallback(APIStatus.DOWNLOAD_REPLAY_FAILED);
        }
    }

    /// <summary>
    /// Downloads the replay archive for a battle and extracts it into Replay/, overwriting files an
    /// upload would zip from there. The callback replaces the status reports when given.
    /// </summary>
    public IEnumerator DownloadingReplayForBattleId(string battleId, Action<bool> callBack = null)
    {
        string url = GameConstants.URL_PREFIX + "/battle/downloadReplayFile.json?" + "username=" + Username
            + "&battleId=" + battleId;

        WWW www = new WWW(url);

        timeOutCoroutine = StartCoroutine(SetTimeOutForRequest(www, APIStatus.DOWNLOAD_REPLAY_FAILED));

        yield return www;

        if (www != null)
        {
            Debug.Log("DownloadingSession URL : ");

            if (string.IsNullOrEmpty(www.error))
            {
                File.WriteAllBytes(Utility.DataPathWithDirectory("Zip") + "/Replay.zip", www.bytes);

                if (File.Exists(Utility.DataPathWithDirectory("Zip") + "/Replay.zip"))
                {
                    yield return StartCoroutine(UnzipFile(Utility.DataPathWithDirectory("Zip") + "/Replay.zip",
                        Utility.DataPathWithDirectory("Replay/")));


                    StopCoroutine(timeOutCoroutine);

                    if (www != null)
                        www.Dispose();
                    www = null;

                    if (callBack != null)
                    {
                        callBack(true);
                    }
                    else
                    {
                        SKStatusCallback(APIStatus.DOWNLOAD_REPLAY_SUCESS);
                    }


                }
                else
                {
                    StopCoroutine(timeOutCoroutine);
                    if (www != null)
                        www.Dispose();
                    www = null;

                    if (callBack != null)
                    {
                        callBack(false);
                    }
                    else
                    {
                        SKStatusCallback(APIStatus.DOWNLOAD_REPLAY_FAILED);
                    }

                }
            }
            else
            {
                StopCoroutine(timeOutCoroutine);
                if (www != null)
                    www.Dispose();
                www = null;

                if (callBack != null)
                {
                    callBack(false);
                }
                else
                {
                    SKStatusCallback(APIStatus.DOWNLOAD_REPLAY_FAILED);
                }
            }
        }
    }
    #endregion



    #region update HonorPoint
    /// <summary>
    /// Offline, this records and reports DOWNLOAD_REPLAY_FAILED, which SKStatusCallback does not
    /// handle, so the callback is not called.
    /// </summary>
    public void UpdateHonorPointToServer(string honorPoints,string weeklyHonorPoints, Action<bool> callback)
    {
        if (InternetValidator.Instance.IsInternetAvailable == true)
        {
            StartCoroutine(uploadHonorPointsToServer(honorPoints, weeklyHonorPoints, callback));
        }
        else
        {
            currentlyFailedRequest = APIStatus.DOWNLOAD_REPLAY_FAILED;
            SKStatusCallback(APIStatus.DOWNLOAD_REPLAY_FAILED);
        }
    }

    /// <summary>
    /// The callback gets true for any response without a transport error, because the body is not
    /// checked with IsSuccess. On failure the callback is not called.
    /// </summary>
    public IEnumerator uploadHonorPointsToServer(string honorPoints,string weeklyHonorPoints, Action<bool> callBack = null)
    {
        string url = GameConstants.URL_PREFIX + "/users/addHonorPoints.json?username=" + Username + "&honorPoints=" 
            + honorPoints + "&weeklyHonorPoints=" + weeklyHonorPoints;

        WWW www = new WWW(url);

        yield return www;

        if (www != null && string.IsNullOrEmpty(www.error) && www.text != null)
        {
            Dictionary<string, object> response = Json.Deserialize(www.text) as Dictionary<string, object>;
            if (www != null)
                www.Dispose();
            www = null;

            if (callBack != null)
            {
                callBack(true);
            }
        }
    }

    #endregion

    /// <summary>
    /// Offline, DOWNLOAD_LEAGUE_LEADERBOARD is reported without a handler, and the callback is not
    /// called.
    /// </summary>
    public void GetLeagueLeaderBoardInfo(Action<bool> callBack = null, int page = 1)
    {
        if (InternetValidator.Instance.IsInternetAvailable == true)
            StartCoroutine(GetLeagueLeaderBoardInfoFromServer(callBack, page));
        else
        {
            currentlyFailedRequest = APIStatus.DOWNLOAD_LEAGUE_LEADERBOARD;
            SKStatusCallback(APIStatus.DOWNLOAD_LEAGUE_LEADERBOARD);
        }
    }

    /// <summary>
    /// Fetches one page of the weekly league board. On success the parsed response replaces
    /// leagueLeaderBoardInfo and the callback gets true. On failure nothing is called.
    /// </summary>
    private IEnumerator GetLeagueLeaderBoardInfoFromServer(System.Action<bool> callBack, int page = 1)
    {
        string count = "1";
        string url = GameConstants.URL_PREFIX + "/users/weeklyLeaderBoard.json?username=" + Username + "&page=" + page.ToString();

        WWW www = new WWW(url);
        yield return www;
        if (www != null && string.IsNullOrEmpty(www.error) && www.text != null)
        {
            Dictionary<string, object> response = Json.Deserialize(www.text) as Dictionary<string, object>;
            if (www != null)
                www.Dispose();
            www = null;
            leagueLeaderBoardInfo = new Dictionary<string, object>();
            leagueLeaderBoardInfo = response;
            if (callBack != null)
            {
                callBack(true);
            }
        }
    }

    /// <summary>
    /// Offline, DOWNLOAD_GLOBAL_LEADERBOARD is reported without a handler, and the callback is not
    /// called.
    /// </summary>
    public void GetGlobalLeaderBoardInfo(Action<bool> callBack = null, int page = 1)
    {
        if (InternetValidator.Instance.IsInternetAvailable == true)
            StartCoroutine(GetGlobalLeaderBoardInfoFromServer(callBack, page));
        else
        {
            currentlyFailedRequest = APIStatus.DOWNLOAD_GLOBAL_LEADERBOARD;
            SKStatusCallback(APIStatus.DOWNLOAD_GLOBAL_LEADERBOARD);
        }
    }

    /// <summary>
    /// Fetches one 20-entry page of the global board filtered by the device's country code. The
    /// parsed response replaces globalLeaderBoardInfo.
    /// </summary>
    private IEnumerator GetGlobalLeaderBoardInfoFromServer(System.Action<bool> callBack, int page = 1)
    {
        string limit = "20";
        string country = GameManager.Instance.countryCode;
        string url = GameConstants.URL_PREFIX + "/users/globalLeaderBoard.json?username=" + Username + "&page=" + page.ToString() + "&limit=" + limit + "&country=" + country;

        WWW www = new WWW(url);
        yield return www;
        if (www != null && string.IsNullOrEmpty(www.error) && www.text != null)
        {
            Dictionary<string, object> response = Json.Deserialize(www.text) as Dictionary<string, object>;
            if (www != null)
                www.Dispose();
            www = null;
            globalLeaderBoardInfo = new Dictionary<string, object>();
            globalLeaderBoardInfo = response;
            if (callBack != null)
            {
                callBack(true);
            }
        }
    }

    /// <summary>
    /// Only one refresh runs at a time. A second call while one is in flight returns silently, and
    /// the flag is cleared when that request gets any response.
    /// </summary>
    public void RefreshLeaderBoardStatusFromServer()
    {

        if (leaderboardRequestRunning)
            return;
        leaderboardRequestRunning = true;
        if (InternetValidator.Instance.IsInternetAvailable == true)
        {
            StartCoroutine(RefreshuserDetails());
        }
        else
        {
            leaderboardRequestRunning = false;
            currentlyFailedRequest = APIStatus.REFRESH_LEADERBAORD_TIMERS_FAILED;
            SKStatusCallback(APIStatus.REFRESH_LEADERBAORD_TIMERS_FAILED);
        }
    }

    /// <summary>
    /// Calls the same latest-version endpoint as startup, but only honor and league fields are
    /// taken. Keys missing from the response leave their previous values. The league rank, end time
    /// and id are copied into the live session, the league boards are refreshed, and the local
    /// weekly honor points are reset to 0.
    /// </summary>
    IEnumerator RefreshuserDetails()
    {
        string idfa = string.Empty;

        UserInfo info = GameManager.Instance.gameSessionHandler.userInfo;
        string url = GameConstants.URL_PREFIX + "/game-info/latest-version.json?" +
                "username="
           + Username
            + "&useridfa=" + idfa
            + "&language=" + LocalizationManager.Instance.GetCurrentLanguage()
            + "&userudid=" + SystemInfo.deviceUniqueIdentifier;
        WWW www = new WWW(url);

        yield return www;
        leaderboardRequestRunning = false;
        if (www != null && string.IsNullOrEmpty(www.error) && IsSuccess(www.text))
        {
            Dictionary<string, object> dictionary = Json.Deserialize(www.text) as Dictionary<string, object>;
            if (www != null)
                www.Dispose();
            www = null;

            if (dictionary.ContainsKey("honorPoints"))
            {
                serverHonorPoints = int.Parse(dictionary["honorPoints"].ToString());
            }
            if (dictionary.ContainsKey("whp"))
            {
                serverWHP = int.Parse(dictionary["whp"].ToString());
            }
            if (dictionary.ContainsKey("LeagueExpiry"))
            {
                leagueEndTime = long.Parse(dictionary["LeagueExpiry"].ToString());
            }
            if (dictionary.ContainsKey("lRank"))
            {
                leagueRank = int.Parse(dictionary["lRank"].ToString());
            }
            if (dictionary.ContainsKey("lgid"))
            {
                leagueCode = dictionary["lgid"].ToString();
            }

            // Without a loaded session, the fields are updated but nothing is pushed into the game
            // and weekly points are not reset.
            if (GameManager.Instance.gameSessionHandler != null && GameManager.Instance.gameSessionHandler.gameSession != null)
            {
                GameManager.Instance.gameSessionHandler.gameSession.currentLeagueRank = leagueRank;
                GameManager.Instance.gameSessionHandler.gameSession.currentLeagueEndTimeStamp = leagueEndTime;
                GameManager.Instance.gameSessionHandler.gameSession.currentLeagueid = leagueCode;

                GameManager.Instance.refreshLeagueLeaderBoards();
                GameManager.Instance.gameSessionHandler.weeklyHonorPoints = 0;
            }
            
        }
    }
}
