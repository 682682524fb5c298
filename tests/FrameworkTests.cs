using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// J01 to J07: the start's hand-over to the menus, pages, buttons, events, puppets, input and language.
public class FrameworkTests
{
	// J01: once the title screen is up, the menus run: the cover lifts, controls come back and a new
	// player's missions are set up.
	[Fact]
	public void StartHandsTheMenusBack() => Fresh.Run(() =>
	{
		FrameworkScene.Start();
		Assert.True(UI.GetPage("sc_titleScreen").isShown);
		Assert.False(UI.GetPage("Transition").isShown);
		Assert.True(UIControl.canControl);
		Assert.True(SaveObject.Get<Progress>().hadTuto);
		Assert.Equal(6, SaveObject.Get<MissionSave>().numMissionsAllowed);
	});

	// J02: a group shows one page at a time; the Transition covers its callback, is spared by
	// "hideEverything", then lifts.
	[Fact]
	public void GroupsTransitionAndHideEverything() => Fresh.Run(() =>
	{
		FrameworkScene.Start("sc_settings", "sc_credits", "sc_reallyReset");
		UI.GetPage("sc_credits").RegisterToGroup("popups");
		UI.GetPage("sc_reallyReset").RegisterToGroup("popups");
		FPI.inst.ShowSettings(null);
		FPI.inst.CreditPopup(null);
		FPI.inst.ResetGameMaybePopup(null);
		Assert.False(UI.GetPage("sc_credits").isShown);
		Assert.True(UI.GetPage("sc_reallyReset").isShown);

		bool covered = false;
		FPI.inst.TransitTo(() => { UI.caller.Call("hideEverything"); covered = UI.GetPage("Transition").isShown; });
		Engine.Run(1);
		Assert.True(covered);
		Assert.False(UI.GetPage("sc_settings").isShown);
		Assert.False(UI.GetPage("sc_titleScreen").isShown);
		Assert.False(UI.GetPage("Transition").isShown);
	});

	// J03: a touch on the title screen's button runs its FPI method: the hub shows behind a transition.
	[Fact]
	public void TouchOnTheTitleGoesToTheHub() => Fresh.Run(() =>
	{
		FrameworkScene.Start("sc_mainBG", "sc_shop");
		SaveObject.Get<Progress>().firstLaunch = false;
		FrameworkScene.Button("sc_titleScreen", "btStart", "TitleScreenStart");
		FrameworkScene.Tap(1);
		Assert.True(UI.GetPage("sc_shop").isShown);
		Assert.True(UI.GetPage("sc_mainBG").isShown);
		Assert.False(UI.GetPage("Transition").isShown);
		Assert.Equal("shop", AudioController.GetPlayingAudioObjectsInCategory("BGM")[0].audioID);
		Assert.False(UIButton.intercepted);
	});

	// J03: buttons answer on a page that pauses the run; an unavailable one refuses the touch.
	[Fact]
	public void PausePageButtonsAnswerUnavailableOnesRefuse() => Fresh.Run(() =>
	{
		FrameworkScene.Start("sc_pause", "sc_settings", "sc_credits");
		var freeze = UI.Get("sc_pause").gameObject.AddComponent<UIReactionGameState>();
		freeze.trigger = ReactionTrigger.ShowHide;
		freeze.state = GameState.Pause;
		FrameworkScene.Button("sc_pause", "btSettings", "ShowSettings");
		FrameworkScene.Button("sc_pause", "btCredits", "CreditPopup").available = false;
		UI.GetPage("sc_pause").Show();
		Assert.Equal(GameState.Pause, PuppetMaster.gameState);
		FrameworkScene.Tap();
		Assert.True(UI.GetPage("sc_settings").isShown);
		Assert.False(UI.GetPage("sc_credits").isShown);
	});

