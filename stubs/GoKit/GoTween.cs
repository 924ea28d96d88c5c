// Stands in for GoKit's GoTween: moves its target's configured properties from their values at start to the end values over the duration.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoTween : AbstractGoTween
{
	public GoEaseType easeType = GoEaseType.Linear;
	readonly object target;
	readonly float duration;
	readonly GoTweenConfig config;
	float elapsed;
	List<Action<float>> setters;

	public GoTween(object target, float duration, GoTweenConfig config)
	{
		this.target = target;
		this.duration = duration;
		this.config = config;
		elapsed = -config.delay;
		onComplete = config.complete;
	}

	protected override bool update(float deltaTime)
	{
		if (target is UnityEngine.Object && (UnityEngine.Object)target == null)
		{
			destroy();
			return false;
		}
		elapsed += deltaTime;
		if (elapsed < 0) return false;
		if (setters == null)
		{
			setters = new List<Action<float>>();
			foreach (var property in config.properties)
			{
				var setter = property(target);
				if (setter != null) setters.Add(setter);
			}
			if (config.begin != null) config.begin(this);
		}
		float t = duration > 0 ? Math.Min(elapsed / duration, 1f) : 1f;
		// Ease types other than BounceInOut run linear here, unlike GoKit, which applies each one.
		float eased = easeType == GoEaseType.BounceInOut ? (t < 0.5f ? (1 - BounceOut(1 - 2 * t)) / 2 : (1 + BounceOut(2 * t - 1)) / 2) : t;
		foreach (var set in setters) set(eased);
		if (config.update != null) config.update(this);
		return t >= 1f;
	}

	static float BounceOut(float t)
	{
		if (t < 1 / 2.75f) return 7.5625f * t * t;
		if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
		if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
		t -= 2.625f / 2.75f;
		return 7.5625f * t * t + 0.984375f;
	}
}
