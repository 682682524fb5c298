using System.Linq;
using UnityEngine;
using Xunit;

// J12 stomp refill, J13 reward bags, J16 helpers, J18 HUD meters, J21 the stomp tutorial's tap: from the run's start.
public class RunExtrasTests
{
	// J21: on the first launch the stomp popup waits for a tap: the tap closes it, brings the pause button's HUD and
	// stomps (the first launch is now over).
	[Fact]
	public void FirstLaunchTapClosesTheStompTutorialAndStomps() => Fresh.Run(() =>
	{
		RunExtrasScene.Boot();
		RunScene.Play();
		RunScene.Fling(-300, -150);
		for (int i = 0; i < 600 && !UI.GetPage("pop_tutoStomp").isShown; i++) Engine.Frame();
		Assert.True(UI.GetPage("hud_lengthThisRun").isShown);
		RunScene.Tap();
		Assert.True(MainChar.instance.stomping);
		Engine.Run(0.5f);
		Assert.False(UI.GetPage("pop_tutoStomp").isShown);
		Assert.True(UI.GetPage("pauseHud").isShown);
		Assert.False(SaveObject.Get<Progress>().firstLaunch);
		RunScene.NoErrors();
	});

	// J16: with a paparazzi pepper the taco helper comes along; the opponent's open stance sets it flashing photos;
	// the launch pauses the game while it dives at the wrestler and blows up, using the pepper, and the perfect
	// launch gets the pepper's speed.
	[Fact]
	public void TacorazziFlashesThenDivesUsingThePepper() => Fresh.Run(() =>
	{
		RunExtrasScene.Boot();
		RunExtrasScene.LoopingOpponents();
		var p = SaveObject.Get<Progress>();
		p.firstLaunch = false;
		p.paparazziPepper = 1;
		RunScene.Play();
		for (int i = 0; i < 200 && !MainChar.instance.isPaparazzi; i++) Engine.Frame();
		Assert.Equal("open", BasicRingOpponent.inst.curStance);
		Assert.True(UI.GetPage("WhiteFlash2").isShown);
		Assert.NotNull(Object.FindObjectOfType<Smack>());
		RunScene.Fling();
		for (int i = 0; i < 60 && PuppetMaster.gameState == GameState.Play; i++) Engine.Frame();
		Assert.Equal(GameState.Pause, PuppetMaster.gameState);
		Assert.Equal(0, (int)p.paparazziPepper);
		Assert.Equal(CharacterStats.launchPower * CharacterStats.opponentPerfectLaunch * CharacterStats.pepperSpeedMult, MainChar.instance.generalSpeed, 3);
		// (the dive runs at the pace of the hit's slow motion, which the pause holds)
		for (int i = 0; i < 1200 && PuppetMaster.gameState == GameState.Pause; i++) Engine.Frame();
		Assert.Equal(GameState.Play, PuppetMaster.gameState);
		Assert.Null(Object.FindObjectOfType<Tacorazzi>());
		RunScene.NoErrors();
	});

	// J16: the dive spends a pepper without checking the count, but it cannot come without one: with none, no taco
	// comes along and the open stance starts nothing.
	[Fact]
	public void WithoutAPepperThereIsNoDive() => Fresh.Run(() =>
	{
		RunExtrasScene.Boot();
		RunExtrasScene.LoopingOpponents();
		SaveObject.Get<Progress>().firstLaunch = false;
		RunScene.Play();
		for (int i = 0; i < 200 && BasicRingOpponent.inst.curStance != "open"; i++) Engine.Frame();
		Assert.Equal("open", BasicRingOpponent.inst.curStance);
		Assert.False(MainChar.instance.isPaparazzi);
		RunScene.Fling();
		Engine.Run(1);
		Assert.Null(Object.FindObjectOfType<Tacorazzi>());
		Assert.Equal(GameState.Play, PuppetMaster.gameState);
		Assert.Equal(0, (int)SaveObject.Get<Progress>().paparazziPepper);
		RunScene.NoErrors();
	});

	static string Front(Puck puck) { return puck.GetComponentInChildren<tk2dClippedSprite>().color.ToString(); }

