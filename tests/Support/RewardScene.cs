// The scene objects the gold chest, timed pinata and prize card jobs look up (scenes and prefabs are
// not written): hub buttons, the chest page with its chest, the pinata pages with cards and clip.
using System;
using System.Reflection;
using GAF.Core;
using I2.Loc;
using UnityEngine;

/// <summary>
/// Builds the chest, timed pinata and prize card objects by hand. Start lays them under the UIRoot,
/// and Consumable adds shop items. Tap and Serialized then drive and fill them through the same
/// lookups the game uses: UI.GetButton and private fields found by reflection.
/// </summary>
public static class RewardScene
{
	/// <summary>Builds the UIRoot with the reward parts (plus what more adds), wakes the UI and runs to the title screen
	/// (the Console captured for RunScene.Errors).</summary>
	public static void Start(Action<Transform> more = null)
	{
		// Capture comes first, so anything logged while these objects are built and woken shows up
		// in RunScene.Errors.
		RunScene.Capture();
		// BuildUIRoot creates each named page as a child of the root. The code below finds
		// sc_chest, sc_timedPinatas, sc_pinata, pop_chestUnlockFirst and pop_noAdavailable with
		// root.Find, so each of them must stay in this list.
		Transform root = Program.BuildUIRoot("pop_getChest", "pop_secondChance", "pop_noAdavailable", "ShaderForChest", "sc_chest",
			"pop_chestUnlockFirst", "pop_chestNeedMoreKeys", "pop_pinataTimeUnlocked", "pop_pinataUpgraded", "pop_pinataUnavailable",
			"pop_pinataUnavailableTime", "sc_timedPinatas", "pinata", "pop_pushNotif", "sc_pinata", "sc_newSale").transform;
		Resources.Register("pointer", new GameObject("pointer"));
		Transform hub = Obj("hub", root).transform;
		Button(hub, "chestPoster", "ShowChest");
		// Each field carries UIItem and tk2dTextMesh on one object, so it can be found by name and
		// its text read or written.
		foreach (string n in new[] { "money", "fullClip", "NumToUpgrade", "KeyText1" }) Obj(n, hub).AddComponent<UIItem>().gameObject.AddComponent<tk2dTextMesh>();
		var pinataGet = Button<PinataGetButton>(hub, "pinataGet", "");
		// The get button's parts are plain children, and the component's fields are pointed at
		// them directly.
		pinataGet.timeText = Obj("time", pinataGet.transform).AddComponent<tk2dTextMesh>();
		pinataGet.readyClip = Obj("ready", pinataGet.transform);
		pinataGet.notReadyClip = Obj("notReady", pinataGet.transform);
		pinataGet.notEnoughContent = Obj("notEnough", pinataGet.transform);
		pinataGet.normalContent = Obj("normal", pinataGet.transform);
		pinataGet.buttonContent = Obj("content", pinataGet.transform);
		var card = Obj("superPinataCard", hub).AddComponent<BuyWithMoneyButton>();
		card.myBuy = "t12_superpinatas";
		// myBuys is set to an empty array rather than left null.
		card.myBuys = new string[0];
		// Texts gives the card a sprite, "graph", "title" and "description", plus an empty
		// "myFlash" child.
		Texts(card.transform, "myFlash");

		// the chest page: its chest (a prefab per level), the collect button
		Transform chestPage = root.Find("sc_chest");
		// Showing sc_chest now runs OnShowChest through the reaction's Show trigger.
		Reaction(chestPage, "OnShowChest");
		Button(chestPage, "collectChest", "GetChestMoneyPop");
		Button(root.Find("pop_chestUnlockFirst"), "unlockChest", "UnlockFirstChest");
		// The chest has no parent; it exists only as the object registered under "chests/chest".
		var chest = Obj("chest", null);
		Resources.Register("chests/chest", chest);
		// The labels alternate name and frame: "idle" at 1, "stop" at 2, "idleSilhouette" at 3,
		// and so on to "stop" at 29, inside a 30-frame clip. Some names, such as "stop" and
		// "open", appear more than once.
		Clip(chest, 30, "idle", 1, "stop", 2, "idleSilhouette", 3, "stop", 4, "openNormal", 5, "open", 8, "stop", 10, "openX2", 11, "open", 14,
			"stop", 16, "closeNormal", 17, "stop", 19, "closeX2", 20, "stop", 22, "fadeToWhite", 23, "upgrade", 25, "stop", 26, "fadeFromWhite", 27, "stop", 29);
		foreach (string n in new[] { "leftSpawn", "rightSpawn", "popPoint" }) Obj(n, chest.transform);
		var master = Obj("chestMaster", chestPage).AddComponent<ChestMaster>();
		// All nine level slots point at the one registered chest, so any chest level resolves to
		// the same object.
		master.allChests = new GameObject[9];
		for (int i = 0; i < 9; i++) master.allChests[i] = chest;
		master.center = master.transform;
		Prefab("MainCharEffects/currencyInterface", typeof(tk2dSprite), typeof(Puppet), typeof(CurrencyForChest));
		// Prefab returns the registered object's transform, so the "pts" text goes under the
		// pop_chest prefab itself.
		Obj("pts", Prefab("ui/pop_chest", typeof(Puppet), typeof(PopChest))).AddComponent<tk2dTextMesh>();

		// the timed pinata offer, the no-ad popup
		Transform timed = root.Find("sc_timedPinatas");
		Button(timed, "getOnePinata", "GetSinglePinataFromTimed");
		Button(timed, "getThreePinatas", "ThreePinatasAd");
		// ProxyForMoneyShop can be built through Button<T> because it is a UIButton subtype.
		var proxy = Button<ProxyForMoneyShop>(timed, "buySuperPinata", "");
		proxy.isFlash = true;
		// With a null extra name, Texts adds only the sprite, graph, title and description.
		Texts(proxy.transform, null);
		Button(root.Find("pop_noAdavailable"), "noAdOk", "NegativeSecondChance");

		// the pinata: its page and clip, the prize cards and their places
		var page = Obj("pop_getPinata", root);
		page.AddComponent<PinataPage>();
		// This is the same component AddComponent just returned.
		var pinata = page.GetComponent<PinataPage>();
		pinata.superGos = new GameObject[0];
		pinata.pinataPointer = Obj("pointer", page.transform);
		// The labels run from "showPinataDirect" at frame 1 to the last "stop" at 44, inside 45
		// frames.
		pinata.mc = Clip(Obj("clip", page.transform), 45, "showPinataDirect", 1, "stop", 12, "hit01", 20, "stop", 22, "hit02", 23, "stop", 25, "hit03", 26,
			"stop", 28, "explode", 30, "pinataExplosion", 33, "stop", 36, "darkHide", 40, "darkHideFinish", 43, "stop", 44);
		Button(page.transform, "pinataButton", "HitPinata");
		Transform cards = root.Find("sc_pinata");
		Reaction(cards, "BeginPinata");
		Button(cards, "pinataContinue", "PressFinishPinataButton").gameObject.AddComponent<Localize>();
		// Seven cards are made, bonusTicket1 to bonusTicket7.
		for (int i = 1; i <= 7; i++) Card(cards, "bonusTicket" + i);
		Obj("bonusPlaceStart", cards);
		// Eleven places are spaced 200 apart along x: bonusPlace0 sits at 0, bonusPlace3 at 600
		// and bonusPlace10 at 2000.
		for (int i = 0; i <= 10; i++) Obj("bonusPlace" + i, cards).transform.localPosition = new Vector3(200 * i, 0, 0);
		foreach (string n in new[] { "fairies/BigSmack", "ui/cardSparkles", "ui/SuperPack", "ui/ConfettisForBigPinata" })
			Prefab(n, typeof(Puppet), typeof(NormalParticleExplosion));

		// more runs after the built-in parts and before UI.Initialize, so whatever it adds is
		// already there when the UI wakes.
		if (more != null) more(root);
		UI.Initialize();
		Engine.Run(3);
	}

