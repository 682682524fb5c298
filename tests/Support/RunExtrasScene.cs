// Scene parts for the run's extras (beside RunScene's and RunEventsScene's), as the prefabs would carry them.
using System.Linq;
using UnityEngine;

public static class RunExtrasScene
{
	/// <summary>RunEventsScene.Boot, and: the taco helper plays on through the pause of its dive; the wizard's chest
	/// has its animations; the stomp tutorial's popup listens for the tap when shown.</summary>
	public static void Boot()
	{
		RunEventsScene.Boot();
		((GameObject)Resources.Load("fairies/Tacorazzi")).GetComponent<Puppet>().activeState = GameState.Player1;
		((GameObject)Resources.Load("MainCharEffects/CashChest")).AddComponent<tk2dSpriteAnimator>();
		UI.GetPage("pop_tutoStomp").gameObject.AddComponent<UIReactionFunction>().function = "BeginStompListenForPopup";
	}

	/// <summary>The ring opponents' clips loop through their stances (normal, open, defend), as the game's clips do.</summary>
	public static void LoopingOpponents()
	{
		foreach (string n in CharacterStats.opponents.Concat(new[] { "AnnouncerGummyIdle" }))
			((GameObject)Resources.Load("enemies/00_opponents/" + n)).GetComponentInChildren<GAF.Core.GAFMovieClip>(true).setAnimationWrapMode(GAFInternal.Core.GAFWrapMode.Loop);
	}

	/// <summary>The debrief's cards and fields under the UI, its pages playing it when shown.</summary>
	public static void Debrief()
	{
		Transform root = UI.instance.transform;
		foreach (string page in new[] { "sc_debrief", "sc_debrief2" })
			UI.GetPage(page).gameObject.AddComponent<UIReactionFunction>().function = "OnShowDebrief";
		foreach (string card in new[] { "pickpocketCard", "timedDoubleCard", "permaDoubleCard", "newGameCard" }) RunScene.Add(root, card, typeof(UIDebriefCard));
		foreach (string f in new[] { "pickpocketMultiplier", "fieldTotalMultiplier", "newGameMultiplier", "fieldCashThisRun", "fieldTotalCashThisRun", "fieldTotalCash", "fieldRiftLevel" })
			RunScene.Add(root, f, typeof(UIItem), typeof(tk2dTextMesh));
		foreach (string i in new[] { "TotalCashThisRun", "startingCashField", "riftLevel", "bt_fastForward" }) RunScene.Add(root, i, typeof(UIItem));
	}

	/// <summary>The debrief's missions page (with nothing to pick) and its candy gauges and fields, the first candy's
	/// popup, and the candy that flies into a gauge's count.</summary>
	public static void Candies()
	{
		Transform root = UI.instance.transform;
		GameObject page = UI.GetPage("sc_missionsInDebrief").gameObject;
		page.AddComponent<UIReactionFunction>().function = "VerifyIfMissionsCompleted";
		page.AddComponent<MissionPageForDebrief>();
		foreach (string bar in new[] { "CandyBarInMissions", "CandyBarInPause" })
		{
			GameObject go = RunScene.Add(root, bar, typeof(UIItem));
			RunScene.Add(RunScene.Add(RunScene.Add(go.transform, "gauge", typeof(tk2dClippedSprite)).transform, "CenterMe").transform, "dustLeft", typeof(tk2dTextMesh));
			RunScene.Add(RunScene.Add(go.transform, "CenterMe2").transform, "numCandies", typeof(tk2dTextMesh));
			go.AddComponent<CandyBar>();
		}
		foreach (string f in "candyBaseInMission candyMultiplierInMission candyProductInMission candyBaseInPause candyMultiplierInPause candyProductInPause descriptionForMissionQueue".Split(' '))
			RunScene.Add(root, f, typeof(UIItem), typeof(tk2dTextMesh));
		foreach (string f in new[] { "descriptionForNoMission", "descriptionForNoMission2" }) RunScene.Add(root, f, typeof(UIItem), typeof(I2.Loc.Localize));
		foreach (string f in new[] { "nextmissions", "NoMoreMissions", "pop_candyReceived" }) RunScene.Add(root, f, typeof(UIPage));
		var closed = UI.GetPage("pop_candyReceived").gameObject.AddComponent<UIReactionFunction>();
		closed.function = "FinishedPopup";
		closed.trigger = ReactionTrigger.Hide;
		RunScene.Add(root, "missionContinue", typeof(UIItem));
		RunScene.Add(RunScene.Add(root, "candyIcon").transform, "candyIconInMissions", typeof(UIItem));
		RunScene.Prefab("candyForBar", typeof(CandyForBar));
	}

	/// <summary>The rocket fuel helper, and the meter's fajita puck for the bonus stomps it brings.</summary>
	public static void Fuel()
	{
		RunScene.Prefab("fairies/RocketFuel", typeof(RocketFuel));
		var puck = RunScene.Add(null, "fajitaPuck", typeof(MeshRenderer));
		RunScene.Add(puck.transform, "front", typeof(tk2dClippedSprite));
		RunScene.Add(puck.transform, "fillBehind", typeof(tk2dSprite), typeof(MeshRenderer));
		puck.AddComponent<StompPuck>().isFajita = true;
		Resources.Register("hudPuckFajita", puck);
		UI.Get<PucksCollection>("hud_pucks").puckPrefab2 = puck;
	}
}
