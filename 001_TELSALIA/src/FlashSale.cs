using UnityEngine;

/// <summary>
/// Flash sales of the money shop's items. A sale is picked among the items the shop's buttons offer
/// ("EchoMoneyBuyAvailable"), shown by the debrief (which starts its timer), and ends when its time
/// is up or when it is bought; a bought sale item is never offered again (Times.flashSold).
/// </summary>
public class FlashSale {
	public static void DecideForADiscount() {
		string[] items = Master.caller.Echo<string>("EchoMoneyBuyAvailable");
		if (items.Length == 0) return;
		Progress p = SaveObject.Get<Progress>();
		p.currentSale = items[Random.Range(0, items.Length)];
		p.wasInSale = false;
		SaveObject.Get<Times>().inSale = true;
	}

	/// <summary>
	/// Keeps the current sale only if its shop button is known and its item not yet owned; else
	/// picks another, or none.
	/// </summary>
	public static void checkSale() {
		Progress p = SaveObject.Get<Progress>();
		BuyWithMoneyButton button;
		if (p.currentSale != null && BuyWithMoneyButton.buyWithMoneyItems.TryGetValue(p.currentSale, out button) && !button.bought) return;
		p.currentSale = null;
		SaveObject.Get<Times>().inSale = false;
		DecideForADiscount();
	}

	public static void FinishSale() {
		Progress p = SaveObject.Get<Progress>();
		foreach (BuyWithMoneyButton button in BuyWithMoneyButton.buyWithMoneyItems.Values)
			if (button) button.SendMessage("OnEndFlashSale", p.currentSale, SendMessageOptions.DontRequireReceiver);
		Master.caller.Call("NoMoreSale");
		p.currentSale = null;
		p.wasInSale = false;
		SaveObject.Get<Times>().inSale = false;
	}

	/// <summary>
	/// Ends the sale of a bought item.
	/// </summary>
	public static void FinishSaleForReal() {
		SaveObject.Get<Times>().flashSold.Add(SaveObject.Get<Progress>().currentSale);
		FinishSale();
	}
}
