/*
 * Represents one real-money store item. It registers itself by product id in a static lookup. It
 * answers the "EchoMoneyBuyAvailable" echo with its id only while the item can still be bought.
 * When selected, it starts a purchase through KongregateGameObject. Flash-sale state comes from
 * the saved Progress and toggles the myFlash child; while flashed, the flash product id is bought
 * instead.
 */
using UnityEngine;
using System.Collections.Generic;
using I2.Loc;

public class BuyWithMoneyButton : MonoBehaviour {

	public static Dictionary<string, BuyWithMoneyButton> buyWithMoneyItems = new Dictionary<string, BuyWithMoneyButton>();
	public string myBuyForRealz;
	public string myBuyForRealzFlash;
	public string myBuy;
	public string[] myBuys;
	public string myBuyFlash;

	public GameObject myFlash;
	public bool isInFlash;

	public ProxyForMoneyShop myProxy;
	public int shopSlot;
	public bool disappeared;

	void Awake() {
		Master.caller.ListenEcho<string>("EchoMoneyBuyAvailable", onEchoAvailable);

		myFlash = transform.FindChild("myFlash").gameObject;
		myFlash.SetActive(false);
		OnFlashSale(SaveObject.Get<Progress>().currentSale);

		// Only the first button for an id is registered here; SetDisappear later overwrites the
		// entry.
		if(!disappeared && !buyWithMoneyItems.ContainsKey(myBuy)) {
			buyWithMoneyItems.Add(myBuy, this);
		}

		if(string.IsNullOrEmpty(myBuyForRealz)) {
			myBuyForRealz = myBuy;
		}

		if(string.IsNullOrEmpty(myBuyForRealzFlash)) {
			myBuyForRealzFlash = myBuyFlash;
		}

			// The bundle skips OnFlashSale and counts as flashed during any sale or holiday event
			// until it is owned.
			if(myBuy == "t30_everything") {
				isInFlash = (Master.isSale || Master.isHolidayEvent) && !bought;
			}
	}

	public bool locked => false;

	public bool bought {
		get {
			if((myBuy == "t06_superpinatas" || myBuy == "t12_superpinatas")) {
				return SaveObject.Get<KongStats>().sp;
			}

			if(myBuy == "t05_doublechest") {
				return SaveObject.Get<KongStats>().bc;
			}

			if(myBuy == "t10_doublegolds") {
				return SaveObject.Get<KongStats>().bg;
			}

			if(myBuy == "t08_noad") {
				return SaveObject.Get<KongStats>().na;
			}

			if(myBuy == "t10_candycloner") {
				return SaveObject.Get<KongStats>().dc;
			}

			if(myBuy == "t30_everything") {
				// The bundle counts as owned only once the four flags dc, sp, na and bg are all
				// set.
				return SaveObject.Get<KongStats>().dc && SaveObject.Get<KongStats>().sp && SaveObject.Get<KongStats>().na && SaveObject.Get<KongStats>().bg;
			}
			return false;
		}
	}

	private string onEchoAvailable() {
		// A null reply leaves the item out of the available list; flash-only buttons, where myBuy
		// equals myBuyFlash, never reply.
		if(FlashSoldMe() || bought || disappeared || myBuy == myBuyFlash || locked) {
			return null;
		}


		return myBuy;
	}

	private bool FlashSoldMe() {
		// Checks every alternate id in myBuys, then myBuy itself, against the saved list of ids
		// already sold in a flash sale.
		int i = myBuys.Length;
		while(i-- > 0) {
			var done = SaveObject.Get<Times>().flashSold.Contains(myBuys[i]);
			if(done) {
				return true;
			}
		}

		return SaveObject.Get<Times>().flashSold.Contains(myBuy);
	}

	void OnEndFlashSale(string sale) {
		if(myBuy == "t30_everything") {
			return;
		}

		myFlash.SetActive(false);
		isInFlash = false;
	}

	void OnFlashSale(string sale) {
		if(myBuy == "t30_everything") {
			return;
		}

		isInFlash = sale == myBuy && SaveObject.Get<Progress>().wasInSale;
		myFlash.SetActive(isInFlash);
	}

	void OnEnable() {
		OnFlashSale(SaveObject.Get<Progress>().currentSale);
	}

	void OnSelect(bool instant) {
		if(KongregateGameObject.IAPInitialized) {
			KongregateGameObject.instance.SetStoreAnalytics("normal_store" + (isInFlash ? "_flash" : ""), myBuyForRealz.Contains("_pinatas") ? "pinata pack" : "permanent premium");
			// The purchase is delayed by 15 through PuppetMaster.WaitToDo, after the analytics
			// event is sent.
			PuppetMaster.WaitToDo(()=> {
				KongregateGameObject.instance.BuySomething(isInFlash ? myBuyForRealzFlash : myBuyForRealz);
			}, 15);
		} else {
			UI.GetPage("pop_cantbuy").Show();
		}
	}

	public void SetDisappear(bool disappear) {
		disappeared = disappear;
		if(!disappeared) {
			buyWithMoneyItems[myBuy] = this;
		}
	}

	public void UpdateTexts() {
		Localize[] arr = GetComponentsInChildren<Localize>();

		int i = arr.Length;
		while(i-- > 0) {
				arr[i].OnLocalize(true);
		}
	}

	void CleanSelect(bool instant) {
		OnSelect(instant);
	}
}
