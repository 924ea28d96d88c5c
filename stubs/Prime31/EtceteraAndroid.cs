// Stands in for Prime31's Etcetera Android plugin: local notifications are kept as scheduled until cancelled but never shown, and file permissions are granted.
using System.Collections.Generic;

namespace Prime31
{
	public class EtceteraAndroid
	{
		static int lastNotificationId;

		// The device's pending notifications by id: seconds from scheduling and text (not a Prime31 name).
		public static readonly Dictionary<int, KeyValuePair<long, string>> scheduled = new Dictionary<int, KeyValuePair<long, string>>();

		public static int scheduleNotification(long secondsFromNow, string title, string subtitle, string tickerText, string extraData, string smallIcon, string largeIcon, int requestCode)
		{
			scheduled[++lastNotificationId] = new KeyValuePair<long, string>(secondsFromNow, subtitle);
			return lastNotificationId;
		}

		public static void cancelNotification(int notificationId)
		{
			scheduled.Remove(notificationId);
		}

		public static void cancelAllNotifications()
		{
			scheduled.Clear();
		}

		public static bool checkSelfPermission(string permission)
		{
			return true;
		}
	}
}