	// J04: a listener cancelled on the bus, then by its puppet, leaves the bus entry's next owner alone.
	[Fact]
	public void CancelledListenersStayApart() => Fresh.Run(() =>
	{
		var hero = new GameObject("hero").AddComponent<Puppet>();
		int doors = 0, saves = 0;
		Action door = () => doors++;
		hero.Listen("nextDoor", door);
		GameMaster.caller.Call("nextDoor");
		GameMaster.caller.CancelListen("nextDoor", door);
		GameMaster.caller.Call("nextDoor");
		var stomps = new Counter();
		hero.Listen("badStomp", stomps.Add);
		GameMaster.caller.Call("badStomp");
		hero.CancelListen("badStomp", stomps.Add);
		GameMaster.caller.Call("badStomp");
		Master.caller.Listen("SaveUpdated", () => saves++);
		UnityEngine.Object.Destroy(hero.gameObject);
		Engine.Frame();
		Master.caller.Call("SaveUpdated");
		Assert.Equal(1, doors);
		Assert.Equal(1, saves);
		Assert.Equal(1, stomps.n);
	});

	class Counter { public int n; public void Add() { n++; } }

	// J05: the run's delays wait out a pause (one made and paused in the same pass too); the
	// always-on ones don't; a static puppet may be the first puppet made.
	[Fact]
	public void DelaysRunOnlyInTheirState() => Fresh.Run(() =>
	{
		var ran = new List<string>();
		GameMaster.allPlaysPuppet.WaitToDo(() => ran.Add("allPlays"), 2);
		PuppetMaster.WaitToDo(() => ran.Add("play"), 2);
		PuppetMaster.WaitToDo(() => ran.Add("always"), 2, null, GameState.Player1);
		PuppetMaster.SetUpdate(() =>
		{
			PuppetMaster.SetUpdate(null, "pauseNow");
			PuppetMaster.WaitToDo(() => ran.Add("madeThenPaused"), 0);
			PuppetMaster.gameState = GameState.Pause;
		}, "pauseNow");
		Engine.Run(0.5f);
		Assert.Equal(new[] { "always" }, ran);
		PuppetMaster.gameState = GameState.Play;
		Engine.Run(0.5f);
		Assert.Equal(4, ran.Count);
		Assert.Contains("madeThenPaused", ran);
	});

	// J05: an object pooled comes back from its resource path; a finished limited update no longer
	// answers to its old puppet's pause.
	[Fact]
	public void PoolsReuseByPathAndLimitedUpdatesEnd() => Fresh.Run(() =>
	{
		var prefab = new GameObject("basic1");
		Resources.Register("enemies/01_base/basic1", prefab);
		prefab.AddComponent<Puppet>();
		var enemy = Puppet.instantiate("enemies/01_base/basic1");
		Assert.Equal("enemies/01_base/basic1", enemy.GetComponent<Puppet>().poolPath);
		enemy.GetComponent<Puppet>().Pool();
		Assert.Same(enemy, Puppet.instantiate("enemies/01_base/basic1"));
		Puppet.preload("enemies/01_base/basic1", 2, true);
		Assert.Equal(2, Puppet.GetStack("enemies/01_base/basic1").Count);
		var victim = Puppet.instantiate(prefab);
		victim.GetComponent<Puppet>().Pool();
		Assert.Same(victim, Puppet.instantiate(prefab));

		int shakes = 0;
		PuppetMaster.GetStaticPuppet(GameState.Play).SetLimitedUpdate(() => { }, "flash", 0);
		Engine.Run(0.1f);
		PuppetMaster.GetStaticPuppet(GameState.Player1).SetLimitedUpdate(() => shakes++, "shake", 100);
		PuppetMaster.gameState = GameState.Pause;
		Engine.Run(0.5f);
		Assert.Equal(30, shakes);
	});

	// J06 (and J04's Echo): the back key asks to minimize, unless a listener answers "return".
	[Fact]
	public void BackKeyAsksToMinimizeUnlessAnswered() => Fresh.Run(() =>
	{
		FrameworkScene.Start("pop_minimizeMe");
		Func<bool> handled = () => true;
		Master.caller.ListenEcho("return", handled);
		Input.SetKey(KeyCode.Escape, true);
		Engine.Run(0.1f);
		Input.SetKey(KeyCode.Escape, false);
		Assert.False(UI.GetPage("pop_minimizeMe").isShown);
		Master.caller.CancelListenEcho("return", handled);
		Input.SetKey(KeyCode.Escape, true);
		Engine.Run(0.1f);
		Assert.True(UI.GetPage("pop_minimizeMe").isShown);
	});