	// J12 and J18: the stomp meter has a puck per stomp (3 after two upgrades), lit while full; a stomp empties the
	// top one (red); a good cop stomped on sends a puck flying to the meter, which flashes and is full again.
	[Fact]
	public void AStompEmptiesAPuckAndAGoodCopRefillsIt() => Fresh.Run(() =>
	{
		RunExtrasScene.Boot();
		var p = SaveObject.Get<Progress>();
		p.firstLaunch = false;
		p.maxStomp = 2;
		RunScene.Play();
		RunScene.Fling();
		Engine.Run(1);
		var hero = MainChar.instance;
		var meter = UI.Get<PucksCollection>("hud_pucks");
		string lit = new Color(1, 208 / 255f, 34 / 255f).ToString();
		Assert.Equal(3, meter.pucks.Length);
		Assert.All(meter.pucks, k => Assert.Equal(lit, Front(k)));
		RunScene.Tap();
		Assert.Equal(2, meter.val);
		Assert.Equal(new Color(243 / 255f, 41 / 255f, 70 / 255f).ToString(), Front(meter.pucks[2]));
		Assert.Equal(lit, Front(meter.pucks[1]));
		for (int i = 0; i < 60 && hero.y > -400; i++) Engine.Frame();
		var cop = RunScene.Spawn("enemies/escalator", 20, -600);
		for (int i = 0; i < 60 && !Object.FindObjectOfType<StompPuckShow>(); i++) Engine.Frame();
		Assert.True(cop.isDead);
		Assert.Equal(2, hero.stompPoints);
		Engine.Run(1.5f);
		Assert.Equal(3, hero.stompPoints);
		Assert.Equal(3, meter.val);
		Assert.Equal(lit, Front(meter.pucks[2]));
		RunScene.NoErrors();
	});

	// J13: the wizard's chest leaves the wrestler in the flappy mini-game and comes back; the player flaps up to it
	// and catches it: it flies to the screen, opens with a "+N" popup and pays the chest's cash into the run.
	[Fact]
	public void TheWizardsChestOpensAndPays() => Fresh.Run(() =>
	{
		RunExtrasScene.Boot();
		var p = SaveObject.Get<Progress>();
		p.firstLaunch = false;
		p.flappy = 2;
		RunScene.Play();
		RunScene.Fling();
		Engine.Run(1);
		var hero = MainChar.instance;
		for (int i = 0; i < 300 && (hero.vY >= 0 || hero.y > -500); i++) Engine.Frame();
		RunScene.Spawn("enemies/Flappy", 20, -600);
		FlappyChest chest = null;
		for (int i = 0; i < 30 && !(chest = Object.FindObjectOfType<FlappyChest>()); i++) Engine.Frame();
		long money = GameMaster.playerStats.killMoney;
		Engine.Frame();
		Assert.False(chest.isDead);
		for (int i = 0; i < 600 && !chest.isDead; i++)
			if (hero.y < chest.transform.position.y - 30 && hero.vY < 5) RunScene.Tap(); else Engine.Frame();
		Assert.True(chest.isDead);
		Assert.NotNull(Object.FindObjectOfType<CashChest>());
		Popup pop = null;
		for (int i = 0; i < 300 && !(pop = Object.FindObjectOfType<Popup>()); i++) Engine.Frame();
		Assert.Equal("10,000", pop.GetComponent<tk2dTextMesh>().text);
		Engine.Run(2);
		Assert.True(GameMaster.playerStats.killMoney >= money + (long)GummyStats.flappyChestCash);
		RunScene.NoErrors();
	});

	// J16: while double money runs, the Pesos Pals come along; in the debrief they fly to the timed double card, which
	// shows, and the run's cash is paid twice.
	[Fact]
	public void PesosPalsDoubleTheRunsCash() => Fresh.Run(() =>
	{
		// a player with no missions left to pick: the debrief comes straight after the run
		SaveObject.Get<Progress>().hadTuto = true;
		SaveObject.Get<MissionSave>().numMissionsAllowed = 0;
		SaveObject.Save();
		RunExtrasScene.Boot();
		RunExtrasScene.Debrief();
		var p = SaveObject.Get<Progress>();
		p.firstLaunch = false;
		SaveObject.Get<Times>().doubleMoneyTimeLeft = 600;
		RunScene.Play();
		RunScene.Fling(-100, -40);
		for (int i = 0; i < 20 && !UI.GetPage("sc_debrief").isShown; i++) Engine.Run(1);
		Assert.True(UI.GetPage("sc_debrief").isShown);
		Assert.False(UI.GetPage("timedDoubleCard").isShown);
		Engine.Run(3);
		Assert.True(UI.GetPage("timedDoubleCard").isShown);
		Assert.Equal("2", UI.Get<tk2dTextMesh>("fieldTotalMultiplier").text);
		Assert.True(GameMaster.playerStats.killMoney > 0);
		Assert.Equal(GameMaster.playerStats.killMoney * 2, (long)p.golds);
		RunScene.NoErrors();
	});

