/*
 * Runs the end-of-run results sequence through one lazily created instance.
 * DecideNextDebriefScreen checks pending special events in a fixed priority order. Most branches
 * remove one event, save unlock flags and show a popup, and the chain comes back to it, directly
 * or through callbacks, until a final results page is chosen. OnShowDebrief then credits this
 * run's gold at once and calls NextDebrief, which walks debriefScenario. Each step animates a
 * multiplier card and scrolls displayed totals with tweens that play pop sounds at a rising pitch.
 * FinishDebrief skips the pending delays and tweens. In time attack mode the cash tally is
 * replaced by a points tally based on friend count and distance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using I2.Loc;
using DG.Tweening;
using CodeStage.AntiCheat.ObscuredTypes;
using TELSALIA;

/// <summary>
/// Holds the results-screen state that the delayed callbacks and tween callbacks share; every
/// caller reaches it through inst.
/// </summary>
public class Debrief {
	/// <summary>
	/// Backing field for inst; it stays null until the first access.
	/// </summary>
	private static Debrief _inst;

	/// <summary>
	/// Rounded running products of the cash multiplier, computed in ShowDebriefStep12: step1 is
	/// pickpocket only, step4 adds the ngp multiplier, step2 adds doubleMoney and step3 adds bg.
	/// </summary>
	private float multiplierStep1;
	private float multiplierStep3;
	private float multiplierStep2;
	/// <summary>
	/// Steps run in order by NextDebrief. A step returns true when it has scheduled work that will
	/// call NextDebrief again, which stops the loop, and false to move straight to the next step.
	/// </summary>
	private Func<bool>[] debriefScenario;

	/// <summary>
	/// Index of the next debriefScenario step. Any value above zero makes DecideNextDebriefScreen
	/// return early, because a results page is already under way.
	/// </summary>
	public static int debriefStep;
	/// <summary>
	/// Set elsewhere. It decides whether NewHiDistance spawns the record marker and, through
	/// ShowDebrief, whether the leaderboard branch runs.
	/// </summary>
	public bool willShowBestDist;
	GameObject bestDistanceSymb;

	public bool InDebrief;
	bool fastForward;
	/// <summary>
	/// Value displayed while a cash or points total scrolls; twe1 drives it from its current value
	/// towards the target.
	/// </summary>
	long shownAmount;
	/// <summary>
	/// updateTime is tweened from 3 up to 20 (or 10 for points), and curUpdateTime counts tween
	/// updates since the last pop. Pops therefore space out as the scroll goes on.
	/// </summary>
	int updateTime;
	int curUpdateTime;

	/// <summary>
	/// twe1 tweens the displayed value, twe2 paces the pops and carries the completion callback,
	/// and twe3 is the scale bounce of the number that was just popped.
	/// </summary>
	Tweener twe1, twe2, twe3;

	/// <summary>
	/// Pitch for pop sounds. It is reset to 0.6 at the start of a tally and raised by 0.02 on each
	/// pop, so ten pops end at 0.8.
	/// </summary>
	float tonality;
	AudioObject cashPopAud;

	float multiplierStep4;
	/// <summary>
	/// Becomes true once the pickpocket card is shown; FinishDebrief does nothing before that.
	/// </summary>
	bool canFastForward;
	/// <summary>
	/// Set by the permanent-double step. Card steps that run after it then show only their card and
	/// leave the multiplier label and the scroll alone.
	/// </summary>
	bool finishedGolds;

	/// <summary>
	/// Friends whose trophy objects are shown one by one in the friend multiplier list; while it is
	/// null, UpdateScrollFriends does nothing.
	/// </summary>
	public static List<FacebookEntry> facebookFriends;
	bool shownLeaderboards;
	/// <summary>
	/// When set while a debrief is under way, the next DecideNextDebriefScreen call hides and then
	/// reshows the time attack results page.
	/// </summary>
	public static bool refreshFB;

	/// <summary>
	/// Fixes the step order: record distance, pickpocket, ngp bonus, permanent double, then the
	/// save step.
	/// </summary>
	public Debrief() {
		debriefScenario = new Func<bool>[] {
			NewHiDistance,
			ShowDebriefShowPickpocket,
			ShowDebriefShowDoubleNewGame,
			ShowDebriefShowDoublePerma,
			ShowDebriefShowHighScore
		};
	}

	/// <summary>
	/// Created on first access. Callbacks such as the pinata finish callback re-enter through this
	/// property, so they all reach the same state.
	/// </summary>
	public static Debrief inst
	{
		get
		{
			if (Debrief._inst == null) {
				Debrief._inst = new Debrief ();
			}
			return Debrief._inst;
		}
	}

	/// <summary>
	/// Picks the next screen after a run. Branches that show nothing call this method again at
	/// once, and branches that show a popup rely on that popup's flow to call it again later. The
	/// last else branches open a results page.
	/// </summary>
	internal void DecideNextDebriefScreen () {
		try {
		// A results page is already running, so no event is processed; a pending Facebook refresh
		// only reloads the time attack page.
		if (debriefStep > 0) {
			if (refreshFB) {
				UI.GetPage("sc_debriefTimeAttack").Hide ();
				UI.GetPage("sc_debriefTimeAttack").Show();
				refreshFB = false;
			}
			return;
		}
		refreshFB = false;
		canFastForward = false;
		UI.HideGroup ("hud");
		UI.HideGroup ("pauseHud");
		// The distance header is skipped during the ending sequence and while the character is
		// inside a rift.
		if (!GameHelper.instance.isEnding && !MainChar.instance.inRift) {
			UI.GetPage ("hud_lengthThisRun").Show ();
		}
		if (!SaveObject.Get<Progress> ().timeAttackOpen) {
			GameMaster.caller.Call ("beginDebrief");
		}
		List<SpecialEvent> se = GameMaster.playerStats.specialEvents;
		// A flash sale is shown once, because wasInSale is set below. A sale that is already
		// bought goes through checkSale first, and if that clears currentSale, the decision starts
		// over.
		if (!SaveObject.Get<Progress> ().wasInSale && !string.IsNullOrEmpty(SaveObject.Get<Progress> ().currentSale)) {
			UI.PreloadPage("sc_BuyWithMoney");
			if (!BuyWithMoneyButton.buyWithMoneyItems.ContainsKey(SaveObject.Get<Progress>().currentSale))
			{
				FlashSale.checkSale();
			}
			if (BuyWithMoneyButton.buyWithMoneyItems[SaveObject.Get<Progress> ().currentSale].bought)
			{
				FlashSale.checkSale();
				if (SaveObject.Get<Progress> ().currentSale == null)
				{
					DecideNextDebriefScreen();
					return;
				}
			}
			SaveObject.Get<Progress> ().wasInSale = true;
			ShowSale ();
		} else if (se.Contains(SpecialEvent.UnlockPinata)) {
			se.Add(SpecialEvent.UnlockPinata2);
			se.Remove(SpecialEvent.UnlockPinata);
			SaveObject.Get<Progress> ().adGummy = true;
			GameHelper.SetAddGummySpawnTime ();
			GameMaster.caller.Call ("natureUnlockPinata");
			UI.Get<UIBBPopup> ("pop_forDebrief").Show ("unlock pinatas title", "unlock pinatas card title", "unlock pinatas desc", "ui_icon_large_premium_piniatapack1", null, null);
			FPI.inst.ShowUnlockPopup ();
		} else if (se.Contains(SpecialEvent.UnlockPinata2)) {
			se.Remove(SpecialEvent.UnlockPinata2);
			// When the pinata sequence finishes, the decision resumes after a WaitToDo delay of
			// 10.
			FPI.inst.loto.finishPinataCallback = () => {
				PuppetMaster.WaitToDo(inst.DecideNextDebriefScreen, 10);
			};
			FPI.inst.BeginPinataBought (false);
		} else if (se.Contains(SpecialEvent.Ad)) {
			se.Remove(SpecialEvent.Ad);
			// If the "usePinata" echo returns false, nothing is shown and the next event is
			// processed at once.
			if (!GameMaster.caller.Echo ("usePinata")) {
				DecideNextDebriefScreen();
			};
		} else if (se.Contains(SpecialEvent.OpponentDefeated)) {
			se.Remove(SpecialEvent.OpponentDefeated);
			// The opponent unlock popup appears only the first time; later defeats just move on to
			// the next event.
			if (!SaveObject.Get<Progress> ().opponentsAvailable) {
				SaveObject.Get<Progress> ().opponentsAvailable = true;
				FPI.inst.firstOpponentTuto = true;
				FPI.ResetSelectionInShop ();
			GameMaster.caller.Call ("natureOpponentDefeated");
			UI.Get<UIBBPopup> ("pop_forDebrief").Show ("unlock opponents title", "unlock opponents card title", "unlock opponents desc", "ui_icon_large_newopponent", null, null);
			FPI.inst.ShowUnlockPopup ();
		} else
			{
				DecideNextDebriefScreen();
			}
		} else if (se.Contains(SpecialEvent.FirstRealOpponentDefeated)) {
			GameMaster.caller.Call ("natureFirstRealOpponentDefeated");
			UI.Get<UIBBPopup> ("pop_forDebrief").Show ("unlock bodybuilding title", "bb bodubuilding title", "unlock bodybuilding desc", "ui_icon_large_bb_bodybuilding", null, null);
			FPI.inst.ShowUnlockPopup ();
			SaveObject.Get<Progress> ().isBodyBuildingUnlocked = true;
			SaveObject.Get<Progress> ().isBodyBuildingUnlockedNew = true;
			se.Remove(SpecialEvent.FirstRealOpponentDefeated);
		} else if (se.Contains(SpecialEvent.Opponent2Defeated)) {
			se.Remove(SpecialEvent.Opponent2Defeated);
			// Opponent2, 3 and 4 defeats follow the same pattern: each unlocks the next opponent
			// tier once and otherwise falls through.
			if (!SaveObject.Get<Progress> ().opponents3Available) {
				SaveObject.Get<Progress> ().opponents3Available = true;
				GameMaster.caller.Call ("natureOpponent2Defeated");
				UI.Get<UIBBPopup> ("pop_forDebrief").Show ("unlock opponents 3 title", "unlock opponents 3 card title", "unlock opponents 3 desc", "ui_icon_large_opponent_bunny", null, null);
				FPI.inst.ShowUnlockPopup ();
			} else{
				DecideNextDebriefScreen();
			}
		} else if (se.Contains(SpecialEvent.Opponent3Defeated)) {
			se.Remove(SpecialEvent.Opponent3Defeated);
			if (!SaveObject.Get<Progress> ().opponents4Available) {
				SaveObject.Get<Progress> ().opponents4Available = true;
				GameMaster.caller.Call ("natureOpponent3Defeated");
				UI.Get<UIBBPopup> ("pop_forDebrief").Show ("unlock opponents 4 title", "unlock opponents 4 card title", "unlock opponents 4 desc", "ui_icon_large_opponent_wizard", null, null);
				FPI.inst.ShowUnlockPopup ();
			} else{
				DecideNextDebriefScreen();
			}
		} else if (se.Contains(SpecialEvent.Opponent4Defeated)) {
			se.Remove(SpecialEvent.Opponent4Defeated);
			if (!SaveObject.Get<Progress> ().opponents5Available) {
				SaveObject.Get<Progress> ().opponents5Available = true;
				GameMaster.caller.Call ("natureOpponent4Defeated");
				UI.Get<UIBBPopup> ("pop_forDebrief").Show ("unlock opponents 5 title", "unlock opponents 5 card title", "unlock opponents 5 desc", "ui_icon_large_opponent_robot", null, null);
				FPI.inst.ShowUnlockPopup ();
			} else{
				DecideNextDebriefScreen();
			}
		} else if (se.Contains(SpecialEvent.FirstPogoHit)) {
			GameMaster.caller.Call ("natureFirstPogoHit");
				UI.Get<UIBBPopup> ("pop_forDebrief").Show ("unlock barrel title", "sp lauching barrel title", "unlock barrel desc", "ui_icon_large_gummy_barrels", null, null);
			FPI.inst.ShowUnlockPopup ();
				SaveObject.Get<Progress> ().isBarrelUnlocked = true;
				SaveObject.Get<Progress> ().isBarrelUnlockedNew = true;
			se.Remove(SpecialEvent.FirstPogoHit);
		} else if (se.Contains(SpecialEvent.FirstBarrelHit)) {
			GameMaster.caller.Call ("natureFirstBarrelHit");
				UI.Get<UIBBPopup> ("pop_forDebrief").Show ("unlock escalator title", "sp cop corruption title", "unlock escalator desc", "ui_icon_large_gummy_luchafans", null, null);
			FPI.inst.ShowUnlockPopup ();
				SaveObject.Get<Progress> ().isCorruptedCopsUnlocked = true;
				SaveObject.Get<Progress> ().isCorruptedCopsUnlockedNew = true;
			se.Remove(SpecialEvent.FirstBarrelHit);
		} else if (se.Contains(SpecialEvent.FirstCorruptedCopHit)) {
			GameMaster.caller.Call ("natureFirstCorruptedCopHit");
				UI.Get<UIBBPopup> ("pop_forDebrief").Show ("unlock flappy title", "sp flappy title", "unlock flappy desc", "ui_icon_large_gummy_wizard", null, null);
			FPI.inst.ShowUnlockPopup ();
				SaveObject.Get<Progress> ().isFlappyUnlocked = true;
				SaveObject.Get<Progress> ().isFlappyUnlockedNew = true;
			se.Remove(SpecialEvent.FirstCorruptedCopHit);
		} else if (se.Contains(SpecialEvent.FirstFlappyHit)) {
			GameMaster.caller.Call ("natureFirstFlappyHit");
				UI.Get<UIBBPopup> ("pop_forDebrief").Show ("unlock cactus title", "sp cactus title", "unlock cactus desc", "ui_icon_large_gummy_cactus", null, null);
			FPI.inst.ShowUnlockPopup ();
				SaveObject.Get<Progress> ().isCactusUnlocked = true;
				SaveObject.Get<Progress> ().isCactusUnlockedNew = true;
			se.Remove(SpecialEvent.FirstFlappyHit);
		} else if (se.Contains(SpecialEvent.FirstCactusHit)) {
			GameMaster.caller.Call ("natureFirstCactusHit");
				UI.Get<UIBBPopup> ("pop_forDebrief").Show ("unlock worm title", "sp worm title", "unlock worm desc", "ui_icon_large_gummy_worm", null, null);
			FPI.inst.ShowUnlockPopup ();
				SaveObject.Get<Progress> ().isDrillUnlocked = true;
				SaveObject.Get<Progress> ().isDrillUnlockedNew = true;
			se.Remove(SpecialEvent.FirstCactusHit);;
		} else if (se.Contains(SpecialEvent.Pineapple)) {
			se.Remove(SpecialEvent.Pineapple);
			SaveObject.Get<Progress> ().flashUnlocked = true;
			// Random.Range on ints excludes its upper bound, so nextSale is 60 times 15..44, which
			// gives 900..2640.
			SaveObject.Get<Times> ().nextSale = 60 * UnityEngine.Random.Range (15, 45);
			// currentChar is set to the list count before ShowPineapple appends. With two
			// characters it becomes 2, the index where "pineapple" is added.
			SaveObject.Get<ConfigureStats> ().currentChar = SaveObject.Get<Progress> ().characters.Count;
			GameMaster.caller.Call ("naturePineapple");
			ShowPineapple ();
		} else if (se.Contains(SpecialEvent.CakeCarver)) {
			se.Remove(SpecialEvent.CakeCarver);
			SaveObject.Get<Progress> ().isCakeCarverUnlocked = true;
			SaveObject.Get<Progress> ().isCakeCarverUnlockedNew = true;
			GameMaster.caller.Call ("natureCakeCarver");
			UI.Get<UIBBPopup> ("pop_forDebrief").Show ("unlock cake carving title", "bb cake carver title", "unlock cake carving desc", "ui_icon_large_bb_cakeeater", null, null);
			FPI.inst.ShowUnlockPopup ();
		} else if (se.Contains(SpecialEvent.Pollo)) {
			se.Remove(SpecialEvent.Pollo);
			SaveObject.Get<ConfigureStats> ().currentChar = SaveObject.Get<Progress> ().characters.Count;
			GameMaster.caller.Call ("naturePollo");
			ShowPollo ();
		} else if (se.Contains(SpecialEvent.ThirdDoorPassed)) {
			se.Remove(SpecialEvent.ThirdDoorPassed);
			SaveObject.Get<Progress> ().consumablesAvailable = true;
			GameMaster.caller.Call ("natureThirdDoorPassed");
			UI.Get<UIBBPopup> ("pop_forDebrief").Show ("unlock consumables title", "unlock consumables card title", "unlock consumables desc", "ui_icon_large_consumables", null, null);
			FPI.inst.ShowUnlockPopup ();
		} else if (se.Contains(SpecialEvent.UnlockCopControl)) {
			se.Remove(SpecialEvent.UnlockCopControl);
			SaveObject.Get<Progress> ().isCopControlUnlocked = true;
			SaveObject.Get<Progress> ().isCopControlUnlockedNew = true;
			GameMaster.caller.Call ("natureUnlockCopControl");
			UI.Get<UIBBPopup> ("pop_forDebrief").Show ("unlock cop control title", "bb police control title", "unlock cop control desc", "ui_icon_large_bb_policecontrol", null, null);
			FPI.inst.ShowUnlockPopup ();
		} else if (se.Contains(SpecialEvent.UnlockLuckyGummy)) {
			se.Remove(SpecialEvent.UnlockLuckyGummy);
			SaveObject.Get<Progress> ().isLuckyGummyUnlocked = true;
			SaveObject.Get<Progress> ().isLuckyGummyUnlockedNew = true;
			GameMaster.caller.Call ("natureUnlockLuckyGummy");
			UI.Get<UIBBPopup> ("pop_forDebrief").Show ("unlock honey title", "sp honey title", "unlock honey desc", "ui_icon_large_gummy_honeypot", null, null);
			FPI.inst.ShowUnlockPopup ();
		} else if (se.Contains(SpecialEvent.UnlockStrength)) {
			se.Remove(SpecialEvent.UnlockStrength);
			SaveObject.Get<Progress> ().isStrengthUnlocked = true;
			SaveObject.Get<Progress> ().isStrengthUnlockedNew = true;
			GameMaster.caller.Call ("natureUnlockStrength");
			UI.Get<UIBBPopup> ("pop_forDebrief").Show ("unlock strength title", "bb strength title", "unlock strength desc", "ui_icon_large_bb_doordestroyer", null, null);
			FPI.inst.ShowUnlockPopup ();
		} else if (se.Contains(SpecialEvent.UnlockLuck)) {
			se.Remove(SpecialEvent.UnlockLuck);
			SaveObject.Get<Progress> ().isLuckUnlocked = true;
			SaveObject.Get<Progress> ().isLuckUnlockedNew = true;
			GameMaster.caller.Call ("natureUnlockLuck");
			UI.Get<UIBBPopup> ("pop_forDebrief").Show ("unlock luck title", "bb luck title", "unlock luck desc", "ui_icon_large_bb_luck", null, null);
			FPI.inst.ShowUnlockPopup ();
		} else if (se.Contains(SpecialEvent.RecipesUnlocked)) {
			// The event is removed only inside the delayed action, so it stays in the list until
			// the delay of 60 has passed.
			PuppetMaster.WaitToDo(() => {
				se.Remove(SpecialEvent.RecipesUnlocked);
				GameMaster.caller.Call("natureRecipe");
				UI.GetPage("pop_restoredRecipeBook").Show();
				SaveObject.Get<Progress>().recipesUnlocked = true;
				FPI.inst.ShowUnlockPopup();
			}, 60);
		} else if (se.Contains(SpecialEvent.GlitchUnlocked)) {
			PuppetMaster.WaitToDo(() => {
				se.Remove(SpecialEvent.GlitchUnlocked);
				SaveObject.Get<Progress>().glitchUnlocked = true;
				GameMaster.caller.Call("natureGlitch");
				UI.GetPage("pop_glitchShopUnlocked").Show();
				FPI.inst.ShowUnlockPopup();
			}, 60);
		} else if (se.Contains(SpecialEvent.TimeTravelUnlocked)) {
			PuppetMaster.WaitToDo(() => {
				se.Remove(SpecialEvent.TimeTravelUnlocked);
				SaveObject.Get<Progress>().timeTravelUnlocked = true;
				GameMaster.caller.Call("natureTimeTravel");
				UI.GetPage("pop_timeTravelUnlocked").Show();
				FPI.inst.ShowUnlockPopup();
			}, 60);
		} else if (se.Contains(SpecialEvent.RewardChest)) {
			// These events have no screen here; they are dropped and the decision continues.
			se.Remove(SpecialEvent.RewardChest);
			DecideNextDebriefScreen ();
		} else if (se.Contains(SpecialEvent.RewardPinata)) {
			se.Remove(SpecialEvent.RewardPinata);
			DecideNextDebriefScreen();
		} else if (se.Contains(SpecialEvent.UnlockPepper)) {
			se.Remove(SpecialEvent.UnlockPepper);
			DecideNextDebriefScreen();
		} else if (se.Contains(SpecialEvent.NewChest)) {
			se.Remove(SpecialEvent.NewChest);
			DecideNextDebriefScreen();
		} else if (se.Contains(SpecialEvent.NewRift)) {
			// NewRiftNow runs before the event is removed; the recipe counter and both checked
			// flags are reset so those screens look for new content.
			SaveObject.Get<Progress> ().newRift = true;
			SaveObject.Get<Progress> ().recipePieces++;
			SaveObject.Get<Progress> ().checkedRecipesForStuff = false;
			SaveObject.Get<Progress> ().checkedGlitchForStuff = false;
			NewRiftNow ();
			se.Remove(SpecialEvent.NewRift);
			UI.GetPage("sc_recipesPiecePopUp").Show();
			AudioController.Play("BB3_SFX_Flash_Sale_Alert");
		} else if (se.Contains(SpecialEvent.NewRift2)) {
			SaveObject.Get<Progress> ().newRift = true;
			se.Remove(SpecialEvent.NewRift2);
			UI.GetPage("sc_recipesPiecePopUp").Show();
		} else if (se.Contains(SpecialEvent.FinishedGame)) {
			se.Remove(SpecialEvent.FinishedGame);
			FinishedGame ();
		} else if (se.Contains(SpecialEvent.RatingFlowBeginning)) {
			se.Remove(SpecialEvent.RatingFlowBeginning);
			SaveObject.Get<Progress> ().isRatingFlowUnlocked = true;
			SaveObject.Get<Progress> ().isRatingFlowUnlocked2 = true;
			UI.GetPage("pop_rateMe").Show();
		} else if (se.Contains(SpecialEvent.UnlockTimeAttack)) {
			se.Remove(SpecialEvent.UnlockTimeAttack);
			SaveObject.Get<Progress> ().reachedTimeAttack = true;
			GameMaster.caller.Call ("natureUnlockTimeAttack");
			UI.Get<UIBBPopup> ("pop_forDebrief").Show ("bb timeAttack title", "unlock timeAttack title", "unlock timeAttack desc", "ui_fx_icon_stopwatch_big", null, null);
			FPI.inst.ShowUnlockPopup ();
		} else if (se.Contains(SpecialEvent.RatingFlowBeginning2)) {
			se.Remove(SpecialEvent.RatingFlowBeginning2);
			SaveObject.Get<Progress> ().isRatingFlowUnlocked2 = true;
			UI.GetPage("pop_rateMe2").Show();
		} else if (MissionPicker2.showMissions) {
			MissionPicker2.showMissions = false;
			Master.caller.Call ("ShowMissionStrips");
			UI.GetPage("sc_missionsInDebrief").Show();
	} else if (SaveObject.Get<Progress>().timeAttackOpen && !shownLeaderboards) {
			NewHiDistance ();
			shownLeaderboards = true;
			UI.GetPage ("leaderboardContinue").Show ();
			PuppetMaster.WaitToDo(() => {
				UI.GetPage ("sc_timeAttackDebrief").Show ();
			}, 80);
		} else if (SaveObject.Get<Progress>().justFinishedRift) {
			Debrief.CompileCash ();

			FPI.inst.GotoShopFromGameplayInDebrief(null);

			SaveObject.progressCloud = FPI.RealProgress ();
			SaveObject.Save ();
		} else if (SaveObject.Get<Progress>().timeAttackOpen) {
			UI.GetPage ("sc_debriefTimeAttack").Show ();
		} else if (SaveObject.Get<Progress> ().ngp > 0) {
			UI.GetPage ("sc_debrief2").Show ();
		} else {
			UI.GetPage ("sc_debrief").Show ();
		}
		} catch (Exception e) {
			// Any exception while choosing a screen is logged with the current stack, and a plain
			// results page is still shown so the flow does not stop.
			Debug.LogError ("ERROR IN DEBRIEF: " + e + "\n\n" + Environment.StackTrace);
			if (SaveObject.Get<Progress> ().ngp > 0) {
				UI.GetPage ("sc_debrief2").Show ();
			} else {
				UI.GetPage ("sc_debrief").Show ();
			}
		}
	}

	/// <summary>
	/// Advances rift progress. The rift counter is not incremented during a content update, but
	/// this run's distance is always added to the cumulated best.
	/// </summary>
	private void NewRiftNow () {
		if (!Master.isContentUpdate) {
			SaveObject.Get<Progress> ().rift++;
		}
		SaveObject.Get<Progress> ().bestDistanceCumulated += FPI.inst.totalDistance;
		// Integer Random.Range excludes its upper bound: color3 falls in 1..19, and color1 and
		// color2 fall in 1..13.
		SaveObject.Get<Progress> ().riftGummyColor3 = UnityEngine.Random.Range (1, 20);
		SaveObject.Get<Progress> ().riftGummyColor1 = UnityEngine.Random.Range (1, 14);
		// Draws color2 again until it differs from color1.
		do {
			SaveObject.Get<Progress> ().riftGummyColor2 = UnityEngine.Random.Range (1, 14);
		} while (SaveObject.Get<Progress> ().riftGummyColor1 == SaveObject.Get<Progress> ().riftGummyColor2);
		Master.caller.Call ("NewRift");
	}

	/// <summary>
	/// Shows the flash-sale popup with its two prices and restarts the sale timers.
	/// </summary>
	void ShowSale () {
		AudioController.Play("BB3_SFX_Flash_Sale_Alert");
		UI.GetPage("sc_newSale").Show();
		UI.GetPage ("sc_newSale").GetComponent<GAF2PartsPopup> ().myCard.GetComponentInChildren<ProxyForMoneyShop>(true).updateFlash (SaveObject.Get<Progress> ().currentSale);
		tk2dTextMesh tkTextOriginalPrice = UI.Get ("flashSaleOriginalPrice").GetComponent<tk2dTextMesh> ();
		tk2dTextMesh tkTextRebatePrice = UI.Get ("flashSaleRebatePrice").GetComponent<tk2dTextMesh> ();
		TextMesh meshOriginalPrice = UI.Get ("flashSaleOriginalPriceDynamic").GetComponent<TextMesh> ();
		TextMesh meshRebatePrice = UI.Get ("flashSaleRebatePriceDynamic").GetComponent<TextMesh> ();

		// Both prices are read from the price table: the original price by the sale id and the
		// rebate price by that item's myBuyFlash id. Without an entry both labels show "??".
		if (KongregateGameObject.instance.prices.ContainsKey (SaveObject.Get<Progress> ().currentSale)) {
			tkTextOriginalPrice.gameObject.SetActive (false);
			tkTextRebatePrice.gameObject.SetActive (false);
			meshOriginalPrice.text = KongregateGameObject.instance.prices [SaveObject.Get<Progress> ().currentSale].ToString();
			meshRebatePrice.text = KongregateGameObject.instance.prices [BuyWithMoneyButton.buyWithMoneyItems [SaveObject.Get<Progress> ().currentSale].myBuyFlash].ToString();
		} else {
			tkTextOriginalPrice.gameObject.SetActive (false);
			tkTextRebatePrice.gameObject.SetActive (false);
			meshOriginalPrice.text = "??";
			meshRebatePrice.text = "??";
		}
		// The next sale is set to 60 times 100..139, which gives 6000..8340, and the running sale
		// is given 20 * 60 = 1200.
		SaveObject.Get<Times> ().nextSale = 60 * UnityEngine.Random.Range (100, 140);
		SaveObject.Get<Times> ().lastSaleFinishUpdate = SaveObject.Get<Times> ().now;
		SaveObject.Get<Times> ().saleFinish = 20 * 60;
		
		// Saving is held back while an OpponentDefeated event is pending and opponents are not yet
		// available; that event's branch changes progress next.
		if (!GameMaster.playerStats.specialEvents.Contains (SpecialEvent.OpponentDefeated) || SaveObject.Get<Progress> ().opponentsAvailable) {
			SaveObject.progressCloud = FPI.RealProgress ();
			SaveObject.Save ();
		}
	}

	/// <summary>
	/// Runs the ending: rift progress and missions are updated before the cutscene starts.
	/// </summary>
	void FinishedGame () {
		NewRiftNow ();
		NewMissions ();
		GameHelper.instance.GameEndCutscene ();
		FPI.inst.UpdateMissionScreens ();
	}

	/// <summary>
	/// Acts only during a content update, which is the reverse of NewRiftNow's guard, and then
	/// allows three more missions and refills the lineup.
	/// </summary>
	private void NewMissions () {
		if (!Master.isContentUpdate) {
			return;
		}
		SaveObject.Get<MissionSave> ().numMissionsAllowed += 3;
		MissionPicker2.FillMissionLineup ();
	}

	/// <summary>
	/// Adds the character only if it is missing, sets the launch mission counter to 2 and shows the
	/// unlock popup; ShowPineapple does the same with value 1.
	/// </summary>
	void ShowPollo () {
		if (!SaveObject.Get<Progress> ().characters.Contains ("pollo")) {
			SaveObject.Get<Progress> ().characters.Add ("pollo");
		}
		MissionMaster2.Set ("numLaunchador", 2);
		UI.Get<UIBBPopup> ("pop_forDebrief").Show ("unlock luchador title", "unlock luchador pollo card title", "unlock luchador pollo desc", "ui_icon_large_bb_pollo", null, null);
	}

	void ShowPineapple () {
		if (!SaveObject.Get<Progress> ().characters.Contains ("pineapple")) {
			SaveObject.Get<Progress> ().characters.Add ("pineapple");
		}
		MissionMaster2.Set ("numLaunchador", 1);
		UI.Get<UIBBPopup> ("pop_forDebrief").Show ("unlock luchador title", "unlock luchador pineapple card title", "unlock luchador pineapple desc", "ui_icon_large_bb_pineapple", null, null);
	}

	/// <summary>
	/// Player input is blocked for a delay of 15. The three ad outcome callbacks are set before
	/// ShowAd is called after a delay of 2. The pinata finish callback returns to
	/// DecideNextDebriefScreen.
	/// </summary>
	public void ShowAdFromGummy () {
		UIControl.canControl = false;
		PuppetMaster.WaitToDo(() => {
			UIControl.canControl = true;
		}, 15);
		
		FPI.inst.afterAdCallback0 = () => {
			FPI.inst.ShowPinata2(null, false);
		};
		FPI.inst.afterAdUnavailable = () => {
			FPI.inst.NoPinata(null);
		};
		FPI.inst.afterAdCallbackFailed0 = () => {
			FPI.inst.AdFailed ();
		};
		
		// The counter is always increased, but progress is saved only when the first opponent
		// tutorial is not running.
		SaveObject.Get<KongStats>().nP++;
		if (!FPI.inst.firstOpponentTuto) {
			SaveObject.progressCloud = FPI.RealProgress ();
			SaveObject.Save ();
		}
		PuppetMaster.WaitToDo(() => {
			// delayed to switch to hud
			FPI.inst.ShowAd(null);
		}, 2);
		FPI.inst.loto.finishPinataCallback = DecideNextDebriefScreen;
	}

	/// <summary>
	/// Entry point after a run. It sets the one-shot mission and leaderboard flags and then starts
	/// the screen decision.
	/// </summary>
	internal void ShowDebrief () {
		MissionPicker2.showMissions = MissionPicker2.hasMission || GameMaster.caller.Echo("businessInMissionScreen");
		shownLeaderboards = !willShowBestDist;
		DecideNextDebriefScreen ();
	}

	/// <summary>
	/// Starts the results tally. In time attack mode debriefStep starts at 1, so NextDebrief skips
	/// NewHiDistance (the leaderboard branch already called it) and begins with the friend step.
	/// </summary>
	internal void OnShowDebrief (){
		debriefStep = 0;
		if (SaveObject.Get<Progress> ().timeAttackOpen) {
			debriefStep = 1;
			UI.GetPage("allButtonsTimeAttack").Hide (true);
			UI.Get ("fieldTotalPoints").gameObject.SetActive (false);
			UI.Get ("FriendsList").gameObject.SetActive (true);
			numFriendBonusShown = 0;
			UI.Get<CandyBar> ("CandyBarInDebrief").UpdateGauge (FPI.GetAmountOfCandiesRaw(), FPI.amountOfAssignedCandies, SaveObject.Get<Progress> ().timeAttackTotalPoints, true);
			UI.Get<tk2dTextMesh> ("fieldFriendMultiplier").text =	UI.spacify (1);
			PuppetMaster.WaitToDo (ShowDebriefStep1Finish, 40, "stepDebrief");
			// Distance is scaled by 0.01 and truncated, so 12345 shows as 123.
			UI.Get<tk2dTextMesh> ("fieldDistanceThisRun").text =
				UI.spacify ((int)(GameHelper.instance.distance * 0.01f)) + LocalizationManager.GetTermTranslation("debrief distance mesure");
			UI.Get ("FriendsList").gameObject.SetActive (false);
			UI.GetPage ("hud_lengthThisRun").transform.DOMoveX (-482.2574f, 0.5f).SetEase (Ease.InOutSine);
			UI.Get<CenterMe> ("FriendsList").GetRends ();
		} else {
			ShowDebriefStep1();
			
			// Each non-time-attack debrief takes 20 off both the ad timer and the cw timer.
			SaveObject.Get<Times>().adTime -= 20;
			SaveObject.Get<Times>().cwTime -= 20;
			// During the first opponent tutorial, every button but the shop button is disabled and
			// pointed at.
			if (FPI.inst.firstOpponentTuto) {
				UI.PointTo ("bt_GoToShopInDebrief", FPI.pointer);
				UIButton.DisableAllBut ("bt_GoToShopInDebrief");
			}
		}
	}

	/// <summary>
	/// Resets pitch and fast-forward, fills the pickpocket and ngp labels and starts the total
	/// multiplier at "0" before cash is computed.
	/// </summary>
	void ShowDebriefStep1 () {
		if (GameHelper.instance.portalLoop != null) {
			GameHelper.instance.portalLoop.FadeOut (.5f);
		}
		AudioController.PlayMusic ("BB3 - Debrief").FadeIn (.5f);
		tonality = .6f;
		UI.GetPage ("hud_lengthThisRun").transform.DOMoveX (-482.2574f, 0.5f).SetEase (Ease.InOutSine);
		InDebrief = true;
		fastForward = false;
		UI.Get<tk2dTextMesh> ("pickpocketMultiplier").text = MainChar.instance.pickpocket.ToString ();
		UI.Get<tk2dTextMesh> ("fieldTotalMultiplier").text = "0";
		if (SaveObject.Get<Progress> ().ngp > 0) {
			UI.Get<tk2dTextMesh> ("newGameMultiplier").text = FPI.moneyMultWithNewGame.ToString ();
		}

		ShowDebriefStep12();
	}

	/// <summary>
	/// Each multiplier is rounded to one decimal for display. For example, pickpocket 1.24 with ngp
	/// multiplier 1.5, doubleMoney and bg gives 1.2, 1.9, 3.7 and 7.4.
	/// </summary>
	void ShowDebriefStep12 () {
		finishedGolds = false;
		// Compute all multipliers in advance
		float vvv = MainChar.instance.pickpocket;
		// Round to one decimal only
		multiplierStep1 = Mathf.RoundToInt(vvv * 10) / 10f;
		if (SaveObject.Get<Progress> ().ngp > 0) {
			vvv *= FPI.moneyMultWithNewGame;
		}
		multiplierStep4 = Mathf.RoundToInt(vvv * 10) / 10f;
		if (GameMaster.playerStats.doubleMoney) {
			vvv *= 2;
		}
		multiplierStep2 = Mathf.RoundToInt(vvv * 10) / 10f;
		if (SaveObject.Get<KongStats> ().bg) {
			vvv *= 2;
		}
		multiplierStep3 = Mathf.RoundToInt(vvv * 10) / 10f;

		// falseFinish is called on every active Currency in the scene before killMoney is read.
		Currency[] cy = GameObject.FindObjectsOfType<Currency> ();
		int cyl = cy.Length;
		while (cyl-- > 0) {
			if (cy[cyl].gameObject.activeInHierarchy) {
				cy[cyl].falseFinish ();
			}
		}
		// Credited cash uses the unrounded product and is truncated: with killMoney 1000 and the
		// example above, 1000 * 7.44 gives 7440, while the last scroll target uses the rounded 7.4
		// and gives 7400.
		long totalCompiledCashThisRun = (long)(GameMaster.playerStats.killMoney * vvv);

		ShowDebriefStep13 (totalCompiledCashThisRun);
	}

	/// <summary>
	/// The old gold total is written to the label first, and then the whole run's cash is credited
	/// at once, so the scroll only animates values that are already saved.
	/// </summary>
	void ShowDebriefStep13 (long totalCompiledCashThisRun) {
		UI.Get<tk2dTextMesh> ("fieldCashThisRun").text = UI.spacify(GameMaster.playerStats.killMoney);
		UI.Get<tk2dTextMesh> ("fieldTotalCashThisRun").text = UI.spacify(0);
		shownAmount = 0;
		UI.Get<tk2dTextMesh> ("fieldTotalCash").text = UI.spacify((long)SaveObject.Get<Progress>().golds);
		SaveObject.Get<Progress>().golds += totalCompiledCashThisRun;
		SaveObject.Get<KongStats>().earn2 += totalCompiledCashThisRun;
		SaveObject.Get<KongStats>().earn += totalCompiledCashThisRun;

		ShowDebriefStep14();
		FPI.CheckEarn ();
	}

	/// <summary>
	/// The rift level row is shown only when the portal is open; the first scenario step runs after
	/// a delay of 20.
	/// </summary>
	void ShowDebriefStep14 () {
		UI.Get ("fieldTotalCash").gameObject.SetActive (true);
		UI.Get ("TotalCashThisRun").gameObject.SetActive (true);
		UI.GetPage ("allButtons").Hide (true);
		UI.GetPage ("allButtonsTimeAttack").Hide (true);
		UI.Get ("startingCashField").gameObject.SetActive (true);
		if (SaveObject.Get<Progress> ().portalOpen) {
			UI.Get ("riftLevel").gameObject.SetActive (true);
		} else {
			UI.Get ("riftLevel").gameObject.SetActive (false);
		}
		UI.Get<tk2dTextMesh> ("fieldRiftLevel").text = SaveObject.Get<Progress> ().rift.ToString();

		PuppetMaster.WaitToDo(ShowDebriefStep1Finish, 20);
	}

	void ShowDebriefStep1Finish () {
		NextDebrief ();
	}

	/// <summary>
	/// Increments debriefStep before each call and stops at the first step that returns true. With
	/// ngp 0 and no bg, the pickpocket step stops the loop at 2. Its follow-up call then runs the
	/// ngp, perma and save steps, which all return false, reaching 5 and ending the debrief.
	/// </summary>
	void NextDebrief () {
		while (debriefStep < debriefScenario.Length && !debriefScenario [debriefStep++] ())
			;
		if (debriefStep >= debriefScenario.Length) {
			InDebrief = false;
		}
	}

	/// <summary>
	/// Time attack: the friend multiplier list is built; without entries a "cantConnect" or
	/// "noFriend" notice is shown and the chain advances after a delay. Otherwise the pickpocket
	/// card is scheduled under "stepDebrief" so FinishDebrief can run it at once.
	/// </summary>
	bool ShowDebriefShowPickpocket () {
		if (SaveObject.Get<Progress> ().timeAttackOpen) {
			fastForward = false;
			tonality = .6f;
			lastFriend = 0;
			UI.Get ("FriendsList").gameObject.SetActive (true);
			UI.Get ("noFriend").gameObject.SetActive (false);
			UI.Get ("cantConnect").gameObject.SetActive (false);
			UI.Get<tk2dTextMesh> ("fieldFriendMultiplier").text =	UI.spacify (1);
			if (TELSALIA.FBManager.instance.facebookEntries == null) {
				UI.Get ("cantConnect").gameObject.SetActive (true);
				UI.Get<CenterMe> ("FriendsList").GetRends ();
				PuppetMaster.WaitToDo (NextDebrief, 40);
			} else if (TELSALIA.FBManager.instance.facebookEntries.Count <= 1) {
				UI.Get ("noFriend").gameObject.SetActive (true);
				UI.Get<CenterMe> ("FriendsList").GetRends ();
				PuppetMaster.WaitToDo (NextDebrief, 40);
			} else {
								// refresh friend list
				if (facebookFriends == null || facebookFriends.Count < TELSALIA.FBManager.instance.facebookEntries.Count - 1
				    && facebookFriends.Count < 10) {
					GameHelper.instance.OnFacebookFriendsLoaded (TELSALIA.FBManager.instance.facebookEntries);
				}
				if (facebookFriends != null && Facebook.Unity.FB.IsLoggedIn) {
					int i = facebookFriends.Count;
					// All trophies are detached and moved far off-screen so that
					// UpdateScrollFriends can re-add them one by one.
					while (i-- > 0) {
						GameObject gTrophy = facebookFriends [i].GetGameObject (FBManager.friendInMultSection);
						gTrophy.transform.parent = null;
						gTrophy.transform.position = new Vector3 (-100000, -100000, -100000);
					}
					ScrollToAmountOfFriends (TELSALIA.FBManager.instance.facebookEntries.Count);
				} else {
					UI.Get ("cantConnect").gameObject.SetActive (true);
					UI.Get<CenterMe> ("FriendsList").GetRends ();
					PuppetMaster.WaitToDo (NextDebrief, 80);
				}
			}
			return true;
		} else {
			if (!fastForward) {
				PuppetMaster.WaitToDo (ShowDebriefShowPickpocket2, 30, "stepDebrief");
			} else {
				ShowDebriefShowPickpocket2 ();
			}
			// With ngp 0 the ngp step returns false, so the timed-double check runs here instead.
			if (SaveObject.Get<Progress> ().ngp <= 0) {
				ShowDebriefShowDoubleTimed();
			}
		}
		return true;
	}
	int numFriendBonusShown;
	int lastFriend;
	/// <summary>
	/// The friend bonus equals entries minus one and is tweened over 0.8 + 0.05 per friend seconds,
	/// so 5 entries give a bonus of 4 over 1.0s. twe2 calls UpdateScrollFriends on each update, and
	/// its completion continues the chain.
	/// </summary>
	void ScrollToAmountOfFriends (int amount) {
		amount--;
		if (twe1 != null) {
			twe1.Kill ();
		}
		if (twe2 != null) {
			twe2.Kill ();
		}
		twe1 = DOTween.To (() => numFriendBonusShown, x => numFriendBonusShown = x, amount, 0.8f + amount * 0.05f);
		updateTime = 3;
		numFriendToShow = 0;
		twe2 = DOTween.To (() => updateTime, x => updateTime = x, 20, 0.8f + amount * 0.05f).SetEase (Ease.OutQuad).OnUpdate (UpdateScrollFriends).OnComplete (() => {
			ScrollEndFriends (amount);
		});
		// Completing both tweens jumps to the final value and fires the completion callback at
		// once.
		if (fastForward) {
			twe1.Complete ();
			twe2.Complete ();
		}
	}
	
	/// <summary>
	/// Snaps to the final bonus so the label is correct even if an update was skipped, then moves
	/// on after a delay of 30.
	/// </summary>
	void ScrollEndFriends (int amount) {
		numFriendBonusShown = amount;
		UpdateScrollFriends ();
		Debug.Log (numFriendBonusShown);
		PuppetMaster.WaitToDo (NextDebrief, 30);
	}

	int numFriendToShow;
	/// <summary>
	/// Acts only when the whole bonus value changes, which lastFriend tracks as value plus one.
	/// Each change adds the next friend's trophy 30 units right of the list's right edge, until all
	/// friends are shown, and bounces the multiplier label, which shows bonus plus one.
	/// </summary>
	void UpdateScrollFriends () {
		if (facebookFriends == null) {
			return;
		}
		if (numFriendBonusShown > 0 && lastFriend != numFriendBonusShown + 1) {
			lastFriend = numFriendBonusShown + 1;

			if (facebookFriends.Count > numFriendToShow) {
				GameObject gid = facebookFriends [numFriendToShow++].GetGameObject (FBManager.friendInMultSection);
				gid.SetActive (true);
				gid.transform.parent = UI.Get ("FriendsList").transform;
				Vector3 vvvv = UI.Get ("FriendsList").transform.position;
				vvvv.x = UI.Get<CenterMe> ("FriendsList").rightMost + 30;
				gid.transform.position = vvvv;
				UI.Get<CenterMe> ("FriendsList").GetRends ();
				SoundPopFriend ();
			}
			UI.Get<tk2dTextMesh> ("fieldFriendMultiplier").text = UI.spacify (numFriendBonusShown + 1L);
			UI.Get<tk2dTextMesh> ("fieldFriendMultiplier").transform.localScale = new Vector3(1.25f, 1.25f, 1);
			if (twe3 != null) {
				twe3.Kill();
			}
			twe3 = UI.Get<tk2dTextMesh> ("fieldFriendMultiplier").transform.DOScale(1, 0.2f).SetEase(Ease.OutQuad);
		}
	}

	/// <summary>
	/// Tweens the displayed cash from wherever it stands, so successive multiplier cards continue
	/// upward from the previous total over 1.5s. The completion callback shows the buttons.
	/// </summary>
	void ScrollToAmount (long amount) {
		if (twe1 != null) {
			twe1.Kill();
		}
		if (twe2 != null) {
			twe2.Kill();
		}
		twe1 = DOTween.To(() => shownAmount, x => shownAmount = x, amount, 1.5f);
		updateTime = 3;
		twe2 = DOTween.To(() => updateTime, x => updateTime = x, 20, 1.52f).SetEase(Ease.Linear).OnUpdate(UpdateScroll).OnComplete(() => {ScrollEnd(amount);});
		if (fastForward) {
			twe1.Complete ();
			twe2.Complete ();
		}
	}

	/// <summary>
	/// Points version: a shorter 0.5s tween whose pop spacing rises only to 10.
	/// </summary>
	void ScrollToAmount2 (long amount) {
		if (twe1 != null) {
			twe1.Kill();
		}
		if (twe2 != null) {
			twe2.Kill();
		}
		twe1 = DOTween.To(() => shownAmount, x => shownAmount = x, amount, 0.5f);
		updateTime = 3;
		twe2 = DOTween.To(() => updateTime, x => updateTime = x, 10, 0.5f).SetEase(Ease.Linear).OnUpdate(UpdateScroll2).OnComplete(() => {ScrollEnd2(amount);});
		if (fastForward) {
			twe1.Complete ();
			twe2.Complete ();
		}
	}

	/// <summary>
	/// Writes the exact final points, then after a delay of 40 brings back the time attack buttons,
	/// hides the leaderboard continue page and sets saveMe.
	/// </summary>
	void ScrollEnd2 (long amount) {
		PuppetMaster.WaitToDo (() => {
			UI.GetPage ("allButtonsTimeAttack").Show ();
			UI.GetPage ("leaderboardContinue").Hide ();
			FPI.saveMe = true;
		}, 40, "stepDebrief");
		BumpPop (UI.Get ("fieldTotalPoints").transform);
		UI.Get<tk2dTextMesh> ("fieldTotalPoints").text = UI.spacify(amount);
	}

	/// <summary>
	/// Pops once curUpdateTime reaches the tweened updateTime; PopScroll2 resets the counter.
	/// </summary>
	void UpdateScroll2 () {
		if (++curUpdateTime >= updateTime) {
			PopScroll2();
		}
	}
	
	void PopScroll2 () {
		SoundPopCash();
		curUpdateTime = 0;
		UI.Get<tk2dTextMesh> ("fieldTotalPoints").text = UI.spacify (shownAmount);
		UI.Get<tk2dTextMesh> ("fieldTotalPoints").transform.localScale = new Vector3(1.25f, 1.25f, 1);
		if (twe3 != null) {
			twe3.Kill();
		}
		twe3 = UI.Get<tk2dTextMesh> ("fieldTotalPoints").transform.DOScale(1, 0.2f).SetEase(Ease.OutQuad);
	}

	/// <summary>
	/// Gold was credited before the scroll started, so the total shown here already includes this
	/// run.
	/// </summary>
	void ScrollEnd (long amount) {
		UI.Get ("fieldTotalCash").gameObject.SetActive (true);
		BumpPop (UI.Get ("fieldTotalCash").transform);
		UI.Get<tk2dTextMesh> ("fieldTotalCashThisRun").text = UI.spacify (amount);
		UI.Get<tk2dTextMesh> ("fieldTotalCash").text = UI.spacify((long)SaveObject.Get<Progress>().golds);
		UI.GetPage ("allButtons").Show ();

		SoundPopCash ();
	}

	/// <summary>
	/// The pitch is applied only when Play returned an audio object.
	/// </summary>
	void SoundPopCash () {
		tonality += .02f;
		cashPopAud = AudioController.Play("BB3_SFX_Coins_Total_Pop_Up_Sound");
		if (cashPopAud) {
			cashPopAud.pitch = tonality;
		}
	}

	void SoundPopFriend () {
		tonality += .02f;
		cashPopAud = AudioController.Play("Toto_pop");
		if (cashPopAud) {
			cashPopAud.pitch = tonality;
		}
	}

	/// <summary>
	/// Same pacing as UpdateScroll2, but for the cash-this-run label.
	/// </summary>
	void UpdateScroll () {
		if (++curUpdateTime >= updateTime) {
			PopScroll();
		}
	}

	void PopScroll () {
		SoundPopCash ();
		curUpdateTime = 0;
		UI.Get<tk2dTextMesh> ("fieldTotalCashThisRun").text = UI.spacify(shownAmount);
		UI.Get<tk2dTextMesh> ("fieldTotalCashThisRun").transform.localScale = new Vector3(1.25f, 1.25f, 1);
		if (twe3 != null) {
			twe3.Kill();
		}
		twe3 = UI.Get<tk2dTextMesh> ("fieldTotalCashThisRun").transform.DOScale(1, 0.2f).SetEase(Ease.OutQuad);
	}

	/// <summary>
	/// Shows the pickpocket card and scrolls to killMoney times the step1 multiplier. It calls
	/// NextDebrief itself, so the following steps start while the scroll is still running.
	/// </summary>
	void ShowDebriefShowPickpocket2 () {
		canFastForward = true;
		ShowDebriefShowCashThisRun2 ();

		UI.Get<UIDebriefCard> ("pickpocketCard").Show ();
		if (finishedGolds) {
			return;
		}
		UI.Get<tk2dTextMesh> ("fieldTotalMultiplier").text = multiplierStep1.ToString();
		BumpPop(UI.Get ("fieldTotalMultiplier").transform);
		ScrollToAmount ((long)(GameMaster.playerStats.killMoney * multiplierStep1));
		NextDebrief ();
	}

	void BumpPop (Transform item) {
		item.localScale = new Vector3(1.75f, 1.75f, 1);
		item.DOScale(1, 0.2f).SetEase(Ease.OutQuad);
	}

	/// <summary>
	/// Not part of debriefScenario; both callers ignore its result. In the non-time-attack case
	/// with doubleMoney, it only issues the "callPaypals" call.
	/// </summary>
	bool ShowDebriefShowDoubleTimed () {
		if (SaveObject.Get<Progress> ().timeAttackOpen) {
			return false;
		} else {
			if (!GameMaster.playerStats.doubleMoney) {
				return false;
			} else {
				Master.caller.Call("callPaypals");
			}
		}
		return true;
	}
	/// <summary>
	/// Shows the timed double card and scrolls to the step2 multiplier unless the permanent double
	/// has already finished the totals.
	/// </summary>
	public void ShowDebriefShowDoubleTimed2 () {
		UI.Get<UIDebriefCard> ("timedDoubleCard").Show ();
		if (finishedGolds) {
			return;
		}
		UI.Get<tk2dTextMesh> ("fieldTotalMultiplier").text = multiplierStep2.ToString();
		BumpPop(UI.Get ("fieldTotalMultiplier").transform);
		ScrollToAmount ((long)(GameMaster.playerStats.killMoney * multiplierStep2));
	}

	/// <summary>
	/// Runs only with bg outside time attack; its card is scheduled under "stepDebrief" so
	/// fast-forward can run it at once.
	/// </summary>
	bool ShowDebriefShowDoublePerma () {
		if (SaveObject.Get<Progress> ().timeAttackOpen) {
			return false;
		} else {
			if (!SaveObject.Get<KongStats> ().bg) {
				return false;
			} else {
				if (!fastForward) {
					PuppetMaster.WaitToDo (ShowDebriefShowDoublePerma2, 60, "stepDebrief");
				} else {
					ShowDebriefShowDoublePerma2 ();
				}
				return true;
			}
		}
	}

	/// <summary>
	/// Sets finishedGolds first, so ngp or timed cards that show later do not scroll back to a
	/// smaller multiplier.
	/// </summary>
	void ShowDebriefShowDoublePerma2 () {
		finishedGolds = true;
		UI.Get<UIDebriefCard> ("permaDoubleCard").Show ();
		UI.Get<tk2dTextMesh> ("fieldTotalMultiplier").text = multiplierStep3.ToString();
		BumpPop(UI.Get ("fieldTotalMultiplier").transform);
		ScrollToAmount ((long)(GameMaster.playerStats.killMoney * multiplierStep3));
		NextDebrief ();
	}

	/// <summary>
	/// Time attack: points equal (friend bonus + 1) times the distance divided by 100 and
	/// truncated. A bonus of 3 and a distance of 12345 give 4 * 123 = 492, which is added to the
	/// total before the 0.5s scroll.
	/// </summary>
	bool ShowDebriefShowDoubleNewGame () {
		if (SaveObject.Get<Progress> ().timeAttackOpen) {
			shownAmount = 0;
			tonality = .6f;
			UI.Get ("fieldTotalPoints").gameObject.SetActive (true);
			UI.Get<tk2dTextMesh> ("fieldTotalPoints").text = UI.spacify(shownAmount);
			Debug.Log(numFriendBonusShown);
			long friendPointbonus = (numFriendBonusShown + 1) * (int)(GameHelper.instance.distance * 0.01f);
			SaveObject.Get<Progress> ().timeAttackTotalPoints += friendPointbonus;
			ScrollToAmount2 (friendPointbonus);
			UI.Get<CandyBar> ("CandyBarInDebrief").UpdateGauge (FPI.GetAmountOfCandiesRaw(), FPI.amountOfAssignedCandies, SaveObject.Get<Progress> ().timeAttackTotalPoints, false);
			return true;
		}
		// Outside time attack this step applies only when ngp is positive, and it also triggers
		// the timed-double check.
		if (SaveObject.Get<Progress> ().ngp <= 0) {
			return false;
		} else {
			if (!fastForward) {
				PuppetMaster.WaitToDo (ShowDebriefShowDoubleNewGame2, 30, "stepDebrief");
			} else {
				ShowDebriefShowDoubleNewGame2 ();
			}
			ShowDebriefShowDoubleTimed ();
		}
		return true;
	}
	
	/// <summary>
	/// Shows the ngp card and scrolls to the step4 multiplier unless the permanent double has
	/// already finished the totals.
	/// </summary>
	void ShowDebriefShowDoubleNewGame2 () {
		UI.Get<UIDebriefCard> ("newGameCard").Show ();
		if (finishedGolds) {
			return;
		}
		UI.Get<tk2dTextMesh> ("fieldTotalMultiplier").text = multiplierStep4.ToString();
		BumpPop(UI.Get ("fieldTotalMultiplier").transform);
		ScrollToAmount ((long)(GameMaster.playerStats.killMoney * multiplierStep4));
		NextDebrief ();
	}


	bool ShowDebriefShowCashThisRun () {
		if (SaveObject.Get<Progress> ().timeAttackOpen) {
			return false;
		} else {
			if (!fastForward) {
				PuppetMaster.WaitToDo (ShowDebriefShowCashThisRun2, 60, "stepDebrief");
			} else {
				ShowDebriefShowCashThisRun2 ();
			}
		}
		return true;
	}

	void ShowDebriefShowCashThisRun2 () {
		UI.Get ("TotalCashThisRun").gameObject.SetActive (true);
	}

	bool ShowDebriefShowDistance () {
		if (!fastForward) {
			PuppetMaster.WaitToDo (ShowDebriefShowDistance2, 20, "stepDebrief");
		} else {
			ShowDebriefShowDistance2 ();
		}
		return true;
	}
	
	void ShowDebriefShowDistance2 () {
		NextDebrief ();
	}
	
	/// <summary>
	/// Last scenario step: it saves progress unless the first opponent tutorial is running and
	/// returns false so NextDebrief ends the debrief.
	/// </summary>
	bool ShowDebriefShowHighScore () {
		if (!FPI.inst.firstOpponentTuto) {
			SaveObject.progressCloud = FPI.RealProgress ();
			SaveObject.Save ();
		}
		return false;
	}

	/// <summary>
	/// Reports the best distance, divided by 100 and truncated, to the stats service and to the
	/// platform leaderboard when the local user is signed in. The figure used depends on the mode:
	/// time attack, rift or normal. It always returns false, so NextDebrief never waits on it.
	/// </summary>
	internal bool NewHiDistance () {
		if (SaveObject.Get<Progress> ().timeAttackOpen) {
			FPI.PostScore ();
			KongregateAPI.GetAPI ().Stats.Submit ("stopwatchdistance", (long)(SaveObject.Get<Progress> ().bestDistanceTA * 0.01f));
			MissionMaster2.Set ("timeAttackHiScore", SaveObject.Get<Progress> ().bestDistanceTA * 0.01f);
			// Post Android Leaderboards
			if(Social.Active.localUser != null && Social.Active.localUser.authenticated)
			{
				Social.Active.ReportScore((long)(SaveObject.Get<Progress>().bestDistanceTA*.01f), FPI.inst.androidLeaderboardDictionairy["leaderboard_02"], success =>{ });
			}
		} else if (GameHelper.instance.riftLevel > 0) {
			KongregateAPI.GetAPI ().Stats.Submit ("maxdistance", (long)(SaveObject.Get<Progress> ().bestDistanceRift * 0.01f));
			// Post Android Leaderboards
			if(Social.Active.localUser != null && Social.Active.localUser.authenticated)
			{
				Social.Active.ReportScore((long)(SaveObject.Get<Progress>().bestDistanceRift*.01f), FPI.inst.androidLeaderboardDictionairy["leaderboard_01"], success =>{ });
			}
		} else {
			KongregateAPI.GetAPI ().Stats.Submit ("maxdistance", (long)(SaveObject.Get<Progress> ().bestDistance * 0.01f));
			// Post Android Leaderboards
			if(Social.Active.localUser != null && Social.Active.localUser.authenticated)
			{
				Social.Active.ReportScore((long)(SaveObject.Get<Progress>().bestDistance*.01f), FPI.inst.androidLeaderboardDictionairy["leaderboard_01"], success =>{ });
			}
		}
		// The record marker is spawned only when a best distance is to be shown and the character
		// is not inside a rift.
		if (!willShowBestDist || MainChar.instance.inRift) {
			return false;
		}
		HiDistance2 ();
		return false;
	}

	/// <summary>
	/// Removes any existing best-distance marker and spawns the record field 800 units above the
	/// character and 100 units towards the camera, parented to the level container.
	/// </summary>
	void HiDistance2 () {
		GameMaster.caller.Call ("beginDebrief");
		if (bestDistanceSymb != null) {
			MainChar.instance.DestroyBestDist();
		}
		GameObject fieldd =
			Puppet.instantiate(
						"Backgrounds/HiDistanceField",
			                                 MainChar.instance.transform.position + new Vector3(0, 800, -100)
			                                 );
		fieldd.transform.parent = GameHelper.instance.levelContainer;
		fieldd.GetComponent<HiDistance> ().ShowNewRecord ();
	}

	/// <summary>
	/// Skip request: it does nothing until the pickpocket card appears, and always in time attack.
	/// A pending "stepDebrief" action runs now and is cancelled; otherwise the chain advances.
	/// Completing the tweens fires their completion callbacks, which show the final totals and
	/// buttons.
	/// </summary>
	internal void FinishDebrief () {
		if (!canFastForward ||
			SaveObject.Get<Progress> ().timeAttackOpen) {
			return;
		}
		fastForward = true;
		if (PuppetMaster.GetStaticPuppet(GameState.Play).GetWaitToDo("stepDebrief") != null) {
			PuppetMaster.GetStaticPuppet(GameState.Play).GetWaitToDo("stepDebrief").ExecuteNow();
			PuppetMaster.CancelWaitToDo("stepDebrief");
		} else {
			NextDebrief ();
		}
		if (twe1 != null) {
			twe1.Complete();
		}
		if (twe2 != null) {
			twe2.Complete();
		}
	}

	/// <summary>
	/// Uses the same multiplier product as ShowDebriefStep12 but without rounding or animation, and
	/// credits gold and both earn counters directly; the rift-finish branch uses it.
	/// </summary>
	internal static void CompileCash ()
	{
		// Compute all multipliers in advance
		float vvv = MainChar.instance.pickpocket;
		if (SaveObject.Get<Progress> ().ngp > 0) {
			vvv *= FPI.moneyMultWithNewGame;
		}
		if (GameMaster.playerStats.doubleMoney) {
			vvv *= 2;
		}
		if (SaveObject.Get<KongStats> ().bg) {
			vvv *= 2;
		}
		
		Currency[] cy = GameObject.FindObjectsOfType<Currency> ();
		int cyl = cy.Length;
		while (cyl-- > 0) {
			if (cy[cyl].gameObject.activeInHierarchy) {
				cy[cyl].falseFinish ();
			}
		}
		long totalCompiledCashThisRun = (long)(GameMaster.playerStats.killMoney * vvv);


		UI.Get<tk2dTextMesh> ("fieldCashThisRun").text = UI.spacify(GameMaster.playerStats.killMoney);
		UI.Get<tk2dTextMesh> ("fieldTotalCashThisRun").text = UI.spacify(0);
		UI.Get<tk2dTextMesh> ("fieldTotalCash").text = UI.spacify((long)SaveObject.Get<Progress>().golds);
		SaveObject.Get<Progress>().golds += totalCompiledCashThisRun;
		SaveObject.Get<KongStats>().earn2 += totalCompiledCashThisRun;
		SaveObject.Get<KongStats>().earn += totalCompiledCashThisRun;
		
	}

}
