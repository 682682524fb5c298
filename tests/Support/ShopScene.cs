// The shops' scene parts (the engine's part: scenes and prefabs are not written), built with the game's own components.
// ShopScene.Boot(pages)            UIRoot with the pages, title screen reached (save loaded, missions started); the
//                                  Console captured for RunScene.Errors.
// ShopScene.Add(parent, name, ...) an object with components (UI layer; a button's function "" unless set); under a
//                                  hidden page they wake when the page is shown.
// ShopScene.Text(parent, name)     a named text that UI.Get<tk2dTextMesh>(name) finds.
// ShopScene.Shop()                 page sc_shop: tab "mainShop", grid card 0, detail card with Buy, tab badge, key counter,
//                                  the money and pop-tart counters (each in its tray; Boot with the poptartNotif pages).
// ShopScene.Item(tab, stat, ...)   a ShopItem for a Progress level field.
// ShopScene.Mods()                 page sc_modShop with its ListOfMods and the row prefab; the hub's piece counters and badges.
// ShopScene.Recipe(page, id, n)    a recipe thumb needing n pieces, its buttons wired to FPI.unlockRecipe/openRecipe.
// ShopScene.TimeTravel()           page sc_newGamePlusShop (a NewGamePlusShop) with its stripes, big button and candy bar;
//                                  the confirm popup's parts, the flying candy and recipe piece, the cutscene's parts.
using System;
using UnityEngine;

public static class ShopScene
{
	public static ShopButtonProxy card;
	public static ShopItemBuyButton buy;
	public static GameObject badge;

	public static void Boot(params string[] pages)
	{
		RunScene.Capture();
		Program.BuildUIRoot(pages);
		Resources.Register("pointer", new GameObject("pointer"));
		Transform ui = UI.instance.transform;
		foreach (string n in new[] { "pointerRecipeSection", "pointerGlitchShop", "pointerNewGamePlus" }) Add(ui, n, typeof(UIItem));
		Engine.Run(3);
	}

