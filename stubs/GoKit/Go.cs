// Stands in for GoKit's Go: runs the tweens and chains from a hidden object's Update, one step per engine frame.
using System.Collections.Generic;
using UnityEngine;

public class Go : MonoBehaviour
{
	static Go instance;
	static readonly List<AbstractGoTween> tweens = new List<AbstractGoTween>();

	public static GoTween to(object target, float duration, GoTweenConfig config)
	{
		var tween = new GoTween(target, duration, config);
		addTween(tween);
		return tween;
	}

	internal static void addTween(AbstractGoTween tween)
	{
		if (instance == null)
		{
			tweens.Clear();
			instance = new GameObject("GoKit").AddComponent<Go>();
			DontDestroyOnLoad(instance.gameObject);
		}
		if (!tweens.Contains(tween)) tweens.Add(tween);
	}

	internal static void removeTween(AbstractGoTween tween)
	{
		tweens.Remove(tween);
	}

	void Update()
	{
		foreach (var tween in tweens.ToArray())
			if (tween.tick(Time.deltaTime) && tween.autoRemoveOnComplete) tweens.Remove(tween);
	}
}