	/// <summary>A consumable shop item on the consumable shop (its prefab's serialized fields).</summary>
	public static ShopItem Consumable(Transform root, string stat, string title, string sprite)
	{
		// The item is named after its stat and sits under a consumableShop object created for it
		// by this call.
		var go = Obj(stat, Obj("consumableShop", root).transform);
		var item = go.AddComponent<ShopItem>();
		item.stat = stat;
		item.consumable = true;
		// These are private fields: a one-element title and description array, and a single cost
		// of 100.
		Serialized(item, "title", new[] { title });
		Serialized(item, "description", new[] { title + " desc" });
		Serialized(item, "costs", new long[] { 100 });
		Obj("buyable", go.transform);
		Obj("graph", go.transform).AddComponent<tk2dSprite>().SetSprite(sprite);
		return item;
	}

	public static bool Tap(string name)
	{
		// This presses the named button through Select directly rather than through a touch, and
		// returns Select's result.
		return UI.GetButton(name, false).Select();
	}

	public static void Serialized(object o, string field, object value)
	{
		// NonPublic | Instance only finds fields declared on the object's own runtime type. If the
		// field is not found, GetField returns null and SetValue throws.
		o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(o, value);
	}

	static GameObject Obj(string name, Transform parent)
	{
		var go = new GameObject(name);
		// Layer 5 is Unity's built-in UI layer, the same one FrameworkScene.Add uses.
		go.layer = 5;
		if (parent != null) go.transform.parent = parent;
		return go;
	}