	// J13 and J18: the wrapped candy gummy comes when its timer runs out; hit, it bursts into a time-candy star that
	// parks in the tray. The debrief opens the missions page for it, which collects it into candy dust: the candy gauge
	// fills, flashes and sends the candies (two, with the candy cloner) flying into its count.
	[Fact]
	public void AWrappedCandyFillsTheCandyGauge() => Fresh.Run(() =>
	{
		var p = SaveObject.Get<Progress>();
		p.hadTuto = true;
		p.candyDust = ShopStats.DustNeeded(0) - 1;
		SaveObject.Get<MissionSave>().numMissionsAllowed = 0;
		SaveObject.Get<KongStats>().dc = true;
		SaveObject.Save();
		RunExtrasScene.Boot();
		RunExtrasScene.Candies();
		p = SaveObject.Get<Progress>();
		p.firstLaunch = false;
		RunScene.Play();
		RunScene.Fling(-100, -40);
		Engine.Run(1);
		SaveObject.Get<Times>().cwTime = 0;
		EnemyCandyWrapped candy = null;
		for (int i = 0; i < 10 && !(candy = Object.FindObjectOfType<EnemyCandyWrapped>()); i++) Engine.Frame();
		Engine.Frame();
		Assert.Single(Object.FindObjectsOfType<EnemyCandyWrapped>());
		// (it bounces in from the right; it is put where the wrestler meets it)
		candy.transform.position = MainChar.instance.transform.position + new Vector3(30, -30, -0.6f);
		Engine.Run(3);
		Assert.Single(GameMaster.caller.Echo<NotificationStar>("callCandy"));
		for (int i = 0; i < 20 && !UI.GetPage("sc_missionsInDebrief").isShown; i++) Engine.Run(1);
		Transform bar = UI.Get("CandyBarInMissions").transform;
		tk2dTextMesh count = bar.Find("CenterMe2/numCandies").GetComponent<tk2dTextMesh>(), left = bar.Find("gauge/CenterMe/dustLeft").GetComponent<tk2dTextMesh>();
		tk2dClippedSprite gauge = bar.Find("gauge").GetComponent<tk2dClippedSprite>();
		Assert.Equal("0", count.text);
		Assert.StartsWith("1 ", left.text);
		Assert.Equal(0.98f, gauge.clipTopRight.x, 3);
		Engine.Run(3);
		Assert.Equal(1, (int)p.candiesTotal);
		Assert.Equal(0, (long)p.candyDust);
		Assert.Equal("2", count.text);
		Assert.True(UI.GetPage("pop_candyReceived").isShown);
		// closing the first candy's popup lets the gauge go on to the next level's need
		FPI.inst.HideMe(UI.Get("pop_candyReceived"));
		Engine.Run(1);
		Assert.StartsWith(ShopStats.DustNeeded(1) + " ", left.text);
		Assert.Equal(0f, gauge.clipTopRight.x);
		RunScene.NoErrors();
	});

	// J12: with a fuel fajita the rocket fuel helper comes along; after the launch it dives into the wrestler, who
	// takes its bonus stomps: the fajita is spent and the meter grows by its fajita pucks, all full.
	[Fact]
	public void TheRocketFuelHelperBringsBonusStomps() => Fresh.Run(() =>
	{
		RunExtrasScene.Boot();
		RunExtrasScene.Fuel();
		var p = SaveObject.Get<Progress>();
		p.firstLaunch = false;
		p.fuelFajita = 1;
		RunScene.Play();
		Assert.Single(Object.FindObjectsOfType<RocketFuel>());
		RunScene.Fling();
		Engine.Run(1.5f);
		var meter = UI.Get<PucksCollection>("hud_pucks");
		Assert.Equal(0, (int)p.fuelFajita);
		Assert.Equal(1 + CharacterStats.fuelAdd, MainChar.instance.stompPoints);
		Assert.Equal(4, meter.pucks.Length);
		Assert.Equal(3, meter.pucks.Count(k => ((StompPuck)k).isFajita));
		Assert.All(meter.pucks, k => Assert.Equal(k.total, k.val));
		Assert.Equal(new Color(117 / 255f, 190 / 255f, 242 / 255f).ToString(), Front(meter.pucks[3]));
		RunScene.NoErrors();
	});
}
