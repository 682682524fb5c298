// The run's scene parts (the engine's part: scenes and prefabs are not written), built with the game's own components.
// RunScene.Boot(morePages)   UIRoot with the HUD, the run's prefabs registered, title screen reached, level scene built.
// RunScene.Play()            FPI.PlayGame (the title's play button) and frames until the wrestler hangs on the rope.
// RunScene.Fling(dx, dy)     press on the wrestler, drag by (dx, dy) screen units and release (the run proper starts ~20 frames later).
// RunScene.Tap()             a touch on the screen: pressed for a frame, then lifted.
// RunScene.Spawn(path, dx, y) a gummy from the registered prefab, dx ahead of the wrestler at height y, moving as the spawner starts it.
// RunScene.Prefab(path, ...) registers a prefab (a Puppet and the given components), pooled at the run's end, and returns it.
// RunScene.Enemy(path, type, special) registers a gummy prefab (FakeCollider, sprite, the BasicEnemy type).
// RunScene.Errors            what the engine logged as exceptions and errors since Boot (Console is captured); NoErrors() asserts none.
// RunScene.Capture()         captures the Console from now on (Boot does it; the other scenes' boots too).
using System;
using System.IO;
using System.Linq;
using GAF.Core;
using UnityEngine;

/// <summary>
/// Log and Errors read whatever writer Capture last installed. Before any Capture the writer is
/// null, so reading them throws.
/// </summary>
public static class RunScene
{
	/// <summary>
	/// The string is split on single spaces into page names for BuildUIRoot. RunEventsScene.Boot
	/// removes these names from its own list with Except, so no page is passed twice.
	/// </summary>
	public static readonly string[] Pages = ("hud_debriefCash pauseHud missionBeginning missionInHudPage SlidePointer pop_youCanClickTA " +
		"pop_youCanClick pop_NyanEaster pop_tutoStomp pop_tutoPollo pop_tutoBarrel pop_tutoFlappy pop_tutoCactus pop_tutoWorm pop_tutoGumbler " +
		"WhiteFade WhiteFlash WhiteFlash2 RedFlash bossHealth allButtons allButtonsTimeAttack sc_shop sc_settings sc_pause sc_missionsInDebrief sc_debrief sc_debrief2").Split(' ');
	// the level's one-time items (LevelEvents/<type>, with the class named after the type) and their pegs on the distance line
	public static readonly string[] Specials = "UnlockPinata NewCharPineapple UnlockLuck UnlockCopControl UnlockStrength RatingFlowBeginning UnlockTimeAttack NewCharPollo ThirdDoorPassed UnlockLuckyGummy".Split(' ');

	/// <summary>
	/// With worldPositionStays false, the new object sits at its parent's origin. A null parent
	/// leaves it at the scene root. Components are added in the order given.
	/// </summary>
	public static GameObject Add(Transform parent, string name, params Type[] types)
	{
		var go = new GameObject(name);
		if (parent) go.transform.SetParent(parent, false);
		foreach (Type t in types) go.AddComponent(t);
		return go;
	}

	public static GameObject Prefab(string path, params Type[] types)
	{
		// The name keeps only the last path segment, so "enemies/01_base/basic1" becomes "basic1".
		// A path with no slash gives LastIndexOf -1, and Substring(0) keeps the whole path.
		var go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
		Resources.Register(path, go);
		// A Puppet is added first unless one of the given types is Puppet or derives from it, so
		// the GetComponent<Puppet> below finds one either way.
		if (!types.Any(t => typeof(Puppet).IsAssignableFrom(t))) go.AddComponent<Puppet>();
		foreach (Type t in types) go.AddComponent(t);
		// Objects made here are pooled when gameplay ends; Door switches its own doors to Destroy.
		go.GetComponent<Puppet>().onEndGameplay = ChangeSceneReaction.Pool;
		return go;
	}

