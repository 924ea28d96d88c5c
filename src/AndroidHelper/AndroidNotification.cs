using UnityEngine;

namespace AndroidHelper
{
    /// <summary>
    /// Class responsible for creation of local notifications for Android.
    /// </summary>
	public class AndroidNotification : MonoBehaviour {
		private static AndroidJavaClass pluginClass;
		private double TimeDelay;
		private string Message;
		private string TitleText;
		private string IconName;
		private string MainActivity;

        /// <summary>
        /// Setups up interface between Unity game engine and the jar code.
        /// </summary>
		public void Init()
		{
			// Attaches the calling thread to the JVM before the Java class is looked up.
			AndroidJNI.AttachCurrentThread();
			pluginClass = new AndroidJavaClass("com.valmera.notification.UnityNotificationManager");
		}

        /// <summary>
        /// Clears all existing local notifications.
        /// </summary>
		public void ClearAllNotification()
		{
           // Throws if Init has not been called, because pluginClass is still null.
           pluginClass.CallStatic("clearAll");
		}

        /// <summary>
        /// Sets a notification.
        /// </summary>
        /// <param name="_message">Message to be displayed while the notification is sent to the user.</param>
        /// <param name="_minutes">Delay in minutes before the notification is sent to the user.</param>
		public void SetNotification(string _message = "",double _minutes=0)
		{
            TitleText = "Champions";
            IconName = "notify_icon_dice_96";
            MainActivity = "com.unity3d.player.UnityPlayerNativeActivity";
            // The plugin takes milliseconds. For example, 5 minutes becomes 5 * 60 * 1000 =
            // 300000.
            TimeDelay = _minutes * 60 * 1000;
            Message = _message;

			// Without Init, the notification is skipped silently apart from no log.
			if(pluginClass != null)
			{
				Debug.Log("Plugin Class Call");
				pluginClass.CallStatic("addNotification",TimeDelay,TitleText,Message,IconName,MainActivity);
				// Scheduling is started again after every added notification.
				pluginClass.CallStatic("initSchedule");
			}
		}
	}
}