	// J06: a pad's stick highlights a button of a page's control and A selects it.
	[Fact]
	public void PadHighlightsAndSelects() => Fresh.Run(() =>
	{
		FrameworkScene.Start("sc_settings", "sc_credits");
		FrameworkScene.Button("sc_settings", "btCredits", "CreditPopup");
		UI.Get("sc_settings").gameObject.AddComponent<UIControl>();
		FPI.inst.ShowSettings(null);
		Input.SetAxis("Joy1 Axis 1", 1);
		Engine.Frame();
		Input.SetAxis("Joy1 Axis 1", 0);
		Input.SetKey((KeyCode)350, true);
		Engine.Run(0.1f);
		Assert.True(UI.GetPage("sc_credits").isShown);
	});

	// J06: RB reads as +1 on the shoulder axis; a held pad button repeats after the first delay,
	// then at the repeat delay (15 and 10 frames).
	[Fact]
	public void ShoulderSignAndHeldButtonRepeat() => Fresh.Run(() =>
	{
		new GameObject("input").AddComponent<Inputs>();
		float shoulder = 0;
		int presses = 0;
		Inputs.RegisterControl(InputPhase.AxisContinuous, AxisedControl.ShoulderButtons, 1, v => shoulder = v.x);
		Inputs.RegisterControl(InputPhase.ButtonRepeat, ControllerButton.A, 0, () => presses++);
		Input.SetKey((KeyCode)355, true);
		Input.SetKey((KeyCode)350, true);
		Engine.Run(0.5f);
		Assert.Equal(1, shoulder);
		Assert.Equal(3, presses);
	});

	// J07: the language button switches the language; a Russian text falls back to the built-in
	// font, wrapped to the width on every line, the same under a scaled parent.
	[Fact]
	public void LanguageButtonAndForeignTextWrap() => Fresh.Run(() =>
	{
		FrameworkScene.Start("sc_settings", "sc_shop");
		var scaled = new GameObject("scaled").transform;
		scaled.parent = UI.Get("sc_shop").transform;
		tk2dTextMesh Label(Transform parent)
		{
			var t = FrameworkScene.Add<tk2dTextMesh>("label", parent, l => { l.text = "abcdef\nghijkl"; l.wordWrapWidth = 3; });
			t.gameObject.AddComponent<MeshRenderer>();
			t.gameObject.AddComponent<MeshFilter>();
			t.gameObject.AddComponent<LocalizedTextMesh>();
			return t;
		}
		var label = Label(UI.Get("sc_shop").transform);
		var scaledLabel = Label(scaled);
		scaled.localScale = new Vector3(2, 2, 1);
		FrameworkScene.Button("sc_settings", "btChangeLanguageRussian", "ChangeLanguage");
		FPI.inst.ShowSettings(null);
		FrameworkScene.Tap();
		Assert.Equal(6, SaveObject.Get<Settings>().language);
		Assert.Equal("Russian", I2.Loc.LocalizationManager.CurrentLanguage);
		UI.GetPage("sc_shop").Show();
		Engine.Run(0.2f);
		Assert.Equal("ab\ncd\nef\ngh\nij\nkl", label.GetComponent<TextMesh>().text);
		Assert.Equal("ab\ncd\nef\ngh\nij\nkl", scaledLabel.GetComponent<TextMesh>().text);
	});

	// J07: a device set to Italian starts in the table's Italian.
	[Fact]
	public void SystemLanguagePickedAtStart() => Fresh.Run(() =>
	{
		Application.systemLanguage = SystemLanguage.Italian;
		FrameworkScene.Start();
		Assert.Equal("Italian (Italy)", I2.Loc.LocalizationManager.CurrentLanguage);
	});

	// J07: number and time formats.
	[Fact]
	public void NumbersAndTimes() => Fresh.Run(() =>
	{
		Assert.Equal("-1,234,567", UI.spacify(-1234567L));
		Assert.Equal("1:02:05", UI.TimifyHours(3725));
		Assert.Equal("62:05", UI.Timify(3725));
		Assert.Equal("02:03:40", UI.TimifyTenths(1234));
	});
}
