using UnityEngine;

/// <summary>
/// The run side: the gameplay bus (the framework's PuppetMaster.gameCaller, which puppets listen on
/// and which is emptied at each run's end), the run's stats, and starting, pausing and ending runs.
/// </summary>
public static class GameMaster {
	public static PlayerStatsJB playerStats = new PlayerStatsJB();
	public static bool ingame;
	public static bool paused;
	public static bool canControl;
	static SessionStats _sessionStats;
	static Puppet _allPlaysPuppet;
	static GameState beforePause;

	public static Caller caller {
		get { return PuppetMaster.gameCaller; }
	}

	public static Settings settings {
		get { return SaveObject.Get<Settings>(); }
	}

	public static SessionStats sessionStats {
		get {
			if (!_sessionStats) {
				_sessionStats = new GameObject("GameMaster").AddComponent<SessionStats>();
				Object.DontDestroyOnLoad(_sessionStats.gameObject);
			}
			return _sessionStats;
		}
	}

	/// <summary>
	/// Runs in every state but Pause, and is emptied at each run's end.
	/// </summary>
	public static Puppet allPlaysPuppet {
		get {
			if (!_allPlaysPuppet) _allPlaysPuppet = PuppetMaster.SetStaticPuppet("allPlays", true, GameState.Play, GameState.PlayAlternative, GameState.EnteringRift);
			return _allPlaysPuppet;
		}
	}

	/// <summary>
	/// Starts a run with fresh run stats; GameHelper.NewSession sets the level up.
	/// </summary>
	public static void BeginSession() {
		ingame = true;
		paused = false;
		canControl = true;
		playerStats = new PlayerStatsJB();
		PuppetMaster.gameState = GameState.Play;
		GameHelper.NewSession();
	}

	/// <summary>
	/// Resumes first if paused, stops the run's wrestler (he stays as the next run's placeholder),
	/// then sends "endGameplay" (on both buses) and goes back to the menus.
	/// </summary>
	public static void EndSession() {
		if (paused) Resume();
		ingame = false;
		allPlaysPuppet.CancelEverything();
		if (MainChar.instance) MainChar.instance.GetComponent<Puppet>().CancelEverything();
		PuppetMaster.CycleGameplay();
		PuppetMaster.gameState = GameState.Play;
		GameHelper.EndSession();
	}

	public static void Restart() {
		EndSession();
		BeginSession();
	}

	/// <summary>
	/// Freezes the run's puppets and sends "PauseGame" (FPI shows the pause page).
	/// </summary>
	public static void Pause() {
		if (paused || !ingame) return;
		paused = true;
		beforePause = PuppetMaster.gameState;
		PuppetMaster.gameState = GameState.Pause;
		Master.caller.Call("PauseGame");
	}

	public static void Resume() {
		if (!paused) return;
		paused = false;
		PuppetMaster.gameState = beforePause;
		Master.caller.Call("ResumeGame");
	}
}
