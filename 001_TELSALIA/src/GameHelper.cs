using TELSALIA;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using System.Linq;

/// <summary>
/// GameHelper
/// 
/// GameHelper class that abstracts all the gameSystem functionality.
/// Works as a gameplay manager
/// </summary>
public class GameHelper
{
	//Current session's game helper
	public static GameHelper instance;
	//Main Camera
	public Cameraman camera;
	//Camera Shaker
	public Shaker shaker;
	//General Speed
	public float generalSpeed;
	//Current Step
	public int currentStep;
	//current distance
	public float distance;
	//Container to move the level
	public Transform levelContainer;
	//Current Level reference
	public BasicLevel currentLevel;
	//Reference to the automated spawner
	public NormalSpawner spawnerBasic;
	//Reference to the Event Monitor
	public LevelEventMonitor monitor;
	//Added to avoid some jankyness
	public float easedSpeed;
	//Current environment pointer
	public GameObject environment;
	/// <summary>
	/// Added to generalSpeed in UpdateDistance before the character's time scale is applied, so it
	/// counts toward distance and scrolling the same way.
	/// </summary>
	public float hookSpeed;
	static UIButton hudButton;
	public static bool isDebug;
	//A link to the save object
	static Progress prog;
	I2.Loc.Localize locoOpponentVSText;
	public Material groundMaterial;
	public bool humanFlavored;
	/// <summary>
	/// Set true by ChangeEnvironment and false by ChangeEnvironment01 and LoadAsyncEnvironment; the
	/// wait loop in LoadAsyncEnvironment does not end until it is true.
	/// </summary>
	bool showNewEnv = false;
	GameObject envLoad;
	//Rift level
	public int riftLevel;
	/// <summary>
	/// Position of the current opponent name in CharacterStats.opponents, found by Array.IndexOf,
	/// so it is -1 when the name is not in that array.
	/// </summary>
	public static int opponentIndex;
	/// <summary>
	/// Multiplier rebuilt from 1 by setCakeCarverSlowPercent on every Initialize, step change and
	/// rift change.
	/// </summary>
	public float currentCakePercentSlow = 1;
	public static int riftLevelMultiplier = 3;
	//cooldowns
	static float coolDownCompleteValue = 60f;
	//Opponent String Links
	public static string[] enemiesNames = new string[] { "op announcer title", "op bernerd title", "op choco bunny title",
			"op ice cream wizard title", "op mechawbreaker title", "op fly title" };
	public bool sliding;
	public bool isEnding;
	/// <summary>
	/// Grows on each UpdateDistance call by a push derived from speed; GotoRift sets it to -1000.
	/// </summary>
	public float spawnDistance = 1000;
	/// <summary>
	/// Grows by a flat 33 per UpdateDistance call, except while the character is in door mode.
	/// </summary>
	public float specialSpawnDistance = 1000;
	/// <summary>
	/// Gum is the level count assumed for each gummy upgrade in the denominator of
	/// avgUpgLvlsForGeneralSpeed.
	/// </summary>
	static float BB = 9f, Gum = 7f;
	/// <summary>
	/// Weights for the upgrade-average properties: each upgrade's level and its maximum length are
	/// multiplied by the same weight, so a weight of 1 counts twenty times more than 0.05.
	/// </summary>
	static float upgImpMax = 1f, upgImpHigh = 0.45f, upgImpMed = 0.2f, upgImpLow = 0.05f, upgImpMin = 0.01f;
	/// <summary>
	/// Cached Times save object; the spawn-time helpers fetch it again themselves when it is still
	/// null.
	/// </summary>
	static Times time;
	/// <summary>
	/// Bounds of targetHelpSpdBoost: 25 when the general-speed average is 0 and 100 when it is 1.
	/// </summary>
	public static float spdBMin = 25f, spdBMax = 100f;
	/// <summary>
	/// Once the container's x falls below -80000, UpdateDistance calls ResetContainer, which moves
	/// it forward by twice this value, 160000.
	/// </summary>
	public static float tresholdForLoop = 80000;
	/// <summary>
	/// Per-call cap on scrolling in UpdateDistance while scrollSlow is set; maxNormalSpeed is the
	/// cap otherwise.
	/// </summary>
	public static float maxDoorSpeed = 300;
	public static float maxNormalSpeed = 800;
	/// <summary>
	/// Combined speed from the latest UpdateDistance call, already scaled by the character's time
	/// scale.
	/// </summary>
	public float spd;
	public float distanceTotal;

	/// <summary>
	/// Read-only view of the saved opponent health, so it always reflects the current Progress
	/// object.
	/// </summary>
	public float curOpponentHealth { get { return prog.curOpponentHealth; } }
	/// <summary>
	/// color1 to color3 are copied from the saved rift gummy colors in NewSession.
	/// </summary>
	public int color1;
	public int color2;
	public int color3;
	public AudioObject portalLoop;
	public bool firstisHD;

	//protect double play
	public bool alreadyPressed;

	public bool scrollSlow;
	public bool rainbowFlavored;
	/// <summary>
	/// Animated through a looping color cycle by StartRainbow.
	/// </summary>
	public static Color rainbowColor;
	/// <summary>
	/// 1 when the "jellygenie" mod is active and 0 otherwise, set in NewSession.
	/// </summary>
	public static int genieHave;

	/// <summary>
	/// Next background, created by ChangeEnvironment0 and handed to environment by
	/// ChangeEnvironment01 or ChangeEnvironment.
	/// </summary>
	GameObject environment2;
	public static float timeTimeScale;

	/// <summary>
	/// Set true by NewSession for each new session.
	/// </summary>
	public bool canFinish;
	public Transform bag;
	public int currentChar;
	// kept across sessions: the camera is switched off while no drill runs, and Find sees active objects only
	public static GameObject groundCam;
	/// <summary>
	/// From the "reverseScreen" mod; OnLaunch and GotoRift set the distance line's x scale to -1
	/// when it is on.
	/// </summary>
	public bool reverseScreen;
	/// <summary>
	/// Picked in NewSession with the integer Random.Range, whose upper bound is exclusive:
	/// groundColor is 1 to 13 and airColor is 1 to 19.
	/// </summary>
	internal int groundColor;
	internal int airColor;

	/// <summary>
	/// Static, so it survives sessions; once true, StartTimeAttack only re-places the distance
	/// markers instead of loading the leaderboard again.
	/// </summary>
	public static bool facebookFriendsLoaded;

	// Use this for initialization
	public void Initialize()
	{
		isDebug = true;
		// Sets bits 55 down to 0 of fullChart; i-- > 0 tests 56 and then runs the body with 55,
		// ending at 0. The 1L literal keeps the shift 64-bit, and OR leaves any higher bits as
		// they were.
		for (int i = 56; i-- > 0; )
		{
			CakePartManager.fullChart |= 1L << i;
		}
		instance = this;

		// GameObject.Find sees active objects only, and .transform throws if no "LevelMover" is
		// found.
		levelContainer = GameObject.Find("LevelMover").transform;
		// The first background goes under the level container so it scrolls with the level, and is
		// named "Environment1" so NewSession can find it right after this method returns.
		GameObject backgroundStart = Puppet.instantiate("Backgrounds/Environment1",
			new Vector3(0, 0, -1226), null);
		backgroundStart.transform.parent = this.levelContainer;
		backgroundStart.name = "Environment1";
		shaker = GameObject.Find("CamContainer").GetComponent<Shaker>();
		shaker.Shock(0.1f, Vector2.zero, 10, 0.1f);
		// Keeps the static prog and time pointing at the current save objects whenever
		// "SaveUpdated" is raised.
		Master.caller.Listen("SaveUpdated", UpdateLinkToSaveObject);
		prog = SaveObject.Get<Progress>();

		time = SaveObject.Get<Times>();

		// Reuses level stats already stored for the session, falling back to a fresh Level1.
		if (GameMaster.sessionStats.currentLevelStats != null)
		{
			currentLevel = GameMaster.sessionStats.currentLevelStats;
		}
		else
		{
			currentLevel = new Level1();
		}

		// Needs currentStep and riftLevel, which are both 0 on a fresh instance, so the start of a
		// session uses the non-rift branch.
		setCakeCarverSlowPercent();
	}
	public void LoadFacebookFriends()
	{
		// The loaded entries arrive in OnFacebookFriendsLoaded.
		FBManager.instance.LoadLeaderboard(OnFacebookFriendsLoaded);
	}
	public void OnFacebookFriendsLoaded(List<FacebookEntry> entries)
	{
		facebookFriendsLoaded = true;
		// Takes at most ten entries other than the player's own; meeting the own entry raises the
		// bound by one so it does not use a slot. With 15 entries and the own entry at index 3,
		// the bound becomes 11 and indices 0 to 10 except 3 give ten friends; with 5 entries the
		// bound stays 5 and four friends are kept.
		int maxCount = Mathf.Min(10, entries.Count);
		Debrief.facebookFriends = new List<FacebookEntry>();
		for (int i = -1; ++i < maxCount; )
		{
			var entry = entries[i];
			if (!entry.isMe)
			{
				Debrief.facebookFriends.Add(entry);
				var g = entry.GetGameObject(FBManager.friendInMultSection);
				// Each friend's object from friendInMultSection is switched off after a WaitToDo
				// delay of 1.
				PuppetMaster.WaitToDo(() => { g.SetActive(false); }, 1);
			}
			else
			{
				maxCount = Mathf.Min(entries.Count, maxCount + 1);
			}
		}
		// The markers are placed after a delay of 2, once the list above is built.
		PuppetMaster.WaitToDo(PopulateTimeAttackDistanceLine, 2);
	}
	void PopulateTimeAttackDistanceLine()
	{
		FacebookEntry closestHigher = null;
		FacebookEntry myEntry = FBManager.instance.myEntry;
		// Without the player's own entry there is nothing to compare against, so no marker is
		// placed.
		if (myEntry == null) return;
		FacebookEntry feasibleLower = null;
		// IndexOf returns -1 when the own entry is not in the list; then the forward scan starts
		// at index 0 and the backward scan does not run.
		int myIndex = FBManager.instance.facebookEntries.IndexOf(myEntry);


		// Scans entries after the player's own and takes the first scoring under 98% of the
		// player's score, stopping at the first entry with no positive score. With a score of
		// 1000, 990 is skipped and 950 is taken.
		for (int i = myIndex; ++i < FBManager.instance.facebookEntries.Count; )
		{
			FacebookEntry e = FBManager.instance.facebookEntries[i];
			if (e.scoreInt <= 0) break;
			if (e.scoreInt < myEntry.scoreInt * 0.98f)
			{
				closestHigher = e;
				break;
			}
		}
		// Scans entries before the player's own and takes the first scoring above 102% of the
		// player's score; the scan stops at an entry over both four times the player's score and
		// 4000. With 1000, an entry of 5000 stops it, while with 500 an entry of 2500 is under
		// 4000 and is taken.
		for (int i = myIndex; i-- > 0; )
		{
			FacebookEntry e = FBManager.instance.facebookEntries[i];
			if (e.scoreInt > myEntry.scoreInt * 4 && e.scoreInt > 4000) break;
			if (e.scoreInt > myEntry.scoreInt * 1.02f)
			{
				feasibleLower = e;
				break;
			}
		}


		// Either, both or neither marker may be placed, depending on what the scans found.
		if (closestHigher != null)
		{
			PlaceBestDistance(closestHigher);
		}
		if (feasibleLower != null)
		{
			PlaceBestDistance(feasibleLower);
		}
	}
	void PlaceBestDistance(FacebookEntry entry)
	{
		// Adds a peg for the entry to the run's distance line.
		UI.Get<DistanceLine>("hud_lengthThisRun", true).PlaceFBPeg(entry);

		// The marker is parented to the level container so it scrolls with the level.
		var dist = Puppet.instantiate("HiDistanceFieldFB");
		dist.transform.parent = instance.levelContainer;
		dist.GetComponent<HiDistance>().ShowEntry(entry);

		var pos = dist.transform.localPosition;
		pos.y = -606;
		pos.z = -100;
		pos.x += 1000;
		// The final local x is the score times 100; a score of 42 puts the marker at 4200.
		pos.x = entry.scoreInt * 100;
		dist.transform.localPosition = pos;
	}
	// Link to the save object, for info update when needed
	static void UpdateLinkToSaveObject() {
		// Both cached save objects are fetched again, so later reads see the replacing save.
		time = SaveObject.Get<Times>();
		prog = SaveObject.Get<Progress>();
	}

