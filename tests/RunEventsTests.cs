using System.Linq;
using UnityEngine;
using Xunit;

// J16 helpers, J17 spawning and milestones, J18 HUD, J19 pause, J20 time attack, J21 tutorials,
// each from the launch screen (FPI's buttons, the fling, the app's focus).
public class RunEventsTests
{
	// J19: the pause button freezes the run under the pause page, resume lets it go; losing the app's focus pauses and
	// regaining it does not resume; a pause while pausing is barred is ignored. Play again, in one process, with gummies
	// near the wrestler in each run: restart from the pause page, restart from the debrief, a run in flight left for the
	// shop from the pause page, one left for the title, then a run from the title; each launches, flies and ends cleanly.
	[Fact]
	public void PauseResumeFocusRestartAndLeave() => Fresh.Run(() =>
	{
		// (no missions left to pick: the debrief comes straight after a run)
		var p = SaveObject.Get<Progress>();
		p.hadTuto = true;
		p.firstLaunch = false;
		SaveObject.Get<MissionSave>().numMissionsAllowed = 0;
		SaveObject.Save();
		RunEventsScene.Boot();
		RunExtrasScene.Debrief();
		RunScene.Play();
		FPI.inst.CallPause(null);
		Assert.True(UI.GetPage("sc_pause").isShown);
		Assert.Equal(GameState.Pause, PuppetMaster.gameState);
		FPI.inst.ResumeGame(null);
		Engine.Run(0.5f);
		Assert.False(UI.GetPage("sc_pause").isShown);
		Assert.Equal(GameState.Play, PuppetMaster.gameState);

		Engine.Focus(false);
		Engine.Focus(true);
		Engine.Run(0.5f);
		Assert.True(GameMaster.paused);
		Assert.True(UI.GetPage("sc_pause").isShown);
		FPI.inst.TogglePause(null);
		Assert.False(GameMaster.paused);

		FPI.inst.CanPauseFalse();
		FPI.inst.CallPause(null);
		Assert.False(GameMaster.paused);
		FPI.inst.CanPauseTrue();

		// (this run breaks through the first door)
		GameHelper run = Flies();
		run.distance = Level1.dLvl1 - 4500;
		MainChar.instance.generalSpeed = 100;
		for (int i = 0; i < 300 && run.currentStep == 0; i++) Engine.Frame();
		Assert.Equal(1, run.currentStep);
		Engine.Run(3);
		FPI.inst.CallPause(null);
		FPI.inst.RestartGameFromPause(null);
		Engine.Run(2);
		Assert.NotSame(run, GameHelper.instance);
		Assert.False(UI.GetPage("sc_pause").isShown);
		Assert.Equal(GameState.Play, PuppetMaster.gameState);

		run = Flies();
		EndsInTheDebrief();
		FPI.inst.RestartGameInDebrief(null);
		Engine.Run(2);
		Assert.NotSame(run, GameHelper.instance);

		// (a run in flight left for the shop, then one left for the title)
		Flies();
		FPI.inst.CallPause(null);
		FPI.inst.GotoShopFromPause(null);
		Engine.Run(2);
		Assert.True(UI.GetPage("sc_shop").isShown);
		Assert.False(GameMaster.ingame);
		Assert.Equal(GameState.Play, PuppetMaster.gameState);
		RunScene.NoErrors();
		FPI.inst.GotoTitleScreen();
		Engine.Run(2);
		FPI.inst.PlayGame();
		Engine.Run(2);
		Flies();
		FPI.inst.CallPause(null);
		FPI.inst.GotoTitleScreen();
		Engine.Run(2);
		Assert.True(UI.GetPage("sc_titleScreen").isShown);
		RunScene.NoErrors();
		FPI.inst.PlayGame();
		Engine.Run(2);
		Flies();
		EndsInTheDebrief();
	});

	/// <summary>Flings the wrestler, with gummies on the ground just ahead of him.</summary>
	static GameHelper Flies()
	{
		RunScene.Fling();
		Engine.Run(0.2f);
		for (int i = 1; i <= 3; i++) RunScene.Spawn("enemies/01_base/basic1", 150 * i, -600);
		Engine.Run(0.8f);
		Assert.True(GameHelper.instance.generalSpeed > 14);
		RunScene.NoErrors();
		return GameHelper.instance;
	}

	static void EndsInTheDebrief()
	{
		for (int i = 0; i < 40 && !UI.GetPage("sc_debrief").isShown; i++) Engine.Run(1);
		Assert.True(MainChar.instance.isDead);
		Assert.True(GameHelper.instance.distance > 1000);
		Assert.True(UI.GetPage("sc_debrief").isShown);
		Engine.Run(5);
		RunScene.NoErrors();
	}

	// J16: the owned helpers (taco for peppers, chili for bombs, Pesos Pals while double money runs) come along at the
	// launch screen, and meeting each counts once toward the buddies achievement, not once more per launch; when the
	// wrestler falls, the chili bomb spends itself to throw him back into the run.
	[Fact]
	public void HelpersComeAlongAndChiliBombRescues() => Fresh.Run(() =>
	{
		RunEventsScene.Boot();
		var p = SaveObject.Get<Progress>();
		p.firstLaunch = false;
		p.chiliBomb = 1;
		p.paparazziPepper = 1;
		SaveObject.Get<Times>().doubleMoneyTimeLeft = 600;
		RunScene.Play();
		Assert.True(GameMaster.playerStats.doubleMoney);
		Assert.Single(Object.FindObjectsOfType<Tacorazzi>());
		Assert.Single(Object.FindObjectsOfType<ChiliBomb>());
		Assert.Single(Object.FindObjectsOfType<PayPals>());
		Assert.True(GameMaster.caller.Echo("isThereAChiliHere"));
		Assert.Equal(3, MissionMaster2.Get("achiev_05_title").progress);
		Assert.Equal(3, MissionMaster2.Get("achiev_11_title").progress);

		// a weak fling: the wrestler falls, the chili bomb dives at him and blows him back up
		RunScene.Fling(-100, -40);
		for (int i = 0; i < 20 && !MainChar.instance.isDead; i++) Engine.Run(1);
		Assert.True(MainChar.instance.isDead);
		Engine.Run(1.5f);
		Assert.False(MainChar.instance.isDead);
		Assert.Equal(0, (int)p.chiliBomb);
		Assert.True(MainChar.instance.generalSpeed > 50);
		Assert.False(GameMaster.caller.Echo("isThereAChiliHere"));
		RunScene.NoErrors();
	});

