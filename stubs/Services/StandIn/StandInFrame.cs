// Stand-in helper for the services (no SDK counterpart): a hidden object whose Update runs the services' answers on the next frame, as the SDKs answer asynchronously.
using System;
using System.Collections.Generic;
using UnityEngine;

internal class StandInFrame : MonoBehaviour
{
	static StandInFrame driver;
	static List<Action> queue = new List<Action>();

	internal static void Later(Action answer)
	{
		if (driver == null)
		{
			GameObject go = new GameObject("StandInServices");
			DontDestroyOnLoad(go);
			driver = go.AddComponent<StandInFrame>();
		}
		queue.Add(answer);
	}

	void Update()
	{
		List<Action> now = queue;
		queue = new List<Action>();
		foreach (Action answer in now)
			answer();
	}
}
