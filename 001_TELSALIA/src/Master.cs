using UnityEngine;

/// <summary>
/// The app side: its event bus (the framework's PuppetMaster.caller, which also carries
/// "endGameplay" and "changeGameState"), the build's save version and event flags, and the start
/// that must run before the title screen.
/// </summary>
public static class Master {
	public static int version = 9;
	// true when the app starts straight into a run instead of the title screen
	public static bool ingame;
	public static bool isHolidayEvent;
	public static string occasion = "";
	// rifts advance during the run and each rift end brings new missions
	public static bool isContentUpdate = true;
	static bool started;

	public static Caller caller {
		get { return PuppetMaster.caller; }
	}

	/// <summary>
	/// A flash sale is on once it has been shown, until it ends.
	/// </summary>
	public static bool isSale {
		get { return SaveObject.Get<Progress>().wasInSale && !string.IsNullOrEmpty(SaveObject.Get<Progress>().currentSale); }
	}

	/// <summary>
	/// Runs once, from the splash or from FPI.Awake, whichever comes first: makes the services object
	/// (whose Awake loads the save) unless the scene has one, and sends "AudioReady" on the next frame,
	/// once FPI listens.
	/// </summary>
	public static void MandatoryInitialize() {
		if (started && KongregateGameObject.instance) return;
		started = true;
		if (!KongregateGameObject.instance) new GameObject("KongregateGameObject").AddComponent<KongregateGameObject>();
		PuppetMaster.WaitToDo(() => caller.Call("AudioReady"), 1, null, GameState.Player1);
	}
}