	// J17 rule: after a mini-game gummy (types "miniGame1" and "miniGame2") the next roll waits 1.3 times its gap.
	[Fact]
	public void MiniGameSpawnWaitsLonger() => Fresh.Run(() =>
	{
		RunEventsScene.Boot();
		SaveObject.Get<Progress>().firstLaunch = false;
		RunScene.Play();
		RunScene.Fling(-300, -150);
		Engine.Run(5);
		var s = new SpecialSpawner("enemies/Pogo", new Vector2(1000, 1000), Vector2.zero, 100, -1, -1, "miniGame1");
		s.distForNextSpawn = 0;
		Assert.True(s.updateSpawn());
		Assert.Equal(1300, s.distForNextSpawn);
		RunScene.NoErrors();
	});

	// J20: time attack is toggled on the launch screen (the banner shows), and switching luchador there (the glitch
	// mod) puts up the best time-attack distance as a sign at that distance, labelled in hundreds; the run starts
	// with the clock at 30 s and the time-attack spawn table.
	[Fact]
	public void TimeAttackRunShowsClockAndBestDistance() => Fresh.Run(() =>
	{
		RunEventsScene.Boot();
		var p = SaveObject.Get<Progress>();
		p.firstLaunch = false;
		p.bestDistanceTA = 120000;
		p.activeMods.Add("launchaSwitch");
		p.characters.Add("pineapple");
		RunScene.Play();
		FPI.inst.ToggleTimeAttack(null);
		Assert.True(p.timeAttackOpen);
		Assert.True(GameObject.Find("timeAttackDisplay").transform.GetChild(0).gameObject.activeSelf);
		FPI.inst.ChangePeopleMaybe(null);
		Engine.Run(1);
		Assert.True(MainChar.instance.isPineapple);
		HiDistance sign = Object.FindObjectsOfType<HiDistance>().Single(h => h.transform.parent == GameHelper.instance.levelContainer);
		Assert.Equal(120000, sign.transform.localPosition.x);
		Assert.Equal("1,200", sign.GetComponentInChildren<tk2dTextMesh>().text);
		RunScene.Fling(-300, -150);
		Engine.Run(5);
		Assert.Equal(-10, GameHelper.instance.currentStep);
		Assert.Equal("00:30", UI.Get<tk2dTextMesh>("timeAttackHud").text);
		RunScene.NoErrors();
	});

	// J21: on the first launch the slide pointer shows; after the fling it goes, and the stomp popup comes (the first
	// launch is over, the stomp meter is full).
	[Fact]
	public void FirstLaunchStompTutorial() => Fresh.Run(() =>
	{
		RunEventsScene.Boot();
		RunScene.Play();
		Assert.True(UI.GetPage("SlidePointer").isShown);
		RunScene.Fling(-300, -150);
		for (int i = 0; i < 600 && !UI.GetPage("pop_tutoStomp").isShown; i++) Engine.Frame();
		Assert.True(UI.GetPage("pop_tutoStomp").isShown);
		Assert.False(UI.GetPage("SlidePointer").isShown);
		Assert.False(SaveObject.Get<Progress>().firstLaunch);
		Assert.Equal(1, MainChar.instance.stompPoints);
		RunScene.NoErrors();
	});

	// J17 and J18: a run that reaches the first milestone: the spawner puts gummies ahead, the speedometer reads the
	// speed, the pinata peg stands at its share of the line to the first door; passing the pinata item queues its
	// unlock for the debrief, saves it as caught, reveals its peg and sends up a star.
	[Fact]
	public void RunReachesTheFirstMilestone() => Fresh.Run(() =>
	{
		RunEventsScene.Boot();
		var p = SaveObject.Get<Progress>();
		p.firstLaunch = false;
		p.chiliBomb = 1;
		RunScene.Play();
		RunScene.Fling(-100, -40);
		Engine.Run(2);
		Assert.Contains(Object.FindObjectsOfType<BasicEnemy>(), e => e.GetComponent<Puppet>().enabled && e.transform.position.x > MainChar.instance.transform.position.x);
		Assert.Equal(((int)MainChar.instance.generalSpeed).ToString(), UI.Get<tk2dTextMesh>("hud_currentSpeed").text);
		Transform peg = UI.Get("hud_lengthThisRun").transform.Find("PegUnlockPinata(Clone)");
		Assert.Equal(330, peg.localPosition.x, 0);
		Assert.False(peg.Find("hide").GetComponent<Renderer>().enabled);
		for (int i = 0; i < 40 && !GameMaster.playerStats.specialEvents.Contains(SpecialEvent.UnlockPinata); i++) Engine.Run(1);
		Assert.Contains(1, p.listOfCaughtSpecials);
		Assert.True(peg.Find("hide").GetComponent<Renderer>().enabled);
		Assert.Single(Object.FindObjectsOfType<NotificationStar>());
		RunScene.NoErrors();
	});
}
