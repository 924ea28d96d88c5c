/*
 * Schedules Android local reminders for the daily reward, a two-day return and full energy when
 * the app is paused, and cancels them on start and on resume. Each scheduled ID is kept in
 * PlayerPrefs under a numbered slot, with a slot count, so the next session can cancel it. The
 * opt-in flag is also stored in PlayerPrefs. Enabling it subscribes once to Firebase Messaging
 * token events, and the first token received is uploaded to the game server by a coroutine.
 * showNotificationAlert asks the player to opt in at most twice.
 */
using UnityEngine;
using System.Collections;
using Firebase.Messaging;

/// <summary>
/// Notification manager.
/// </summary>
public class PushNotifications : MonoBehaviour
{

	/// <summary>
	/// Guards the Firebase event subscription so the handlers are added at most once per component
	/// instance; it is not persisted.
	/// </summary>
	private bool isInitialized = false;
	/// <summary>
	/// Only the first token is kept, because OnTokenReceived stores a token only while this is
	/// empty.
	/// </summary>
	private string deviceToken = string.Empty;
	/// <summary>
	/// The instance.
	/// </summary>
	static PushNotifications instance;
	void Awake()
	{
		// Keeps the object across scene loads so the pause and resume callbacks that drive
		// scheduling keep arriving.
		DontDestroyOnLoad(gameObject);
	}
	void Start()
	{
		CancelAllNotifications();
	}
	void OnApplicationPause(bool isPaused)
	{
		// Reminders exist only while the app is in the background: they are scheduled on pause and
		// cleared on resume.
		if (isPaused)
		{
			RegisterNotification();
		}
		else
		{
			CancelAllNotifications();
		}
	}
	void OnApplicationQuit()
	{
	}


	void setDailyRewardsNotification()
	{
		if (GameManager.Instance.gameSessionHandler == null)
		{
			return;
		}
		if (GameManager.Instance.gameSessionHandler.gameSession == null)
		{
			return;
		}
		// Seconds until the next reward, found as the period minus the time elapsed since the last
		// claim; with a period of 86400 and 3600 elapsed, t is 82800.
		long t = ServerTimer.Instance.ServerTimeStamp - GameManager.Instance.gameSessionHandler.gameSession.dailyReward.lastRewardTimeStamp;
		t = GameConstants.DAILY_REWARDS_TIME - t;
		if (GameConstants.PUSH_DR_CHEAT)
		{
			t = GameManager.Instance.skDataHolder.masterValues.localNotificationTime;
		}
		// A reward that is already due (t zero or negative) still gets a reminder, one second out.
		if (t <= 0)
		{
			t = 1;
		}
		Debug.Log("<<<<<<<<< DailyReards Local Notification will come in sec: >>>>>>>>" + t);



		ScheduleLocalNotification(LocalizationManager.Instance.GetText("dailyRewardReady"), (int)t);
	}



	void setTwodaysNotification()
	{
		// 2 × 60 × 60 × 24 = 172800 seconds.
		long t = 2 * 60 * 60 * 24;// 2 days
		if (GameConstants.PUSH_DR_CHEAT)
		{
			t = GameManager.Instance.skDataHolder.masterValues.localNotificationTime;
		}
		if (t <= 0)
		{
			t = 1;
		}
		Debug.Log("<<<<<<<<< Two Days Local Notification will come in sec: >>>>>>>>" + t);

		ScheduleLocalNotification(LocalizationManager.Instance.GetText("comeBackToGame"), (int)t);

	}



	void setFullEnergyNotification()
	{
		if (GameManager.Instance.gameSessionHandler == null || GameManager.Instance.gameSessionHandler.energyController == null)
		{
			return;
		}
		int t = GameManager.Instance.gameSessionHandler.energyController.GetFullEnergyTimeStamp();
		if (GameConstants.PUSH_DR_CHEAT)
		{
			t = GameManager.Instance.skDataHolder.masterValues.localNotificationTime;
		}

		// Unlike the other two reminders, a non-positive value schedules nothing.
		if (t > 0)
		{
			Debug.Log("<<<<<<<<<<<<< setFullEnergyNotification Local Notification will come in sec: >>>>>>>>>>>>>>>" + t);
			ScheduleLocalNotification(LocalizationManager.Instance.GetText("fullEnergyNotification"), t);
		}
	}

