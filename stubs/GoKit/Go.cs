// Stands in for GoKit's Go: runs the tweens and chains, one step per engine frame from SdkCallbacks' runner.
public static class Go
{
	public static GoTween to(object target, float duration, GoTweenConfig config)
	{
		var tween = new GoTween(target, duration, config);
		addTween(tween);
		return tween;
	}

	internal static void addTween(AbstractGoTween tween)
	{
		var steps = SdkCallbacks.Runner();
		if (!steps.Contains(tween.step)) steps.Add(tween.step);
	}

	internal static void removeTween(AbstractGoTween tween)
	{
		SdkCallbacks.steps.Remove(tween.step);
	}
}
