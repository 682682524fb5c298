// Scene parts for the rift portal, the last boss and the ending (beside RunScene's and RunEventsScene's).
using System;
using UnityEngine;

public static class RiftEndingScene
{
	/// <summary>RunEventsScene.Boot with the recipe-piece and comic pages, the boss bar, the boss, the pedestal and the end fields.</summary>
	public static void Boot()
	{
		RunEventsScene.Boot("sc_recipesPiecePopUp", "comicStrip_end1");
		((GameObject)Resources.Load("ui/notificationRift")).GetComponent<NotificationStar>().isRift = true;
		((GameObject)Resources.Load("ui/notificationStarRift")).GetComponent<NotificationStar>().isRiftStar = true;
		Transform ui = UI.instance.transform;
		Transform meter = RunScene.Add(RunScene.Add(ui.Find("bossHealth"), "content").transform, "meter").transform;
		foreach (string f in new[] { "fill", "fill2" }) RunScene.Add(RunScene.Add(meter, f).transform, "s", typeof(tk2dClippedSprite));
		RunScene.Add(ui, "bossName", typeof(UIItem), typeof(I2.Loc.Localize));
		foreach (string f in new[] { "fieldCashThisRun", "fieldTotalCashThisRun", "fieldTotalCash" }) RunScene.Add(ui, f, typeof(UIItem), typeof(tk2dTextMesh));
		var boss = RunScene.Prefab("enemies/00_opponents/lastBoss", typeof(Chronos.Timeline));
		Clip(boss.transform, 180, "normal kickback askForStop stop explode explodeForReal");
		foreach (string c in "11_39 12_40 13_41 10_38 17_45 18_46 19_47 20_48".Split(' ')) RunScene.Add(boss.transform.GetChild(0), c);
		var b = boss.AddComponent<LastBoss>();
		b.charPosTransform = RunScene.Add(boss.transform, "charPos").transform;
		RunScene.Prefab("Backgrounds/Environment6Pedestal");
		foreach (string a in new[] { "burritoBison", "pollo", "pineapple" }) RunScene.Prefab("MainCharEffects/" + a + "ForEnding", typeof(tk2dSpriteAnimator), typeof(CharForEnding));
	}

	/// <summary>A clip under parent with the given labels, 30 frames apart.</summary>
	public static MovieClip Clip(Transform parent, uint frames, string labels)
	{
		var go = RunScene.Add(parent, "clip");
		var mc = go.AddComponent<MovieClip>();
		mc.clip = go.AddComponent<GAF.Core.GAFMovieClip>();
		mc.clip.framesCount = frames;
		mc.labels = labels.Split(' ');
		mc.labelFrames = Array.ConvertAll(mc.labels, l => 1 + 30 * Array.IndexOf(mc.labels, l));
		return mc;
	}

	/// <summary>RunScene.Play, with the level scene's portal (x ahead of the wrestler's rest point) and the bag beside it waking as the session begins.</summary>
	public static void PlayWithPortal(float x)
	{
		FPI.inst.PlayGame();
		while (GameHelper.instance == null) Engine.Frame();
		RunScene.Add(null, "Bag", typeof(BoxCollider2D));
		var go = new GameObject("portal");
		go.SetActive(false);
		go.transform.SetParent(GameObject.Find("LevelMover").transform, false);
		go.transform.position = new Vector3(x, -300, 100);
		go.AddComponent<Puppet>();
		var p = go.AddComponent<PortalGraphic>();
		p.GAFPortal = Clip(go.transform, 120, "closedSlow closedFast opening closing");
		p.portalMask = RunScene.Add(null, "portalMask");
		p.portalCam = RunScene.Add(null, "portalCam");
		go.SetActive(true);
		Engine.Run(2);
	}

	/// <summary>A run flung, then moved to 4,500 before the level's last door (the earlier timeline dropped) at the given speed.</summary>
	public static MainChar BeforeTheLastDoor(float speed)
	{
		RunScene.Play();
		RunScene.Fling();
		Engine.Run(1);
		GameHelper.instance.currentLevel.events.RemoveAll(e => e.time < Level1.dLvl5);
		GameHelper.instance.distance = Level1.dLvl5 - 4500;
		MainChar.instance.generalSpeed = speed;
		return MainChar.instance;
	}

	/// <summary>The wrestler comes down to the ground this frame.</summary>
	public static void Land(MainChar hero)
	{
		hero.y = hero.floorY + 5;
		hero.vY = -10;
		Engine.Frame();
	}
}
