// The scene parts the debrief looks up, as the engine would load them from the UI prefabs: its
// pages, bonus cards, text fields, popup and mission page under "UIRoot", and the run's wrestler.
using System.Reflection;
using UnityEngine;
using Xunit;

public static class DebriefScene
{
	static readonly string[] fields = { "pickpocketMultiplier", "fieldTotalMultiplier", "newGameMultiplier", "fieldCashThisRun",
		"fieldTotalCashThisRun", "fieldTotalCash", "fieldRiftLevel", "hud_cashThisRun" };
	static readonly string[] items = { "TotalCashThisRun", "startingCashField", "riftLevel", "bt_fastForward" };

	/// <summary>
	/// Builds the UI and starts the app to its title screen; then the debrief's prefabs are loaded
	/// under the live UI, and the app is put in a run as GameMaster.BeginSession does.
	/// </summary>
	public static void Build()
	{
		RunScene.Capture();
		Program.BuildUIRoot();
		Resources.Register("pointer", new GameObject("pointer"));
		Assert.NotNull(UI.instance);
		Engine.Run(2);
		var root = UI.instance.gameObject;
		foreach (var page in new[] { "sc_debrief", "sc_debrief2" })
			Add<UIPage>(root, page).gameObject.AddComponent<UIReactionFunction>().function = "OnShowDebrief";
		foreach (var page in new[] { "hud_lengthThisRun", "allButtons", "allButtonsTimeAttack", "pop_youCanClick" }) Add<UIPage>(root, page);
		foreach (var card in new[] { "pickpocketCard", "timedDoubleCard", "permaDoubleCard", "newGameCard" }) Add<UIDebriefCard>(root, card);
		foreach (var f in fields) Add<UIItem>(root, f).gameObject.AddComponent<tk2dTextMesh>();
		foreach (var i in items) Add<UIItem>(root, i);
		var speed = Add<UIItem>(root, "hud_currentSpeed").gameObject;
		speed.AddComponent<tk2dTextMesh>();
		Add<tk2dTextMesh>(speed, "max");
		speed.AddComponent<Speedometer>();
		// the unlock popup sits in a frame whose clip plays it in
		var holder = Add<MovieClip>(root, "popupHolder");
		holder.clip = Add<GAF.Core.GAFMovieClip>(holder.gameObject, "clip");
		Add<UIPage>(root, "card_glow");
		var pop = Add<UIBBPopup>(Child(holder.gameObject, "frame"), "pop_forDebrief");
		pop.titleText = Add<I2.Loc.Localize>(pop.gameObject, "title");
		pop.cardTitleText = Add<I2.Loc.Localize>(pop.gameObject, "cardTitle");
		pop.descText = Add<I2.Loc.Localize>(pop.gameObject, "desc");
		pop.iconSprite = Add<tk2dSprite>(pop.gameObject, "icon");
		GameMaster.ingame = true;
		PuppetMaster.gameState = GameState.Play;
	}

	/// <summary>
	/// The run ends with these results (the wrestler's pickpocket, the cash it picked up), and the
	/// call MainChar.CompileRun makes shows the debrief. The wrestler, having no shadow caster,
	/// parks itself after waking, as a stand-by character does.
	/// </summary>
	public static void RunEnds(float pickpocket, long killMoney)
	{
		GameHelper.instance = new GameHelper();
		var go = new GameObject("burrito");
		go.AddComponent<Puppet>();
		go.AddComponent<MainChar>().pickpocket = pickpocket;
		GameMaster.playerStats.killMoney = killMoney;
		typeof(Debrief).GetMethod("ShowDebrief", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Debrief.inst, null);
	}

	/// <summary>
	/// The debrief's mission page with the strip of slot 0 (its token and tier counts, where its
	/// rewards start from), the candy gauges and their fields, and the flying candy token.
	/// </summary>
	public static void MissionPage()
	{
		var root = UI.instance.gameObject;
		var page = Child(root, "sc_missionsInDebrief");
		var strip = Child(page, "strip0");
		Add<tk2dSlicedSprite>(Child(strip, "bg"), "bg1").transform.parent.gameObject.AddComponent<ColorUnifier>();
		var content = Child(strip, "content");
		Add<tk2dTextMesh>(content, "description");
		Add<ColorUnifier>(content, "highlight");
		Child(Child(content, "rewardCandies"), "card");
		Child(Child(content, "reward"), "card");
		foreach (var part in new[] { typeof(MissionCandies), typeof(MissionTier) })
			Child(content, part.Name, typeof(tk2dTextMesh), typeof(MeshRenderer), part);
		strip.AddComponent<MissionStrip2>();
		page.AddComponent<UIPage>().gameObject.AddComponent<MissionPageForDebrief>();
		page.AddComponent<UIReactionFunction>().function = "VerifyIfMissionsCompleted";
		foreach (var p in new[] { "nextmissions", "NoMoreMissions", "ShadeForCards" }) Add<UIPage>(root, p);
		foreach (var f in new[] { "descriptionForMissionQueue", "candyBaseInMission", "candyMultiplierInMission", "candyProductInMission",
			"candyBaseInPause", "candyMultiplierInPause", "candyProductInPause" }) Add<UIItem>(root, f).gameObject.AddComponent<tk2dTextMesh>();
		foreach (var f in new[] { "descriptionForNoMission", "descriptionForNoMission2" }) Add<UIItem>(root, f).gameObject.AddComponent<I2.Loc.Localize>();
		Add<UIItem>(root, "missionContinue");
		Add<UIItem>(Child(root, "candyIcon"), "candyIconInMissions");
		foreach (var bar in new[] { "CandyBarInMissions", "CandyBarInPause" })
		{
			var go = Child(root, bar);
			var gauge = Child(go, "gauge");
			gauge.AddComponent<tk2dClippedSprite>();
			Add<tk2dTextMesh>(Child(gauge, "CenterMe"), "dustLeft");
			Add<tk2dTextMesh>(Child(go, "CenterMe2"), "numCandies");
			go.AddComponent<UIItem>();
			go.AddComponent<CandyBar>();
		}
		var token = new GameObject("token");
		Resources.Register("MainCharEffects/currencyCandyDust", token);
		token.AddComponent<Puppet>();
		token.AddComponent<CurrencyCandy>();
	}

	public static GameObject Child(GameObject parent, string name, params System.Type[] types)
	{
		var go = new GameObject(name, types);
		go.transform.parent = parent.transform;
		return go;
	}

	public static T Add<T>(GameObject parent, string name) where T : Component
	{
		return Child(parent, name).AddComponent<T>();
	}

	public static string Text(string field)
	{
		return UI.Get<tk2dTextMesh>(field).text;
	}
}
