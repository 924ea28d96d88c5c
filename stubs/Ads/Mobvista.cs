// Stands in for the Mobvista rewarded-video SDK (AssemblyCSharpMVpass): no video is ever ready on this machine.
using System;

namespace AssemblyCSharpMVpass
{
	public class MVUnity
	{
		public static void InitMVSDKInUnity(string appId, string apiKey, string applicationId)
		{
		}
	}

	public class MVRewardAdsUnity
	{
		public void sharedInstanceForAndroid(string unitId)
		{
		}

		public void LoadVideoInUnity(string unitId)
		{
		}

		public bool IsVideoReadyToPlayInUnity(string unitId)
		{
			return false;
		}

		public void ShowVideoInUnity(string unitId, string rewardId, string userId)
		{
		}
	}

	[Serializable]
	public class MVRewardAdInfo
	{
		public string converted;
		public string rewardName;
	}
}
