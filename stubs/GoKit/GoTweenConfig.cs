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
		return Vec3(t => t.position, (t, v) => t.position = v, endValue, isRelative);
	}

	public GoTweenConfig localPosition(Vector3 endValue, bool isRelative = false)
	{
		return Vec3(t => t.localPosition, (t, v) => t.localPosition = v, endValue, isRelative);
	}

	public GoTweenConfig scale(Vector3 endValue, bool isRelative = false)
	{
		return Vec3(t => t.localScale, (t, v) => t.localScale = v, endValue, isRelative);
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
		return Vec2(t => t.anchoredPosition, (t, v) => t.anchoredPosition = v, endValue, isRelative);
	}

	public GoTweenConfig anchorMin(Vector2 endValue, bool isRelative = false)
	{
		return Vec2(t => t.anchorMin, (t, v) => t.anchorMin = v, endValue, isRelative);
	}

	public GoTweenConfig anchorMax(Vector2 endValue, bool isRelative = false)
	{
		return Vec2(t => t.anchorMax, (t, v) => t.anchorMax = v, endValue, isRelative);
	}

	// Tweens a Color property or field of the target (e.g. an Image's or Text's "color") found by name.
	public GoTweenConfig colorProp(string propertyName, Color endValue, bool isRelative = false)
	{
		Func<object, MemberInfo> member = t => t == null ? null : (MemberInfo)t.GetType().GetProperty(propertyName) ?? t.GetType().GetField(propertyName);
		return Add(t => member(t) is MemberInfo m ? Tuple.Create(t, m) : null,
			p => (Color)(p.Item2 is PropertyInfo ? ((PropertyInfo)p.Item2).GetValue(p.Item1) : ((FieldInfo)p.Item2).GetValue(p.Item1)),
			(p, v) => { if (p.Item2 is PropertyInfo) ((PropertyInfo)p.Item2).SetValue(p.Item1, v); else ((FieldInfo)p.Item2).SetValue(p.Item1, v); },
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

	GoTweenConfig Vec3(Func<Transform, Vector3> get, Action<Transform, Vector3> set, Vector3 endValue, bool isRelative)
	{
		return Add(t => t as Transform, get, set, endValue, isRelative, (a, b) => a + b, (a, b, k) => a + (b - a) * k);
	}

	GoTweenConfig Vec2(Func<RectTransform, Vector2> get, Action<RectTransform, Vector2> set, Vector2 endValue, bool isRelative)
	{
		return Add(Rect, get, set, endValue, isRelative, (a, b) => a + b, (a, b, k) => a + (b - a) * k);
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
