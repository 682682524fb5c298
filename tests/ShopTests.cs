using UnityEngine;
using Xunit;

// J24 upgrade shop, J25 glitch shop and recipes, J26 new game plus and time travel.
public class ShopTests
{
	// J24: the tab shows its cards; tapping a card opens it on the detail card; Buy pays gold for a level. With no
	// pop-tart the counter's tray stays hidden, and the card opens again with nothing logged as an error.
	[Fact]
	public void UpgradeShopBrowseAndBuyWithGold() => Fresh.Run(() =>
	{
		ShopScene.Boot("sc_shop", "pop_pinataUpgraded", "poptartNotif", "poptartNotif2");
		var p = SaveObject.Get<Progress>();
		p.golds = 1600;
		p.isStrengthUnlocked = p.isStrengthUnlockedNew = true;
		Transform tab = ShopScene.Shop();
		ShopScene.Item(tab, "strength", "pricesMCTier1", "isStrengthUnlocked");
		UI.GetPage("sc_shop").Show(true);
		FPI.inst.OnShowShopSectionImmediate(tab.GetComponent<UIItem>());
		Transform card = ShopScene.card.transform;
		Assert.True(card.Find("buyable").gameObject.activeSelf);
		Assert.True(card.Find("new").gameObject.activeSelf);
		Assert.True(ShopScene.badge.transform.Find("visual").gameObject.activeSelf);

		ShopScene.card.Select();
		Engine.Run(0.5f);
		Assert.False(p.isStrengthUnlockedNew);
		Assert.False(card.Find("new").gameObject.activeSelf);
		Assert.Equal("0", UI.Get("sc_shop").transform.Find("extension/level").GetComponent<tk2dTextMesh>().text);

		ShopScene.buy.Select();
		Assert.Equal(1, (int)p.strength);
		Assert.Equal(100L, (long)p.golds);
		Assert.Equal(1500L, SaveObject.Get<KongStats>().spent);
		Assert.Equal(1, p.numKeys);
		Assert.Equal(1, (int)p.chestLevel);
		Assert.True(UI.GetPage("pop_pinataUpgraded").isShown);
		Assert.Equal("1", UI.Get("sc_shop").transform.Find("extension/level").GetComponent<tk2dTextMesh>().text);
		Assert.False(card.Find("buyable").gameObject.activeSelf);
		Assert.False(ShopScene.badge.transform.Find("visual").gameObject.activeSelf);
		Assert.Contains("\"strength\":1", PlayerPrefs.GetString(SaveObject.saveName));

		Engine.Run(1);
		Assert.Equal("0", UI.Get<tk2dTextMesh>("poptarts").text);
		Assert.False(UI.Get("poptarts").transform.parent.gameObject.activeSelf);
		ShopScene.card.Select();
		Engine.Run(0.5f);
		Assert.Equal("1", UI.Get("sc_shop").transform.Find("extension/level").GetComponent<tk2dTextMesh>().text);
		RunScene.NoErrors();
	});

	// J24 rules: the last level completes the shop (buffed out), which opens one overclock level at the shared
	// overclock price; a new rift takes it back. A consumable costs a pop-tart, not gold.
	[Fact]
	public void OverclockAfterCompletionAndPopTartConsumable() => Fresh.Run(() =>
	{
		ShopScene.Boot("sc_shop", "pop_pinataUpgraded", "poptartNotif", "poptartNotif2");
		var p = SaveObject.Get<Progress>();
		p.golds = 1500000000L + 3000000000L;
		p.strength = 8;
		p.isStrengthUnlocked = true;
		Transform tab = ShopScene.Shop();
		ShopScene.Item(tab, "strength", "pricesMCTier1", "isStrengthUnlocked").overclockable = true;
		var consumables = ShopScene.Add(UI.Get("sc_shop").transform, "consumableShop", typeof(UIItem));
		ShopScene.Item(consumables.transform, "paparazziPepper", "paparazzi", null, true);
		UI.GetPage("sc_shop").Show(true);
		FPI.inst.OnShowShopSectionImmediate(tab.GetComponent<UIItem>());
		ShopScene.card.Select();
		ShopScene.buy.Select();
		Assert.Equal(9, (int)p.strength);
		Assert.True(p.buffedOut);
		ShopScene.buy.Select();
		Assert.Equal(10, (int)p.strength);
		Assert.Equal(0L, (long)p.golds);
		Assert.Equal(1, (int)p.overclockPrice);
		FPI.inst.addRiftThisGame(1);
		Assert.True(p.justFinishedRift);
		Master.caller.Call("ResetOnNewRift");
		Assert.Equal(9, (int)p.strength);
		Assert.Equal(0, (int)p.overclockPrice);

		p.popTarts = 1;
		FPI.inst.OnShowShopSectionImmediate(consumables.GetComponent<UIItem>());
		ShopScene.card.Select();
		ShopScene.buy.Select();
		Assert.Equal(1, (int)p.paparazziPepper);
		Assert.Equal(0, (int)p.popTarts);
		Assert.Equal(0L, (long)p.golds);
		RunScene.NoErrors();
	});

