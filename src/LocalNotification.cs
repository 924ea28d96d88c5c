/*
 * Schedules Android local notifications when the app pauses or quits and cancels them when it
 * resumes or starts. Each scheduled notification's ID is kept in PlayerPrefs under "Notification"
 * plus an index from 1 to NotificationCount, so CancelAllNotifications can cancel them after a
 * restart. Scheduling happens only when IsLocalNotificationEnabled is on, which
 * showNotificationAlert asks the player for and OnAlertDissmiss records. The object survives scene
 * loads and is found by name through the cached Instance property.
 */
using UnityEngine;
public class LocalNotification : MonoBehaviour {
	private static LocalNotification instance;
	public static LocalNotification Instance
	{
		get
		{
			// Looks up a GameObject named "LocalNotification" on first access and caches its
			// component.
			if(instance == null)
				instance =GameObject.Find ("LocalNotification").GetComponent<LocalNotification>();
			return instance;
		}
	}
	
	int NotificationCount
	{
		get{
			// A missing key is written as 0 first.
			if(!PlayerPrefs.HasKey("NotificationCount"))
			{
				PlayerPrefs.SetInt("NotificationCount", 0);
			}
			return PlayerPrefs.GetInt("NotificationCount");
		}
		set{
			PlayerPrefs.SetInt("NotificationCount", value);
		}
	}
	
	void Awake () 
	{
		DontDestroyOnLoad(this.gameObject);
	}

	// Use this for initialization
	void Start () 
	{
		CancelAllNotifications ();
	}
	
	void OnApplicationPause(bool isPaused)
	{
		// Resuming cancels whatever was scheduled on the last pause.
		if (isPaused) {
			RegisterNotification();
			
		} else {
			CancelAllNotifications();
		}
	}
	
	void OnApplicationQuit()
	{
		RegisterNotification ();
	}
	
	void setDailyRewardsNotification()
	{
		if (GameManager.Instance == null || GameManager.Instance.gameSessionHandler.gameSession == null) {
						
			return ;
		}
		// Delay is the reward period minus time since the last reward; e.g. if the period were
		// 86400 s and 3600 s had passed, it fires in 82800 s, and an overdue reward is clamped to
		// 1 s.
		long cTime = ServerTimer.Instance.ServerTimeStamp - GameManager.Instance.gameSessionHandler.gameSession.dailyReward.lastRewardTimeStamp;
		cTime = GameConstants.DAILY_REWARDS_TIME - cTime;
		if (cTime < 0) {
			cTime = 1;
		}
		Debug.Log("DailyReards Local Notification will come in sec: "+cTime);
		ScheduleLocalNotification ("Your daily reward is ready to collect", (int)cTime);


	}

	void setTwodaysNotification()
	{
		// 2 days = 172800 seconds, with no session checks.
		long cTime = 2*24*60*60;
		ScheduleLocalNotification ("Agent, we need you back in the field", (int)cTime);
	}

	void setFullEnergyNotification()
	{
		if (GameManager.Instance.gameSessionHandler.energyController == null)
						return;
		int cTime = GameManager.Instance.gameSessionHandler.energyController.GetFullEnergyTimeStamp ();
		// Only a positive delay from the energy controller is scheduled.
		if (cTime > 0) {
						Debug.Log ("DailyReards Local Notification will come in sec: " + cTime);
						ScheduleLocalNotification ("You now have full energy. Continue playing Kingsman", cTime);
				}
	}

	void RegisterNotification()
	{
		if (!IsLocalNotificationEnabled)
			return;
		setDailyRewardsNotification ();
		setTwodaysNotification ();
		setFullEnergyNotification ();

	}
	
	void ScheduleLocalNotification(string message, int delay)
	{
		// Incrementing first stores IDs from index 1, matching CancelAllNotifications'
		// 1..NotificationCount loop; three schedules fill Notification1 to Notification3.
		NotificationCount++;
		
		SetNotificationID(NotificationCount, Prime31.EtceteraAndroid.scheduleNotification ((long)delay, "Kingsman", message, string.Empty, string.Empty, "icon", "icon", -1));
	}
	
	public void CancelAllNotifications()
	{
		// Each stored ID other than -1 is cancelled and reset to -1; the count then returns to 0
		// so the next schedule reuses index 1.
		for(int i=1;i <= NotificationCount; i++)
		{
			int notificationID = GetNotificationID(i);
			if(notificationID != -1)
			{
				Prime31.EtceteraAndroid.cancelNotification(notificationID);
				SetNotificationID(i, -1);
			}
		}
		Prime31.EtceteraAndroid.cancelAllNotifications();
		NotificationCount = 0;
	}
	
	int GetNotificationID(int notificationID)
	{
		// -1 marks an index with no notification, and an absent key is created with it.
		if(!PlayerPrefs.HasKey("Notification"+notificationID.ToString()))
		{
			PlayerPrefs.SetInt("Notification"+notificationID.ToString(), -1);
		}
		return PlayerPrefs.GetInt("Notification"+notificationID.ToString());
	}
	
	void SetNotificationID(int notificationID, int value)
	{
		PlayerPrefs.SetInt("Notification"+notificationID.ToString(), value);
	}
	
	public void showNotificationAlert()
	{
		if(!IsLocalNotificationEnabled)
		{
			GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert( LocalizationManager.Instance.GetText("alert").ToString(), 
			                                                                       LocalizationManager.Instance.GetText("knowWhenAttacked").ToString(),
			                                                                       LocalizationManager.Instance.GetText("yes").ToString(), 
			                                                                       LocalizationManager.Instance.GetText("notNow").ToString(), AlertType.NormalOkCancelAlert, null);

			// OnAlertDissmiss removes this handler, so it fires for this alert only.
			GameManager.Instance.uiManager.AlertControllerInstance.AlertDismissAction +=  OnAlertDissmiss;
		}
	}

	void OnAlertDissmiss(bool rightButton, bool isBackButton)
	{

		// Any dismissal other than the right button enables notifications; either way the daily
		// rewards UI opens next.
		if(!rightButton)
			IsLocalNotificationEnabled = true;
			
		
		GameManager.Instance.uiManager.AlertControllerInstance.AlertDismissAction -= OnAlertDissmiss;

		GameManager.Instance.ShowDailyRewardsUI();

	}

	public bool IsLocalNotificationEnabled
	{
		get{
			// Notifications default to off until the player opts in.
			if(!PlayerPrefs.HasKey("IsLocalNotificationEnabled"))
			{
				PlayerPrefs.SetInt("IsLocalNotificationEnabled", 0);
			}
			return (PlayerPrefs.GetInt("IsLocalNotificationEnabled") == 1 );
		}
		set{
			PlayerPrefs.SetInt("IsLocalNotificationEnabled", value == true ? 1 : 0 );
		}
	}
}
