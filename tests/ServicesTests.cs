using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Assets.SimpleAndroidNotifications;
using UnityEngine.Purchasing;
using Xunit;
using S = ServicesScene;

// J30-J35: the premium shop, ads, Facebook, Kongregate and Google Play, rating and notifications,
// cheats, through the service stand-ins (billing unpaid, no ads, never logged in).
public class ServicesTests
{
	// J30: the money shop's front card shows the store price of its section's card; the store
	// declines the purchase and nothing is granted; a paid purchase sets the item's flag and shows the
	// bought stamp; a tap on the bought card is refused.
	[Fact]
	public void PremiumCardPriceDeclinedAndPaidPurchase() => Fresh.Run(() =>
	{
		Application.platform = RuntimePlatform.Android;
		S.Start("sc_newSale");
		var card = S.Card("t05_doublechest", "t02_doublechest_flash");
		var section = S.Section("sc_BuyWithMoneySection1", card);
		var front = S.Front();
		section.GetComponent<UIPage>().Show();
		Engine.Run(0.1f);
		Assert.Equal("$2.99", front.transform.parent.parent.Find("price/priceDynamic").GetComponent<TextMesh>().text);
		var stamp = front.transform.Find("boughtClip").gameObject;
		Assert.False(stamp.activeSelf);

		front.Select();
		Engine.Run(0.5f);
		var start = S.Log("Kongregate.Analytics.StartPurchase").Single();
		Assert.Equal("com.example.game.t05_doublechest", start[1]);
		Assert.Equal("normal_store", ((Dictionary<string, object>)start[3])["context_of_offer"]);
		var failed = S.Log("Kongregate.Analytics.FinishPurchase").Single();
		Assert.Equal("FAIL", failed[1]);
		Assert.Equal("PaymentDeclined", ((Dictionary<string, object>)failed[3])["fail_reason"]);
		Assert.False(card.bought);

		StandInStore.SucceedNextPurchase();
		front.Select();
		Engine.Run(0.5f);
		Assert.True(card.bought);
		Assert.True(stamp.activeSelf);
		Assert.Contains("\"bc\":true", PlayerPrefs.GetString("player"));
		Assert.Equal("SUCCESS", S.Log("Kongregate.Analytics.FinishPurchase").Last()[1]);

		front.Select();
		Engine.Run(0.5f);
		Assert.Equal(2, S.Log("Kongregate.Analytics.StartPurchase").Count);
	});

	// J30: once flash sales are unlocked, the clock picks a sale among the cards still offered (not
	// owned, not sold in an earlier sale); shown, its card wears the sale badge and buys the flash
	// product; when its time is up the sale ends and the badge goes.
	[Fact]
	public void FlashSalePickedBoughtAtFlashPriceThenEnds() => Fresh.Run(() =>
	{
		Application.platform = RuntimePlatform.Android;
		S.Start();
		var p = SaveObject.Get<Progress>();
		var t = SaveObject.Get<Times>();
		p.flashUnlocked = true;
		t.nextSale = 0;
		t.flashSold.Add("t10_doublegolds");
		var pinatas = S.Card("t12_superpinatas", "t06_superpinatas_flash");
		var section = S.Section("sc_BuyWithMoneySection2", pinatas);
		S.Card("t10_doublegolds", "t05_doublegolds_flash");
		var front = S.Front();
		Engine.Run(1.1f);
		Assert.Equal("t12_superpinatas", p.currentSale);

		// the debrief shows the sale and starts its time (J22); the shop opens on its section
		p.wasInSale = true;
		t.saleFinish = 1200;
		section.GetComponent<UIPage>().Show();
		Assert.True(front.transform.parent.parent.Find("price/myFlash").gameObject.activeSelf);
		front.Select();
		Engine.Run(0.5f);
		var start = S.Log("Kongregate.Analytics.StartPurchase").Single();
		Assert.Equal("com.example.game.t06_superpinatas_flash", start[1]);
		Assert.Equal("normal_store_flash", ((Dictionary<string, object>)start[3])["context_of_offer"]);
		Assert.False(pinatas.bought);
		Assert.Equal("t12_superpinatas", p.currentSale);

		t.saleFinish = 0;
		Engine.Run(1.1f);
		Assert.Null(p.currentSale);
		Assert.False(pinatas.myFlash.activeSelf);
		Assert.False(pinatas.isInFlash);
	});

	// J30: the double-money time left shows in the run and runs down with the clock; at zero double
	// money ends.
	[Fact]
	public void DoubleMoneyTimerRunsDownAndEnds() => Fresh.Run(() =>
	{
		S.Start();
		var text = S.Make("doubleMoneyLeft", go => { go.AddComponent<tk2dTextMesh>(); go.AddComponent<ShowDoubleMoneyTimeLeft>(); }).GetComponent<tk2dTextMesh>();
		SaveObject.Get<Times>().doubleMoneyTimeLeft = 90.5f;
		GameMaster.playerStats.doubleMoney = true; // as a run starts with time left
		Engine.Run(1.1f);
		Assert.Equal("01:30", text.text);
		SaveObject.Get<Times>().doubleMoneyTimeLeft = 1e-6f;
		Engine.Run(1.1f);
		Assert.False(GameMaster.playerStats.doubleMoney);
		Assert.Equal("", text.text);
	});