	// Reset GameSessionStats and sub-helpers sessions
	internal static void NewSession() {
		RealTimeClock.stopDoublemoneyDecrease = false;

		// Mission and money-doubling state for the session start before the new instance exists.
		MissionMaster2.BeginGameplaySession();
		Loto.BeginTwiceMoneyForRealReal();
		// Every handler subscribed below is bound to this new instance.
		instance = new GameHelper();

		instance.color1 = SaveObject.Get<Progress>().riftGummyColor1;
		instance.color2 = SaveObject.Get<Progress>().riftGummyColor2;
		instance.color3 = SaveObject.Get<Progress>().riftGummyColor3;

		// Integer Random.Range excludes the upper bound, so this gives 1 to 19.
		instance.airColor = UnityEngine.Random.Range(1, 20);

		instance.groundColor = UnityEngine.Random.Range(1, 14);

		UI.PreloadPage("sc_shop");

		UI.HideGroup("main");

		UI.HideGroup("mainBG");
		UI.HideGroup("hud", true);
		UI.GetPage("hud_debriefCash", true).Hide(true);
		UI.HideGroup("pauseHud", true);

		// ShowMeter runs after a delay of 25, passed with GameState.Play.
		PuppetMaster.WaitToDo(ShowMeter, 25, "showMeter", GameState.Play);

		//Listen to events	
		GameMaster.caller.Listen<float>("launch", instance.OnLaunch);
		// "BeginBeginGame" creates the spawner in OnBeginBeginGame, which BeginSpawn and
		// StartTimeAttack both use.
		GameMaster.caller.Listen("BeginBeginGame", instance.OnBeginBeginGame);

		//Subscribe the changeDoor environment function
		GameMaster.caller.Listen("midDoor", instance.ChangeEnvironment);
		// "midDoor" and "doorCovered" drive the two steps of the environment hand-over.
		GameMaster.caller.Listen("doorCovered", instance.ChangeEnvironment01);


		instance.canFinish = true;

		// Must run before the lines below: it fills prog, time, currentLevel and levelContainer
		// and spawns the "Environment1" object that the next line finds and that LoadOpponent
		// depends on.
		instance.Initialize();

		instance.environment = GameObject.Find("Environment1").gameObject;

		// The local holds the MainChar already in the scene; it is destroyed and only its position
		// is kept for the configured character spawned further down.
		GameObject environment = GameObject.FindObjectOfType<MainChar>().gameObject;
		Vector3 p = environment.transform.position;
		UnityEngine.Object.Destroy(environment);
		// LoadOpponent needs prog from Initialize and replaces the ring opponent already in the
		// scene.
		LoadOpponent();
		if (!GameMaster.sessionStats.overrideWithMe)
		{
			//Checking we don't have something screwy stored
			if (SaveObject.Get<ConfigureStats>().currentChar >= prog.characters.Count || SaveObject.Get<ConfigureStats>().currentChar < 0)
			{
				SaveObject.Get<ConfigureStats>().currentChar = 0;
			}
			// Turns the saved index into the name of the character resource loaded below.
			GameMaster.sessionStats.currentChar = SaveObject.Get<Progress>().characters[SaveObject.Get<ConfigureStats>().currentChar];
			// With the "launchaSwitch" mod, CycleChar2 keeps the saved index; otherwise CycleChar
			// advances it with wrap-around, so with three characters and index 2 this run uses
			// character 2 and saves 0 for the next.
			if (SaveObject.Get<Progress>().activeMods.Contains("launchaSwitch"))
			{
				instance.CycleChar2();
			}
			else
			{
				instance.CycleChar();
			}
		}
		// A timer at or below 0 gets a random 6 to 13; the ad timer is capped at 400 and the candy
		// timer at 500 below.
		if (time.adTime <= 0)
		{
			time.adTime = UnityEngine.Random.Range(6, 14);
		}
		if (time.adTime > 400)
		{
			time.adTime = 400f;
		}
		if (time.cwTime <= 0)
		{
			time.cwTime = UnityEngine.Random.Range(6, 14);
		}
		if (time.cwTime > 500)
		{
			time.cwTime = 500f;
		}

		//Load the configured character
		GameObject whitelion = (GameObject)(UnityEngine.Object.Instantiate(Resources.Load(GameMaster.sessionStats.currentChar)));
		whitelion.transform.position = p;

		instance.rainbowFlavored = SaveObject.Get<Progress>().activeMods.Contains("rainbowGummies");

		instance.humanFlavored = SaveObject.Get<Progress>().activeMods.Contains("strawberryGummies");
		instance.reverseScreen = SaveObject.Get<Progress>().activeMods.Contains("reverseScreen");
		genieHave = SaveObject.Get<Progress>().activeMods.Contains("jellygenie") ? 1 : 0;

		// The six door prefabs are preloaded now; the larger enemy, particle and effect batch is
		// deferred by a delay of 1.
		Puppet.preload("Doors/Door1");
		Puppet.preload("Doors/Door2");
		Puppet.preload("Doors/Door3");
		Puppet.preload("Doors/Door4");
		Puppet.preload("Doors/Door5");
		Puppet.preload("Doors/Door6");

		PuppetMaster.WaitToDo(() => {
			Puppet.preload("enemies/01_base/basic1", 40, false);
			Puppet.preload("enemies/01_base/flyingBasic1", 40, false);
			Puppet.preload("enemies/01_base/cashFlying", 2, false);
			Puppet.preload("enemies/01_base/cashWalker", 2, false);
			Puppet.preload("enemies/01_base/explosiveFlying", 2, false);
			Puppet.preload("enemies/01_base/explosiveWalker", 2, false);
			Puppet.preload("enemies/01_base/jetpacker", 2, false);
			Puppet.preload("enemies/01_base/police", 5, false);
			Puppet.preload("enemies/01_base/policeHurtMC", 1, false);
			Puppet.preload("enemies/escalator", 1, false);
			Puppet.preload("enemies/EscalatorSingleEnemy", 3, false);
			Puppet.preload("enemies/CandyWrappedGummy", 1, false);
			Puppet.preload("enemies/AdGummy", 1, false);
			Puppet.preload("enemies/Pogo", 1, false);
			Puppet.preload("enemies/PunchGlove", 1, false);
			Puppet.preload("enemies/Barrel", 1, false);
			Puppet.preload("enemies/BarrelForBonus", 3, false);
			Puppet.preload("enemies/Flappy", 1, false);
			Puppet.preload("enemies/Drill", 1, false);
			Puppet.preload("enemies/DrillMole", 30, false);
			Puppet.preload("enemies/DrillGoldenMole", 1, false);
			Puppet.preload("enemies/HotPepper", 1, false);
			Puppet.preload("enemies/BalloonDeflate", 1, false);
			Puppet.preload("enemies/HoneyPot", 1, false);
			Puppet.preload("enemies/NyanEaster", 1, false);

			Puppet.preload("enemies/02_particles/BarrelPart", 1, false);
			Puppet.preload("enemies/02_particles/BarrelPartGummy", 1, false);
			// The genie particle prefabs are preloaded only when the "jellygenie" mod is active.
			if(SaveObject.Get<Progress>().activeMods.Contains("jellygenie"))
			{
				Puppet.preload("enemies/02_particles/GeniePart", 1, false);
				Puppet.preload("enemies/02_particles/GenieHand", 1, false);
				Puppet.preload("enemies/02_particles/GeniePartHat", 1, false);
				Puppet.preload("enemies/02_particles/GeniePartGummy", 1, false);
			}
			Puppet.preload("enemies/02_particles/BarrelSinglePart", 2, false);
			Puppet.preload("enemies/02_particles/BarrelSingleGoldenPart", 1, false);
			Puppet.preload("enemies/02_particles/CottonCandyImpactPart", 1, false);
			Puppet.preload("enemies/02_particles/CottonCandyPart", 1, false);
			Puppet.preload("enemies/02_particles/DrillPart", 1, false);
			Puppet.preload("enemies/02_particles/drillPartGummy", 1, false);
			Puppet.preload("enemies/02_particles/DrillWormPart", 1, false);
			Puppet.preload("enemies/02_particles/DrillGlassesPart", 1, false);
			Puppet.preload("enemies/02_particles/DrillMoleSmallPart", 15, false);
			Puppet.preload("enemies/02_particles/DrillMoleBigPart", 1, false);
			Puppet.preload("enemies/02_particles/fireworkAlone", 1, false);
			Puppet.preload("enemies/02_particles/FlappyKeyPart", 1, false);
			Puppet.preload("enemies/02_particles/FlappyWizAllDeadPart", 1, false);
			Puppet.preload("enemies/02_particles/FlappyWizHatPart", 1, false);
			Puppet.preload("enemies/02_particles/flappyPartGummy", 1, false);
			Puppet.preload("enemies/02_particles/HoneyPotPart", 1, false);
			Puppet.preload("enemies/02_particles/honeyPartGummy", 1, false);
			Puppet.preload("enemies/02_particles/HotPepperBalloonPart", 1, false);
			Puppet.preload("enemies/02_particles/PinataParticle", 1, false);
			Puppet.preload("enemies/02_particles/PinataParticleGrab", 1, false);
			Puppet.preload("enemies/02_particles/pepperPartGummy", 1, false);
			Puppet.preload("enemies/02_particles/PogoPartExplode", 1, false);
			Puppet.preload("enemies/02_particles/PogoPartFail", 1, false);
			Puppet.preload("enemies/02_particles/pogoPartGummy", 1, false);
			Puppet.preload("enemies/02_particles/PolicePartDead", 5, false);
			Puppet.preload("enemies/02_particles/DiamondPart", 1, false);
			Puppet.preload("enemies/02_particles/CandyWrappedPart", 1, false);
			Puppet.preload("enemies/02_particles/CandyWrappedPartGummy", 1, false);
			Puppet.preload("enemies/02_particles/CandyWrappedPartHat", 1, false);
			Puppet.preload("enemies/02_particles/NyanPart", 1, false);
			Puppet.preload("enemies/02_particles/NyanPartEaster", 1, false);
			Puppet.preload("enemies/02_particles/NyanPartEasterHat", 1, false);
			Puppet.preload("enemies/02_particles/NyanPartGummy", 1, false);
			Puppet.preload("enemies/02_particles/explosiveFlyingPart", 1, false);
			Puppet.preload("enemies/02_particles/cashWalkerPart", 1, false);
			Puppet.preload("enemies/02_particles/explosiveWalkerPart", 1, false);
			Puppet.preload("enemies/02_particles/cashFlyingPart", 1, false);
			Puppet.preload("enemies/02_particles/StompRegenPart_00", 1, false);
			Puppet.preload("enemies/02_particles/StompRegenPart_01", 1, false);
			Puppet.preload("enemies/02_particles/StompRegenPart_02", 1, false);

			Puppet.preload("MainCharEffects/currency", 40, false);
			Puppet.preload("MainCharEffects/stompExplosion", 2, false);
			Puppet.preload("MainCharEffects/EnemySplurt", 10, false);
			Puppet.preload("MainCharEffects/SplurtWizard", 1, false);
			Puppet.preload("MainCharEffects/EnemyExplosionSplurt", 10, false);
			Puppet.preload("MainCharEffects/EnemyExplosionByCottonSplurt", 15, false);
			Puppet.preload("MainCharEffects/EnemySplurtDoor", 20, false);
			Puppet.preload("MainCharEffects/wizardChestBoucane", 1, false);
			Puppet.preload("MainCharEffects/BoucaneDieOnPolice", 1, false);
			Puppet.preload("MainCharEffects/SplurtBoucaneHitGround", 2, false);
			Puppet.preload("MainCharEffects/boucaneBurst", 4, false);
			Puppet.preload("MainCharEffects/boucaneAfterBurn", 1, false);
			Puppet.preload("MainCharEffects/boucaneFinishSlide", 2, false);
			Puppet.preload("MainCharEffects/SpeedLineFX", 50, false);
		}, 1);

		// A fresh monitor follows the current level's events; StartTimeAttack later turns it off.
		instance.monitor = new LevelEventMonitor();		
		instance.monitor.start( instance.currentLevel.events );

		// A pending new opponent is applied through CrushWithNewOpponent, passed with
		// GameState.Play.
		if(SaveObject.Get<Progress>().newOpponent > 0) {
			PuppetMaster.WaitToDo(CrushWithNewOpponent, 0, null, GameState.Play);
		}
		// Doubled money is on whenever any double-money time is left.
		GameMaster.playerStats.doubleMoney = (float)(SaveObject.Get<Times>().doubleMoneyTimeLeft) > 0f;

		PhysicalParticle.allParticles.Clear();

		KongregateGameObject.instance.CheckIfVideoAvailable();
		if (!groundCam) groundCam = GameObject.Find("undergroundCam");
		groundCam.SetActive(false);
		// The bell sound plays after a delay of 5.
		PuppetMaster.WaitToDo (() => {
			AudioController.Play("BB3_SFX_Wrestling_Bell");
		}, 5);
	}

