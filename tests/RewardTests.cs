using System.Collections.Generic;
using UnityEngine;
using Xunit;

// J27 gold chest, J28 pinatas and prize cards, as the player reaches them from the hub.
public class RewardTests
{
	// J27: a full chest, opened from the hub poster and collected (no ad offer: the stand-in has no video).
	[Fact]
	public void FullChestPaysItsGoldWhenCollected() => Fresh.Run(() =>
	{
		RewardScene.Start();
		Progress p = SaveObject.Get<Progress>();
		Times t = SaveObject.Get<Times>();
		p.chestLevel = 3;
		t.lastChestUpdate = t.now - 9 * 3600;
		long golds = p.golds;
		RewardScene.Tap("chestPoster");
		Assert.True(UI.GetPage("sc_chest").isShown);
		Assert.Equal(25000L, (long)p.goldsInChest);
		RewardScene.Tap("collectChest");
		Engine.Run(6);
		Assert.Equal(golds + 25000, (long)p.golds);
		Assert.Equal(0L, (long)p.goldsInChest);
		Assert.Equal(t.now, t.lastChestUpdate, 20f);
		Assert.True(UIControl.canControl);
		Assert.Contains("\"goldsInChest\":0", PlayerPrefs.GetString(SaveObject.saveName));
		RunScene.NoErrors();
	});

	// J27: the doubled options at the top chest level: no-ads owners get the double at once, the
	// double chest doubles again; the popup and the payout both show four times the chest.
	[Fact]
	public void OwnerDoubledChestPaysFourTimesAtTopLevel() => Fresh.Run(() =>
	{
		RewardScene.Start();
		Progress p = SaveObject.Get<Progress>();
		Times t = SaveObject.Get<Times>();
		SaveObject.Get<KongStats>().na = true;
		SaveObject.Get<KongStats>().bc = true;
		p.chestLevel = 10;
		t.lastChestUpdate = t.now - 9 * 3600;
		long golds = p.golds;
		RewardScene.Tap("chestPoster");
		RewardScene.Tap("collectChest");
		string shown = null;
		for (int i = 0; i < 600 && p.golds == golds; i++)
		{
			Engine.Frame();
			var pop = Object.FindObjectOfType<PopChest>();
			if (pop) shown = pop.GetComponentInChildren<tk2dTextMesh>().text;
		}
		Assert.Equal(golds + 4000000000L, (long)p.golds);
		Assert.Equal("4,000,000,000", shown);
		RunScene.NoErrors();
	});

	// J27: keys unlock the chest: too few keys only say so; enough keys unlock it, which also
	// unlocks the timed pinata on the hub.
	[Fact]
	public void KeysUnlockTheChest() => Fresh.Run(() =>
	{
		RewardScene.Start();
		Progress p = SaveObject.Get<Progress>();
		p.chestLevel = 1;
		p.numKeys = 13;
		RewardScene.Tap("chestPoster");
		Assert.True(UI.GetPage("pop_chestNeedMoreKeys").isShown);
		Assert.False(UI.GetPage("pop_chestUnlockFirst").isShown);
		UI.GetPage("pop_chestNeedMoreKeys").Hide(true);
		p.numKeys = 14;
		RewardScene.Tap("chestPoster");
		Assert.True(UI.GetPage("pop_chestUnlockFirst").isShown);
		RewardScene.Tap("unlockChest");
		Engine.Run(1);
		Assert.Equal(2, (int)p.chestLevel);
		Assert.False(UI.GetPage("pop_chestUnlockFirst").isShown);
		Assert.True(UI.GetPage("pop_pinataTimeUnlocked").isShown);
		Assert.True(GameObject.Find("normal").activeSelf);
		Assert.Contains("\"chestLevel\":2", PlayerPrefs.GetString(SaveObject.saveName));
		RunScene.NoErrors();
	});