	static Transform Prefab(string path, params Type[] types)
	{
		// The object's name is the full path, slashes included, unlike RunScene.Prefab, which
		// keeps only the last segment.
		var go = new GameObject(path);
		Resources.Register(path, go);
		foreach (Type t in types) go.AddComponent(t);
		return go.transform;
	}

	static UIButton Button(Transform parent, string name, string function) { return Button<UIButton>(parent, name, function); }

	static T Button<T>(Transform parent, string name, string function) where T : UIButton
	{
		var b = Obj(name, parent).AddComponent<T>();
		b.function = function;
		// The BoxCollider2D is added to the button's object after its function is set.
		b.gameObject.AddComponent<BoxCollider2D>();
		return b;
	}

	static void Reaction(Transform page, string function)
	{
		var r = page.gameObject.AddComponent<UIReactionFunction>();
		r.function = function;
		// The function runs when the page is shown.
		r.trigger = ReactionTrigger.Show;
	}

	// a shop card's look: its sprite, "graph", "title" and "description" (and one more child)
	static void Texts(Transform t, string more)
	{
		t.gameObject.AddComponent<tk2dSprite>();
		Obj("graph", t).AddComponent<tk2dSprite>();
		Obj("title", t).AddComponent<tk2dTextMesh>();
		Obj("description", t).AddComponent<tk2dTextMesh>();
		if (more != null) Obj(more, t);
	}

	// a GAF clip with its frame labels (name, frame, name, frame...)
	static MovieClip Clip(GameObject go, uint frames, params object[] labels)
	{
		// The GAF clip and the MovieClip sit on the same object, and mc.clip points at the GAF
		// clip.
		var gaf = go.AddComponent<GAFMovieClip>();
		gaf.framesCount = frames;
		var mc = go.AddComponent<MovieClip>();
		mc.clip = gaf;
		// Pairs are read with integer halving, so a trailing unpaired name is dropped. For
		// example, "idle", 1, "stop", 2 gives labels [idle, stop] and frames [1, 2].
		mc.labels = new string[labels.Length / 2];
		mc.labelFrames = new int[labels.Length / 2];
		for (int i = 0; i < mc.labels.Length; i++)
		{
			mc.labels[i] = (string)labels[2 * i];
			// The unboxing cast needs a boxed int; any other number type throws
			// InvalidCastException.
			mc.labelFrames[i] = (int)labels[2 * i + 1];
		}
		return mc;
	}

	static void Card(Transform parent, string name)
	{
		// Each card is a PinataCard button with an empty function name.
		var card = Button<PinataCard>(parent, name, "");
		card.cardBG = card.gameObject.AddComponent<tk2dSprite>();
		// The four colours keep the default Color, which is all components zero.
		card.colors = new Color[4];
		Transform core = Obj("core", card.transform).transform;
		Transform back = Obj("back", core).transform;
		foreach (string n in new[] { "rays", "glow" }) Obj(n, back).AddComponent<tk2dSprite>().gameObject.AddComponent<MeshRenderer>();
		card.discountCore = Core(core, "discount");
		// Each face is built by Core with the same set of child parts.
		card.consumableCore = Core(core, "condumable");
		card.cashCore = Core(core, "cash");
		card.candyShardsCore = Core(core, "shards");
		card.discountText = Obj("text", Obj("label", core).transform).AddComponent<tk2dTextMesh>();
	}

	// a card face: amount, picture, title, description, colour and rebate parts
	static GameObject Core(Transform core, string name)
	{
		GameObject go = Obj(name, core);
		// This nests discountSpr (with CenterMe) and discountText (with the text mesh) under the
		// face, and likewise Rebates, rebateParent (with CenterMe) and rebatePrice.
		Obj("discountText", Obj("discountSpr", go.transform).AddComponent<CenterMe>().transform).AddComponent<tk2dTextMesh>();
		Obj("rebatePrice", Obj("rebateParent", Obj("Rebates", go.transform).transform).AddComponent<CenterMe>().transform).AddComponent<tk2dTextMesh>();
		Obj("item", go.transform).AddComponent<tk2dSprite>();
		Obj("frontBG", go.transform).AddComponent<tk2dSprite>();
		// The title carries both Localize and a text mesh; the description below gets only
		// Localize.
		Obj("title", go.transform).AddComponent<Localize>().gameObject.AddComponent<tk2dTextMesh>();
		Obj("description", go.transform).AddComponent<Localize>();
		return go;
	}
}
