using System.Linq;
using UnityEngine;
using Xunit;

// J20: the rift portal and rift runs, a new rift's recipe piece, the last boss and the ending.
public class RiftEndingTests
{
	// J20: after the bag is reached the portal is thrown in by the ring; the portal button opens it (rift 1, new; a second
	// tap at once is ignored), and the launch through it starts rift 1: its level number on the HUD, one door at 75,000 on a fresh distance.
	[Fact]
	public void ThePortalOpensAndTheLaunchGoesIntoTheRift() => Fresh.Run(() =>
	{
		RiftEndingScene.Boot();
		var p = SaveObject.Get<Progress>();
		p.firstLaunch = false;
		p.reachedBag = true;
		RiftEndingScene.PlayWithPortal(700);
		Engine.Run(2);
		Assert.Equal(GameState.EnteringRift, PuppetMaster.gameState);
		FPI.inst.TogglePortal(null);
		FPI.inst.TogglePortal(null);
		Assert.Equal(GameState.Play, PuppetMaster.gameState);
		Assert.True(p.portalOpen);
		Assert.True(p.portalOpenedOnce);
		Assert.Equal(1, (int)p.rift);
		Assert.True(p.newRift);
		RunScene.Fling();
		Engine.Run(2);
		Assert.Equal(1, GameHelper.instance.riftLevel);
		Assert.Null(Object.FindObjectOfType<PortalGraphic>());
		Assert.True(UI.Get("fieldRiftLevelHud").gameObject.activeSelf);
		Assert.Equal("1", UI.Get<tk2dTextMesh>("fieldRiftLevelHud").text);
		Assert.Equal(75000, GameHelper.instance.currentLevel.events.Single().time);
		RunScene.NoErrors();
	});

	// J20: a rift run ends at the rift's door: the wrestler spins out of it, the rift's best (with the earlier rifts'
	// distance) is saved, and the debrief opens on the recipe-piece popup: one more piece, the rift flagged new, new gummy
	// colours; the rift star waits for the mission page.
	[Fact]
	public void ARiftEndsAtItsDoorAndGivesARecipePiece() => Fresh.Run(() =>
	{
		RiftEndingScene.Boot();
		var p = SaveObject.Get<Progress>();
		p.firstLaunch = false;
		p.reachedBag = p.portalOpenedOnce = p.portalOpen = p.newRift = true;
		p.rift = 3;
		p.cakecarver = 7;
		// the ten doors before the rift's own (its step is 10) are saved
		for (int i = 0; i < 10; i++)
		{
			p.doors.Add(null);
			p.doorAssets.Add(null);
		}
		RiftEndingScene.PlayWithPortal(700);
		RunScene.Fling();
		Engine.Run(1);
		var hero = MainChar.instance;
		GameHelper.instance.distance = 75000 - 4500;
		hero.generalSpeed = 160;
		for (int i = 0; i < 300 && !Door.inst; i++) Engine.Frame();
		Transform door = Door.inst.transform;
		for (int i = 0; i < 300 && !hero.inRift; i++) Engine.Frame();
		Assert.True(hero.x - door.position.x > 1000);
		for (int i = 0; i < 600 && !UI.GetPage("sc_recipesPiecePopUp").isShown; i++) Engine.Frame();
		Assert.True(UI.GetPage("sc_recipesPiecePopUp").isShown);
		Assert.Equal(1, (int)p.recipePieces);
		Assert.True(p.newRift);
		Assert.Equal(75000, (float)p.bestDistanceRift);
		Assert.Equal(75000, (float)p.bestDistanceCumulated);
		Assert.NotEqual(p.riftGummyColor1, p.riftGummyColor2);
		Assert.Single(GameMaster.caller.Echo<NotificationStar>("callRiftAdd"));
		RunScene.NoErrors();
	});