	void RegisterNotification()
	{

		print("<<<<< LocalNotification IsLocalNotificationEnabled >>>>> " + IsLocalNotificationEnabled);
		// The three reminders are scheduled in this order, each taking the next numbered slot.
		if (IsLocalNotificationEnabled)
		{
			setDailyRewardsNotification();
			setTwodaysNotification();
			setFullEnergyNotification();
		}
	}
	/// <summary>
	/// Schedules the local notification.
	/// </summary>
	/// <param name="message">Message.</param>
	/// <param name="delay">Delay time in sec.</param>
	void ScheduleLocalNotification(string message, int delay)
	{
		// Slots are 1-based: the count is raised before storing, and CancelAllNotifications loops
		// from 1 to the count.
		NotificationCount++;
		int notificationID = Prime31.EtceteraAndroid.scheduleNotification((long)delay, "Kingsman", message, string.Empty, string.Empty, "icon_small", "icon_large", -1);
		SetNotificationID(NotificationCount, notificationID);
	}

	public void CancelAllNotifications()
	{
		// Cancels each stored ID on its own and marks its slot -1, then cancels all. It then
		// resets the count so the next pause reuses slots from 1.
		for (int i = 1; i <= NotificationCount; i++)
		{
			int notificationID = GetNotificationID(i);
			if (notificationID != -1)
			{
				Prime31.EtceteraAndroid.cancelNotification(notificationID);
				SetNotificationID(i, -1);
			}
		}
		Prime31.EtceteraAndroid.cancelAllNotifications();
		NotificationCount = 0;
	}

	int NotificationCount
	{
		get
		{
			// A missing key is written as 0 before reading, so the count survives restarts from
			// its first use.
			if (!PlayerPrefs.HasKey("NotificationCount"))
			{
				PlayerPrefs.SetInt("NotificationCount", 0);
			}
			return PlayerPrefs.GetInt("NotificationCount");
		}
		set
		{
			PlayerPrefs.SetInt("NotificationCount", value);
		}
	}

	int GetNotificationID(int notificationID)
	{
		// The parameter is a slot number. A missing slot is stored and returned as -1, which
		// CancelAllNotifications skips.
		if (!PlayerPrefs.HasKey("Notification" + notificationID.ToString()))
		{
			PlayerPrefs.SetInt("Notification" + notificationID.ToString(), -1);
		}
		return PlayerPrefs.GetInt("Notification" + notificationID.ToString());
	}
	void SetNotificationID(int notificationID, int value)
	{
		PlayerPrefs.SetInt("Notification" + notificationID.ToString(), value);
	}

