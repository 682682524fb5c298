using System;
using UnityEngine;

/// <summary>
/// The game's clock. Times.now is whole seconds since 2017 (UTC) plus Times.addedTime. Once a second,
/// or every frame while the chest is shown, it fills the chest from the time since it was emptied,
/// readies the free pinata hoursToFillPinatas after the last one was taken, runs the double-money and
/// flash-sale countdowns by the time passed in the app, and sends the pinata wait on
/// "UpdatePinataTime".
/// </summary>
public class RealTimeClock : MonoBehaviour {
	public static RealTimeClock instance;
	public static bool stopDoublemoneyDecrease;
	public static bool seeingChest;
	public static float hoursToFillPinatas = 4;
	const float hoursToFillChest = 8;
	static readonly DateTime start = new DateTime(2017, 1, 1, 0, 0, 0, DateTimeKind.Utc);
	public bool fartherThanFirstScreen;
	public bool doNotNewSession;
	double last = -1;
	float wait;

	/// <summary>
	/// The chest's capacity: the largest of the chest level's cash amounts.
	/// </summary>
	public static float chestMax {
		get {
			long[] cash = ShopStats.chestCash[Mathf.Min((int)SaveObject.Get<Progress>().chestLevel, ShopStats.chestCash.Length - 1)];
			return cash[cash.Length - 1];
		}
	}

	public static void Initialize() {
		if (!instance) {
			instance = new GameObject("RealTimeClock").AddComponent<RealTimeClock>();
			DontDestroyOnLoad(instance.gameObject);
		}
		instance.UpdateTimeInside();
	}

	public static void resetChest() {
		SaveObject.Get<Times>().lastChestUpdate = SaveObject.Get<Times>().now;
		SaveObject.Get<Progress>().goldsInChest = 0;
	}

	void Update() {
		wait -= Time.unscaledDeltaTime;
		if (wait > 0 && !seeingChest) return;
		wait = 1;
		UpdateTimeInside();
	}

	public void UpdateTimeInside() {
		Times t = SaveObject.Get<Times>();
		Progress p = SaveObject.Get<Progress>();
		double real = (DateTime.UtcNow - start).TotalSeconds;
		float passed = last < 0 ? 0 : (float)Math.Max(0, real - last);
		last = real;
		t.now = (int)real + (int)t.addedTime;

		// The chest stays empty until it is unlocked at level 2.
		if ((int)p.chestLevel < 2) t.lastChestUpdate = t.now;
		p.goldsInChest = (long)Mathf.Min(chestMax, chestMax * (t.now - t.lastChestUpdate) / (hoursToFillChest * 3600));

		// While a pinata waits to be taken, its timer does not run.
		float fill = hoursToFillPinatas * 3600;
		if ((bool)t.pinataReady) t.lastPinataTick = t.now;
		else if (t.now >= (float)t.lastPinataTick + fill) {
			t.pinataReady = true;
			t.lastPinataTick = t.now;
		}
		Master.caller.Call<float>("UpdatePinataTime", (bool)t.pinataReady ? 0 : (float)t.lastPinataTick + fill - t.now);

		float left = t.doubleMoneyTimeLeft;
		if (!stopDoublemoneyDecrease && left > 0) {
			t.doubleMoneyTimeLeft = left = Mathf.Max(0, left - passed);
			t.lastDoubleMoneyUpdate = t.now;
			if (left <= 0) GameMaster.playerStats.doubleMoney = false;
		}

		// A sale runs saleFinish seconds once shown; the next is picked nextSale seconds after.
		if (p.flashUnlocked) {
			if (p.wasInSale) {
				t.saleFinish -= passed;
				t.lastSaleFinishUpdate = t.now;
				if (t.saleFinish <= 0) FPI.FinishSale();
			}
			else if (!t.inSale) {
				t.nextSale -= passed;
				t.lastNextSaleUpdate = t.now;
				if (t.nextSale <= 0) FPI.EnterFlashSale();
			}
		}
	}
}