	// J28: the timed free pinata: ready after four hours, taken from the hub, smashed in eight hits
	// (a ninth is ignored), its four cards (all coins here) flipped, then continue; once taken, the
	// hub button refuses a tap until the next one is ready.
	[Fact]
	public void TimedFreePinataIsSmashedIntoPrizeCards() => Fresh.Run(() =>
	{
		RewardScene.Start();
		Progress p = SaveObject.Get<Progress>();
		Times t = SaveObject.Get<Times>();
		p.chestLevel = 2;
		p.bonusPercentAppear1 = new List<float> { 0.3f };
		p.bonusPercentAppear2 = new List<float> { 7 };
		t.lastPinataTick = t.now - 5 * 3600;
		long golds = p.golds;
		Engine.Run(1.1f);
		Assert.True(t.pinataReady);
		Assert.Equal("00:00", GameObject.Find("time").GetComponent<tk2dTextMesh>().text);
		RewardScene.Tap("pinataGet");
		Assert.True(UI.GetPage("sc_timedPinatas").isShown);
		RewardScene.Tap("getOnePinata");
		Assert.False(t.pinataReady);
		Engine.Run(2);
		Assert.True(UI.GetPage("pop_getPinata").isShown);
		Assert.True(UI.GetPage("sc_pinata").isShown);
		for (int i = 0; i < 9; i++)
		{
			RewardScene.Tap("pinataButton");
			Engine.Run(0.2f);
		}
		Engine.Run(1);
		Assert.Equal(golds + 4 * 5625, (long)p.golds);
		Assert.Equal(0, (int)SaveObject.Get<KongStats>().nP);
		for (int i = 1; i <= 4; i++)
		{
			Assert.Equal("5,625", UI.Get("bonusTicket" + i).transform.Find("core/cash/discountSpr/discountText").GetComponent<tk2dTextMesh>().text);
			RewardScene.Tap("bonusTicket" + i);
		}
		Engine.Run(1);
		Assert.True(UI.Get("pinataContinue").gameObject.activeSelf);
		Assert.Equal("click to continue mobile", UI.Get("pinataContinue").GetComponent<I2.Loc.Localize>().Term);
		RewardScene.Tap("pinataContinue");
		Engine.Run(2);
		Assert.False(UI.GetPage("sc_pinata").isShown);
		Assert.False(UI.GetPage("pop_getPinata").isShown);
		Assert.True(UI.GetPage("pop_pushNotif").isShown);
		Assert.False(Loto.pinataShown);
		Engine.Run(1.1f);
		Assert.False(RewardScene.Tap("pinataGet"));
		Assert.False(UI.GetPage("sc_timedPinatas").isShown);
		RunScene.NoErrors();
	});

	// J28: the ad pinata offer takes the no-ad path: one pinata instead of three; its cards are
	// consumables (all chili bombs here), each shown as its shop item and given.
	[Fact]
	public void AdPinataWithoutAdGivesOnePinataOfConsumables() => Fresh.Run(() =>
	{
		RewardScene.Start(root => RewardScene.Consumable(root, "chiliBomb", "chili title", "shop_icon_chili_bomb"));
		Progress p = SaveObject.Get<Progress>();
		Times t = SaveObject.Get<Times>();
		p.firstLaunch = false;
		p.chestLevel = 2;
		p.bonusPercentAppear1 = new List<float> { 3 };
		p.bonusPercentAppear2 = new List<float> { 12 };
		t.lastPinataTick = t.now - 5 * 3600;
		Engine.Run(1.1f);
		RewardScene.Tap("pinataGet");
		RewardScene.Tap("getThreePinatas");
		Assert.True(UI.GetPage("pop_noAdavailable").isShown);
		RewardScene.Tap("noAdOk");
		Assert.Equal(1, (int)SaveObject.Get<KongStats>().nP);
		Engine.Run(2);
		for (int i = 0; i < 8; i++)
		{
			RewardScene.Tap("pinataButton");
			Engine.Run(0.2f);
		}
		Engine.Run(1);
		Assert.Equal(4, (int)p.chiliBomb);
		Assert.Equal(0, (int)SaveObject.Get<KongStats>().nP);
		Transform core = UI.Get("bonusTicket1").transform.Find("core/condumable");
		Assert.True(core.gameObject.activeSelf);
		Assert.Equal("chili title", core.Find("title").GetComponent<I2.Loc.Localize>().Term);
		Assert.Equal("ui_icon_large_chili_bomb", core.Find("item").GetComponent<tk2dSprite>().GetCurrentSpriteDef().name);
		RunScene.NoErrors();
	});
}
