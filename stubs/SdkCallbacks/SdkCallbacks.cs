// Stands in for the SDKs' native side calling back into the game: their answers run on the next engine frame, from a hidden object's Update.
using System;
using System.Collections.Generic;
using UnityEngine;

internal class SdkCallbacks : MonoBehaviour
{
	static SdkCallbacks instance;
	static readonly Queue<Action> answers = new Queue<Action>();

	internal static void Post(Action answer)
	{
		if (instance == null)
		{
			answers.Clear();
			instance = new GameObject("SdkCallbacks").AddComponent<SdkCallbacks>();
			DontDestroyOnLoad(instance.gameObject);
		}
		answers.Enqueue(answer);
	}

	void Update()
	{
		for (int n = answers.Count; n > 0; n--) answers.Dequeue()();
	}
}
