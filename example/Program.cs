// The start: does the engine's part and no more. Scenes and prefabs are not written, so it builds the
// first scene (the splash) and the "UIRoot" resource in code, then runs the stand-in engine's frames
// for a bounded time and logs what the game does.
using System;
using System.Collections.Generic;
using GAF.Core;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		float seconds = args.Length > 0 ? float.Parse(args[0]) : 12f;
		BuildUIRoot();
		Resources.Register("pointer", new GameObject("pointer"));

		// The first scene: the splash, with its movie and picture below it.
		var splash = new GameObject("Stub");
		var movie = new GameObject("movie").AddComponent<GAFMovieClip>();
		movie.transform.parent = splash.transform;
		var picture = new GameObject("picture").AddComponent<SpriteRenderer>();
		picture.transform.parent = splash.transform;
		splash.AddComponent<Stub>();

		var said = new HashSet<string>();
		Action<string> log = s => { if (said.Add(s)) Debug.Log("[start] " + s); };
		movie.on_stop_play += clip => { if (movie.getCurrentFrameNumber() > 1) log("splash movie ended"); };
		for (float t = 0; t < seconds; t += 1f / 60f)
		{
			Engine.Frame();
			if (splash)
			{
				if (movie.getCurrentFrameNumber() > 1) log("splash movie playing");
				else if (picture.color.a > 0.99f) log("splash shown");
				else if (picture.color.a > 0) log(Time.time < 1f ? "splash fading in" : "splash fading out");
			}
			if (KongregateGameObject.instance) log("Master.MandatoryInitialize: KongregateGameObject.Awake loaded the save \"" + SaveObject.saveName + "\" and started the services");
			if (UI.Get("black", false) && UI.GetPage("black").isShown) log("page \"black\" shown");
			if (UI.Get("sc_titleScreen", false) && UI.GetPage("sc_titleScreen").isShown) log("FPI.Start: title screen shown");
		}
		Debug.Log("[start] ran " + Time.frameCount + " frames, " + Time.time.ToString("0.0") + " s");
	}

	/// <summary>
	/// The "UIRoot" resource: the UI with its camera, _FPI set to the FPI component, the services'
	/// scene parts, and the pages the start shows (plus any the caller names).
	/// </summary>
	public static GameObject BuildUIRoot(params string[] morePages)
	{
		var root = new GameObject("UIRoot");
		Resources.Register("UIRoot", root);
		var ui = root.AddComponent<UI>();
		new GameObject("UICamera").AddComponent<Camera>().transform.parent = root.transform;
		ui._FPI = root.AddComponent<FPI>();
		root.AddComponent<Inputs>();
		root.AddComponent<TELSALIA.FBManager>();
		var pages = new List<string> { "black", "Transition", "sc_titleScreen" };
		pages.AddRange(morePages);
		foreach (var page in pages)
		{
			var go = new GameObject(page);
			go.transform.parent = root.transform;
			if (page != "Transition") { go.AddComponent<UIPage>(); continue; }
			go.AddComponent<Transition>();
			// the cover grows over the screen, then shrinks away
			var grow = go.AddComponent<UIReactionScale>();
			grow.trigger = ReactionTrigger.ShowHide;
			grow.end = new Vector2(1, 1);
			grow.time = 0.3f;
		}
		return root;
	}
}