	public static GameObject Enemy(string path, Type type, SpecialEnemyType special = SpecialEnemyType.none, int priority = 5)
	{
		var go = Prefab(path, typeof(FakeCollider), typeof(Chronos.Timeline));
		Add(go.transform, "sprite", typeof(tk2dSprite), typeof(tk2dSpriteAnimator), typeof(MeshRenderer));
		// The enemy type goes on last, after the collider, timeline and sprite child. The cast
		// throws if the type is not a BasicEnemy.
		var e = (BasicEnemy)go.AddComponent(type);
		e.specialEffect = special;
		e.priority = priority;
		// Twenty entries, all white.
		e.colors = Enumerable.Repeat(Color.white, 20).ToArray();
		return go;
	}

	public static void NoErrors()
	{
		// The failure message shows at most the first three errors.
		Xunit.Assert.True(Errors.Length == 0, string.Join("\n", Errors.Take(3)));
	}

	static StringWriter log;
	public static string Log { get { return log.ToString(); } }
	public static string[] Errors
	{
		get
		{
			// Every line starting with "Exception:" or "Error:" becomes one entry, joined by " | "
			// with up to three following lines. For example, "Error: x", "at A", "at B", "at C",
			// "at D" gives "Error: x | at A | at B | at C".
			string[] l = log.ToString().Split('\n');
			return Enumerable.Range(0, l.Length).Where(i => l[i].StartsWith("Exception:") || l[i].StartsWith("Error:"))
				.Select(i => string.Join(" | ", l.Skip(i).Take(4))).ToArray();
		}
	}

	// effects and parts the run only places and pools (the run's end pools them)
	const string Blanks = "MainCharEffects/BoucaneDieOnPolice EnemySplurtStompSlide StuckInDoorExitBB StuckInDoorExitBeast StuckInDoorExitPineA StuckInDoorExitPollo EnemyExplosionByCottonSplurt EnemyExplosionSplurt EnemySplurt EnemySplurtDoor " +
		"SpeedLineFX SplurtBoucaneHitGround SplurtWizard boucaneAfterBurn boucaneBurst boucaneFinishSlide stompExplosion wizardChestBoucane " +
		"ExplosionBig ExplosionCakeSplosion ExplosionMid ExplosionSmall ExplosionSoft ExplosionTaco burritoStompExplosion cottonExplosion " +
		"CottonBoulder WhiteFlashOnInstance BoucaneFirework ExplosionFirework NyanJuice NyanJuiceEaster enemies/02_particles/BarrelPart BarrelSingleGoldenPart BarrelSinglePart CandyWrappedPart " +
		"CandyWrappedPartHat CottonCandyImpactPart CottonCandyPart DiamondPart DrillGlassesPart DrillMoleBigPart DrillMoleSmallPart DrillPart " +
		"DrillWormPart FlappyKeyPart FlappyWizAllDeadPart FlappyWizHatPart GenieHand GeniePart GeniePartHat HoneyPotPart HotPepperBalloonPart " +
		"NyanPart NyanPartEaster NyanPartEasterHat PinataParticle PinataParticleGrab PogoPartExplode PogoPartFail PolicePartDead " +
		"StompRegenPart_00 StompRegenPart_01 StompRegenPart_02 cashFlyingPart cashWalkerPart explosiveFlyingPart explosiveWalkerPart " +
		"fireworkAlone FireworkPart Doors/normal_hole enemies/01_base/policeHurtMC enemies/PunchGlove enemies/99_misc/BigSmackExplosion sparkleWizardParticler ui/crit Doors/doorBreak";

	/// <summary>Captures the Console (what the engine logs) from now on, for Log and Errors.</summary>
	public static void Capture()
	{
		// A fresh writer replaces Console.Out, so text captured before this call no longer appears
		// in Log or Errors.
		Console.SetOut(log = new StringWriter());
	}