	// J25: the glitch shop lists every mod; Buy spends recipe pieces and switches the mod on; the switch turns an
	// owned mod on or off, kept in the save. A recipe thumb spends pieces to unlock its recipe, which then opens.
	[Fact]
	public void GlitchShopBuyToggleAndRecipeUnlock() => Fresh.Run(() =>
	{
		ShopScene.Boot("sc_modShop", "sc_recipes", "sc_tacos");
		var p = SaveObject.Get<Progress>();
		p.reachedBag = true;
		p.recipePieces = 12;
		p.unlockedMods.Add("reverseScreen");
		ShopScene.Mods();
		var thumb = ShopScene.Recipe(UI.Get("sc_recipes").transform, "tacos", 5);
		FPI.inst.ShowGlitchShop(null);
		Transform list = UI.Get("sc_modShop").transform.Find("list");
		Transform candy = list.GetChild(0), reverse = list.GetChild(3), genie = list.GetChild(4);
		Assert.Equal(7, list.GetComponentsInChildren<ModEntry>().Length);
		Assert.Equal("3", candy.Find("buyButton/price").GetComponent<tk2dTextMesh>().text);
		Assert.True(reverse.Find("toggle").gameObject.activeSelf);
		Assert.Equal("off", reverse.Find("toggle/onoff").GetComponent<tk2dTextMesh>().text);

		candy.Find("buyButton").GetComponent<UIButton>().Select();
		Assert.Equal(9, (int)p.recipePieces);
		Assert.Equal("9", UI.Get<tk2dTextMesh>("nbPieces").text);
		Assert.Equal(new[] { "reverseScreen", "timeCandyShardGummy" }, p.unlockedMods);
		Assert.Equal("on", candy.Find("toggle/onoff").GetComponent<tk2dTextMesh>().text);
		reverse.Find("toggle").GetComponent<UIButton>().Select();
		candy.Find("toggle").GetComponent<UIButton>().Select();
		Assert.Equal(new[] { "reverseScreen" }, p.activeMods);
		Assert.Contains("\"activeMods\":[\"reverseScreen\"]", PlayerPrefs.GetString(SaveObject.saveName));
		UI.GetPage("sc_modShop").Hide(true);
		FPI.inst.ShowGlitchShop(null);
		Assert.Equal("off", candy.Find("toggle/onoff").GetComponent<tk2dTextMesh>().text);

		// a mistake: Buy on a 12-piece mod with 9 pieces is refused
		genie.Find("buyButton").GetComponent<UIButton>().Select();
		Assert.Equal(9, (int)p.recipePieces);
		Assert.DoesNotContain("jellygenie", p.unlockedMods);
		Assert.True(genie.Find("buyButton").gameObject.activeSelf);

		FPI.inst.ShowRecipes(null);
		FPI.inst.OnRecipesOpen(null);
		Assert.Equal("5", thumb.transform.Find("bt_unlock/n").GetComponent<tk2dTextMesh>().text);
		thumb.transform.Find("bt_unlock").GetComponent<UIButton>().Select();
		Assert.Equal(4, (int)p.recipePieces);
		Assert.Contains("tacos", p.unlockedRecipes);
		Assert.False(thumb.transform.Find("bt_unlock").gameObject.activeSelf);
		thumb.transform.Find("bt_open").GetComponent<UIButton>().Select();
		Assert.True(UI.GetPage("sc_tacos").isShown);
		RunScene.NoErrors();
	});

	// J26: candies earned this game fly into the pool, are spent on perks, and time travel starts a new game that
	// keeps the perks, the mods, half the recipe pieces (rounded up) and the spent and earned totals; the cutscene
	// plays, then the new game's comic.
	[Fact]
	public void NewGamePlusSpendCandiesAndTimeTravel() => Fresh.Run(() =>
	{
		ShopScene.Boot("pop_confirmNewGamePlus", "TimeTravelCutscene", "WhiteFlash3", "comicStrip_begin2");
		var p = SaveObject.Get<Progress>();
		p.rift = 6;
		p.reachedBag = p.recipesUnlocked = p.glitchUnlocked = p.timeTravelUnlocked = true;
		p.candiesTotal = 2;
		p.recipePieces = 7;
		p.golds = 5000;
		p.strength = 4;
		p.unlockedMods.Add("zoomOut");
		p.activeMods.Add("zoomOut");
		var k = SaveObject.Get<KongStats>();
		k.spent = 4321;
		k.earn = 8765;
		ShopScene.TimeTravel();
		FPI.inst.ShowNewGamePlusScreen(null);
		Transform page = UI.Get("sc_newGamePlusShop").transform;
		UIButton big = UI.GetButton("bt_yesNewGamePlus");
		big.Select();
		Engine.Run(3);
		Assert.Equal("2", UI.Get<tk2dTextMesh>("availableCandies").text);
		page.Find("newGameOverclock/raise").GetComponent<UIButton>().Select();
		page.Find("newGameStartMoney/raise").GetComponent<UIButton>().Select();
		Assert.Equal("1", page.Find("newGameStartMoney/centerMe/level").GetComponent<tk2dTextMesh>().text);
		Engine.Run(1);
		Assert.True(page.Find("bt_yesNewGamePlus/stage2").gameObject.activeSelf);
		big.Select();
		Assert.True(UI.GetPage("pop_confirmNewGamePlus").isShown);
		Assert.Equal("3", UI.Get<tk2dTextMesh>("numToLosePieces").text);

		UI.GetButton("bt_confirm").Select();
		Assert.Equal(1, p.ngp);
		Assert.Equal(1, (int)p.overclockLevel);
		Assert.Equal(1, (int)p.startingCashLevel);
		Assert.Equal(1000L, (long)p.golds);
		Assert.Equal(0, (int)p.strength);
		Assert.Equal(4, (int)p.recipePieces);
		Assert.Equal(2, (int)p.candiesTotal);
		Assert.Equal(new[] { "zoomOut" }, p.activeMods);
		Assert.Equal(4321L, k.spent);
		Assert.Equal(8765L, k.earn);
		Engine.Run(1);
		Assert.True(UI.GetPage("TimeTravelCutscene").isShown);
		Engine.Run(13);
		Assert.True(UI.GetPage("comicStrip_begin2").isShown);
		RunScene.NoErrors();
	});
}
