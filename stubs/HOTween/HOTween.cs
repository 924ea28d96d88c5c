// Stands in for HOTween: tweens a target's Vector3 properties (straight or along a curved path) from a hidden object's Update, one step per engine frame.
using System;
using System.Collections.Generic;
using UnityEngine;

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

	public class HOTween : MonoBehaviour
	{
		static HOTween instance;
		static readonly List<Func<float, bool>> tweens = new List<Func<float, bool>>();

		public static void To(object target, float duration, TweenParms parms)
		{
			if (instance == null)
			{
				tweens.Clear();
				instance = new GameObject("HOTween").AddComponent<HOTween>();
				DontDestroyOnLoad(instance.gameObject);
			}
			tweens.Add(parms.Start(target, duration));
		}

		void Update()
		{
			foreach (var step in tweens.ToArray())
				if (step(Time.deltaTime)) tweens.Remove(step);
		}
	}
}