	public static void Boot(params string[] morePages)
	{
		Capture();
		// The run's pages plus the caller's extra pages become children of the new UIRoot.
		Transform root = Program.BuildUIRoot(Pages.Concat(morePages).ToArray()).transform;
		Resources.Register("pointer", new GameObject("pointer"));
		// The HUD and prefabs are built before any frame runs, so they exist when the UI wakes.
		Hud(root);
		Prefabs();
		var ui = UI.instance;
		Engine.Run(3);
		// Showing and then hiding missionBeginning leaves the page hidden, but with its button
		// woken, as the note in Hud explains.
		UI.GetPage("missionBeginning").Show(true);
		UI.GetPage("missionBeginning").Hide(true);
		// The level objects are created after the title screen is up and sit outside the UIRoot.
		Level();
		Engine.Run(0.5f);
	}

	static void Hud(Transform root)
	{
		// The pause HUD page is placed in its own group, named "pauseHud".
		root.Find("pauseHud").GetComponent<UIPage>().group = "pauseHud";
		Add(root.Find("missionInHudPage"), "hud_missions");
		var mb = root.Find("missionBeginning").gameObject;
		mb.layer = 5;
		// The missionBeginning page object is itself the button, on the UI layer, calling
		// ShowMissionsInHud.
		mb.AddComponent<UIButton>().function = "ShowMissionsInHud";
		// (the button wakes, and takes the name, once its page is shown: see Boot)
		foreach (string n in new[] { "opponentHealth", "myHealth" })
		{
			var bar = Add(root, n, typeof(UIItem));
			// Each health bar has a meter with two fills, each holding a clipped sprite "s".
			var meter = Add(bar.transform, "meter");
			Add(Add(meter.transform, "fill").transform, "s", typeof(tk2dClippedSprite));
			Add(Add(meter.transform, "fill2").transform, "s", typeof(tk2dClippedSprite));
		}
		foreach (string n in new[] { "opponents", "allies" })
		{
			var row = Add(root, n, typeof(UIItem), typeof(DisplayItems)).GetComponent<DisplayItems>();
			// Each row gets six slot sprites (s0 to s5), six cross objects (x0 to x5) and seven
			// sprite names.
			row.slots = Enumerable.Range(0, 6).Select(i => Add(row.transform, "s" + i, typeof(tk2dSprite)).GetComponent<tk2dSprite>()).ToArray();
			row.crosses = Enumerable.Range(0, 6).Select(i => Add(row.transform, "x" + i)).ToArray();
			row.sprites = new[] { "a", "b", "c", "d", "e", "f", "g" };
		}
		Add(root, "opponentName", typeof(UIItem), typeof(I2.Loc.Localize));
		Add(root, "allyName", typeof(UIItem), typeof(I2.Loc.Localize));
		Add(root, "fieldRiftLevelHud", typeof(UIItem), typeof(tk2dTextMesh));
		Add(root, "timeAttackHud", typeof(UIItem), typeof(tk2dTextMesh));
		Add(root, "timeAttackLogo", typeof(UIItem));
		Add(root, "hud_cashThisRun", typeof(UIItem), typeof(tk2dTextMesh));
		Add(root, "starTray", typeof(UIItem), typeof(CenterMe));
		var speed = Add(root, "hud_currentSpeed", typeof(UIItem), typeof(tk2dTextMesh));
		Add(speed.transform, "max", typeof(tk2dTextMesh));
		// Speedometer is added only after the text mesh and its "max" child exist.
		speed.AddComponent<Speedometer>();
		var line = Add(root, "hud_lengthThisRun");
		line.AddComponent<UIPage>().group = "hud";
		Add(line.transform, "leftPeg");
		// The distance line runs from leftPeg at the local origin to rightPeg 500 units to the
		// right. DistanceLine is added after both pegs exist.
		Add(line.transform, "rightPeg").transform.localPosition = new Vector3(500, 0, 0);
		line.AddComponent<DistanceLine>();
		var pucks = Add(root, "hud_pucks", typeof(UIItem));
		Add(pucks.transform, "whiteFlashMe", typeof(tk2dSprite), typeof(MeshRenderer));
		// The puck object has no parent and is registered as "hudPuck". It serves as both puck
		// prefabs until RunExtrasScene.Fuel replaces the second.
		var puck = Add(null, "puck", typeof(MeshRenderer));
		Add(puck.transform, "front", typeof(tk2dClippedSprite));
		Add(puck.transform, "fillBehind", typeof(tk2dSprite), typeof(MeshRenderer));
		puck.AddComponent<StompPuck>();
		Resources.Register("hudPuck", puck);
		var pc = pucks.AddComponent<PucksCollection>();
		pc.valPerPuck = 1;
		// One value per puck, and the collection starts with no pucks.
		pc.pucks = new Puck[0];
		pc.puckPrefab = pc.puckPrefab2 = puck;
		pc.highest = Add(pucks.transform, "highest").transform;
		// highest sits 100 units above lowest, which stays at the local origin.
		pc.highest.localPosition = new Vector3(0, 100, 0);
		pc.lowest = Add(pucks.transform, "lowest").transform;
	}