	public bool showNotificationAlert()
	{
		// Returns true only when the prompt is shown. If already enabled, it just makes sure
		// Firebase registration has run.
		if(IsLocalNotificationEnabled)
		{
			RegisterDeviceForPushNotifications();
			return false;
		}
        if (NotificationAlertCount <= 1)
        {
            NotificationAlertCount += 1;
            GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("alert").ToString(),
                LocalizationManager.Instance.GetText("knowWhenAttacked").ToString(),
                LocalizationManager.Instance.GetText("yes").ToString(),
                LocalizationManager.Instance.GetText("notNow").ToString(),
                AlertType.NormalOkCancelAlert);
            // The handler removes itself on dismissal, so each prompt is handled once.
            GameManager.Instance.uiManager.AlertControllerInstance.AlertDismissAction += OnAlertDissmiss;
            return true;
        }
		return false;
	}

	void OnAlertDissmiss(bool rightButton, bool isBackButton)
	{
		// A dismissal with rightButton false turns notifications on; any other dismissal leaves
		// the flag unchanged.
		if (!rightButton)
		{
			IsLocalNotificationEnabled = true;
		}
		GameManager.Instance.uiManager.AlertControllerInstance.AlertDismissAction -= OnAlertDissmiss;

		// Either choice then opens the daily reward flow: the rewards UI when lastRewardDay is 0,
		// otherwise the reward itself.
		if (GameManager.Instance.gameSessionHandler.gameSession.dailyReward.lastRewardDay == 0)
		{
			GameManager.Instance.ShowDailyRewardsUI();
		}
		else
		{
			GameManager.Instance.ShowDailyReward();
		}
	}

	public int NotificationAlertCount
	{
		get
		{
			// Unlike the other getters, a missing key returns 0 without writing it.
			if (!PlayerPrefs.HasKey("NotificationAlertCount"))
			{
				return 0;
			}
			return PlayerPrefs.GetInt("NotificationAlertCount");
		}
		set
		{
			PlayerPrefs.SetInt("NotificationAlertCount", value);
		}
	}

	public bool IsLocalNotificationEnabled
	{
		get
		{
			// Stored as 1 or 0; a missing key counts as disabled and is written as 0.
			if (!PlayerPrefs.HasKey("IsLocalNotificationEnabled"))
			{
				PlayerPrefs.SetInt("IsLocalNotificationEnabled", 0);
			}
			return PlayerPrefs.GetInt("IsLocalNotificationEnabled") == 1 ? true : false;
		}
		set
		{
			PlayerPrefs.SetInt("IsLocalNotificationEnabled", value ? 1 : 0);
			if(value)
			{
				RegisterDeviceForPushNotifications();
			}
		}
	}


	void RegisterDeviceForPushNotifications()
	{
		if(!isInitialized)
		{
			Debug.Log("<NotificationManager> RegisterDeviceForPushNotifications");
			isInitialized = true;

			FirebaseMessaging.TokenReceived += OnTokenReceived;
			FirebaseMessaging.MessageReceived += OnMessageReceived;
		}
	}

	void OnTokenReceived(object sender, TokenReceivedEventArgs token)
	{
		// Both handlers are removed on the first token, so later messages are no longer logged
		// here.
		FirebaseMessaging.TokenReceived -= OnTokenReceived;
		FirebaseMessaging.MessageReceived -= OnMessageReceived;

		if (string.IsNullOrEmpty(deviceToken))
		{
			deviceToken = token.Token;
			Debug.Log("<NotificationManager> Received Registration Token: " + deviceToken);
			// A token received offline stays in deviceToken without being uploaded.
			if (Utility.internetAvialble)
			{
				StartCoroutine(UploadDeviceTokenToServer(deviceToken));
			}
			else
			{
				Debug.Log("<NotificationManager> No internet connection.");
			}
		}
	}
		
	void OnMessageReceived(object sender, MessageReceivedEventArgs e)
	{
		Debug.Log("<NotificationManager> Received a new message from: " + e.Message.From);
	}

	void Update()
	{
	}
	#region CALLBACK HELPERS

	IEnumerator UploadDeviceTokenToServer(string deviceToken)
	{
		// Builds a GET query with each value URL-escaped, waits for the request, and only logs the
		// outcome.
		string url = GameConstants.URL_PREFIX + "/users/start-session.json?";

		url += "username=" + WWW.EscapeURL(GameManager.Instance.skApiHandler.Username);
		url += "&deviceId=" + WWW.EscapeURL(GameManager.Instance.gameSessionHandler.userInfo.udid);
		url += "&deviceToken=" + WWW.EscapeURL(deviceToken);
		url += "&appVersion=" + WWW.EscapeURL(GameManager.Instance.currentGameVersion);
		Debug.Log("<NotificationManager> UploadDeviceTokenToServer URL --> " + url);
		WWW www = new WWW(url);
		yield return www;
		if (string.IsNullOrEmpty(www.error))
		{
			Debug.Log("<NotificationManager> UploadDeviceTokenToServer --> Success");
		}
		else
		{
			Debug.Log("<NotificationManager> UploadDeviceTokenToServer --> Fail (Error --> " + www.error + ")");
		}
	}
	#endregion // CALLBACK HELPERS
}
