// Scene parts for the service jobs (J30-J35): the UIRoot with the pages a job shows, the start up to
// the title screen, buttons calling FPI handlers, and the money shop's cards, section and front card.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class ServicesScene
{
	public static void Start(params string[] pages)
	{
		Resources.Register("pointer", new GameObject("pointer"));
		Program.BuildUIRoot(pages);
		UI ui = UI.instance;
		Engine.Run(2);
	}

	// An object woken once its parts and fields are set, on the UI layer.
	public static GameObject Make(string name, System.Action<GameObject> add)
	{
		var go = new GameObject(name);
		go.layer = 5;
		go.SetActive(false);
		add(go);
		go.SetActive(true);
		return go;
	}

	public static GameObject Child(GameObject parent, string name)
	{
		var go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	// A button calling the FPI handler of that name, as the player taps it.
	public static void Tap(string function)
	{
		Make(function, go => go.AddComponent<UIButton>().function = function).GetComponent<UIButton>().Select();
	}

	// What a shop card shows: its sprite, "graph" sprite, "title" and "description".
	static void Look(GameObject go)
	{
		go.AddComponent<tk2dSprite>();
		Child(go, "graph").AddComponent<tk2dSprite>();
		Child(go, "title").AddComponent<tk2dTextMesh>();
		Child(go, "description").AddComponent<tk2dTextMesh>();
	}

	// A premium card of the money shop, in slot 1, with its buy and flash ids and sale badge.
	public static BuyWithMoneyButton Card(string buy, string flash)
	{
		return Make(buy, go =>
		{
			Look(go);
			Child(go, "myFlash");
			var card = go.AddComponent<BuyWithMoneyButton>();
			card.myBuy = buy;
			card.myBuyFlash = flash;
			card.myBuys = new string[0];
			card.shopSlot = 1;
		}).GetComponent<BuyWithMoneyButton>();
	}

	// A section page of the money shop holding woken cards; its show hands it to FPI.
	public static GameObject Section(string name, params BuyWithMoneyButton[] cards)
	{
		var page = Make(name, go => { go.AddComponent<UIPage>(); go.AddComponent<UIReactionFunction>().function = "OnShowShopBuySectionImmediate"; });
		foreach (var card in cards) card.transform.parent = page.transform;
		return page;
	}

	// The shop's front card for slot 1: shows the current section's card of that slot (its price
	// block moves up to "shopFront") and passes taps on to it.
	public static ProxyForMoneyShop Front()
	{
		var slot = Child(new GameObject("shopFront"), "slot1");
		return Make("front1", go =>
		{
			go.transform.parent = slot.transform;
			Look(go);
			Child(go, "buyable");
			Child(go, "boughtClip");
			var price = Child(go, "price");
			price.AddComponent<CenterMe>();
			Child(price, "price").AddComponent<tk2dTextMesh>();
			Child(price, "item").AddComponent<tk2dSprite>();
			Child(price, "priceDynamic").AddComponent<TextMesh>();
			Child(price, "cantbuyShade").AddComponent<SpriteRenderer>();
			var flash = Child(price, "myFlash");
			Child(flash, "flashPrice").AddComponent<tk2dTextMesh>();
			Child(flash, "flashPriceDynamic").AddComponent<TextMesh>();
			go.AddComponent<BoxCollider2D>();
			var front = go.AddComponent<ProxyForMoneyShop>();
			front.function = "";
			front.shopSlot = 1;
		}).GetComponent<ProxyForMoneyShop>();
	}

	public static List<object[]> Log(string call)
	{
		return StandInLog.Calls.Where(c => (string)c[0] == call).ToList();
	}
}