	private static void CrushWithNewOpponent()
	{
		// Health is restored before LoadOpponent, so its zero-health branch does not pick a
		// different opponent; clearing newOpponent keeps this from running again.
		prog.curOpponent = prog.newOpponent;
		prog.curOpponentHealth = CharacterStats.opponentHealth;
		LoadOpponent();
		prog.newOpponent = 0;
	}

	// Load the current opponent from profile
	static void LoadOpponent() {
		// With overrideWithMe set, the opponent already in sessionStats is kept and no new one is
		// picked.
		if(!GameMaster.sessionStats.overrideWithMe) {
			//Select Opponent if health 0
			if(prog.curOpponentHealth == 0) {
				// A beaten opponent, at health 0, is replaced from the queue with full health.
				newOpponent();
			}
			GameMaster.sessionStats.currentOpponent = 
				CharacterStats.opponents[prog.curOpponent];
		}
		opponentIndex = Array.IndexOf(CharacterStats.opponents, GameMaster.sessionStats.currentOpponent);
		// Both bars are set without animation; the player's own bar starts full.
		instance.UpdateOpponentHealth(true);
		instance.UpdateMyHealth(1, true);
		//There's one pre-prepared, it is replaced by a newly instantiated one
		BasicRingOpponent br = UnityEngine.Object.FindObjectOfType<BasicRingOpponent>();
		GameObject g = br.gameObject;
		// The replacement is attached to the grandparent of the placeholder and centred there.
		Transform t = g.transform.parent.parent;
		GameObject enemy;
		// On the first launch a fixed opponent prefab is used instead of the one chosen above.
		if(prog.firstLaunch)
		{
			enemy = (GameObject) (UnityEngine.Object.Instantiate(Resources.Load("enemies/00_opponents/AnnouncerGummyIdle")));
		}
		else
		{
			enemy = (GameObject) (UnityEngine.Object.Instantiate(Resources.Load("enemies/00_opponents/" + GameMaster.sessionStats.currentOpponent)));
		}
		enemy.transform.parent = t;
		enemy.transform.localPosition = Vector3.zero;
		// The placeholder is marked destroyed before Destroy, which Unity carries out at the end
		// of the frame.
		br.destroyed = true;
		UnityEngine.Object.Destroy(g);
		// The display list starts with the current opponent, followed by the queue, and gets the
		// KO list.
		List<int> allys = new List<int>();
		allys.Add(SaveObject.Get<Progress>().curOpponent);
		allys.AddRange(SaveObject.Get<Progress>().opponentQueue);
		UI.Get<DisplayItems>("opponents", true).UpdateMe(allys,SaveObject.Get<Progress>().kodOpponents);
		// enemiesNames has six entries, so curOpponent must be 0 to 5 here.
		UI.Get("opponentName", true).GetComponent<I2.Loc.Localize>().SetTerm(enemiesNames[SaveObject.Get<Progress>().curOpponent]);
	}

	// Get a new Opponent
	public static void newOpponent() {
		chooseNewOpponent();
		prog.curOpponentHealth = CharacterStats.opponentHealth;
	}
	static void chooseNewOpponent()
	{
		// An empty queue is refilled by drawing 0 to 6 in random order; only picks 0 to 5 whose
		// opponentN count is positive are queued, and the KO list is cleared.
		if(prog.opponentQueue.Count == 0)
		{
			List<int> indexes = new List<int>{ 0, 1, 2, 3, 4, 5, 6 };
			prog.kodOpponents.Clear();
			while (indexes.Count > 0)
			{
				// The integer Random.Range excludes its upper bound, so the pick is always a valid
				// index.
				int pick = indexes[UnityEngine.Random.Range(0, indexes.Count)];
				indexes.Remove(pick);
				if (pick == 0 && prog.opponent1 > 0)
				{
					prog.opponentQueue.Add(0);
				}
				if (pick == 1 && prog.opponent2 > 0)
				{
					prog.opponentQueue.Add(1);
				}
				if (pick == 2 && prog.opponent3 > 0)
				{
					prog.opponentQueue.Add(2);
				}
				if (pick == 3 && prog.opponent4 > 0)
				{
					prog.opponentQueue.Add(3);
				}
				if (pick == 4 && prog.opponent5 > 0)
				{
					prog.opponentQueue.Add(4);
				}
				if (pick == 5 && prog.opponent6 > 0)
				{
					prog.opponentQueue.Add(5);
				}
			}
		}
		// Keeps the same opponent from coming up twice in a row: it is moved to a random later
		// slot. Queue [2,4,1] with current 2 becomes [4,1], then [4,2,1] with insert index 1, and
		// 4 is chosen. With one element it is chosen again, and an empty queue makes [0] throw.
		if(prog.opponentQueue[0] == prog.curOpponent && prog.opponentQueue.Count > 1)
		{
			prog.opponentQueue.RemoveAt(0);
			prog.opponentQueue.Insert(UnityEngine.Random.Range(1, prog.opponentQueue.Count), prog.curOpponent);
		}
		prog.curOpponent = prog.opponentQueue[0];
		prog.opponentQueue.RemoveAt(0);
	}
	static void OpponentRestored() {}

	void ChangeEnvironment01()
	{
		// The current environment is destroyed and the one in environment2 takes its place.
		UnityEngine.Object.Destroy(environment);
		showNewEnv = false;
		environment = environment2;
	}
	public void ChangeEnvironment0()
	{
		// Environment numbers run two ahead of the step: step 0 loads Environment2, and GotoRift's
		// step 10 loads Environment12.
		int envToLoad = currentStep + 2;


		setCakeCarverSlowPercent();
		this.envLoad = Resources.Load("Backgrounds/Environment" + envToLoad) as GameObject;

		// Environment13, step 11, makes MainChar switch to its rift state.
		if (envToLoad == 13)
		{
			MainChar.instance.isNowSupposedToBeInRift();
		}
		environment2 = UnityEngine.Object.Instantiate(this.envLoad) as GameObject;

		environment2.transform.parent = this.levelContainer;

		// Created at z -12026; ChangeEnvironment later moves the active environment to z -1226.
		this.environment2.transform.position = new Vector3(0, 0,-12026);
	}

	// Update the UI with the updated Opponent Health

	public void UpdateOpponentHealth(bool instant = false)
	{
		tk2dClippedSprite clipper = UI.Get("opponentHealth", true).transform.FindChild("meter/fill").GetComponentInChildren<tk2dClippedSprite>();
		// The bar shows the fraction of full health, and a positive value is never drawn under 5%:
		// 3 of 100 gives 0.03, shown as 0.05.
		float p = prog.curOpponentHealth / CharacterStats.opponentHealth;
		if (p > 0)
		{
			p = Mathf.Max(.050f, p);
		}
		else
		{
			p = 0;
		}
		clipper.ClipRect = new Rect(0f, 0f, p, 1);
		// fill snaps to the value while fill2 follows after a 0.5 s delay over 0.5 s, unless
		// instant sets both at once.
		clipper = UI.Get("opponentHealth", true).transform.FindChild("meter/fill2").GetComponentInChildren<tk2dClippedSprite>();
		if (instant)
		{
			clipper.ClipRect = new Rect(0f, 0f, p, 1);
		}
		else
		{
			GameMaster.allPlaysPuppet.Tween("tweenHealthOpponent", clipper.DOClipRight(p, 0.5f).SetDelay(0.500f));
		}
	}
	public void UpdateMyHealth(float perc, bool instant = false)
	{
		tk2dClippedSprite clipper = UI.Get("myHealth", true).transform.FindChild("meter/fill").GetComponentInChildren<tk2dClippedSprite>();
		//Minimum representation
		if (perc > 0)
		{
			perc = Mathf.Max(.050f, perc);
		}
		else
		{
			perc = 0;
		}
		clipper.ClipRect = new Rect(0f, 0f, perc, 1);
		clipper = UI.Get("myHealth", true).transform.FindChild("meter/fill2").GetComponentInChildren<tk2dClippedSprite>();

		if (instant)
		{
			clipper.ClipRect = new Rect(0f, 0f, perc, 1);
		}
		else
		{
			GameMaster.allPlaysPuppet.Tween("tweenHealthMy", clipper.DOClipRight(perc, 0.5f).SetDelay(0.5f));
		}
	}
	public void UpdateLastBossHealth(float perc, bool instant = false)
	{
		tk2dClippedSprite clipper = UI.Get("bossHealth", true).transform.FindChild("content/meter/fill").GetComponentInChildren<tk2dClippedSprite>();

		//Minimum representation
		if (perc > 0)
		{
			perc = Mathf.Max(.050f, perc);
		}
		else
		{
			perc = 0;
		}
		clipper.ClipRect = new Rect(0f, 0f, perc, 1);
		clipper = UI.Get("bossHealth", true).transform.FindChild("content/meter/fill2").GetComponentInChildren<tk2dClippedSprite>();

		if (instant)
		{
			clipper.ClipRect = new Rect(0f, 0f, perc, 1);
		}
		else
		{
			GameMaster.allPlaysPuppet.Tween("tweenHealthOpponent", clipper.DOClipRight(perc, 0.5f).SetDelay(0.5f));
		}
	}

