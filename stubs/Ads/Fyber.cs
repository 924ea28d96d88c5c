// Stands in for the Fyber SDK: it starts, and every rewarded-video request is answered "no ad available".
using System;

namespace FyberPlugin
{
	public enum AdFormat
	{
		REWARDED_VIDEO
	}

	public class Ad
	{
		public AdFormat AdFormat;

		/// <summary>
		/// This does nothing here, whereas in the Fyber plugin starting an available ad shows it to
		/// the player.
		/// </summary>
		public void Start()
		{
		}
	}

	public class AdResult
	{
		public AdFormat AdFormat;
		public string Status;
		public string Message;
	}

	public class RequestError
	{
		public string Description;
	}

	public static class FyberCallback
	{
		public static event Action<string> NativeError;
		/// <summary>
		/// In this stub, AdAvailable, NativeError, RequestFail, AdStarted and AdFinished are never
		/// raised, whereas the Fyber plugin raises AdAvailable when a requested ad is ready, and
		/// AdStarted and AdFinished around its playback.
		/// </summary>
		public static event Action<Ad> AdAvailable;
		public static event Action<AdFormat> AdNotAvailable;
		public static event Action<RequestError> RequestFail;
		public static event Action<Ad> AdStarted;
		public static event Action<AdResult> AdFinished;

		internal static void NoAd(AdFormat adFormat)
		{
			if (AdNotAvailable != null) AdNotAvailable(adFormat);
		}
	}

	public class Fyber
	{
		public static Fyber With(string appId)
		{
			return new Fyber();
		}

		public Fyber WithUserId(string userId)
		{
			return this;
		}

		public Fyber WithSecurityToken(string securityToken)
		{
			return this;
		}

		public void Start()
		{
		}
	}

	public class RewardedVideoRequester
	{
		public static RewardedVideoRequester Create()
		{
			return new RewardedVideoRequester();
		}

		public RewardedVideoRequester NotifyUserOnCompletion(bool notifyUser)
		{
			return this;
		}

		public void Request()
		{
			SdkCallbacks.Post(() => FyberCallback.NoAd(AdFormat.REWARDED_VIDEO));
		}
	}
}
