// Stands in for HOTween's TweenParms: the properties to tween, the ease and the update/complete callbacks.
using System;
using System.Collections.Generic;
using System.Reflection;
using Holoville.HOTween.Plugins;
using UnityEngine;

namespace Holoville.HOTween
{
	public class TweenParms
	{
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		EaseType easeType = EaseType.Linear;
		Action onComplete, onUpdate;

		public TweenParms Prop(string propertyName, object endValue)
		{
			props[propertyName] = endValue;
			return this;
		}

		public TweenParms Ease(EaseType easeType)
		{
			this.easeType = easeType;
			return this;
		}

		/// <summary>
		/// The flag is ignored in this stub, so a tween is always dropped from the runner once it
		/// completes, unlike HOTween, where AutoKill(false) keeps a finished tween alive so it can
		/// be replayed.
		/// </summary>
		public TweenParms AutoKill(bool active)
		{
			return this;
		}

		public TweenParms OnComplete(Action function)
		{
			onComplete = function;
			return this;
		}

		public TweenParms OnUpdate(Action function)
		{
			onUpdate = function;
			return this;
		}

		// Reads the start values now and returns the per-frame step, which is true once the tween is over.
		internal Func<float, bool> Start(object target, float duration)
		{
			var setters = new List<Action<float>>();
			foreach (var prop in props)
			{
				PropertyInfo info = target.GetType().GetProperty(prop.Key);
				var path = new List<Vector3> { (Vector3)info.GetValue(target) };
				if (prop.Value is PlugVector3Path)
				{
					path.AddRange(((PlugVector3Path)prop.Value).path);
					setters.Add(k => info.SetValue(target, PointOnPath(path, k)));
				}
				else setters.Add(k => info.SetValue(target, path[0] + ((Vector3)prop.Value - path[0]) * k));
			}
			float elapsed = 0;
			return deltaTime =>
			{
				if (target is UnityEngine.Object && (UnityEngine.Object)target == null) return true;
				elapsed += deltaTime;
				float t = duration > 0 ? Math.Min(elapsed / duration, 1f) : 1f;
				float eased = easeType == EaseType.EaseInOutBack ? BackInOut(t) : t;
				foreach (var set in setters) set(eased);
				if (onUpdate != null) onUpdate();
				if (t < 1f) return false;
				if (onComplete != null) onComplete();
				return true;
			};
		}

		static float BackInOut(float t)
		{
			const float s = 1.70158f * 1.525f;
			t *= 2;
			if (t < 1) return 0.5f * (t * t * ((s + 1) * t - s));
			t -= 2;
			return 0.5f * (t * t * ((s + 1) * t + s) + 2);
		}

		// Catmull-Rom curve through the points, evenly timed per segment.
		static Vector3 PointOnPath(List<Vector3> points, float k)
		{
			int segments = points.Count - 1;
			float u = k * segments;
			int i = Math.Max(0, Math.Min((int)Math.Floor(u), segments - 1));
			float t = u - i;
			Vector3 p0 = points[Math.Max(i - 1, 0)], p1 = points[i], p2 = points[i + 1], p3 = points[Math.Min(i + 2, segments)];
			return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (t * t) + (3f * p1 - p0 - 3f * p2 + p3) * (t * t * t));
		}
	}
}
