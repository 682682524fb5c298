using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using Xunit;

// J23: missions, from the save the start loads, through a run's triggers, to the debrief's collection.
public class MissionTests
{
	// A returning player's save (past the tutorial, in rift 1), with the given missions in slots.
	static MissionSave Saved(int allowed, int picked, params Mission2Data[] active)
	{
		var ms = SaveObject.Get<MissionSave>();
		SaveObject.Get<Progress>().hadTuto = true;
		SaveObject.Get<Progress>().rift = 1;
		ms.unlocks = new List<string> { "ChestLvl3", "ChestLvl8" };
		ms.finishedIds = new List<string> { "cop0" };
		ms.numMissionsAllowed = allowed;
		ms.numMissionsPicked = picked;
		ms.activeMissions = new List<Mission2Data>(active);
		SaveObject.Save();
		return ms;
	}

	static Mission2Data InSlot(string id, int slot, float progress = 0)
	{
		return new Mission2Data { id = id, state = Mission2State.selected, slotIndex = slot, progress = progress };
	}

	static void Start()
	{
		Program.BuildUIRoot();
		Resources.Register("pointer", new GameObject("pointer"));
		Assert.NotNull(UI.instance);
		Engine.Run(3);
	}

	static Mission2 Slot(int i) { return MissionPicker2.GetSlot(i).mission; }

	[Fact]
	public void SavedMissionsComeBackAndAFreeSlotIsPicked() => Fresh.Run(() =>
	{
		var ms = Saved(2, 1, InSlot("cop3", 0, 10));
		Start();
		Assert.Equal("cop3", Slot(0).id);
		Assert.Equal(10, Slot(0).progress);
		Assert.Equal(Mission2State.selected, Slot(0).state);
		// one pick is left: the lowest level available, from a group not on screen (cop is)
		Assert.Null(Slot(1));
		Assert.Equal(Mission2State.selected, Slot(2).state);
		Assert.Equal(11, Slot(2).level);
		Assert.NotEqual("cop", Slot(2).group);
		Assert.Equal(2, ms.numMissionsPicked);
		Assert.Contains(Slot(2).data, ms.activeMissions);
		Assert.Equal(Mission2State.finished, MissionMaster2.Get("cop0").state);
		Assert.Equal(Mission2State.locked, MissionMaster2.Get("timeTrial0").state);
		Assert.Equal(Mission2State.achievement, MissionMaster2.Get("achiev_01_title").state);
	});

	// In a run: a goal with two triggers, a timed goal that runs out, and an achievement.
	[Fact]
	public void RunProgress() => Fresh.Run(() =>
	{
		Saved(3, 3, InSlot("robber2", 0), InSlot("timeTrial2", 1), InSlot("cop4", 2, 20));
		Start();
		MissionMaster2.BeginGameplaySession(); // as GameHelper.NewSession starts a run
		// the triggers come as the run's code sends them (MissionMaster2.Call/Increment)
		Assert.Equal(0, Slot(2).progress);

		MissionMaster2.Call("robbearGroundKilled");
		MissionMaster2.Call("robbearGroundKilled");
		Assert.Equal(2, Slot(0).progress);
		Assert.Equal(Mission2State.selected, Slot(0).state);
		MissionMaster2.Call("robbearFlyingKilled");
		Assert.Equal(Mission2State.accomplished, Slot(0).state);

		var timed = (TimedMission2)Slot(1);
		MissionMaster2.Call("launch");
		Assert.Equal(75, timed.currentTime);
		MissionMaster2.Increment("distanceCovered", 5000);
		Assert.Equal(5000, timed.progress);
		timed.currentTime = 0.05f; // as if its 75 seconds (wall clock) had nearly run out
		for (int i = 0; i < 20; i++) { Thread.Sleep(10); Engine.Frame(); }
		Assert.True(timed.failed);
		MissionMaster2.Increment("distanceCovered", 8000);
		Assert.Equal(5000, timed.progress);
		Assert.Equal(Mission2State.selected, timed.state);

		MissionMaster2.Call("pinataOpened");
		Assert.Equal(Mission2State.accomplished, MissionMaster2.Get("achiev_01_title").state);
		Engine.Run(2);
		Assert.DoesNotContain(StandInLog.Calls, c => ((string)c[0]).Contains("ReportProgress"));
	});

	// The debrief's mission page collects an accomplished mission; its candy tokens fly into the gauge.
	[Fact]
	public void DebriefCollectsAccomplishedMission() => Fresh.Run(() =>
	{
		var done = InSlot("robber1", 0, 4);
		done.state = Mission2State.accomplished;
		var ms = Saved(1, 1, done);
		DebriefScene.Build();
		DebriefScene.MissionPage();
		DebriefScene.RunEnds(1, 100);
		// the run had no milestones: the mission page comes first and collects slot 0 (tier 1: 7 tokens)
		var p = SaveObject.Get<Progress>();
		for (int i = 0; i < 600 && p.candyDustThisGame < 7; i++) Engine.Frame();
		Assert.True(UI.GetPage("sc_missionsInDebrief").isShown);
		Assert.Equal(Mission2State.finished, MissionMaster2.Get("robber1").state);
		Assert.Contains("robber1", ms.finishedIds);
		Assert.DoesNotContain(ms.activeMissions, d => d.id == "robber1");
		Assert.False(MissionPicker2.hasMission);
		Assert.Equal(7, (int)p.candyDustThisGame);
		Assert.Equal(1, MissionMaster2.Get("achiev_15_title").progress);
		Assert.Equal("0", UI.Get<MissionCandies>("sc_missionsInDebrief").GetComponent<tk2dTextMesh>().text);
		// next come the tier's reward cards (ui/bonusTicket, the pinatas' prize cards), not built here
		RunScene.NoErrors();
	});
}