	public void hurtOpponent(float amount)
	{
		// Damage on a beaten opponent is ignored, so OpponentDefeated runs once per opponent.
		if (prog.curOpponentHealth > 0)
		{
			prog.curOpponentHealth -= amount;
			// Health is clamped at 0 so the bar and the zero check in LoadOpponent see exactly 0.
			if (prog.curOpponentHealth <= 0)
			{
				prog.curOpponentHealth = 0;
				OpponentDefeated();
			}
			else
			{
				koScreen.inst.DestroyMe();
			}
			// Without instant, fill2 is animated.
			UpdateOpponentHealth();
		}
	}
	public bool opponentDefeated
	{
		// True once OpponentDefeated has added the special event during this run.
		get { return GameMaster.playerStats.specialEvents.Contains(SpecialEvent.OpponentDefeated); }
	}
	void OpponentDefeated()
	{
		PuppetMaster.WaitToDo(() => { AudioController.Play("BB3_SFX_K.O"); }, 10);
		// The KO list is cleared only when the opponent queue is refilled.
		prog.kodOpponents.Add(prog.curOpponent);
		BasicRingOpponent.inst.isKO = true;
		// The camera is paused and moved 150 right of and 50 above the character, keeping its own
		// z.
		Vector3 position = MainChar.instance.transform.position;
		position.z = Cameraman.inst.transform.position.z;
		Cameraman.inst.GetComponentInParent<Puppet>().Pause();
		position.y += 50;
		position.x += 150;
		Cameraman.inst.transform.position = position;
		MainChar.instance.SlowMoInstant(0.05f, 4, 0.05f);
		koScreen.inst.Show();
		Puppet puppet = GameMaster.allPlaysPuppet;
		var camZoom = Cameraman.inst.tk2dCam;
		// Zooms to 1.3 over 0.025 s.
		puppet.Tween("ZoomCam",
			DG.Tweening.DOTween.To(() => camZoom.ZoomFactor, (x) => camZoom.ZoomFactor = x, 1.3f, 0.025f)
			.SetEase(DG.Tweening.Ease.OutQuad));
		// The reward is sent to the character from the ring opponent's collider.
		MainChar.instance.receiveGolds(CharacterStats.opponentMoney, UnityEngine.Object.FindObjectOfType<BasicRingOpponent>().coll.transform, false, true);
		// When no opponents are available yet, the first defeat also awards a star, records the
		// special event and sets the mission value to 1.
		if (!prog.opponentsAvailable)
		{
			GameMaster.allPlaysPuppet.WaitToDo(() => {
				MainChar.instance.GetStar("OpponentDefeated", 0);
			}, 10, null, UpdatePhase.Late);
			GameMaster.playerStats.specialEvents.Add(SpecialEvent.OpponentDefeated);
			MissionMaster2.Set("opponentsDefeated", 1);
		}

		// Each branch rewards one opponent index once, using a progress flag; only index 4 sets
		// its own flag here.
		if (prog.curOpponent == 1 && !prog.isBodyBuildingUnlocked)
		{
			GameMaster.playerStats.specialEvents.Add(SpecialEvent.FirstRealOpponentDefeated);
			GameMaster.playerStats.specialEvents.Add(SpecialEvent.Opponent2Defeated);
			GameMaster.allPlaysPuppet.WaitToDo(() =>
			{
				MainChar.instance.GetStar("FirstRealOpponentDefeated", 0);
			}, 10, null, UpdatePhase.Late);
			GameMaster.allPlaysPuppet.WaitToDo(() =>
			{
				MainChar.instance.GetStar("Opponent2Defeated", 0);
			}, 70, null, UpdatePhase.Late);
			MissionMaster2.Set("opponentsDefeated", 2);
		}
		else if (prog.curOpponent == 2 && !prog.opponents4Available)
		{
			GameMaster.playerStats.specialEvents.Add(SpecialEvent.Opponent3Defeated);
			GameMaster.allPlaysPuppet.WaitToDo(() =>
			{
				MainChar.instance.GetStar("Opponent3Defeated", 0);
			}, 10, null, UpdatePhase.Late);
			MissionMaster2.Set("opponentsDefeated", 3);
		}
		else if (prog.curOpponent == 3 && !prog.opponents5Available)
		{
			GameMaster.playerStats.specialEvents.Add(SpecialEvent.Opponent4Defeated);
			GameMaster.allPlaysPuppet.WaitToDo(() =>
			{
				MainChar.instance.GetStar("Opponent4Defeated", 0);
			}, 10, null, UpdatePhase.Late);
			MissionMaster2.Set("opponentsDefeated", 4);
		}
		else if (prog.curOpponent == 4 && !prog.opponent5Defeated)
		{
			prog.opponent5Defeated = true;
			MissionMaster2.Set("opponentsDefeated", 5);
		}
		// The camera's Puppet is resumed after a delay of 5.
		puppet.WaitToDo(() => { Cameraman.inst.GetComponentInParent<Puppet>().Resume(); }, 5, null, UpdatePhase.Late);
	}

	IEnumerator LoadAsyncEnvironment()
	{

		// Uses the same step-plus-two number as ChangeEnvironment0.
		int envToLoad = currentStep + 2;


		setCakeCarverSlowPercent();

		// Reset first, so the wait below needs a later ChangeEnvironment call, not an earlier one.
		showNewEnv = false;
		ResourceRequest request = Resources.LoadAsync("Environment" + envToLoad);

		while ((!request.isDone) || (!showNewEnv))
		{
			// yield return 0 waits one frame; the loop ends only when the load is done and
			// showNewEnv is set.
			yield return 0;
		}
		environment = UnityEngine.Object.Instantiate(request.asset) as GameObject;
		environment.transform.position = new Vector3(
			environment.transform.position.x,
			environment.transform.position.y,
			0
			);
	}

	// Start method
	void OnBeginBeginGame()
	{
		// "battleGroup" is hidden after a delay of 10.
		PuppetMaster.WaitToDo(() => { UI.HideGroup("battleGroup"); }, 10);

		instance.spawnerBasic = new NormalSpawner();
		if (SaveObject.Get<Progress>().timeAttackOpen)
		{
			// StartTimeAttack sets currentStep to -10 first, so the BeginSpawn call below takes
			// its index-0 branch.
			instance.StartTimeAttack();
		}
		BeginSpawn(currentStep, 0f);
	}

	static void ShowMeter()
	{
		// Nothing in this block runs on the first launch.
		if (!prog.firstLaunch)
		{
			UI.ShowGroup("pauseHud");
			if (MissionPicker2.hasMission)
			{
				FPI.inst.missionsShown = false;
				UI.Get<UIButton>("missionBeginning", true).available = true;
				UI.GetPage("missionBeginning", true).Show(true);

				UI.GetPage("missionInHudPage", true).transform.FindChild("hud_missions").localPosition = new Vector3(-367.4663f, 263, -10);

				// The mission page is placed at one of two positions, decided by the portal and
				// bag flags; for the clickedMissions case it then slides to x 200 after a 1 s
				// delay.
				if (!prog.portalOpenedOnce && prog.reachedBag)
				{
					UI.GetPage("missionInHudPage", true).Hide(true);

					UI.GetPage("missionInHudPage", true).Show(true);
					UI.GetPage("missionInHudPage", true).transform.localPosition = new Vector3(540, -322, 10);
				}
				else if (!prog.clickedMissions)
				{
					UI.GetPage("missionInHudPage", true).Hide(true);

					UI.GetPage("missionInHudPage", true).Show(true);

					UI.GetPage("missionInHudPage", true).transform.localPosition = new Vector3(-334, -322, 10);
					PuppetMaster.GetStaticPuppet(GameState.Play).Tween("tweenMissionPage",
						UI.GetPage("missionInHudPage", true).transform.DOLocalMove(new Vector3(200, -322, 10), 0.3f).SetDelay(1f));
				}
			}

			UI.ShowGroup("battleGroup");
			Master.caller.Call("showMissionIcons");
		}
		UI.HideGroup("hud", true);
		//Preload debrief
		if (prog.ngp > 0)
		{
			// The page to preload depends on whether ngp is above 0.
			UI.PreloadPage("sc_debrief2");
		}
		else
		{
			UI.PreloadPage("sc_debrief");
		}
	}

	// End the Session
	internal static void EndSession() {
		// Code reading GameHelper.instance after this sees null until the next NewSession.
		instance = null;
		UI.GetPage("WhiteFade", true).Hide(true);
		UI.GetPage("WhiteFlash", true).Hide(true);
		Loto.BeginTwiceMoneyForRealReal();
	}

	void OnLaunch(float percent)
	{
		// The hud is skipped on the first launch and while the ending runs.
		if (!prog.firstLaunch && !this.isEnding) {
			UI.ShowGroup("hud");
		}
		UI.GetPage("hud_lengthThisRun").GetComponent<DistanceLine>().InitializeSession();
		// A scale of -1 on x mirrors the distance line when reverseScreen is on.
		UI.Get("hud_lengthThisRun", true).transform.localScale = new Vector3(reverseScreen? -1:1,1,1);

	}

	static void updateHudButton() {
	}

	internal void UpdateDistance() {
		// With hookSpeed 0, generalSpeed 30 and a time scale of 1, spd is 30, so distance grows by
		// about 30 per frame at 60 fps because smoothDeltaTime is about 1/60.
		spd = ((hookSpeed + generalSpeed) * MainChar.instance.time.timeScale);
		distance += spd * Time.smoothDeltaTime * 60;

		//Bring easedspeed back down to Speed
		if (easedSpeed > spd)
		{
			easedSpeed = spd;
		}
		else
		{
			easedSpeed = (easedSpeed * 49 + spd)/50;
			if (easedSpeed < spd - 20)
			{
				easedSpeed = spd - 20;
			}
		}
		// Since easedSpeed is never above spd here, the catch-up term is 0 to 40. With spd 100 and
		// eased 80: 28 + 8 + 40 = 76; at a steady 100 it is 36.
		float SpawnDistancePush = spd * .28f + 8 + Mathf.Min(10f, spd - easedSpeed) * 4;
		spawnDistance += SpawnDistancePush;
		if (!MainChar.instance.inDoorMode)
		{
			specialSpawnDistance += 33;
		}
		float distChange = spd * Time.smoothDeltaTime * 60;

		MissionMaster2.Increment("distanceCovered", distChange * .01f);

		if (scrollSlow)
		{
			// Mathf.Max of two negatives keeps the smaller step: a change of 1000 moves the
			// container only 800, or 300 with scrollSlow, while distance above is not capped.
			levelContainer.Translate(new Vector3(Mathf.Max(-distChange, -maxDoorSpeed), 0, 0), null);
		}
		else
		{
			levelContainer.Translate(new Vector3(Mathf.Max(-distChange, -maxNormalSpeed), 0, 0), null);
		}
		// "ResetContainer" is raised before the container moves, then ResetContainer shifts it
		// forward.
		if (levelContainer.position.x < -tresholdForLoop)
		{
			GameMaster.caller.Call("ResetContainer");
            ResetContainer(levelContainer);
        }
        if (groundMaterial)
        {
            // The ground shader offset follows the container's x, so it jumps too when the
            // container is reset.
            groundMaterial.SetFloat("_moveOffset", -levelContainer.position.x);
        }
	}

