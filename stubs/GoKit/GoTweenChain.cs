// Stands in for GoKit's GoTweenChain: plays its tweens and delays one after another.
using System.Collections.Generic;

public class GoTweenChain : AbstractGoTween
{
	readonly List<object> items = new List<object>();
	int index;
	float waited;

	public GoTweenChain append(AbstractGoTween tween)
	{
		items.Add(tween);
		return this;
	}

	public GoTweenChain appendDelay(float delay)
	{
		items.Add(delay);
		return this;
	}

	protected override bool update(float deltaTime)
	{
		for (; index < items.Count; index++, deltaTime = 0)
		{
			var tween = items[index] as AbstractGoTween;
			if (tween != null && !tween.tick(deltaTime)) return false;
			if (tween == null && (waited += deltaTime) < (float)items[index]) return false;
			waited = 0;
		}
		return true;
	}
}