	public static GameObject Add(Transform parent, string name, params Type[] types)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		go.layer = 5;
		go.transform.parent = parent;
		foreach (Type t in types)
		{
			var b = go.AddComponent(t) as UIButton;
			if (b) b.function = "";
		}
		go.SetActive(true);
		return go;
	}

	public static tk2dTextMesh Text(Transform parent, string name)
	{
		return Add(parent, name, typeof(UIItem), typeof(tk2dTextMesh)).GetComponent<tk2dTextMesh>();
	}

	public static UIButton Button(Transform parent, string name, string function)
	{
		var go = Add(parent, name);
		go.SetActive(false);
		go.AddComponent<UIButton>().function = function;
		go.SetActive(true);
		return go.GetComponent<UIButton>();
	}

	public static Transform Shop()
	{
		Transform shop = UI.Get("sc_shop").transform;
		Add(shop, "mainShop", typeof(UIItem));
		var c = Add(shop, "card0", typeof(tk2dSprite), typeof(MeshRenderer), typeof(ShopButtonProxy)).transform;
		Add(c, "graph", typeof(tk2dSprite), typeof(MeshRenderer));
		Add(c, "highlight", typeof(MeshRenderer));
		var gauge = Add(c, "gauge", typeof(tk2dSprite)).transform;
		Add(gauge, "gaugeInside", typeof(tk2dSlicedSprite));
		Add(gauge, "gaugeInside+", typeof(tk2dSlicedSprite));
		foreach (string n in new[] { "buyable", "discount", "new" }) Add(c, n);
		card = c.GetComponent<ShopButtonProxy>();
		var ext = Add(shop, "extension", typeof(ShopItemExtension)).transform;
		Add(ext, "Levels");
		Add(ext, "LevelsOverclock");
		Add(ext, "level", typeof(tk2dTextMesh), typeof(ShopItemPartShowLevel));
		var b = Add(ext, "buyButton", typeof(MeshRenderer), typeof(ShopItemBuyButton), typeof(ShopItemBuyButtonScript));
		b.GetComponent<ShopItemBuyButtonScript>().shader = Add(b.transform, "shader", typeof(MeshRenderer)).GetComponent<MeshRenderer>();
		buy = b.GetComponent<ShopItemBuyButton>();
		badge = Add(shop, "tabBadge", typeof(ShopNotification));
		badge.GetComponent<ShopNotification>().toEcho = "checkCanBeBoughtmainShop";
		Add(badge.transform, "visual");
		Text(shop, "KeyText1");
		Add(Add(shop, "moneyTray").transform, "money", typeof(UIItem), typeof(tk2dTextMesh), typeof(ShopMoneyField));
		Text(Add(shop, "poptartTray").transform, "poptarts");
		var key = new GameObject("KeyForChest");
		Resources.Register("KeyForChest", key);
		key.AddComponent<Puppet>();
		return shop.Find("mainShop");
	}

	public static ShopItem Item(Transform tab, string stat, string costs, string unlock = null, bool consumable = false)
	{
		var go = Add(tab, stat);
		go.SetActive(false);
		Add(go.transform, "buyable");
		Add(go.transform, "graph", typeof(tk2dSprite)).GetComponent<tk2dSprite>().SetSprite("ui_icon_" + stat);
		go.AddComponent<tk2dSprite>();
		go.AddComponent<UIButton>().function = "";
		var item = go.AddComponent<ShopItem>();
		item.stat = stat;
		item.costLookup = costs;
		item.availableVariable = unlock;
		item.consumable = consumable;
		go.SetActive(true);
		return item;
	}

	public static void Mods()
	{
		var row = new GameObject("modEntry");
		Resources.Register("modEntry", row);
		row.AddComponent<ModEntry>();
		Add(row.transform, "description", typeof(I2.Loc.Localize));
		Add(row.transform, "title", typeof(I2.Loc.Localize));
		Add(Add(row.transform, "icon").transform, "icon1", typeof(tk2dSprite));
		var locked = Add(row.transform, "locked");
		Add(locked.transform, "text", typeof(tk2dTextMesh));
		locked.SetActive(false);
		Add(Button(row.transform, "buyButton", "SelectMyModEntry").transform, "price", typeof(tk2dTextMesh));
		var toggle = Button(row.transform, "toggle", "SelectMyModEntry").transform;
		Add(toggle, "button");
		Add(toggle, "onoff", typeof(tk2dTextMesh));
		toggle.gameObject.SetActive(false);
		var list = Add(UI.Get("sc_modShop").transform, "list");
		list.SetActive(false);
		list.AddComponent<ListOfMods>().modPrefab = row;
		list.SetActive(true);
		Transform hub = UI.instance.transform;
		Text(hub, "numRecipesInMain");
		Text(hub, "nbPieces");
		Add(hub, "buyableRecipes", typeof(UIItem));
		Add(hub, "buyableGlitch", typeof(UIItem));
	}

	public static RecipeThumb Recipe(Transform page, string id, int pieces)
	{
		var go = Add(page, id);
		go.SetActive(false);
		Add(Button(go.transform, "bt_unlock", "unlockRecipe").transform, "n", typeof(tk2dTextMesh));
		Button(go.transform, "bt_open", "openRecipe");
		var thumb = go.AddComponent<RecipeThumb>();
		thumb.myRecipe = id;
		thumb.numPiecesNeeded = pieces;
		go.SetActive(true);
		return thumb;
	}

	public static void TimeTravel()
	{
		var go = Add(UI.instance.transform, "sc_newGamePlusShop");
		go.SetActive(false);
		Transform page = go.transform;
		foreach (string s in new[] { "newGameTokenMult", "newGameStartMoney", "newGameMoneyMult", "newGameOverclock" })
		{
			Transform stripe = Add(page, s).transform;
			foreach (string b in new[] { "lower", "raise" }) Add(Add(stripe, b, typeof(UIButton)).transform, "shader", typeof(MeshRenderer));
			Add(Add(stripe, "centerMe").transform, "level", typeof(tk2dTextMesh));
			Add(stripe, "effect", typeof(tk2dTextMesh));
		}
		Transform zone = Add(page, "candidustZone").transform;
		Add(Add(zone, "centerMe1").transform, "candyMultiplier", typeof(tk2dTextMesh));
		Add(Add(zone, "CenterMe2").transform, "candyBase", typeof(tk2dTextMesh));
		Add(Add(zone, "CenterMe3").transform, "candyProduct", typeof(tk2dTextMesh));
		Transform center = Add(page, "centerMe").transform;
		Text(center, "availableCandies");
		Add(center, "candy");
		Transform big = Button(page, "bt_yesNewGamePlus", "NewGamePlusActivate").transform;
		Add(big, "stage1");
		Add(big, "stage2");
		Add(big, "shader", typeof(MeshRenderer));
		Add(page, "timeTravelUnwrap", typeof(UIItem));
		Add(page, "readyToTimeTravel", typeof(UIItem));
		Transform bar = Add(page, "CandyBarInShop", typeof(UIItem)).transform;
		Add(Add(Add(bar, "gauge", typeof(tk2dClippedSprite)).transform, "CenterMe").transform, "dustLeft", typeof(tk2dTextMesh));
		Add(Add(bar, "CenterMe2").transform, "numCandies", typeof(tk2dTextMesh));
		bar.gameObject.AddComponent<CandyBar>();
		go.AddComponent<NewGamePlusShop>();
		go.SetActive(true);
		Transform pop = UI.Get("pop_confirmNewGamePlus").transform;
		Text(pop, "numToLosePieces");
		Button(pop, "bt_confirm", "NewGamePlusActivate2");
		foreach (string path in new[] { "MainCharEffects/currencyCandy", "recipe_piece" })
		{
			var prefab = new GameObject(path);
			Resources.Register(path, prefab);
			prefab.AddComponent<Puppet>();
			if (path != "recipe_piece") prefab.AddComponent<CurrencyCandy>();
		}
		Transform cut = UI.Get("TimeTravelCutscene").transform;
		Add(Add(cut, "peopleGroup", typeof(Rotate), typeof(ColorUnifier)).transform, "characters (2)");
		Add(cut, "bag", typeof(tk2dSprite));
		Add(Add(cut, "bg", typeof(Rotate)).transform, "tint", typeof(ColorUnifier));
		UI.Get("black").gameObject.AddComponent<tk2dSprite>();
	}
}