	public void ResetContainer(Transform container)
	{
		// Children are copied to a list first because their parents change below while the loop
		// runs.
		List<Transform> transforms = new List<Transform>();
		foreach (Transform tt in container)
		{
			transforms.Add(tt);
		}

		for (int i = transforms.Count; i-- > 0; ) {
			// Detached children keep their world positions while the container moves; any child
			// that is itself past the threshold is reset the same way first.
			transforms[i].parent = null;
			if (transforms[i].transform.position.x < -tresholdForLoop)
			{
				ResetContainer(transforms[i]);
			}
		}
		// Moves 160000 in the parent's space: a container at -80010 ends at 79990, and the
		// children come back with local x lower by 160000, so nothing moves on screen.
		container.Translate(new Vector3(tresholdForLoop*2, 0, 0), container.parent);
		for (int i = transforms.Count; i-- > 0; )
		{
			transforms[i].parent = container;
		}
	}


	internal void BeginSpawn(int currentStep, float distance) {
		// Steps from 10 up, used by rifts, start nothing here; a negative step such as time
		// attack's -10 uses the first spawn info.
		if (currentStep < 10)
		{
			if (currentStep < 0)
			{
				spawnerBasic.beginSpawn(
					currentLevel.SpawnInfos[0], distance);
			}
			else
			{
				spawnerBasic.beginSpawn(
					currentLevel.SpawnInfos[currentStep], distance);
			}
		}
	}




	public void ChangeEnvironment()
	{
		// The monitor gets step -1 together with the current distance.
		monitor.changeStep(-1, distance);
		// Falls back to the pending environment when the current one is gone.
		if (environment == null)
		{
			environment = environment2;
		}
		// Only z changes, to -1226; x and y stay.
		this.environment.transform.position = new Vector3(
			this.environment.transform.position.x,
			this.environment.transform.position.y,
			-1226);

		// Lets a waiting LoadAsyncEnvironment finish, and clears environment2 so the hand-over is
		// not repeated.
		showNewEnv = true;
		environment2 = null;
	}
	public void StartTimeAttack()
	{
		// Fixed values for this mode: DisplayICTime 0.9 shortens every spawn interval by 10%, and
		// memoryStabilization 1 gives the full extra range in the second vector.
		int generations = 40;
		float memoryStabilization = 1;
		float DisplayICTime = 0.9f;
		currentStep = -10;
		//Turn off all events, we're just a constant flow
		monitor.TurnOff();
		//Populate the facebook entries
		if (!facebookFriendsLoaded)
		{
			LoadFacebookFriends();
		}
		else
		{
			PuppetMaster.WaitToDo(PopulateTimeAttackDistanceLine, 3);
		}
		// Each entry gets a prefab, a scaled min and max interval, a second vector, a spawn chance
		// and a tag; explosiveFlying's vector is (-225, 2650) here. The Genie entry uses
		// honeyPot's intervals times 0.56 with its own chance.
		instance.currentLevel.specialSpawns = new SpecialSpawner[] {
			new SpecialSpawner("enemies/01_base/explosiveFlying",
				new Vector2 (SpawnStats.explosiveFlyer.minSpawn * DisplayICTime,
					SpawnStats.explosiveFlyer.maxSpawn * DisplayICTime),
				new Vector2(-225, 1900 + (int) (750f * memoryStabilization)),
				SpawnStats.explosiveFlyer.percentSpawn, 0, -1 , "spdBoost"
			),
			new SpecialSpawner ("enemies/01_base/explosiveWalker", 
				new Vector2 (SpawnStats.explosiveWalker.minSpawn * DisplayICTime,
					SpawnStats.explosiveWalker.maxSpawn * DisplayICTime),
				new Vector2 (0, 0), 
				SpawnStats.explosiveWalker.percentSpawn, 0, -1 , "spdBoost"
			), 
			new SpecialSpawner ("enemies/01_base/jetpacker", 
				new Vector2 (SpawnStats.balloonSpawn.minSpawn * DisplayICTime,
					SpawnStats.balloonSpawn.maxSpawn * DisplayICTime),
				new Vector2(-375, -275),
				SpawnStats.balloonSpawn.percentSpawn, 0, -1, "spdBoost"
			),
			new SpecialSpawner ("enemies/Escalator",
				new Vector2 (SpawnStats.policeGoodSpawn.minSpawn * DisplayICTime,
					SpawnStats.policeGoodSpawn.maxSpawn * DisplayICTime),
				new Vector2(-250, 750 + (int) (575f * memoryStabilization)),
				SpawnStats.policeGoodSpawn.percentSpawn, 0, -1, "miniGame2"
			),
			new SpecialSpawner ("enemies/Pogo", 
				new Vector2 (SpawnStats.pogoSpawn.minSpawn * DisplayICTime,
					SpawnStats.pogoSpawn.maxSpawn * DisplayICTime),
				new Vector2 (0, 0), SpawnStats.pogoSpawn.percentSpawn,
				0, -1, "miniGame1"
			),
			new SpecialSpawner ("enemies/Barrel", 
				new Vector2 (SpawnStats.barrelSpawn.minSpawn * DisplayICTime,
					SpawnStats.barrelSpawn.maxSpawn * DisplayICTime),
				new Vector2 (-200, 1315 + (int) (735f * memoryStabilization)),
				SpawnStats.barrelSpawn.percentSpawn, 0, -1, "miniGame2"
			),
			new SpecialSpawner ("enemies/Flappy", 
				new Vector2 (SpawnStats.flappySpawn.minSpawn * DisplayICTime,
					SpawnStats.flappySpawn.maxSpawn * DisplayICTime),
				new Vector2 (-175, 1515 + (int) (760f * memoryStabilization)),
				SpawnStats.flappySpawn.percentSpawn, 0, -1, "miniGame1"
			),
			new SpecialSpawner ("enemies/Drill", 
				new Vector2 (SpawnStats.drillSpawn.minSpawn * DisplayICTime,
					SpawnStats.drillSpawn.maxSpawn * DisplayICTime),
				new Vector2 (-150, 1700 + (int) (750f * memoryStabilization)),
				SpawnStats.drillSpawn.percentSpawn, 0, -1, "miniGame2"
			),
			new SpecialSpawner ("enemies/HotPepper", 
				new Vector2 (SpawnStats.hotPepperSpawn.minSpawn * DisplayICTime,
					SpawnStats.hotPepperSpawn.maxSpawn * DisplayICTime),
				new Vector2 (0, 0),
				SpawnStats.hotPepperSpawn.percentSpawn, 0, -1, "miniGame1"
			),
			new SpecialSpawner ("enemies/HoneyPot", 
				new Vector2 (SpawnStats.honeyPotSpawn.minSpawn * 0.7f,
					SpawnStats.honeyPotSpawn.maxSpawn * 0.7f),
				new Vector2 (0, 2075 + (int) (750f * memoryStabilization)),
				SpawnStats.honeyPotSpawn.percentSpawn, 0, -1, "soRare"
			),
			new SpecialSpawner ("enemies/Genie", 
				new Vector2 (SpawnStats.honeyPotSpawn.minSpawn * 0.7f *0.8f,
					SpawnStats.honeyPotSpawn.maxSpawn * 0.7f*0.8f),
				new Vector2 (0, 1540 - 225 + (int) (735f * memoryStabilization)),
				SpawnStats.genieSpawn.percentSpawn, 0, -1, "soRare"
			),
			new SpecialSpawner ("enemies/NyanEaster", 
				new Vector2 (SpawnStats.nyanSpawn.minSpawn * 0.8f,
					SpawnStats.nyanSpawn.maxSpawn *0.8f),
				new Vector2 (-150, 1950 - 150 + (int) (750f * memoryStabilization)),
				SpawnStats.nyanSpawn.percentSpawn, 0, -1, "soRareHoliday"
			),


		};

		//Normal stuff at its own pace
		spawnerBasic.beginSpawn(new SpawnInfoVO(6,
			290 + 5*Mathf.Min(generations - 1, 12),
			560 + 9*Mathf.Min(generations - 1, 12),
			.15f,
			.25f*.15f + .0075f*(generations-1)*CharacterStats.copControlSpawnRate,
			.25f*.26f + .0075f*(generations-1)*CharacterStats.copControlSpawnRate,
			new float[]{34f, 53f, 23f}), 
			-16f * 125f);
		// With generations 40, Min(39, 12) is 12, so the range is 350 to 668; the container is
		// moved back 2000 after a delay of 1 to match the -2000 start distance given to
		// beginSpawn.
		PuppetMaster.WaitToDo(() => {
			levelContainer.Translate(-16 * 125, 0, 0, null);
		}, 1, null, GameState.Play);
		// Special spawns start only after the table above has been replaced.
		spawnerBasic.BeginSpecialSpawns();
	}
	internal static void SpawnStopwatch()
	{
		// The stopwatch is placed at the time-attack logo and the time-attack hud is switched off.
		var t = Puppet.instantiate("stopwatchStopTransit").transform;
		t.position = UI.Get("timeAttackLogo", true).transform.position;
		UI.Get("timeAttackHud", true).gameObject.SetActive(false);
		t.localScale = new Vector3(.5f, .5f, 1);
		// Grows from 0.5 to 2 in 0.2 s with overshoot, then moves to a fixed point over 0.35 s
		// starting after that 0.2 s.
		t.DOScale(new Vector3(2, 2, 1), .2f).SetEase(Ease.OutBack);
		t.DOMove(new Vector3(807.6142f, 50f, -1251), 0.35f).SetEase(Ease.InOutQuad).SetDelay(.2f)
		.OnComplete(()=>
			{
				AudioController.Play("BB3_SFX_Firework_Explosion");
				// Goes from the UI camera's viewport to the gameplay camera's world space, at the
				// character's depth, to find where the in-level stopwatch appears.
				var pos = Cameraman.inst.GetComponent<Camera>().ViewportToWorldPoint(UI.camera.WorldToViewportPoint(t.position));
				pos.z = MainChar.instance.transform.position.z;
				// Layer 5 is Unity's built-in UI layer.
				Puppet.instantiate("MainCharEffects/wizardChestBoucane", t.position + new Vector3(-100, 0, -5)).gameObject.layer = 5;
				Puppet.instantiate("MainCharEffects/WhiteFlashOnInstance", t.position);
				t.DOScale(new Vector3(5.2708635f, 12.4217634f, 1), .3f).SetEase(Ease.InBack)
				.OnComplete(()=>
				{
					SpawnStopwatch2(pos);
					t.GetComponent<Puppet>().Pool();
				});
			});
	}
	static void SpawnStopwatch2(Vector3 position)
	{
		// The stopwatch gets the character's y and z with the converted x, and is parented to the
		// container so it scrolls.
		var localP = MainChar.instance.transform.position;
		localP.x = position.x;
		var p = Puppet.instantiate("enemies/stopwatch", localP);
		p.transform.parent = instance.levelContainer;
	}

