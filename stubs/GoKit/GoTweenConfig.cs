// Stands in for GoKit's GoTweenConfig: the properties a tween drives, its delay and its begin/update/complete handlers.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class GoTweenConfig
{
	internal readonly List<Func<object, Action<float>>> properties = new List<Func<object, Action<float>>>();
	internal float delay;
	internal Action<AbstractGoTween> begin, update, complete;

	public GoTweenConfig position(Vector3 endValue, bool isRelative = false)
	{
		return Add(t => t as Transform, t => t.position, (t, v) => t.position = v, endValue, isRelative, (a, b) => a + b, (a, b, k) => a + (b - a) * k);
	}

	public GoTweenConfig localPosition(Vector3 endValue, bool isRelative = false)
	{
		return Add(t => t as Transform, t => t.localPosition, (t, v) => t.localPosition = v, endValue, isRelative, (a, b) => a + b, (a, b, k) => a + (b - a) * k);
	}

	public GoTweenConfig scale(Vector3 endValue, bool isRelative = false)
	{
		return Add(t => t as Transform, t => t.localScale, (t, v) => t.localScale = v, endValue, isRelative, (a, b) => a + b, (a, b, k) => a + (b - a) * k);
	}

	public GoTweenConfig rotation(Quaternion endValue, bool isRelative = false)
	{
		return Add(t => t as Transform, t => t.rotation, (t, v) => t.rotation = v, endValue, isRelative, (a, b) => a * b, Quaternion.Slerp);
	}

	public GoTweenConfig localRotation(Quaternion endValue, bool isRelative = false)
	{
		return Add(t => t as Transform, t => t.localRotation, (t, v) => t.localRotation = v, endValue, isRelative, (a, b) => a * b, Quaternion.Slerp);
	}

	public GoTweenConfig anchoredPosition(Vector2 endValue, bool isRelative = false)
	{
		return Add(Rect, t => t.anchoredPosition, (t, v) => t.anchoredPosition = v, endValue, isRelative, (a, b) => a + b, (a, b, k) => a + (b - a) * k);
	}

	public GoTweenConfig anchorMin(Vector2 endValue, bool isRelative = false)
	{
		return Add(Rect, t => t.anchorMin, (t, v) => t.anchorMin = v, endValue, isRelative, (a, b) => a + b, (a, b, k) => a + (b - a) * k);
	}

	public GoTweenConfig anchorMax(Vector2 endValue, bool isRelative = false)
	{
		return Add(Rect, t => t.anchorMax, (t, v) => t.anchorMax = v, endValue, isRelative, (a, b) => a + b, (a, b, k) => a + (b - a) * k);
	}

	// Tweens a Color property or field of the target (e.g. an Image's or Text's "color") found by name.
	public GoTweenConfig colorProp(string propertyName, Color endValue, bool isRelative = false)
	{
		Func<object, MemberInfo> member = t => t == null ? null : (MemberInfo)t.GetType().GetProperty(propertyName) ?? t.GetType().GetField(propertyName);
		return Add(t => member(t) != null ? t : null,
			t => (Color)(member(t) is PropertyInfo ? ((PropertyInfo)member(t)).GetValue(t) : ((FieldInfo)member(t)).GetValue(t)),
			(t, v) => { if (member(t) is PropertyInfo) ((PropertyInfo)member(t)).SetValue(t, v); else ((FieldInfo)member(t)).SetValue(t, v); },
			endValue, isRelative, (a, b) => a + b, Color.Lerp);
	}

	public GoTweenConfig setDelay(float seconds)
	{
		delay = seconds;
		return this;
	}

	public GoTweenConfig onBegin(Action<AbstractGoTween> onBegin)
	{
		begin = onBegin;
		return this;
	}

	public GoTweenConfig onUpdate(Action<AbstractGoTween> onUpdate)
	{
		update = onUpdate;
		return this;
	}

	public GoTweenConfig onComplete(Action<AbstractGoTween> onComplete)
	{
		complete = onComplete;
		return this;
	}

	static RectTransform Rect(object target)
	{
		return target as RectTransform ?? (target is Component ? ((Component)target).GetComponent<RectTransform>() : null);
	}

	// Adds a property that, when the tween begins on a fitting target, reads its start value and then sets it along the eased time.
	GoTweenConfig Add<T, V>(Func<object, T> find, Func<T, V> get, Action<T, V> set, V endValue, bool isRelative, Func<V, V, V> add, Func<V, V, float, V> lerp) where T : class
	{
		properties.Add(target =>
		{
			T obj = find(target);
			if (obj == null) return null;
			V start = get(obj);
			V end = isRelative ? add(start, endValue) : endValue;
			return k => set(obj, lerp(start, end, k));
		});
		return this;
	}
}
