// Stands in for iTween: a component on the animated object that moves its position or scale to the Hash's x/y/z over "time" after "delay", restarting if looped.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum LoopType
	{
		none,
		loop
	}

	Hashtable args;
	bool isScale, started;
	Vector3 from, to;
	float elapsed;

	public static Hashtable Hash(params object[] args)
	{
		var hash = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) hash[((string)args[i]).ToLowerInvariant()] = args[i + 1];
		return hash;
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, args, false);
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		Launch(target, args, true);
	}

	public static void Stop(GameObject target)
	{
		foreach (var tween in target.GetComponents<iTween>()) Destroy(tween);
	}

	static void Launch(GameObject target, Hashtable args, bool isScale)
	{
		foreach (var running in target.GetComponents<iTween>())
			if (running.isScale == isScale) Destroy(running);
		var tween = target.AddComponent<iTween>();
		tween.args = args;
		tween.isScale = isScale;
	}

	float Arg(string key, float fallback)
	{
		return args.Contains(key) ? Convert.ToSingle(args[key]) : fallback;
	}

	void Update()
	{
		float delay = Arg("delay", 0f), time = Arg("time", 1f);
		elapsed += Time.deltaTime;
		if (elapsed < delay) return;
		if (!started)
		{
			started = true;
			from = isScale ? transform.localScale : transform.position;
			to = new Vector3(Arg("x", from.x), Arg("y", from.y), Arg("z", from.z));
		}
		// Motion here is linear; iTween eases by default with easeOutExpo and also offers a
		// pingPong loop type, which this stub lacks.
		float k = time > 0 ? Math.Min((elapsed - delay) / time, 1f) : 1f;
		Vector3 value = from + (to - from) * k;
		if (isScale) transform.localScale = value;
		else transform.position = value;
		if (k < 1f) return;
		if (args.Contains("looptype") && (LoopType)args["looptype"] == LoopType.loop) elapsed = delay;
		else Destroy(this);
	}
}