	public void GotoRift(int riftLevel)
	{
		// m runs from 0 to 1 over the first twelve rift levels: level 3 gives 0.25, and level 20
		// gives 1.
		this.riftLevel = riftLevel;
		//Goes from 0 to 1 for expanding the space to new spawns as we're riftin'
		float m = Mathf.Min(12, riftLevel)/ 12f;
		float DisplayICTime = .9f;
		// Distance, enemies, step and container position are reset before the new environment and
		// spawns are set up.
		distance = 0;
		//Erase all enemies when changing level
		GameMaster.caller.Call("ClearEverything");
		currentStep = 10;
		// Recomputed after riftLevel is set, so the rift branch is used.
		setCakeCarverSlowPercent();
		levelContainer.position = new Vector3(0, 0, 0);

		//Update Segments
		ChangeEnvironment0();
		ChangeEnvironment01();
		ChangeEnvironment();

		monitor.ChangeRift(riftLevel);
		//brand new spawn table
		instance.currentLevel.specialSpawns = new SpecialSpawner[] {
			new SpecialSpawner ("enemies/01_base/cashFlying", 
			new Vector2 (SpawnStats.cashFlyer.minSpawn * DisplayICTime,
				SpawnStats.cashFlyer.maxSpawn * DisplayICTime),
				new Vector2 (225,
				2450 + (int)(875f * m)),
			SpawnStats.cashFlyer.percentSpawn * 1.25f, 0, -1 , "bonus"),
			new SpecialSpawner ("enemies/01_base/explosiveFlying",
				new Vector2 (SpawnStats.explosiveFlyer.minSpawn * DisplayICTime,
					SpawnStats.explosiveFlyer.maxSpawn * DisplayICTime),
				new Vector2(-225, 1900 + (int) (750f * m)),
				SpawnStats.explosiveFlyer.percentSpawn, 0, -1 , "spdBoost"
			),
			new SpecialSpawner ("enemies/01_base/cashWalker", 
				new Vector2 (SpawnStats.cashWalker.minSpawn * DisplayICTime,
					SpawnStats.cashWalker.maxSpawn * DisplayICTime),
				new Vector2 (0, 0), SpawnStats.cashWalker.percentSpawn, 0, -1 , "bonus"
			), 
			new SpecialSpawner ("enemies/01_base/explosiveWalker", 
				new Vector2 (SpawnStats.explosiveWalker.minSpawn * DisplayICTime,
					SpawnStats.explosiveWalker.maxSpawn * DisplayICTime),
				new Vector2 (0, 0), 
				SpawnStats.explosiveWalker.percentSpawn, 0, -1 , "spdBoost"
			), 
			new SpecialSpawner ("enemies/01_base/jetpacker", 
				new Vector2 (SpawnStats.balloonSpawn.minSpawn * DisplayICTime,
					SpawnStats.balloonSpawn.maxSpawn * DisplayICTime),
				new Vector2(-375, -275),
				SpawnStats.balloonSpawn.percentSpawn, 0, -1, "spdBoost"
			),
			new SpecialSpawner ("enemies/Escalator",
				new Vector2 (SpawnStats.policeGoodSpawn.minSpawn * DisplayICTime,
					SpawnStats.policeGoodSpawn.maxSpawn * DisplayICTime),
				new Vector2(-250, 750 + (int) (575f * m)),
				SpawnStats.policeGoodSpawn.percentSpawn, 0, -1, "miniGame2"
			),
			new SpecialSpawner ("enemies/Pogo", 
				new Vector2 (SpawnStats.pogoSpawn.minSpawn * DisplayICTime,
					SpawnStats.pogoSpawn.maxSpawn * DisplayICTime),
				new Vector2 (0, 0), SpawnStats.pogoSpawn.percentSpawn,
				0, -1, "miniGame1"
			),
			new SpecialSpawner ("enemies/Barrel", 
				new Vector2 (SpawnStats.barrelSpawn.minSpawn * DisplayICTime,
					SpawnStats.barrelSpawn.maxSpawn * DisplayICTime),
				new Vector2 (-200, 1315 + (int) (735f * m)),
				SpawnStats.barrelSpawn.percentSpawn, 0, -1, "miniGame2"
			),
			new SpecialSpawner ("enemies/Flappy", 
				new Vector2 (SpawnStats.flappySpawn.minSpawn * DisplayICTime,
					SpawnStats.flappySpawn.maxSpawn * DisplayICTime),
				new Vector2 (-175, 1515 + (int) (760f * m)),
				SpawnStats.flappySpawn.percentSpawn, 0, -1, "miniGame1"
			),
			new SpecialSpawner ("enemies/Drill", 
				new Vector2 (SpawnStats.drillSpawn.minSpawn * DisplayICTime,
					SpawnStats.drillSpawn.maxSpawn * DisplayICTime),
				new Vector2 (-150, 1700 + (int) (750f * m)),
				SpawnStats.drillSpawn.percentSpawn, 0, -1, "miniGame2"
			),
			new SpecialSpawner ("enemies/HotPepper", 
				new Vector2 (SpawnStats.hotPepperSpawn.minSpawn * DisplayICTime,
					SpawnStats.hotPepperSpawn.maxSpawn * DisplayICTime),
				new Vector2 (0, 0),
				SpawnStats.hotPepperSpawn.percentSpawn, 0, -1, "miniGame1"
			),
			new SpecialSpawner ("enemies/HoneyPot", 
				new Vector2 (SpawnStats.honeyPotSpawn.minSpawn * 0.7f,
					SpawnStats.honeyPotSpawn.maxSpawn * 0.7f),
				new Vector2 (0, 2075 + (int) (750f * m)),
				SpawnStats.honeyPotSpawn.percentSpawn, 0, -1, "soRare"
			),
			new SpecialSpawner ("enemies/Genie", 
				new Vector2 (SpawnStats.honeyPotSpawn.minSpawn * 0.7f *0.8f,
					SpawnStats.honeyPotSpawn.maxSpawn * 0.7f*0.8f),
				new Vector2 (0, 1540 - 225 + (int) (735f * m)),
				SpawnStats.genieSpawn.percentSpawn, 0, -1, "soRare"
			),
			new SpecialSpawner ("enemies/NyanEaster", 
				new Vector2 (SpawnStats.nyanSpawn.minSpawn * 0.8f,
					SpawnStats.nyanSpawn.maxSpawn *0.8f),
				new Vector2 (-150, 1950 - 150 + (int) (750f * m)),
				SpawnStats.nyanSpawn.percentSpawn, 0, -1, "soRareHoliday"
			)
		};
		MainChar.instance.SwitchRift();
		spawnDistance = -1000; //asap instead of 1000

		//Normal stuff at its own pace
		spawnerBasic.beginSpawn(new SpawnInfoVO(6,
			290 + 5*Mathf.Min(riftLevel - 1, 12), 
			560 + 9*Mathf.Min(riftLevel - 1, 12),
			.15f,
			.25f*.15f + .0075f*(riftLevel-1)*CharacterStats.copControlSpawnRate,
			.25f*.26f + .0075f*(riftLevel-1)*CharacterStats.copControlSpawnRate,
			new float[]{34f, 53f, 23f}), 
			-16f * 125f);
		// As in StartTimeAttack, the container is moved back 2000 after a delay of 1 to match the
		// -2000 start distance.
		PuppetMaster.WaitToDo(() => {
			levelContainer.Translate(-16 * 125, 0, 0, null);
		}, 1, null, GameState.Play);



		spawnerBasic.BeginSpecialSpawns();
		UI.Get<DistanceLine>("hud_lengthThisRun", true).InitializeSession();
		UI.Get("hud_lengthThisRun", true).transform.localScale = new Vector3(reverseScreen? -1:1,1,1);

		// Keeps the highest rift reached: a saved 7 stays 7 when rift 5 is entered.
		prog.rift = Mathf.Max(riftLevel, (int)prog.rift);
		FPI.inst.Flash();
	}
	void setCakeCarverSlowPercent() {
		currentCakePercentSlow = 1f;

		float lastSpeedBonus;
		float nextSpeedBonus;
		int count;

		// The cast truncates and Repeat gives the fractional part, so a cakecarver of 2.4 gives 2
		// and 0.4.
		int rounded = (int) CharacterStats.cakecarver;

		float fractional = Mathf.Repeat(CharacterStats.cakecarver, 1f);
		if (riftLevel == 0)
		{
			// Without a rift, each step past the upgrade level multiplies by 1.25 and the fraction
			// adds up to 25%: step 4 with 2.4 gives 1.25 * 1.25 * 1.1 = 1.71875.
			count = currentStep - rounded;
			lastSpeedBonus = 1 / .80f;
			nextSpeedBonus = 1f + .25f * fractional;
			// Steps under the level use 0.66 for each and 1 - 0.33 * fraction: step 1 with 2.4
			// gives 0.66 * 0.868, about 0.573.
			if (count < 0)
			{
				count = Mathf.Abs(count);
				lastSpeedBonus = 0.5f + .16f * 1f;
				nextSpeedBonus = 1f - .33f * fractional;
			}
		}
		else
		{
			// In a rift the count is the rift level minus 1 minus three per upgrade level above 5:
			// 6.5 at rift 4 gives 0, so the result is 1 + 0.0833 * 0.5, about 1.042.
			count = riftLevel - 1 - (rounded - 5) * 3;

			lastSpeedBonus = 1.0833f;
			nextSpeedBonus = 1f + .0833f * fractional;
			if (count < 0)
			{
				count = Mathf.Abs(count);
				lastSpeedBonus = 0.89f;
				nextSpeedBonus = 1f - .11f * fractional;
			}
		}

		while (count-- > 0)
		{
			currentCakePercentSlow *= lastSpeedBonus;
		}
		currentCakePercentSlow *= nextSpeedBonus;
	}