	// J31: with no ad to show, collecting the chest skips its double-for-an-ad offer and pays once;
	// the pinata offer's ad request shows the no-ad popup, starts no ad and gives nothing yet.
	[Fact]
	public void NoAdSkipsChestOfferAndShowsNoAdPopup() => Fresh.Run(() =>
	{
		S.Start("pop_getChest", "pop_noAdavailable", "pop_secondChance", "sc_timedPinatas");
		int opened = 0;
		Master.caller.Listen("openChests", () => opened++);
		S.Tap("GetChestMoneyPop");
		Assert.Equal(1, opened);
		Assert.False(UI.GetPage("pop_getChest").isShown);

		UI.GetPage("sc_timedPinatas").Show();
		S.Tap("ThreePinatasAd");
		Engine.Run(0.5f);
		Assert.True(UI.GetPage("pop_noAdavailable").isShown);
		Assert.DoesNotContain(S.Log("Kongregate.Analytics.AddEvent"), c => (string)c[1] == "ad_start");
		Assert.Equal(0, (int)SaveObject.Get<KongStats>().nP);
	});

	// J32: connecting to Facebook: the login is cancelled, so the loading popup gives way to the
	// failure popup and nothing is kept as logged in (no first-login gift); a second try starts
	// again. The friends leaderboard asks to connect first.
	[Fact]
	public void FacebookConnectFailsLeaderboardAsksToConnect() => Fresh.Run(() =>
	{
		S.Start("pop_connectFacebook", "pop_loadingFacebook", "pop_noAdavailable", "sc_timeAttackDebrief");
		S.Tap("FacebookConnect");
		Assert.True(UI.GetPage("pop_loadingFacebook").isShown);
		Engine.Run(1.5f);
		Assert.False(UI.GetPage("pop_loadingFacebook").isShown);
		Assert.True(UI.GetPage("pop_noAdavailable").isShown);
		Assert.False(SaveObject.Get<KongStats>().LoggedInFacebook);
		Assert.False(FPI.inst.HasAlreadyLoggedInFacebook());
		S.Tap("FacebookConnect");
		Assert.True(UI.GetPage("pop_loadingFacebook").isShown);
		Engine.Run(1.5f);

		S.Tap("OnShowLeaderboards");
		Assert.True(UI.GetPage("pop_connectFacebook").isShown);
	});

	// J32: a save that was logged in to Facebook tries to log in again at start; it fails, and the
	// save no longer counts as logged in.
	[Fact]
	public void SavedFacebookLoginNotRestored() => Fresh.Run(() =>
	{
		SaveObject.Get<KongStats>().LoggedInFacebook = true;
		SaveObject.Save();
		S.Start("pop_connectFacebook", "pop_loadingFacebook", "pop_noAdavailable");
		Engine.Run(1.5f);
		Assert.False(SaveObject.Get<KongStats>().LoggedInFacebook);
		Assert.True(UI.GetPage("pop_noAdavailable").isShown);
	});

	// J33: at start Kongregate gets the "initialized" event, with the player's common properties,
	// and stat; the Google Play sign-in fails, which turns automatic sign-in off, and the
	// game-services button fails the same way; no achievement is reported; the cloud popup offers
	// the cloud, and a cloud load, signed out, fails; the high scores open in Kongregate's window.
	[Fact]
	public void KongregateStartReportGooglePlaySignedOut() => Fresh.Run(() =>
	{
		S.Start("pop_useCloud");
		var props = (Dictionary<string, object>)S.Log("Kongregate.Analytics.AddEvent").Single(c => (string)c[1] == "initialized")[2];
		Assert.Equal("Guest", props["game_username"]);
		Assert.Equal(0L, props["soft_currency_balance"]);
		Assert.Equal(new object[] { "Kongregate.Stats.Submit", "initialized", 1L }, S.Log("Kongregate.Stats.Submit").Single());
		Assert.True(SaveObject.Get<Settings>().notRegistered);

		SaveObject.Get<Settings>().notRegistered = false;
		S.Tap("OpenGameServices");
		Engine.Run(0.1f);
		Assert.True(SaveObject.Get<Settings>().notRegistered);
		Assert.Empty(S.Log("Social.ReportProgress"));
		S.Tap("ShowCloudPopUp");
		Assert.True(UI.GetPage("pop_useCloud").isShown);
		bool failed = false;
		GooglePlayCloudSave.FailCallback = () => failed = true;
		GooglePlayCloudSave.Instance.LoadFromCloud(SaveObject.saveName);
		Assert.True(failed);
		S.Tap("ShowHiScores");
		Assert.Equal("high_scores", S.Log("Kongregate.Mobile.OpenKongregateWindow").Single()[1]);
	});

