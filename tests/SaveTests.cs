using UnityEngine;
using Xunit;

// J08 save and J09 settings.
public class SaveTests
{
	// J08: an older version's save found at start is migrated (time attack opened to a rift player,
	// earnings seeded from the gold, three missions a rift), and the next save keeps it.
	[Fact]
	public void AnOlderSaveIsMigratedAtStart() => Fresh.Run(() =>
	{
		PlayerPrefs.SetString("player", "{\"Progress\":{\"rift\":1,\"golds\":5000},\"KongStats\":{\"version\":5}}");
		FrameworkScene.Start();
		Assert.True(SaveObject.Get<Progress>().reachedTimeAttack);
		Assert.Equal(5000, SaveObject.Get<KongStats>().earn2);
		Assert.Equal(3, SaveObject.Get<MissionSave>().numMissionsAllowed);
		FPI.saveMe = true;
		FPI.inst.TransitTo(() => { });
		Engine.Run(1);
		SaveObject.Get<KongStats>().version = 0;
		SaveObject.Load();
		Assert.Equal(9, SaveObject.Get<KongStats>().version);
	});

	// J08: the cloud copy replaces the local save only with more progress, and purchases made on
	// either side stay; a cloud answer that is no save is refused.
	[Fact]
	public void CloudCopyMerge() => Fresh.Run(() =>
	{
		FrameworkScene.Start();
		SaveObject.Get<Progress>().golds = 10;
		SaveObject.Get<KongStats>().bg = true;
		string local = SaveObject.GetSaveString();
		SaveObject.Get<Progress>().golds = 777;
		SaveObject.Get<KongStats>().bg = false;
		string weaker = SaveObject.GetSaveString();
		SaveObject.Get<KongStats>().earn2 = 1000000;
		string stronger = SaveObject.GetSaveString();
		SaveObject.LoadFromString(local);

		GooglePlayCloudSave.LoadCallback("no save");
		GooglePlayCloudSave.LoadCallback(weaker);
		Assert.Equal(10, (long)SaveObject.Get<Progress>().golds);
		GooglePlayCloudSave.LoadCallback(stronger);
		Assert.Equal(777, (long)SaveObject.Get<Progress>().golds);
		Assert.True(SaveObject.Get<KongStats>().bg);
	});

	// J08: resetting the game starts a new save, written at once, that keeps what was bought.
	[Fact]
	public void ResetKeepsPurchases() => Fresh.Run(() =>
	{
		FrameworkScene.Start("sc_settings", "sc_reallyReset");
		SaveObject.Get<Progress>().golds = 5000;
		SaveObject.Get<Progress>().firstLaunch = false;
		SaveObject.Get<KongStats>().bg = true;
		SaveObject.Get<KongStats>().earn2 = 42;
		FPI.inst.ResetGame(null);
		Engine.Run(1);
		SaveObject.Get<KongStats>().bg = false;
		SaveObject.Load();
		Assert.Equal(0, (long)SaveObject.Get<Progress>().golds);
		Assert.True(SaveObject.Get<Progress>().firstLaunch);
		Assert.True(SaveObject.Get<KongStats>().bg);
		Assert.Equal(42, SaveObject.Get<KongStats>().earn2);
		Assert.True(UI.GetPage("sc_titleScreen").isShown);
	});

	// J09: the settings page shows the saved volumes (a new game's at full); dragging a slider sets
	// its volume until the finger lifts.
	[Fact]
	public void SlidersShowAndSetTheVolumes() => Fresh.Run(() =>
	{
		FrameworkScene.Start("sc_settings", "sc_credits", "sc_reallyReset");
		SaveObject.Get<Settings>().BGMVol = 0.25f;
		var page = UI.Get("sc_settings").transform;
		var onShow = page.gameObject.AddComponent<UIReactionFunction>();
		onShow.function = "OnShowSettings";
		onShow.trigger = ReactionTrigger.Show;
		var sfx = Slider(page, "SFXSlider", "OnSFXSliderUpdated", 0);
		var bgm = Slider(page, "BGMSlider", "OnBGMSliderUpdated", 3);
		foreach (var b in new[] { "bt_Restart:ResetGameMaybePopup", "bt_credits:CreditPopup", "bt_restorePurchases:RestorePurchases", "bt_support:SupportEmailUs" })
			FrameworkScene.Button("sc_settings", b.Split(':')[0], b.Split(':')[1]).transform.localPosition = new Vector3(0, -3, 0);
		FPI.inst.ShowSettings(null);
		Engine.Frame();
		Assert.Equal(-1, bgm.peg.position.x, 3);
		Assert.Equal(2, sfx.peg.position.x, 3);

		Input.mousePosition = Screen(1);
		FrameworkScene.Tap();
		Input.mousePosition = Screen(-2);
		Engine.Run(0.1f);
		Assert.Equal(0.75f, SaveObject.Get<Settings>().SFXVol, 3);
		Assert.Equal(0.75f, AudioController.GetCategoryVolume("SFXMaster"), 3);
		Assert.Equal(1, sfx.peg.position.x, 3);
	});

	// J09: quality steps 0 to 5 and wraps, shown on its button; full screen toggles.
	[Fact]
	public void QualityWrapsAndFullScreenToggles() => Fresh.Run(() =>
	{
		FrameworkScene.Start("sc_settings");
		var quality = FrameworkScene.Button("sc_settings", "bt_quality", "ChangeQuality");
		var label = quality.gameObject.AddComponent<tk2dTextMesh>();
		FPI.inst.ShowSettings(null);
		FrameworkScene.Tap();
		Assert.Equal(0, SaveObject.Get<Settings>().quality);
		Assert.Equal("0", label.text);
		bool full = UnityEngine.Screen.fullScreen;
		FPI.inst.FullScreen(quality);
		Assert.NotEqual(full, UnityEngine.Screen.fullScreen);
	});

	// A slider at height y whose line runs from x -2 to 2.
	static UISlider Slider(Transform page, string name, string function, float y)
	{
		return FrameworkScene.Add<UISlider>(name, page, s =>
		{
			s.transform.localPosition = new Vector3(0, y, 0);
			s.gameObject.AddComponent<BoxCollider2D>();
			s.function = function;
			s.fill = s.gameObject.AddComponent<tk2dClippedSprite>();
			s.point0 = new GameObject("point0").transform;
			s.point1 = new GameObject("point1").transform;
			s.peg = new GameObject("peg").transform;
			s.point0.parent = s.point1.parent = s.peg.parent = s.transform;
			s.point0.localPosition = new Vector3(-2, 0, 0);
			s.point1.localPosition = new Vector3(2, 0, 0);
		});
	}

	// The screen point under world x on the UI camera's centre line.
	static Vector3 Screen(float x)
	{
		Vector3 v = UI.camera.WorldToViewportPoint(new Vector3(x, 0, 0));
		return new Vector3(v.x * UnityEngine.Screen.width, v.y * UnityEngine.Screen.height, 0);
	}
}