	internal void CompileRun()
	{
	}
	internal void CallNewChar()
	{
		// Stomp points, position and door mode are kept from the old character and restored on the
		// new one.
		float points = MainChar.instance.stompPoints;
		updateHudButton();

		//Changes the model to the correct next one
		Vector3 position = MainChar.instance.transform.position;
		bool inDM = MainChar.instance.inDoorMode;


		UnityEngine.Object.Destroy(MainChar.instance.gameObject);
		instance.CycleChar();
		// CycleChar has already advanced the saved index, so the resource comes from the new
		// index: with 3 characters and saved index 1, CycleChar shows allies for 1, saves 2, and
		// characters[2] is spawned.
		GameMaster.sessionStats.currentChar = prog.characters[SaveObject.Get<ConfigureStats>().currentChar];
		bool inDMA = MainChar.instance.inDoorMode;
		GameObject whitelion = (GameObject)(UnityEngine.Object.Instantiate(Resources.Load(
				GameMaster.sessionStats.currentChar)
			));
		whitelion.transform.position = position;

		MainChar.instance.NewCharCalled();
		MainChar.instance.inDoorMode = inDM;
		MainChar.instance.stompPoints = points;
	}
	public void CycleChar2()
	{
		// An out-of-range saved index is reset to 0, and unlike CycleChar this method leaves the
		// index as it is.
		if (SaveObject.Get<ConfigureStats>().currentChar >= prog.characters.Count || SaveObject.Get<ConfigureStats>().currentChar < 0)
		{
			SaveObject.Get<ConfigureStats>().currentChar = 0;
		}

		List<int> allys = new List<int>();
		// The allies list starts with the current character, then the higher indices that exist,
		// then the lower ones: with four characters and index 1 it is [1, 2, 3, 0].
		switch (SaveObject.Get<ConfigureStats>().currentChar)
		{
			case 0:
				allys.Add(0);
				UI.Get<I2.Loc.Localize>("allyName", true).SetTerm("unlock luchador burrito bison card title");
				if (prog.characters.Count > 1)
				{
					allys.Add(1);
				}
				if (prog.characters.Count > 2)
				{
					allys.Add(2);
				}
				if (prog.characters.Count > 3)
				{
					allys.Add(3);
				}
				break;
			case 1:
				allys.Add(1);
				UI.Get<I2.Loc.Localize>("allyName", true).SetTerm("unlock luchador pineapple card title");
				if (prog.characters.Count > 2)
				{
					allys.Add(2);
				}
				if (prog.characters.Count > 3)
				{
					allys.Add(3);
				}
				allys.Add(0);
				break;
			case 2:
				UI.Get<I2.Loc.Localize>("allyName", true).SetTerm("unlock luchador pollo card title");
				allys.Add(2);
				if (prog.characters.Count > 3)
				{
					allys.Add(3);
				}
				allys.Add(0);
				allys.Add(1);
				break;
			case 3:
				UI.Get<I2.Loc.Localize>("allyName", true).SetTerm("pop up beast unlocked card title");
				// Only CycleChar2 sets this mission value for character 3.
				MissionMaster2.Set("recipeUnlocked", 4);
				allys.Add(3);
				allys.Add(0);
				allys.Add(1);
				allys.Add(2);
				break;

			default:
				break;
		}
		UI.Get<DisplayItems>("allies", true).UpdateMe(allys);
		currentChar = SaveObject.Get<ConfigureStats>().currentChar;
	}
	public void CycleChar()
	{
		//The left element
		List<int> allys = new List<int>();
		// Indices outside 0 to 3 reach the default case and leave the list empty.
		switch (SaveObject.Get<ConfigureStats>().currentChar)
		{
			case 0:

				allys.Add(0);
				UI.Get<I2.Loc.Localize>("allyName", true).SetTerm("unlock luchador burrito bison card title");
				if (prog.characters.Count > 1)
				{
					allys.Add(1);
				}
				if (prog.characters.Count > 2)
				{
					allys.Add(2);
				}
				if (prog.characters.Count > 3)
				{
					allys.Add(3);
				}
				break;

			case 1:
				allys.Add(1);
				UI.Get<I2.Loc.Localize>("allyName", true).SetTerm("unlock luchador pineapple card title");
				if (prog.characters.Count > 2)
				{
					allys.Add(2);
				}
				if (prog.characters.Count > 3)
				{
					allys.Add(3);
				}
				allys.Add(0);
				break;

			case 2:
				UI.Get<I2.Loc.Localize>("allyName", true).SetTerm("unlock luchador pollo card title");
				allys.Add(2);
				if (prog.characters.Count > 3)
				{
					allys.Add(3);
				}

				allys.Add(0);
				allys.Add(1);
				break;

			case 3:
				UI.Get<I2.Loc.Localize>("allyName", true).SetTerm("pop up beast unlocked card title");
				allys.Add(3);
				allys.Add(0);
				allys.Add(1);
				allys.Add(2);
				break;

			default:
				break;
		}

		UI.Get<DisplayItems>("allies", true).UpdateMe(allys);
		currentChar = SaveObject.Get<ConfigureStats>().currentChar;
		// Advances the saved index for the next session with wrap-around: with 4 characters, 3
		// becomes 0.
		SaveObject.Get<ConfigureStats>().currentChar++;
		if (SaveObject.Get<ConfigureStats>().currentChar >= prog.characters.Count || SaveObject.Get<ConfigureStats>().currentChar < 0)
		{
			SaveObject.Get<ConfigureStats>().currentChar = 0;
		}
	}

	public void OpenPortal()
	{
		AudioController.Play("BB3_SFX_Portal_Open");
		// Any earlier loop is stopped first, so only one portal loop plays.
		if (instance.portalLoop)
		{
			instance.portalLoop.Stop();
		}
		portalLoop = AudioController.Play("BB3_SFX_Portal_Loop", 1f, 0.2f, 0);
		// The first opening also sets the game state to Play.
		if (!prog.portalOpenedOnce)
		{
			PuppetMaster.gameState = GameState.Play;
		}
		prog.portalOpenedOnce = true;
		GameMaster.caller.Call("openPortal");
	}
	public void ClosePortal()
	{
		AudioController.Play("BB3_SFX_Portal_Close");
		// portalLoop is set only by OpenPortal, so a close needs an open first.
		portalLoop.Stop();

		GameMaster.caller.Call("closePortal");
	}

	public static float avgUpgLvlsForGeneralSpeed {
		get {
			// Each upgrade's truncated level and its maximum length are weighted alike, so the
			// result is 0 with no upgrades and rises toward 1 near the maximums; gummy upgrades
			// assume Gum levels each, and the denominator also has pantsonfireLength at upgImpMed.
			return ((int)prog.bounciness * upgImpMax +
			(int)prog.maxStomp * upgImpMax +
			(int)prog.oil * upgImpMax +
			(int)prog.extractor * upgImpMax +
			(int)prog.launchPower * upgImpHigh +
			(int)prog.copControl * upgImpHigh +
			(int)prog.cakecarver * upgImpLow +
			(int)prog.pickpocket * upgImpMin +
			(int)prog.speedometer * upgImpMin +
			(int)prog.bodybuilding * upgImpMin +
			(int)prog.strength * upgImpMin +
			(int)prog.pogo * upgImpHigh +
			(int)prog.barrel * upgImpHigh +
			(int)prog.flappy * upgImpHigh +
			(int)prog.drill * upgImpHigh +
			(int)prog.hotPepper * upgImpHigh +
			(int)prog.explosives * upgImpHigh +
			(int)prog.stickyBall * upgImpMed +
			(int)prog.balloon * upgImpMed +
			(int)prog.corruptedCop * upgImpMed +
			(int)prog.cashFilled * upgImpMin) / (
			upgImpMax * CharacterStats.bouncinessLength +
			upgImpMax * CharacterStats.maxStompLength +
			upgImpMax * CharacterStats.oilLength +
			upgImpMax * CharacterStats.extractorLength +
			upgImpHigh * CharacterStats.launchPowerLength +
			upgImpHigh * CharacterStats.copControlLength +
			upgImpMed * CharacterStats.pantsonfireLength +
			upgImpLow * CharacterStats.cakecarverLength +
			upgImpMin * CharacterStats.pickpocketLength +
			upgImpMin * CharacterStats.speedometerLength +
			upgImpMin * CharacterStats.bodybuildingLength +
			upgImpMin * CharacterStats.strengthLength +
			upgImpHigh * Gum +
			upgImpHigh * Gum +
			upgImpHigh * Gum +
			upgImpHigh * Gum +
			upgImpHigh * Gum +
			upgImpHigh * Gum +
			upgImpMed * Gum +
			upgImpMed * Gum +
			upgImpMed * Gum +
			upgImpMin * Gum);
			}
		}

	public static float targetHelpSpdBoost {
		get {
			// This is 75 times the square of the average plus 25: an average of 0.5 gives 43.75,
			// and 1 gives 100.
			return (spdBMax - spdBMin) / 100 * avgUpgLvlsForGeneralSpeed * avgUpgLvlsForGeneralSpeed * 100 + spdBMin;
			}
		}
	public static float avgUpgLvlsForFriction {
		get {
			// Same ratio with oil weighted highest and the lighter upgrades weighted least.
			return ((int)prog.oil * upgImpMax +
			(int)prog.bounciness * upgImpHigh +
			(int)prog.extractor * upgImpHigh +

			(int)prog.maxStomp * upgImpMed +
			(int)prog.launchPower * upgImpMed +
			(int)prog.copControl * upgImpMed +

			(int)prog.strength * upgImpLow +
			(int)prog.bodybuilding * upgImpLow +
			(int)prog.pickpocket * upgImpMin +
			(int)prog.speedometer * upgImpMin +
			(int)prog.cakecarver * upgImpMin) / (
			upgImpMax * CharacterStats.oilLength +
			upgImpHigh * CharacterStats.bouncinessLength +
			upgImpHigh * CharacterStats.extractorLength +

			upgImpMed * CharacterStats.maxStompLength +
			upgImpMed * CharacterStats.launchPowerLength +
			upgImpMed * CharacterStats.copControlLength +

			upgImpLow * CharacterStats.strengthLength +
			upgImpLow * CharacterStats.bodybuildingLength +
			upgImpLow * CharacterStats.pantsonfireLength +
			upgImpMin * CharacterStats.pickpocketLength +
			upgImpMin * CharacterStats.speedometerLength +
			upgImpMin * CharacterStats.cakecarverLength);
		}
	}
	public static float avgUpgLvlsForPolice {
		get {
			// Same ratio with copControl weighted highest and the stomp and body upgrades next.
			return ((int)prog.copControl * upgImpMax +
				(int)prog.maxStomp * upgImpHigh +
				(int)prog.bodybuilding * upgImpHigh +
				(int)prog.strength * upgImpHigh +

				(int)prog.oil * upgImpMed +
				(int)prog.bounciness * upgImpMed +
				(int)prog.extractor * upgImpMed +

				(int)prog.launchPower * upgImpLow +
				(int)prog.pickpocket * upgImpMin +
				(int)prog.speedometer * upgImpMin +
				(int)prog.cakecarver * upgImpMin) / (
				upgImpMax * CharacterStats.copControlLength +
				upgImpHigh * CharacterStats.maxStompLength +
				upgImpHigh * CharacterStats.bodybuildingLength +
				upgImpHigh * CharacterStats.strengthLength +

				upgImpMed * CharacterStats.oilLength +
				upgImpMed * CharacterStats.bouncinessLength +
				upgImpMed * CharacterStats.extractorLength +

				upgImpLow * CharacterStats.launchPowerLength +
				upgImpLow * CharacterStats.pantsonfireLength +
				upgImpMin * CharacterStats.pickpocketLength +
				upgImpMin * CharacterStats.speedometerLength +
				upgImpMin * CharacterStats.cakecarverLength);
			}
		}
	public static float avgUpgLvlsForSpecialSpawn {
		get {
			// Each of the five upgrades counts once if its level is at least 1: owning pogo and
			// drill gives 1 - 2/5 = 0.6.
			return 1f - ( 
				Mathf.Min((int)prog.pogo, 1) +
				Mathf.Min((int)prog.barrel, 1) +
				Mathf.Min((int)prog.flappy, 1) +
				Mathf.Min((int)prog.drill, 1) +
				Mathf.Min((int)prog.hotPepper, 1)) / 5f;
			}
		}

