// Stands in for the SDKs' native side calling back into the game: their answers run on the next engine frame, and the tweens' steps every frame, from a hidden object's Update.
using System;
using System.Collections.Generic;
using UnityEngine;

internal class SdkCallbacks : MonoBehaviour
{
	static SdkCallbacks instance;
	static readonly Queue<Action> answers = new Queue<Action>();
	// Per-frame steps (given the frame's delta time), each dropped once it returns true.
	internal static readonly List<Func<float, bool>> steps = new List<Func<float, bool>>();

	internal static void Post(Action answer)
	{
		Runner();
		answers.Enqueue(answer);
	}

	internal static List<Func<float, bool>> Runner()
	{
		if (instance == null)
		{
			answers.Clear();
			steps.Clear();
			instance = new GameObject("SdkCallbacks").AddComponent<SdkCallbacks>();
			DontDestroyOnLoad(instance.gameObject);
		}
		return steps;
	}

	void Update()
	{
		for (int n = answers.Count; n > 0; n--) answers.Dequeue()();
		foreach (var step in steps.ToArray())
			if (step(Time.deltaTime)) steps.Remove(step);
	}
}
