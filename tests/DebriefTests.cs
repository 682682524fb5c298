using System.Reflection;
using UnityEngine;
using Xunit;

// J22: the debrief after a run, started by the call the run's end makes (MainChar.CompileRun ->
// Debrief.ShowDebrief) on the run's results set up by the test.
public class DebriefTests
{
	static bool Shown(string page) { return UI.GetPage(page).isShown; }

	// the popup's close button: it hides the popup, then asks for the next screen
	static void Close(UIItem pop)
	{
		FPI.inst.HideMe(pop);
		FPI.inst.DecideNextDebriefScreen(pop);
	}

	[Fact]
	public void TallyWithMultipliersNewRecordAndSave() => Fresh.Run(() =>
	{
		var p = SaveObject.Get<Progress>();
		p.hadTuto = true;
		p.firstLaunch = false;
		p.golds = 1000;
		p.ngp = 1;
		p.cashMultFromNewGameLevel = 1;
		p.bestDistance = 123456;
		SaveObject.Get<KongStats>().bg = true;
		SaveObject.Save();
		DebriefScene.Build();
		var sign = new GameObject("sign");
		Resources.Register("Backgrounds/HiDistanceField", sign);
		sign.AddComponent<Puppet>();
		sign.AddComponent<HiDistance>();
		DebriefScene.Add<tk2dTextMesh>(sign, "text");
		Debrief.inst.willShowBestDist = true;
		DebriefScene.RunEnds(1.5f, 500);
		Engine.Run(5);

		// 500 x pickpocket 1.5 x new game plus 2 x permanent double golds 2
		Assert.True(Shown("sc_debrief2") && Shown("pickpocketCard") && Shown("newGameCard") && Shown("permaDoubleCard") && Shown("allButtons"));
		Assert.Equal("6", DebriefScene.Text("fieldTotalMultiplier"));
		Assert.Equal("3,000", DebriefScene.Text("fieldTotalCashThisRun"));
		Assert.Equal("4,000", DebriefScene.Text("fieldTotalCash"));
		Assert.Equal(3000, SaveObject.Get<KongStats>().earn);
		Assert.False(Debrief.inst.InDebrief);
		Assert.Contains("\"golds\":4000", PlayerPrefs.GetString(SaveObject.saveName));
		Assert.Equal("1,234", Object.FindObjectOfType<HiDistance>().GetComponentInChildren<tk2dTextMesh>().text);
		Assert.Contains(StandInLog.Calls, c => (string)c[0] == "Kongregate.Stats.Submit" && (string)c[1] == "maxdistance" && (long)c[2] == 1234);
		RunScene.NoErrors();
	});

	// The skip button: pressed before the first card it does nothing; pressed while the double golds
	// card waits, that card is shown at once and the tally ends on the final total.
	[Fact]
	public void FastForward() => Fresh.Run(() =>
	{
		SaveObject.Get<Progress>().hadTuto = true;
		SaveObject.Get<KongStats>().bg = true;
		SaveObject.Save();
		DebriefScene.Build();
		DebriefScene.RunEnds(1.5f, 500);
		Engine.Run(40 / 60f);
		FPI.inst.FastForwardDebrief(null);
		Assert.False(Shown("pickpocketCard"));
		Assert.True(Debrief.inst.InDebrief);

		Engine.Run(30 / 60f);
		Assert.True(Shown("pickpocketCard"));
		Assert.False(Shown("permaDoubleCard"));
		FPI.inst.FastForwardDebrief(null);
		Assert.True(Shown("permaDoubleCard") && Shown("allButtons"));
		Assert.Equal("3", DebriefScene.Text("fieldTotalMultiplier"));
		Assert.Equal("1,500", DebriefScene.Text("fieldTotalCashThisRun"));
		Assert.False(Debrief.inst.InDebrief);
		Engine.Run(3);
		Assert.Equal("1,500", DebriefScene.Text("fieldTotalCashThisRun"));
		Assert.Equal(1500, (long)SaveObject.Get<Progress>().golds);
		RunScene.NoErrors();
	});

	// The unlock chain: one popup per queued milestone, each closing brings the next, then the debrief.
	[Fact]
	public void UnlockChain() => Fresh.Run(() =>
	{
		SaveObject.Get<Progress>().hadTuto = true;
		SaveObject.Save();
		DebriefScene.Build();
		GameMaster.playerStats.specialEvents.AddRange(new[] { SpecialEvent.FirstPogoHit, SpecialEvent.Opponent2Defeated });
		DebriefScene.RunEnds(1, 100);
		Engine.Run(1);
		var pop = UI.Get<UIBBPopup>("pop_forDebrief");
		Assert.True(pop.isShown);
		Assert.Equal("unlock opponents 3 title", pop.titleText.Term);
		Assert.True(SaveObject.Get<Progress>().opponents3Available);

		Close(pop);
		Assert.True(pop.isShown);
		Assert.Equal("unlock barrel title", pop.titleText.Term);
		Assert.True(SaveObject.Get<Progress>().isBarrelUnlocked);
		Assert.False(Shown("sc_debrief"));

		Engine.Run(1);
		Close(pop);
		Engine.Run(1);
		Assert.False(pop.isShown);
		Assert.True(Shown("sc_debrief"));
		Assert.Empty(GameMaster.playerStats.specialEvents);
		RunScene.NoErrors();
	});

	static void Call(MainChar mc, string method, params object[] args)
	{
		typeof(MainChar).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(mc, args);
	}

	// The run's end waits for a flying bag ("canFinish"); a revival drops that wait, so when the bag
	// lands later, the next death's chili rescue is not cut short by the debrief.
	[Fact]
	public void RevivalDropsThePendingRunEnd() => Fresh.Run(() =>
	{
		RunScene.Boot();
		SaveObject.Get<Progress>().firstLaunch = false;
		RunScene.Play();
		RunScene.Fling(-300, -150);
		Engine.Run(1);
		var mc = MainChar.instance;
		mc.gameObject.AddComponent<MeshRenderer>(); // the wrestler prefab's sprite
		// dead with a bag in flight: the run's end waits; then a revival (as a stomp in the door)
		GameHelper.instance.canFinish = false;
		mc.isDead = true;
		Call(mc, "CompileRun");
		Call(mc, "rekindle", false);
		// the bag lands while the wrestler flies on; later he dies with a chili bomb to rescue him
		GameHelper.instance.canFinish = true;
		GameMaster.caller.Call("canFinish");
		for (int i = 0; i < 170; i++) { GameHelper.instance.generalSpeed = 70; mc.vY = 20; Engine.Frame(); }
		SaveObject.Get<Progress>().chiliBomb = 1;
		Call(mc, "endOfRound", "ground");
		Engine.Run(1);
		Assert.True(mc.isDead);
		Assert.False(UI.GetPage("sc_missionsInDebrief").isShown);
		RunScene.NoErrors();
	});
}
