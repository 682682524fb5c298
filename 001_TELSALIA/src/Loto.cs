/*
 * Runs a piñata lottery: each card shown draws a weighted random prize from a list of (kind,
 * weight) pairs kept in FPI.bonusPercentAppear and seeded from the static defaults. After each
 * draw the drawn entry's weight is cut and every other weight grows. Hitting the piñata eight
 * times busts it, and FinishPinata then deals four normal cards or seven super cards and spends
 * one stored piñata. FinishFinishPinata chains into the next stored piñata, normal ones first,
 * then super ones. When none remain it runs finishPinataCallback once.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using CodeStage.AntiCheat.ObscuredTypes;
using Puppetmaster;

public class Loto {
	public int time = 180;
	public int numHits = 0;
	public List<float> prevPrizes = new List<float> ();
	private PinataCard bonusTicket4;
	private PinataCard bonusTicket3;
	private PinataCard bonusTicket2;
	private PinataCard bonusTicket1;
	private Transform bonusPlaceStart;
	private Transform bonusPlace0;
	private Transform bonusPlace1;
	private Transform bonusPlace2;
	private Transform bonusPlace3;
	public System.Action finishPinataCallback;

	public static bool isSuper = false;

	private PinataCard bonusTicket5;
	private PinataCard bonusTicket6;
	private PinataCard bonusTicket7;
	private Transform bonusPlace4;
	private Transform bonusPlace5;
	private Transform bonusPlace6;
	private Transform bonusPlace7;
	private Transform bonusPlace8;
	private Transform bonusPlace9;
	private Transform bonusPlace10;
	/// <summary>
	/// Each entry's x is the prize kind and y is its base weight. Below 0.5 is candies, 0.5 up to
	/// 0.9 is a discount, 0.9 up to 1 is a shard, and 1 or more is a LotoRewards consumable. The
	/// default weights sum to 100. Indexes here line up with FPI.bonusPercentAppear.
	/// </summary>
	public static List<Vector2> bonusPercentAppear = new List<Vector2> { new Vector2(0.1f, 28f), new Vector2(0.2f, 20f), new Vector2(0.3f, 7f), new Vector2(0.75f, 3f), new Vector2(0.99f, 2f), new Vector2(2f, 4f), new Vector2(3f, 12f), new Vector2(4f, 12f), new Vector2(5f, 12f) };

	public static void AddItemInLoto(Vector2 bonusEntry) {
		// Seeds the live list first, so the new entry is appended after the defaults rather than
		// becoming the only entry.
		initializeBonusPercents ();
		FPI.bonusPercentAppear.Add(bonusEntry);
	}

	//return the list of iitems linked with bonusPercentAppear
	public Vector2[] GetXPrizes(int numPrizes) {
		var x = new Vector2[numPrizes];
		// Fills the array from the last slot to the first. Each draw reweights the list, so later
		// draws depend on earlier ones.
		while (numPrizes-- > 0) {
			x[numPrizes] = GetPrizeAndIncrementOthers();
		}
		return x;
	}
	public Vector2 GetPrizeAndIncrementOthers(bool noDiscount = false) {
		var prize = GetAPrize(noDiscount);
		var actualBonus = FPI.bonusPercentAppear;
		// Vector2 equality finds the first entry with the same kind and the same current weight.
		var IndexOf = actualBonus.IndexOf(prize);

		var numActualBonus = actualBonus.Count;
		// For example, with default weights, drawing index 0 makes its weight min(28, 28*0.75 =
		// 21) = 21. Index 1 becomes 20 + 20*0.075 + 0.15 = 21.65. A drawn weight never exceeds its
		// base weight, while undrawn ones keep rising.
		while (numActualBonus-- > 0) {
			if (numActualBonus == IndexOf) {
				actualBonus [numActualBonus] = new Vector2(
					actualBonus [numActualBonus].x,
					Mathf.Min (bonusPercentAppear [numActualBonus].y, actualBonus [numActualBonus].y * 0.75f)
				);
			} else {
				actualBonus [numActualBonus] = new Vector2(
					actualBonus [numActualBonus].x,
					actualBonus [numActualBonus].y + bonusPercentAppear [numActualBonus].y * 0.075f + 0.15f
				);
			}
		}
		FPI.bonusPercentAppear =  actualBonus;
		return prize;
	}


	public Vector2 GetAPrize(bool noDiscount = false) {
		initializeBonusPercents ();
		var actualBonus = FPI.bonusPercentAppear;
		var numActualBonus = actualBonus.Count;
		var ballAmount = 0.0f;
		while (numActualBonus-- > 0) {
			// This filter and the two after it must match the three in the second loop. Otherwise
			// the random total and the walked weights would cover different entries.
			if (noDiscount && actualBonus [numActualBonus].x < 0.9f) {
				continue;
			}
			// Shard entries are excluded while the player has no candies.
			if (
				actualBonus [numActualBonus].x > 0.9f &&
				actualBonus [numActualBonus].x < 0.99999f &&
				SaveObject.Get<Progress> ().candiesTotal <= 0
			) {
				continue;
			}
			// Consumables are excluded on first launch.
			if (
				SaveObject.Get<Progress> ().firstLaunch &&
				actualBonus [numActualBonus].x > 1
			) {
				continue;
			}
			ballAmount += actualBonus [numActualBonus].y;
		}
		// Walks the list backwards, accumulating weights until the sum reaches the roll. With
		// defaults and no filters, a roll of 30 passes 12 (5f) and 24 (4f), then returns 3f at 36.
		ballAmount = Random.Range(0f,ballAmount);
		numActualBonus = actualBonus.Count;
		var currLoto = 0.0f;
		while (numActualBonus-- > 0) {
			if (noDiscount && actualBonus [numActualBonus].x < 0.9f) {
				continue;
			}
			if (
				actualBonus [numActualBonus].x > 0.9f &&
				actualBonus [numActualBonus].x < 0.99999f &&
				SaveObject.Get<Progress> ().candiesTotal <= 0
			) {
				continue;
			}
			if (
				SaveObject.Get<Progress> ().firstLaunch &&
				actualBonus [numActualBonus].x > 1
			) {
				continue;
			}
			var Current = actualBonus[numActualBonus];
			currLoto += Current.y;
			if (currLoto >= ballAmount)
				return Current;
		}
		//hope to not coming here!

		return actualBonus[0];
	}

	private static void initializeBonusPercents() {
		if (
			FPI.bonusPercentAppear == null ||
			FPI.bonusPercentAppear.Count == 0
		) {
			FPI.bonusPercentAppear = new List<Vector2> (bonusPercentAppear);
		}
	}

	public void HitPinata() {
		// After the eighth hit, further clicks do nothing.
		if (numHits >= 8) return;
		var pos = Input.mousePosition;
		pos = UI.camera.ScreenToWorldPoint (pos);
		pos.z = -1400;
		AudioController.Play ("PinataHit");
		Puppet.instantiate ("fairies/BigSmack", pos, null);
		// The post-increment means hits one to seven call HitPinata, and the eighth (numHits was
		// 7) busts the piñata.
		if (numHits++ > 6) {
			UI.Get<PinataPage> ("pop_getPinata").PinataBusted();
		} else {
			UI.Get<PinataPage> ("pop_getPinata").HitPinata();
		}
	}

	public void FinishPinata() {
		AudioController.Play ("BB3_SFX_Card_Stack");
		UI.PreloadPage ("sc_BuyWithMoney");
		PuppetMaster.SetUpdate (null, "pinataUpdate");
		UI.GetButton ("pinataButton").available = false;
		FPI.inst.blockNextDebrief = false;
		MissionMaster2.Increment ("pinataOpened", 1);

		// A super piñata consumes a super count if any exist, otherwise a normal one.
		if (isSuper) {
			if (SaveObject.Get<KongStats> ().nSP > 0) {
				SaveObject.Get<KongStats> ().nSP -= 1;
			} else {
				SaveObject.Get<KongStats> ().nP -= 1;
			}
			// The prize is -100, so every card below is dealt with noDiscount false.
			int prize = -100;
			ShowPrize (4, prize == 4);
			ShowPrize (5, prize == 5);
			ShowPrize (6, prize == 6);
			ShowPrize (7, prize == 7);
			ShowPrize (8, prize == 8);
			ShowPrize (9, prize == 9);
			ShowPrize (10, prize == 10);
		} else {
			int prize = -100;
			ShowPrize (0, prize == 0);
			ShowPrize (1, prize == 1);
			ShowPrize (2, prize == 2);
			ShowPrize (3, prize == 3);
			SaveObject.Get<KongStats> ().nP -= 1;
		}
		// Saves immediately outside a game, or inside one when there are no special events.
		if(!GameMaster.ingame || GameMaster.playerStats.specialEvents.Count == 0) {
			SaveObject.progressCloud = FPI.RealProgress ();
			SaveObject.Save ();
		}
	}

	public void FinishFinishPinata() {
		UI.GetPage ("sc_pinata").Hide ();
		UI.GetPage ("pinata").Hide ();
		Master.caller.Call ("shopUpdated");
		UIControl.canControl = false;
		if (FPI.shopShown)
			FPI.UpdateConsumableDisplay ();
		RealTimeClock.stopDoublemoneyDecrease = false;
		// The piñata chain continues only after the delay, with control disabled until then. Each
		// branch sets isSuper before BeginPinataBought so the next piñata uses the right card set.
		PuppetMaster.WaitToDo (() => {
			pinataShown = false;
			UIControl.canControl = true;
			if (SaveObject.Get<KongStats> ().nP > 0) {//pinata Pinata's!
				isSuper = false;
				FPI.inst.BeginPinataBought (false);
				pinataShown = true;
			} else if (SaveObject.Get<KongStats> ().nSP > 0) {//super pinatas......
				isSuper = true;
				FPI.inst.BeginPinataBought (true);
				pinataShown = true;
			} else {//neither. Everything else finished!  Show the level win popup
				AudioController.SetCategoryVolume ("BGM", 1);

				// Cleared after calling so the callback fires once per chain.
				if (finishPinataCallback!=null) {
					finishPinataCallback ();
					finishPinataCallback = null;
				}
				isSuper = false;
				bigBunch = false;
			}
		}, 20);
	}

	private void BeginTwiceMoney() {
		RealTimeClock.Initialize ();
		// Only queues a doubling. BeginTwiceMoneyForRealReal turns queued entries into time.
		SaveObject.Get<Progress> ().willDoubleMoney += 1;
	}
	public static void BeginTwiceMoneyForReal() {
		SaveObject.Get<Times> ().lastDoubleMoneyUpdate = SaveObject.Get<Times> ().now;
		// A negative remainder is clamped to zero before adding. For example, with -5 left and
		// cashDoublerTime 10, the new value is 0 + 600.
		SaveObject.Get<Times> ().doubleMoneyTimeLeft = Mathf.Max (0, SaveObject.Get<Times> ().doubleMoneyTimeLeft) + 60 * CharacterStats.cashDoublerTime;
		Master.caller.Call("doubleMoneyBegin");
	}

	public static bool pinataShown = false;

	public static bool bigBunch = false;

	/// <summary>
	/// Super slots 4 to 7 reuse cards 1 to 4 but have their own places. Fields must be set by
	/// BeginPinata's second branch before this runs.
	/// </summary>
	private void ShowPrize(int p, bool noDiscount = false) {
		PinataCard card;
		if (p == 0) {
			card = bonusTicket1;
		} else if (p == 1) {
			card = bonusTicket2;
		} else if (p == 2) {
			card = bonusTicket3;
		} else if (p == 3) {
			card = bonusTicket4;
		} else if (p == 4) {
			card = bonusTicket1;
		} else if (p == 5) {
			card = bonusTicket2;
		} else if (p == 6) {
			card = bonusTicket3;
		} else if (p == 7) {
			card = bonusTicket4;
		} else if (p == 8) {
			card = bonusTicket5;
		} else if (p == 9) {
			card = bonusTicket6;
		} else {
			card = bonusTicket7;
		}
		Transform place = null;
		if (p == 0) {
			place = bonusPlace0;
		} else if (p == 1) {
			place = bonusPlace1;
		} else if (p == 2) {
			place = bonusPlace2;
		} else if (p == 3) {
			place = bonusPlace3;
		} else if (p == 4) {
			place = bonusPlace4;
		} else if (p == 5) {
			place = bonusPlace5;
		} else if (p == 6) {
			place = bonusPlace6;
		} else if (p == 7) {
			place = bonusPlace7;
		} else if (p == 8) {
			place = bonusPlace8;
		} else if (p == 9) {
			place = bonusPlace9;
		} else {
			place = bonusPlace10;
		}
		card.gameObject.SetActive(true);
		card.transform.position = bonusPlaceStart.position;
		card.transform.DOMove(place.position, 0.35f).SetEase(Ease.OutQuad);
		// The draw reweights the list, and the drawn kind is recorded before its reward is
		// applied.
		var prize = GetPrizeAndIncrementOthers(noDiscount).x;
		prevPrizes.Add (prize);
		SetSpriteAndPrize(card, prize);
	}

	public void ShowPrizeModular(PinataCard ticket,Vector3 target) {
		// Unlike ShowPrize, this neither activates the card nor moves it to a start position
		// first.
		ticket.transform.DOMove(target, 0.35f).SetEase(Ease.OutQuad);
		var prize = GetPrizeAndIncrementOthers().x;
		prevPrizes.Add (prize);
		SetSpriteAndPrize(ticket, prize);
	}

	private void SetPrize(float prize) {
		// Truncates the kind to its LotoRewards value. Kinds with no case, such as other values of
		// 1 or more, grant nothing here.
		switch ((int)prize) {
		case (int)LotoRewards.twiceMoney:
			BeginTwiceMoney();
			break;
		case (int)LotoRewards.chiliBomb:
			SaveObject.Get<Progress> ().chiliBomb++;
			break;
		case (int)LotoRewards.fuelFajita:
			SaveObject.Get<Progress> ().fuelFajita++;
			break;
		case (int)LotoRewards.paparazziPepper:
			SaveObject.Get<Progress> ().paparazziPepper++;
			break;
		}
	}
	//setting the image and its prize
	private void SetSpriteAndPrize(PinataCard spr, float prize) {
		// Branches on the drawn kind's range, using the same bands as the default table.
		if (prize < 1) {// Resources
			if (prize >= 0.5f) {
				if (prize >= 0.9f) {
					spr.ShowGetShard ();
				} else {
					var productToDiscount = GetProductToDiscount();
					if (productToDiscount == null) {
						// With no product available, this redraws among kinds of 0.9 or more, so
						// the nested call cannot pick a discount again. The redraw does not
						// reweight, and prevPrizes keeps the original kind.
						SetSpriteAndPrize(spr, GetAPrize(true).x);
					} else {
						SetDiscount (productToDiscount.stat, prize);
						spr.ShowDiscount (productToDiscount,prize);
					}
				}
			} else {// Candies
				// The candy amount is the kind times ten, for example 0.2 gives 2.
				spr.ShowGetMoney ((int)(prize * 10));
			}
		} else {//Consumables
			var productName = ((LotoRewards)((int)prize)).ToString ();
			SetPrize (prize);
			spr.ShowConsumable (productName);
		}
	}

	//Set the discount to the Product `product` with the good value
	private void SetDiscount(string product, float prize) {
		ShopItem.AddDiscount (product, prize);

	}

	//find a good discount for the pinata
	private ShopItem GetProductToDiscount() {
		// Picks uniformly among the products returned, or null when there are none.
		var ShopItems = Master.caller.Echo<ShopItem> ("getAvailableDiscounts");
		var ShopItemNum = ShopItems.Length;
		if (ShopItemNum == 0)
			return null;
		return ShopItems[UnityEngine.Random.Range(0, ShopItemNum)];
	}
	
	private void UpdateStatText() {
	}

	internal void BeginPinata(bool forceSuper = false){
		// Once set, isSuper stays true until FinishFinishPinata clears it.
		if (!isSuper)
			isSuper = SaveObject.Get<KongStats> ().sp || forceSuper;
		PinataPage.isSuper = isSuper;
		
		// The first call only shows the page. Card and place lookups happen only when the page is
		// already shown.
		if (!UI.GetPage("sc_pinata").isShown) {
			UI.GetPage("sc_pinata").Show();
		} else {
			// Resets the per-piñata state: drawn prizes, hits, timer and button states.
			prevPrizes.Clear();
			UI.GetButton("pinataButton").available = true;
			UI.GetButton("pinataContinue").gameObject.SetActive(false);
			UI.GetPage("pinata").Show();
			numHits = 0;
			time = 180;
			var page = UI.GetPage("sc_pinata").transform;
			
			bonusTicket1 = page.FindChild("bonusTicket1").GetComponent<PinataCard>();
			bonusTicket2 = page.FindChild("bonusTicket2").GetComponent<PinataCard>();
			bonusTicket3 = page.FindChild("bonusTicket3").GetComponent<PinataCard>();
			bonusTicket4 = page.FindChild("bonusTicket4").GetComponent<PinataCard>();
			bonusTicket5 = page.FindChild("bonusTicket5").GetComponent<PinataCard>();
			bonusTicket6 = page.FindChild("bonusTicket6").GetComponent<PinataCard>();
			bonusTicket7 = page.FindChild("bonusTicket7").GetComponent<PinataCard>();
			// Cards start hidden, and ShowPrize activates them one by one.
			bonusTicket1.gameObject.SetActive(false);
			bonusTicket2.gameObject.SetActive(false);
			bonusTicket3.gameObject.SetActive(false);
			bonusTicket4.gameObject.SetActive(false);
			bonusTicket5.gameObject.SetActive(false);
			bonusTicket6.gameObject.SetActive(false);
			bonusTicket7.gameObject.SetActive(false);
			bonusPlaceStart = page.FindChild("bonusPlaceStart");
			bonusPlace0 = page.FindChild("bonusPlace0");
			bonusPlace1 = page.FindChild("bonusPlace1");
			bonusPlace2 = page.FindChild("bonusPlace2");
			bonusPlace3 = page.FindChild("bonusPlace3");
			bonusPlace4 = page.FindChild("bonusPlace4");
			bonusPlace5 = page.FindChild("bonusPlace5");
			bonusPlace6 = page.FindChild("bonusPlace6");
			bonusPlace7 = page.FindChild("bonusPlace7");
			bonusPlace8 = page.FindChild("bonusPlace8");
			bonusPlace9 = page.FindChild("bonusPlace9");
			bonusPlace10 = page.FindChild("bonusPlace10");
			UpdateStatText();
			UI.PreloadPage("sc_shop");
		}
	}

	public string GetShownTime() {
		// Integer division, so 180 passes 30.
		return UI.TimifyTenths(time/6);
	}
	public string GetShownPercent() {
		// Shows the hit count itself as the percentage, for example 3 hits gives "3".
		return Mathf.CeilToInt(numHits).ToString();
	}
	public string GetWholeMessage() {
		return GetShownPercent()+ "% CHANCES TO GET SECOND REWARD IN\n" + GetShownTime() + "SECONDS";
	}

    internal static void BeginTwiceMoneyForRealReal() {
        // Each queued doubling adds a full duration, so two queued give twice the time.
        while (SaveObject.Get<Progress>().willDoubleMoney > 0) {
            SaveObject.Get<Progress>().willDoubleMoney -= 1;
            BeginTwiceMoneyForReal();
        }
    }
}
