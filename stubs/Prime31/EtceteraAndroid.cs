// Stands in for Prime31's Etcetera Android plugin: local notifications get an id but are never shown, and file permissions are granted.
namespace Prime31
{
	public class EtceteraAndroid
	{
		static int lastNotificationId;

		public static int scheduleNotification(long secondsFromNow, string title, string subtitle, string tickerText, string extraData, string smallIcon, string largeIcon, int requestCode)
		{
			return ++lastNotificationId;
		}

		public static void cancelNotification(int notificationId)
		{
		}

		public static void cancelAllNotifications()
		{
		}

		public static bool checkSelfPermission(string permission)
		{
			return true;
		}
	}
}
