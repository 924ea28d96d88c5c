// Stands in for HOTween: tweens a target's Vector3 properties (straight or along a curved path) one step per engine frame from SdkCallbacks' runner.
namespace Holoville.HOTween
{
	public enum EaseType
	{
		Linear,
		EaseInOutBack
	}

	public enum PathType
	{
		Curve
	}

	public static class HOTween
	{
		public static void To(object target, float duration, TweenParms parms)
		{
			SdkCallbacks.Runner().Add(parms.Start(target, duration));
		}
	}
}
