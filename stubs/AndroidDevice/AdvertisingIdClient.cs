// Stands in for Play services' advertising id client, reached through the Android bridge: the zeroed id of a device whose user opted out of ad tracking.
namespace com.google.android.gms.ads.identifier
{
	public class AdvertisingIdClient
	{
		public static Info getAdvertisingIdInfo(object context) { return new Info(); }

		public class Info
		{
			public string getId() { return "00000000-0000-0000-0000-000000000000"; }
		}
	}
}