	// J34: the rating popup: rating online opens the store page, thanks, and closes; the feedback
	// branch mails support and ends on the sad screen, which closes the popup.
	[Fact]
	public void RatingFlowRateOnlineOrMailSupport() => Fresh.Run(() =>
	{
		S.Start("pop_rateMe", "sc_rateGamePop", "sc_feedbackGamePop", "sc_sadRatingFlowEnd", "sc_thanksRatingFlowEnd");
		UI.GetPage("pop_rateMe").Show();
		S.Tap("GoRatePop");
		Assert.True(UI.GetPage("sc_rateGamePop").isShown);
		Assert.False(UIControl.canControl);
		S.Tap("GoRateOnline");
		Assert.Equal("https://play.google.com/store/apps/details?id=com.example.game", Application.openedURL);
		Engine.Run(0.5f);
		Assert.True(UIControl.canControl);
		Assert.True(UI.GetPage("sc_thanksRatingFlowEnd").isShown);
		S.Tap("GoRateOnlineAfterThanks");
		Engine.Run(0.5f);
		Assert.False(UI.GetPage("pop_rateMe").isShown);
		Assert.False(UI.GetPage("sc_thanksRatingFlowEnd").isShown);

		UI.GetPage("pop_rateMe").Show();
		S.Tap("GoFeedbackPop");
		Assert.True(UI.GetPage("sc_feedbackGamePop").isShown);
		S.Tap("SupportEmailUs");
		Assert.Equal("mailto:support@studio.example", Application.openedURL);
		S.Tap("HideRatingFlow");
		Assert.True(UI.GetPage("sc_sadRatingFlowEnd").isShown);
		Engine.Run(0.5f);
		Assert.False(UI.GetPage("sc_sadRatingFlowEnd").isShown);
		Assert.False(UI.GetPage("pop_rateMe").isShown);
	});

	// J34: agreeing to notifications schedules the "pinatas ready" reminder for when the free
	// pinata is ready, once the chest is at level 2; turning them off cancels it.
	[Fact]
	public void PinataReminderScheduledThenCancelled() => Fresh.Run(() =>
	{
		S.Start();
		var shade = S.Make("bt_pushNoti", go => { S.Child(go, "shader").AddComponent<SpriteRenderer>(); go.AddComponent<UIButton>().function = ""; })
			.transform.FindChild("shader").GetComponent<Renderer>();
		var t = SaveObject.Get<Times>();
		t.pinataReady = false;
		t.lastPinataTick = t.now - 3600;
		S.Tap("YesPushNotif0");
		Engine.Run(2.1f);
		Assert.Empty(NotificationManager.Scheduled);

		SaveObject.Get<Progress>().chestLevel = 2;
		S.Tap("YesPushNotif0");
		Assert.False(shade.enabled);
		Engine.Run(2.1f);
		var reminder = NotificationManager.Scheduled.Single();
		Assert.InRange(reminder.delay.TotalHours, 2.98, 3.02);
		Assert.Equal("Your pinatas are ready to smash!", reminder.message);

		S.Tap("NoPushNotif0");
		Assert.True(shade.enabled);
		Engine.Run(1);
		Assert.False(SaveObject.Get<Settings>().pushNotifications);
		Assert.Empty(NotificationManager.Scheduled);
	});

	// J35: the cheat and test handlers: holding C-H-E-A-T adds gold, so does "AddCash"; "AddTime"
	// moves the clock 4 hours on, readying the free pinata; the test notification is due in 3 s; the
	// flash-sale spawner picks a sale; the rating and pinata tests show their pages.
	[Fact]
	public void CheatAndTestHandlers() => Fresh.Run(() =>
	{
		S.Start("pop_rateMe", "sc_pinata");
		var keys = new[] { KeyCode.C, KeyCode.H, KeyCode.E, KeyCode.A, KeyCode.T };
		foreach (var k in keys) Input.SetKey(k, true);
		Engine.Frame();
		foreach (var k in keys) Input.SetKey(k, false);
		Engine.Frame();
		Assert.Equal(1100L, (long)SaveObject.Get<Progress>().golds);
		S.Tap("AddCash");
		Assert.Equal(2210L, (long)SaveObject.Get<Progress>().golds);

		var t = SaveObject.Get<Times>();
		t.pinataReady = false;
		t.lastPinataTick = t.now;
		S.Tap("AddTime");
		Engine.Run(1.1f);
		Assert.True(t.pinataReady);

		S.Tap("TestLocalNotifications");
		Assert.Equal(3, NotificationManager.Scheduled.Single().delay.TotalSeconds);
		S.Card("t08_noad", "t03_noad_flash");
		S.Tap("SpawnFlashSale");
		Assert.Equal("t08_noad", SaveObject.Get<Progress>().currentSale);
		S.Tap("startRatingFlowTest");
		Assert.True(UI.GetPage("pop_rateMe").isShown);
		S.Tap("ShowPinataTest");
		Assert.True(UI.GetPage("sc_pinata").isShown);
	});
}