	// J20: the story's end waits for its last door: a landing on the way to it is an ordinary bounce; the last door's
	// exit (at the speed it asks) hides the HUD and holds that speed, and the next landing hops into the ending, where the
	// last boss waits ahead; reaching it hits it (50 plus the speed, kept in the save), and the run ends on its bar.
	[Fact]
	public void TheEndingBeginsAfterTheLastDoorAndTheBossTakesAHit() => Fresh.Run(() =>
	{
		RiftEndingScene.Boot();
		SaveObject.Get<Progress>().firstLaunch = false;
		SaveObject.Get<Progress>().cakecarver = 7;
		var hero = RiftEndingScene.BeforeTheLastDoor(200);
		for (int i = 0; i < 60 && !Object.FindObjectsOfType<Door>().Any(d => d.transform.parent == GameHelper.instance.levelContainer); i++) Engine.Frame();
		RiftEndingScene.Land(hero);
		Assert.IsNotType<MainCharStateEnding>(hero.currentState);
		Assert.True(UI.GetPage("hud_lengthThisRun").isShown);
		for (int i = 0; i < 300 && !hero.inDoorMode; i++) Engine.Frame();
		for (int i = 0; i < 300 && hero.inDoorMode; i++) Engine.Frame();
		Assert.False(UI.GetPage("hud_lengthThisRun").isShown);
		Assert.True(hero.generalSpeed >= FieldStats.speedNeededToGothroughLastDoor);
		for (int i = 0; i < 300 && !(hero.currentState is MainCharStateEnding); i++) Engine.Frame();
		Assert.IsType<MainCharStateEnding>(hero.currentState);
		Assert.True(hero.vY >= 60);
		var boss = Object.FindObjectOfType<LastBoss>();
		Assert.True(boss.x - hero.x > 6000);
		for (int i = 0; i < 600 && !hero.onLastBoss; i++) Engine.Frame();
		Assert.True(hero.onLastBoss);
		float health = SaveObject.Get<Progress>().lastBossHealth;
		Assert.InRange(health, 1, 949);
		Assert.True(UI.GetPage("bossHealth").isShown);
		Assert.Equal(health / 1000, UI.Get("bossHealth").transform.Find("content/meter/fill").GetComponentInChildren<tk2dClippedSprite>().ClipRect.width, 3);
		bool debrief = false;
		GameMaster.caller.Listen("beginDebrief", () => debrief = true);
		for (int i = 0; i < 900 && !debrief; i++) Engine.Frame();
		Assert.True(debrief);
		Assert.False(SaveObject.Get<Progress>().reachedBag);
		RunScene.NoErrors();
	});

	// J20: a last blow kills the boss: it explodes, the wrestler slides on to the pedestal, and the story is finished
	// (the bag reached, the story mission counted); the debrief's ending credits the run's cash, brings the allies in
	// beside the hero, allows three more missions and shows the end comic, saved.
	[Fact]
	public void KillingTheBossFinishesTheStory() => Fresh.Run(() =>
	{
		RiftEndingScene.Boot();
		var p = SaveObject.Get<Progress>();
		p.firstLaunch = false;
		p.cakecarver = 7;
		p.lastBossHealth = 100;
		int missions = SaveObject.Get<MissionSave>().numMissionsAllowed;
		var hero = RiftEndingScene.BeforeTheLastDoor(200);
		for (int i = 0; i < 900 && !p.reachedBag; i++) Engine.Frame();
		Assert.True(p.reachedBag);
		Assert.True(p.lastBossHealth <= 0);
		Assert.NotNull(GameHelper.instance.bag);
		Assert.Equal(1, MissionMaster2.Get("achiev_08_title").progress);
		for (int i = 0; i < 900 && !UI.GetPage("comicStrip_end1").isShown; i++) Engine.Frame();
		Assert.True(UI.GetPage("comicStrip_end1").isShown);
		Assert.Equal(2, Object.FindObjectsOfType<CharForEnding>().Count(c => c.GetComponent<Puppet>().enabled));
		Assert.Equal(missions + 3, SaveObject.Get<MissionSave>().numMissionsAllowed);
		Assert.Equal((float)Level1.dLvl5, (float)p.bestDistanceCumulated);
		Assert.True(p.golds >= GameMaster.playerStats.killMoney && GameMaster.playerStats.killMoney > 0);
		Assert.Contains("\"reachedBag\":true", PlayerPrefs.GetString(SaveObject.saveName));
		RunScene.NoErrors();
	});
}
