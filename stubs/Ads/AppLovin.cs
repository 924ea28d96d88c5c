// Stands in for the AppLovin SDK: nothing is ever preloaded on this machine, so no interstitial shows.
public class AppLovin
{
	public static void SetSdkKey(string sdkKey)
	{
	}

	public static void InitializeSdk()
	{
	}

	public static void SetUnityAdListener(string gameObjectName)
	{
	}

	public static void PreloadInterstitial()
	{
	}

	public static void SetRewardedVideoUsername(string username)
	{
	}

	public static bool HasPreloadedInterstitial()
	{
		return false;
	}

	public static void ShowInterstitial()
	{
	}

	public static void LoadRewardedInterstitial()
	{
	}
}