	static void Prefabs()
	{
		foreach (string name in new[] { "burritoBison", "pineapple", "pollo", "beast" })
		{
			var w = Prefab(name, typeof(ParticlePuppet), typeof(Chronos.Timeline), typeof(ShadowCaster), typeof(FakeCollider));
			// All four wrestlers share the same parts and a collider radius of 60.
			w.GetComponent<FakeCollider>().radius = 60;
			Add(w.transform, "sprite", typeof(tk2dSprite), typeof(tk2dSpriteAnimator), typeof(MeshRenderer));
			Add(w.transform, "particler", typeof(ParticleSystem));
			var cakeParticles = Add(w.transform, "cakeParticles").transform;
			for (int i = 0; i < 6; i++) Add(cakeParticles, "p" + i, typeof(ParticleSystem));
			Add(w.transform, "ropeHook");
			Add(w.transform, "hook", typeof(HookVisual));
			Add(w.transform, "rocket1", typeof(tk2dSprite), typeof(FXRocketFlame));
			Add(w.transform, "rocket2", typeof(tk2dSprite), typeof(FXRocketFlame));
			Add(w.transform, "CottonCandyOver", typeof(tk2dSprite), typeof(Animator));
			Add(w.transform, "FreeFallStompFX", typeof(tk2dSpriteAnimator));
			Add(w.transform, "policeHurtMC");
			Add(w.transform, "AnchorBoucaneAfterBurn");
			Add(w.transform, "AnchorEndBoucaneSlide");
			Add(w.transform, "juice", typeof(ParticleSystem));
			Add(w.transform, "HoneyReal");
			Add(w.transform, "AnchorBalloonFlated");
			Add(w.transform, "AnchorParticlesWizard");
			Add(w.transform, "AnchorFireworkBoucane");
			w.AddComponent<MeshRenderer>();
			var c = w.AddComponent<MainChar>();
			// Exactly one of the four character flags is true on each wrestler.
			c.isBison = name == "burritoBison";
			c.isPineapple = name == "pineapple";
			c.isPollo = name == "pollo";
			c.isBeast = name == "beast";
		}
		foreach (string name in CharacterStats.opponents.Concat(new[] { "AnnouncerGummyIdle" })) Opponent("enemies/00_opponents/" + name);
		// dir carries the folder of the last token that had a slash, and starts empty.
		string dir = "";
		foreach (string b in Blanks.Split(' '))
		{
			// A token with a slash is used as it stands and sets the folder for later tokens; a
			// bare token gets that folder prefixed. So "EnemySplurt" becomes
			// "MainCharEffects/EnemySplurt", "BarrelSinglePart" becomes
			// "enemies/02_particles/BarrelSinglePart", and "sparkleWizardParticler" becomes
			// "enemies/99_misc/sparkleWizardParticler".
			if (b.Contains('/')) dir = b.Substring(0, b.LastIndexOf('/') + 1);
			Prefab(b.Contains('/') ? b : dir + b, typeof(ParticlePuppet), typeof(ParticleSystem), typeof(Explosion), typeof(NormalParticleExplosion), typeof(EnemySplurt));
		}
		var basic = Enemy("enemies/01_base/basic1", typeof(BasicEnemy)).GetComponent<BasicEnemy>();
		basic.isBasicColor = true;
		// Plain gummies get priority 2; the police below get 3, and Enemy's default is 5.
		basic.priority = 2;
		var flying = Enemy("enemies/01_base/flyingBasic1", typeof(BasicEnemy)).GetComponent<BasicEnemy>();
		flying.isBasicColor = true;
		flying.isGroundEnemy = false;
		flying.priority = 2;
		Enemy("enemies/01_base/police", typeof(BasicEnemy), SpecialEnemyType.police, 3).GetComponent<BasicEnemy>().isPolice = true;
		Enemy("enemies/01_base/cashWalker", typeof(EnemyCash), SpecialEnemyType.cash);
		// GetComponent<BasicEnemy> finds the EnemyCash component, since Enemy's cast already
		// required it to be a BasicEnemy.
		Enemy("enemies/01_base/cashFlying", typeof(EnemyCash), SpecialEnemyType.airCash).GetComponent<BasicEnemy>().isGroundEnemy = false;
		Enemy("enemies/01_base/explosiveWalker", typeof(BasicEnemy), SpecialEnemyType.explosive);
		Enemy("enemies/01_base/explosiveFlying", typeof(BasicEnemy), SpecialEnemyType.airExplosive).GetComponent<BasicEnemy>().isGroundEnemy = false;
		Enemy("enemies/01_base/jetpacker", typeof(BasicEnemy)).GetComponent<BasicEnemy>().isGroundEnemy = false;
		Add(Enemy("enemies/Pogo", typeof(EnemyPogo), SpecialEnemyType.pogo).transform, "balloon", typeof(tk2dSprite));
		Enemy("enemies/escalator", typeof(EnemyEscalator));
		Enemy("enemies/EscalatorSingleEnemy", typeof(EnemyEscalatorIndividual));
		Prefab("enemies/BarrelForBonus", typeof(FakeCollider), typeof(tk2dSprite), typeof(MeshRenderer), typeof(BarrelBonus));
		Enemy("enemies/Barrel", typeof(EnemyBarrel), SpecialEnemyType.barrel);
		Add(Enemy("enemies/Flappy", typeof(EnemyFlappy), SpecialEnemyType.flappy).transform, "sparkleWizardParticler", typeof(ParticleSystem));
		Enemy("enemies/Drill", typeof(EnemyDrill), SpecialEnemyType.drill);
		var mole = Enemy("enemies/DrillMole", typeof(Mole), SpecialEnemyType.mole);
		Add(mole.transform, "inside");
		Add(mole.transform, "dirt", typeof(ParticleSystem));
		var golden = Enemy("enemies/DrillGoldenMole", typeof(Mole), SpecialEnemyType.goldenMole);
		golden.GetComponent<Mole>().isGolden = true;
		Add(Add(golden.transform, "inside").transform, "diamond");
		Add(Enemy("enemies/HotPepper", typeof(EnemyHotPepper), SpecialEnemyType.infiniteStomp).transform, "balloon", typeof(tk2dSprite));
		Enemy("enemies/HoneyPot", typeof(EnemyHoney), SpecialEnemyType.honeyPot);
		Enemy("enemies/NyanEaster", typeof(BasicEnemy), SpecialEnemyType.nyan);
		var ad = Enemy("enemies/AdGummy", typeof(EnemyPinata), SpecialEnemyType.advertisement);
		Add(ad.transform, "pinataParticler", typeof(ParticleSystem));
		Add(ad.transform, "pinataPower", typeof(MeshRenderer));
		Enemy("enemies/CandyWrappedGummy", typeof(EnemyCandyWrapped), SpecialEnemyType.candyWrapped);
		// the victims and the special gummies' part gummies (victims too, with their sprite)
		foreach (string v in "drill Barrel honey Genie pepper pogo CandyWrapped Nyan flappy".Split(' ').Select(v => "enemies/02_particles/" + v + "PartGummy")
			.Concat(new[] { "enemies/03_victims/VictimFlyingEnemy", "enemies/03_victims/VictimGroundEnemy" }))
			Prefab(v, typeof(FakeCollider), typeof(Chronos.Timeline), typeof(tk2dSprite), typeof(EnemyVictim));
		Enemy("enemies/FlappyChest", typeof(FlappyChest));
		Enemy("enemies/StompsGoal", typeof(EnemyStompGoal), SpecialEnemyType.stompGoal);
		var card = Enemy("enemies/GenieCard", typeof(GenieCard), SpecialEnemyType.genieCard);
		foreach (string c in new[] { "contained", "container", "glow" }) Add(card.transform, c, typeof(tk2dSprite));
		Prefab("enemies/PricklyCash", typeof(FakeCollider), typeof(Chronos.Timeline), typeof(tk2dSprite), typeof(PricklyCash)).GetComponent<PricklyCash>().colIdentity = "cashbag";
		var flated = Prefab("enemies/BalloonFlated", typeof(tk2dSprite), typeof(Pooled)).GetComponent<Pooled>();
		// The private poolPath is written by reflection and set to the prefab's own path.
		typeof(Pooled).GetField("poolPath", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(flated, "enemies/BalloonFlated");
		foreach (Type bag in new[] { typeof(NyanHolidayLikeCashbag), typeof(PinataLikeCashbag), typeof(CandyWrappedLikeCashbag) })
			Prefab("MainCharEffects/" + bag.Name, typeof(Chronos.Timeline), typeof(tk2dSprite), bag);
		// Resources.Load returns the object just registered, and "power" is added to it.
		Add(((GameObject)Resources.Load("MainCharEffects/PinataLikeCashbag")).transform, "power", typeof(MeshRenderer));
		Prefab("fairies/Pinata", typeof(Chronos.Timeline), typeof(tk2dSprite), typeof(Pinata));
		// This registers a second cashbag path that uses the holiday cashbag type.
		Prefab("MainCharEffects/NyanEasterLikeCashbag", typeof(Chronos.Timeline), typeof(tk2dSprite), typeof(NyanHolidayLikeCashbag));
		Prefab("enemies/BalloonDeflate", typeof(FakeCollider), typeof(tk2dSprite));
		Prefab("MainCharEffects/worm", typeof(Worm));
		Prefab("MainCharEffects/WormDiamond2", typeof(WormDiamond));
		Prefab("MainCharEffects/BombCardLikeCashbag", typeof(Chronos.Timeline), typeof(tk2dSprite), typeof(BombLikeCashbag));
		foreach (string n in new[] { "ui/notificationStar", "ui/notificationStarRift", "ui/notificationRift" })
			Prefab(n, typeof(Chronos.Timeline), typeof(tk2dSprite), typeof(NotificationStar));
		Prefab("ui/notificationCandy", typeof(tk2dSprite), typeof(Chronos.Timeline), typeof(NotificationStar)).GetComponent<NotificationStar>().isCandy = true;
		Prefab("MainCharEffects/CashBag", typeof(Chronos.Timeline), typeof(tk2dSprite), typeof(CashBag));
		Prefab("MainCharEffects/CashBagDoor", typeof(Chronos.Timeline), typeof(tk2dSprite), typeof(CashBag));
		var chest = Prefab("MainCharEffects/CashChest", typeof(Chronos.Timeline), typeof(tk2dSprite));
		Add(chest.transform, "light", typeof(tk2dSprite));
		Add(chest.transform, "sparkleWizardParticler", typeof(ParticleSystem));
		// CashChest goes on after its light and particle children exist.
		chest.AddComponent<CashChest>();
		Prefab("MainCharEffects/popup", typeof(tk2dTextMesh), typeof(Popup));
		Prefab("MainCharEffects/currency", typeof(tk2dSprite), typeof(Currency));
		Prefab("MainCharEffects/stompPuckShow", typeof(Chronos.Timeline), typeof(tk2dSprite), typeof(StompPuckShow));
		foreach (string p in Specials.Select(t => "Peg" + t).Concat(new[] { "Peg", "PegHiDistance", "PegHiDistanceFB", "PegCharacter" }))
		{
			// Pegs are registered directly, with no Puppet and no pool setting. The names are
			// "PegUnlockPinata" and the like, plus the four plain ones.
			var peg = new GameObject(p);
			Resources.Register(p, peg);
			Add(peg.transform, "hide", typeof(MeshRenderer));
			Add(peg.transform, "char", typeof(tk2dSprite));
		}
		foreach (string t in Specials)
			Prefab("LevelEvents/" + t, typeof(FakeCollider), typeof(LevelEventItem).Assembly.GetType(t + "LevelEvent") ?? typeof(LevelEventItem));
		// Environment1 to Environment13 are empty prefabs, each with only its Puppet.
		for (int i = 1; i <= 13; i++) Prefab("Backgrounds/Environment" + i);
		Prefab("Backgrounds/HiDistanceField", typeof(HiDistance));
		for (int i = 1; i <= 6; i++) Door("Doors/Door" + i);
		Prefab("Doors/DoorBomb", typeof(BombInDoor));
		Prefab("Doors/DoorCash", typeof(CashInDoor));
		Prefab("Doors/DoorChestPiece", typeof(ChestInDoor));
	}

	/// <summary>A cake door 1500 wide with its cake (6 columns, 8 rows of bites), its pickups' collider and its back wall;
	/// the run's end destroys it (its particle plane goes with it).</summary>
	public static GameObject Door(string path)
	{
		var d = Prefab(path);
		d.GetComponent<Puppet>().onEndGameplay = ChangeSceneReaction.Destroy;
		// The back wall sits 1500 to the right of the door's origin.
		Add(d.transform, "back").transform.localPosition = new Vector3(1500, 0, 0);
		Add(d.transform, "collider", typeof(FakeCollider)).GetComponent<FakeCollider>().radius = 300;
		Add(d.transform, "particles", typeof(RegisterMeToParticleColliders));
		var cake = Add(d.transform, "cake");
		cake.transform.localPosition = new Vector3(0, -700, 0);
		var r = Add(cake.transform, "sprite", typeof(MeshRenderer)).GetComponent<MeshRenderer>();
		// The cake's bounds are centred at (900, 1200) and sized 6 × 297.4 = 1784.4 wide by 8 ×
		// 295 + 10 = 2370 high, under a cake placed 700 below the door.
		r.localBounds = new Bounds(new Vector3(900, 1200, 0), new Vector3(6 * 297.4f, 8 * 295f + 10, 1));
		cake.AddComponent<DoorGraphics>();
		cake.AddComponent<CakePartManager>().allDoorAssets = new System.Collections.Generic.List<Transform>();
		// Door goes on last, worth 100, after all of its children exist.
		d.AddComponent<Door>().money = 100;
		return d;
	}

	/// <summary>A ring opponent whose clip shows "normal", then "open", then "defend" (one second each). Shaped like the
	/// ring's placeholder: the opponent one level below the prefab's root, so each run's opponent takes the same slot.</summary>
	public static GameObject Opponent(string path)
	{
		var root = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
		// The root is registered without a Puppet and without a pool setting. Only the "opponent"
		// child below carries one.
		Resources.Register(path, root);
		var o = Add(root.transform, "opponent", typeof(Puppet), typeof(Chronos.Timeline));
		Add(o.transform, "body", typeof(FakeCollider)).GetComponent<FakeCollider>().radius = 100;
		o.AddComponent<GAFMovieClip>().framesCount = 90;
		var clip = o.AddComponent<MovieClip>();
		clip.labels = new[] { "normal", "open", "defend" };
		// Each label starts 30 frames after the last, so in a 90-frame clip "normal" covers frames
		// 1 to 30, "open" 31 to 60 and "defend" 61 to 90.
		clip.labelFrames = new[] { 1, 31, 61 };
		o.AddComponent<GummyAnnouncerOpponent>();
		return root;
	}

	static void Level()
	{
		// RiftEndingScene.PlayWithPortal finds LevelMover by this name.
		Add(null, "LevelMover");
		var camContainer = Add(null, "CamContainer", typeof(Shaker));
		var cam = Add(camContainer.transform, "gameCamera", typeof(Camera), typeof(tk2dCamera), typeof(Cameraman));
		cam.GetComponent<Camera>().orthographicSize = 384;
		// The orthographic size is 384 and the camera sits at z -1000.
		cam.transform.position = new Vector3(0, 0, -1000);
		Add(null, "speedLines", typeof(SpeedLinesGen));
		Add(null, "undergroundCam");
		Add(null, "GrabMeIfNothing");
		// the cake view: its camera pair follows the door
		var both = Add(cam.transform, "bothCameras");
		var cakeCam = Add(both.transform, "cakeCam", typeof(Camera));
		cakeCam.transform.localPosition = new Vector3(0, -300, 0);
		Add(cakeCam.transform, "view", typeof(MeshRenderer)).GetComponent<MeshRenderer>().material = new Material();
		Add(both.transform, "blobCam", typeof(Camera)).transform.localPosition = new Vector3(0, 300, 0);
		// the ring: its rope right of the wrestler's rest point, the opponent further right
		var ring = Add(null, "ring");
		Add(ring.transform, "ropeComeback");
		var rope = Add(ring.transform, "rope");
		// The rope sits at (220, -440, 129). The opponent's slot is at (500, -430, 130), further
		// right and one unit deeper.
		rope.transform.position = new Vector3(220, -440, 129);
		Add(rope.transform, "line", typeof(tk2dSlicedSprite));
		var slot = Add(ring.transform, "slot");
		slot.transform.position = new Vector3(500, -430, 130);
		var op = Add(Add(slot.transform, "stand").transform, "opponent", typeof(Puppet), typeof(Chronos.Timeline), typeof(GAFMovieClip), typeof(MovieClip));
		op.AddComponent<BasicRingOpponent>();
		Add(null, "ko", typeof(koScreen));
		// the scene's stand-by wrestler, which the run replaces (it never starts)
		var standBy = Add(null, "wrestler", typeof(ParticlePuppet), typeof(Chronos.Timeline), typeof(FakeCollider));
		// The stand-by MainChar is disabled as it is added.
		standBy.AddComponent<MainChar>().enabled = false;
	}

	public static void Play()
	{
		FPI.inst.PlayGame();
		// Two seconds of frames.
		Engine.Run(2);
	}

	public static void Touch(TouchPhase phase, Vector2 pos)
	{
		// Each Touch sets both the mouse position and a single touch with id 0, then runs exactly
		// one frame.
		Input.mousePosition = pos;
		Input.SetTouches(new Touch(phase, pos, 0));
		Engine.Frame();
	}

	public static void Fling(float dx = -300, float dy = -150)
	{
		// The fling starts from the screen centre, using integer halves of the screen size.
		var p = new Vector2(Screen.width / 2, Screen.height / 2);
		Touch(TouchPhase.Began, p);
		// The drag takes ten even steps. With the defaults, step i sits at (-30i, -15i) from the
		// start, so the whole fling is 12 frames: press, ten moves and release.
		for (int i = 1; i <= 10; i++) Touch(TouchPhase.Moved, p + new Vector2(dx, dy) * (i / 10f));
		Touch(TouchPhase.Ended, p + new Vector2(dx, dy));
	}

	public static void Tap()
	{
		// The tap lasts two frames: pressed for one, lifted on the next.
		Touch(TouchPhase.Began, new Vector2(Screen.width / 2, Screen.height / 2));
		Touch(TouchPhase.Ended, new Vector2(Screen.width / 2, Screen.height / 2));
	}

	public static BasicEnemy Spawn(string path, float dx, float y)
	{
		// The gummy is placed dx ahead along x and 0.6 nearer the camera, with y replaced
		// outright. For a wrestler at (100, -400, 130), dx 500 and y -300 give (600, -300, 129.4).
		Vector3 p = MainChar.instance.transform.position + new Vector3(dx, 0, -0.6f);
		p.y = y;
		// If the prefab has no BasicEnemy, GetComponent returns null and the init2 call below
		// throws.
		var e = Puppet.instantiate(path, p).GetComponent<BasicEnemy>();
		e.init2(1);
		return e;
	}
}