	internal void TutoSetup() {
		// On the first launch four basic enemies come at delays 58 to 64, Begin2 at 80 and the
		// stomp popup at 115, whatever their order in the code.
		NormalSpawner.percentOne = 0;
		if(prog.firstLaunch) {
			UI.GetPage("SlidePointer", true).Hide();
			GameMaster.allPlaysPuppet.WaitToDo(() => {
				instance.spawnerBasic.Spawn(Puppet.instantiate("enemies/01_base/basic1"), new Vector2(0, 0), 0f);
			}, 58, null, UpdatePhase.Late);
			GameMaster.allPlaysPuppet.WaitToDo(() => {
				instance.spawnerBasic.Spawn(Puppet.instantiate("enemies/01_base/basic1"), new Vector2(0, 0), 0f);
			}, 60, null, UpdatePhase.Late);
			GameMaster.allPlaysPuppet.WaitToDo(() => {
				instance.spawnerBasic.Spawn(Puppet.instantiate("enemies/01_base/basic1"), new Vector2(0, 0), 0f);
			}, 62, null, UpdatePhase.Late);
			GameMaster.allPlaysPuppet.WaitToDo(() => {
				instance.spawnerBasic.Spawn(Puppet.instantiate("enemies/01_base/basic1"), new Vector2(0, 0), 0f);
			}, 64, null, UpdatePhase.Late);
			GameMaster.allPlaysPuppet.WaitToDo(() => {
				//tutostomp
				FPI.inst.ShowTutoPopupStomp();
			}, 115, null, UpdatePhase.Late);
			GameMaster.allPlaysPuppet.WaitToDo(() => {
				instance.spawnerBasic.Begin2();
			}, 80, null, UpdatePhase.Late);
		}
	}
	internal static void SetAddGummySpawnTime()
	{
		if (time == null)
		{
			time = SaveObject.Get<Times>();
		}
		// The bias is raised to at least 1 before use.
		if (time.adBias < 1f)
		{
			time.adBias = 1f;
		}

		float rand = UnityEngine.Random.value;
		// With a bias of 1 and rand 0.5, the timer is Lerp(140, 200, 0.5) = 170.
		time.adTime = Mathf.Lerp(100 + 40 * time.adBias, 150 + 50 * time.adBias, rand);
		// The new bias is 0.75 of the old plus 3 minus 2.5 * rand, so a long draw lowers the next
		// bias: from 1, rand 0 gives 3.75 and rand 1 gives 1.25, kept within 0 to 4.
		time.adBias *= .75f;
		time.adBias += 3 + rand * -2.5f;
		time.adBias = Mathf.Clamp(time.adBias, 0f, 4f);
	}



	internal static void SetCandyWrappedGummySpawnTime()
	{
		if (time == null)
		{
			time = SaveObject.Get<Times>();
		}
		if (time.cwBias < 1f)
		{
			time.cwBias = 1f;
		}

		float rand = UnityEngine.Random.value;
		// With a bias of 1 and rand 0.5, the timer is Lerp(105, 225, 0.5) = 165; the bias is
		// updated as for ad gummies.
		time.cwTime = Mathf.Lerp(75 + 30 * time.cwBias,160 + 65 * time.cwBias, rand);
		time.cwBias *= .75f;
		time.cwBias += 3 + rand * -2.5f;
		time.cwBias = Mathf.Clamp(time.cwBias, 0f, 4f);
	}



	public static void SetupAdSpawnTime()
	{
		//Called at start
		if (time == null)
		{
			time = SaveObject.Get<Times>();
		}
		if (time.adBias < 1f)
		{
			time.adBias = 1f;
		}


		RealTimeClock.Initialize();
		float rand = UnityEngine.Random.value;
		float v = Mathf.Lerp(100 + 40 * time.adBias, 150 + 50 * time.adBias, rand);
		// Can only shorten the saved timer: a saved 300 becomes 170 with a draw of 170, while a
		// saved 50 stays; the bias is only clamped here.
		time.adTime = Mathf.Min(v, time.adTime);
		time.adBias = Mathf.Clamp(time.adBias, 0f, 4f);
	}

	public static void MissedAdGummySpawnTime()
	{
		if (time == null)
		{
			time = SaveObject.Get<Times>();
		}

		// The integer Random.Range excludes its upper bound, so this gives 20 to 69, and the candy
		// version gives 45 to 114.
		time.adTime = UnityEngine.Random.Range(20, 70);
	}
	public static void MissedCandyWrappedGummySpawnTime()
	{
		if (time == null)
		{
			time = SaveObject.Get<Times>();
		}

		time.cwTime = UnityEngine.Random.Range(45, 115);
	}
	//Spawn on a partName the specified entity
	//By default it will compensate the O-meter force, you'll hardly want to turn it off
	//Where overrideForcesXY means you authorize using the same strong part speed in full X and Y axis
	//Otherwise, uses the O-meter speed
	public void spawnParticles(BasicSimpleEntity entity, string partName, float offsetX = 0, float offsetY = 0, float modForceX = 0, float modForceY = 0, bool overrideForcesXY = false, float offsetZ = 0)
	{
		GameObject cp1 = Puppet.instantiate(partName);
		float xSpeedMod = 0, ySpeedMod = 0;
		NormalParticleExplosion explosion = cp1.GetComponent<NormalParticleExplosion>();
		// Not overriding adds a push that grows with speed: at generalSpeed 50, modForceX gains
		// 15, X is 50 * 0.9 + 15 = 60, and Y is vY * 0.75 + 0.6.
		if (!overrideForcesXY)
		{
			//Objects move offscreen fast
			modForceX += 10 + Mathf.Max(0, generalSpeed - 30) * 0.25f;
			modForceY += 1.2f;
			ySpeedMod = .9f;
			xSpeedMod = .75f;
		}
		else
		{
			
			ySpeedMod = .98f;
			xSpeedMod = .98f;
		}
		// X uses generalSpeed times ySpeedMod and Y uses the entity's vY times xSpeedMod, with the
		// names as they stand.
		explosion.explosionXForce = (generalSpeed * ySpeedMod) + modForceX;
		explosion.explosionYForce = (entity.vY * xSpeedMod) + modForceY * .5f;
		explosion.explode(entity.transform.position + new Vector3(offsetX, offsetY, offsetZ));
	}
	public void spawnParticles(Transform entity, string partName, float offsetX = 0, float offsetY = 0, float modForceX = 0, float modForceY = 0, bool overrideForcesXY = false, float offsetZ = 0)
	{
		GameObject cp1 = Puppet.instantiate(partName);
		float xSpeedMod = 0, ySpeedMod = 0;
		NormalParticleExplosion explosion = cp1.GetComponent<NormalParticleExplosion>();
		if (!overrideForcesXY)
		{
			//Objects move offscreen fast
			modForceX += 10 + Mathf.Max(0, generalSpeed - 30) * 0.25f;
			modForceY += 1.2f;
			ySpeedMod = .9f;
			xSpeedMod = .75f;
		}
		else
		{
			
			ySpeedMod = .98f;
			xSpeedMod = .98f;
		}
		explosion.explosionXForce = (generalSpeed * ySpeedMod) + modForceX;
		// Unlike the entity overload, Y ignores any velocity of the target and is only half of
		// modForceY.
		explosion.explosionYForce = modForceY * .5f;
		explosion.explode(entity.position + new Vector3(offsetX, offsetY, offsetZ));
	}

	public void spawnParticlesOffWorld(Transform entity, string partName, float offsetX = 0, float offsetY = 0, float offsetZ = 0)
	{
		GameObject cp1 = Puppet.instantiate(partName);
		NormalParticleExplosion explosion = cp1.GetComponent<NormalParticleExplosion>();
		// Parented to the camera so it stays in view, and withSpeed is turned off.
		cp1.transform.parent = camera.transform;
		explosion.withSpeed = false;
		explosion.explode(entity.position + new Vector3(offsetX, offsetY, offsetZ));
	}
	//END OF GAME
	internal void EndGame()
	{

	}

	internal void GameEndCutscene() {
		MainChar.instance.SpawnMyAllies();
		// tryChili runs after a delay of 100.
		PuppetMaster.WaitToDo(() => {
			MainChar.instance.tryChili();
		}, 100);
	}
	internal void EndGamePrepare()
	{
		Cameraman.inst.StopEverything();

		// bag must be assigned; the camera slides to its x over 2 s.
		Cameraman.inst.transform.DOMoveX(bag.transform.position.x, 2f).SetEase(Ease.InOutSine);
	}
	internal void GameEndCutsceneAfterChili()
	{
		// The camera rises 180 eased in, then 180 more eased out once the first move ends.
		Cameraman.inst.transform.DOMoveY(Cameraman.inst.transform.position.y + 180, 1.5f).SetEase(Ease.InSine)
			.OnComplete(() =>
			{
				Cameraman.inst.transform.DOMoveY(Cameraman.inst.transform.position.y + 180, 1.5f).SetEase(Ease.OutQuad);

			});

		
		// Cash is compiled at once; the comic strip, the cloud progress copy and the save follow
		// after a delay of 260.
		Debrief.CompileCash();
		PuppetMaster.WaitToDo(() =>{
			UI.GetPage ("comicStrip_end1",true).Show();
			SaveObject.progressCloud = FPI.RealProgress();
			SaveObject.Save();}, 260);
	}
	internal static void OnExitDoor()
	{
	}
	internal void StartRainbow()
	{
		//Switches between colors seamlessly, really fast!
		Sequence s = DOTween.Sequence().SetLoops(-1);
		// Five 0.1 s steps take the color from the starting red through the hues to magenta, and
		// the sequence loops forever.
		rainbowColor = new Color(1, .23f, .23f);
		s.Append(DOTween.To(() => rainbowColor, (x) => rainbowColor = x, new Color(.88f, .88f, .23f), 0.1f)
		.SetEase(Ease.Linear));
		s.Append(DOTween.To(() => rainbowColor, (x) => rainbowColor = x, new Color(.23f, 1, .23f), 0.1f)
			.SetEase(Ease.Linear));
		s.Append(DOTween.To(() => rainbowColor, (x) => rainbowColor = x, new Color(.23f, .88f, .88f), 0.1f)
			.SetEase(Ease.Linear));
		s.Append(DOTween.To(() => rainbowColor, (x) => rainbowColor = x, new Color(.23f, .23f, 1), 0.1f)
			.SetEase(Ease.Linear));
		s.Append(DOTween.To(() => rainbowColor, (x) => rainbowColor = x, new Color(.88f, .23f, .88f), 0.1f)
			.SetEase(Ease.Linear));
		s.Play();
		// The endless sequence is handed to the main character's Puppet under a name.
		MainChar.instance.GetComponent<Puppet>().Tween("rainbowColors ", s);
	}
}
