/*
 * Runs the new-game-plus shop page. On show it loads the saved upgrade levels, and a press of the
 * new-game button before shopping is ready flies the free candies one by one into a spendable
 * pool. The player then moves candies between that pool and four upgrade stripes with lower and
 * raise buttons. Each change calls UpdateAll, which redraws the stripes and slides and flips the
 * new-game button between a shaded state and a confirm face. Once the pool is empty, a press opens
 * a confirmation popup, and ConfirmAndNewGamePlus writes the four levels back to Progress before
 * handing off to FPI.
 */
using System;
using UnityEngine;
using SimpleJSON;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;

public class NewGamePlusShop : UIPage {

	/// <summary>
	/// Set on each OnShow, after StartShop. SpawnCandy wires each arriving candy to this instance's
	/// AddAvailableCandy.
	/// </summary>
	public static NewGamePlusShop inst;

	/// <summary>
	/// Free candies not yet spawned. TransferCandies reads it for the spawn count, and SpawnCandy
	/// decrements it once per candy, so it reaches 0 as the transfer plays out.
	/// </summary>
	public static int numFreeCandies;

	/// <summary>
	/// Candies assigned to each upgrade. StartShop seeds them from the saved levels, and
	/// ConfirmAndNewGamePlus writes them back.
	/// </summary>
	int numCandiesInTokenMult;
	int numCandiesInStartingMoney;
	int numCandiesInMoneyMult;
	int numCandiesInOverclock;

	/// <summary>
	/// Unassigned candies. The count starts at 0 and grows as transferred candies arrive or as a
	/// stripe is lowered; UpdateAll treats 0 as the state in which the button can confirm.
	/// </summary>
	public int numAvailableCandies;

	Transform tokenMultStripe;
	Transform startMoneyStripe;
	Transform moneyMultStripe;
	Transform overclockStripe;

	/// <summary>
	/// False from StartShop until the transfer settles. While it is false, the stripe buttons are
	/// disabled (except the overclock pair, see UpdateOverclock) and UpdateAll does not animate the
	/// new-game button.
	/// </summary>
	bool readyToShop;

	UIButton newGameButton;

	/// <summary>
	/// Local x of the new-game button as first seen. A value of 0 doubles as the not-yet-cached
	/// marker checked in OnShow.
	/// </summary>
	float originalPosition;

	GameObject stage1;
	GameObject stage2;

	void OnShow(bool instant) {
		FPI.inst.updateDust(SaveObject.Get<Progress>().candyDust);

		newGameButton = UI.Get<UIButton>("bt_yesNewGamePlus");
		newGameButton.transform.localRotation = new Quaternion();
		// The first show caches the stage children and the home x. Later shows instead undo the
		// slide and the (1,-1,-1) scale left by a previous flip.
		if(originalPosition == 0) {
			stage1 = newGameButton.transform.FindChild("stage1").gameObject;
			stage2 = newGameButton.transform.FindChild("stage2").gameObject;
			originalPosition = newGameButton.transform.localPosition.x;
		} else {
			Vector3 temp = newGameButton.transform.localPosition;
			temp.x = originalPosition;
			newGameButton.transform.localPosition = temp;
			newGameButton.transform.localScale = new Vector3(1,1,1);
		}

		stage1.SetActive(true);
		stage2.SetActive(false);

		// GetStripes must run before StartShop, which dereferences the stripe transforms.
		GetStripes();
		StartShop();
		inst = this;

		newGameButton.available = true;

		if(SaveObject.Get<Progress>().candyGiveaway > 0) {
			FPI.inst.GiveCandy();
		} 

		SaveObject.Get<Progress>().timeTravelSeen = true;

		UI.Get("timeTravelUnwrap").gameObject.SetActive(true);
		UI.Get("readyToTimeTravel").gameObject.SetActive(false);
	}

	void GetStripes() {
		tokenMultStripe = transform.FindChild("newGameTokenMult");
		startMoneyStripe = transform.FindChild("newGameStartMoney");
		moneyMultStripe = transform.FindChild("newGameMoneyMult");
		overclockStripe = transform.FindChild("newGameOverclock");
	}

	public void StartShop() {

		readyToShop = false;
		numFreeCandies = FPI.GetAmountOfFreeCandies();

		// Saved levels are cast to int and clamped at 0, so a negative stored level starts its
		// stripe at 0.
		numCandiesInOverclock = Mathf.Max(0, (int)SaveObject.Get<Progress>().overclockLevel);
		numCandiesInMoneyMult = Mathf.Max(0, (int)SaveObject.Get<Progress>().cashMultFromNewGameLevel);
		numCandiesInStartingMoney = Mathf.Max(0, (int)SaveObject.Get<Progress>().startingCashLevel);
		numCandiesInTokenMult = Mathf.Max(0, (int)SaveObject.Get<Progress>().tokenMultiplierLevel);

		// The pool stays empty until the free candies are transferred; existing levels can still
		// be lowered to refill it.
		numAvailableCandies = 0;

		tokenMultStripe.FindChild("lower").GetComponent<UIButton>().SetInvoke(LowerTokenMult);
		tokenMultStripe.FindChild("raise").GetComponent<UIButton>().SetInvoke(RaiseTokenMult);

		startMoneyStripe.FindChild("lower").GetComponent<UIButton>().SetInvoke(LowerStartMoney);
		startMoneyStripe.FindChild("raise").GetComponent<UIButton>().SetInvoke(RaiseStartMoney);

		moneyMultStripe.FindChild("lower").GetComponent<UIButton>().SetInvoke(LowerMoneyMult);
		moneyMultStripe.FindChild("raise").GetComponent<UIButton>().SetInvoke(RaiseMoneyMult);

		overclockStripe.FindChild("lower").GetComponent<UIButton>().SetInvoke(LowerOverclock);
		overclockStripe.FindChild("raise").GetComponent<UIButton>().SetInvoke(RaiseOverclock);

		UpdateDust();
		UpdateAll();

		SaveObject.Get<Progress>().timeTravelSeen = true;

		FPI.inst.CheckForPopupsAndFingers();

	}

	public void UpdateDust(bool instant = true) {
		// The multiplier is cast to int both for display and for the product below. For example, a
		// multiplier of 3 with 40 dust this game shows 120.
		transform.FindChild("candidustZone/centerMe1/candyMultiplier").GetComponent<tk2dTextMesh>().text = UI.spacify((int)CharacterStats.currentTokenMultiplier);
		transform.FindChild("candidustZone/CenterMe2/candyBase").GetComponent<tk2dTextMesh>().text = UI.spacify(SaveObject.Get<Progress>().candyDustThisGame);
		transform.FindChild("candidustZone/CenterMe3/candyProduct").GetComponent<tk2dTextMesh>().text = UI.spacify(SaveObject.Get<Progress>().candyDustThisGame * (int)CharacterStats.currentTokenMultiplier);

		// Non-instant updates pop the base figure to 1.5x scale and tween it back to 1 over 0.2 s.
		if(!instant){
			transform.FindChild("candidustZone/CenterMe2/candyBase").localScale = new Vector3(1.5f,1.5f,1);
			transform.FindChild("candidustZone/CenterMe2/candyBase").DOScale(1, .2f).SetEase(Ease.InQuad);
		}
			
		UI.Get<CandyBar>("CandyBarInShop").UpdateGauge(FPI.GetAmountOfCandiesRaw(), FPI.amountOfAssignedCandies, SaveObject.Get<Progress>().candyDust, instant);
	}
		
	/// <summary>
	/// Raise handlers move one candy from the pool into a stripe and change nothing when the pool
	/// is empty. Lower handlers do the reverse and stop at 0, so no count goes negative. UpdateAll
	/// runs either way.
	/// </summary>
	void RaiseOverclock(UIItem obj) {
		if(numAvailableCandies > 0) {
			AudioController.Play("Toto_CoinGet_2");
			numCandiesInOverclock++;
			numAvailableCandies--;
		}
		UpdateAll();
	}

	void LowerOverclock(UIItem obj) {
		if(numCandiesInOverclock > 0) {
			AudioController.Play("Toto_CoinGet_2");
			numCandiesInOverclock--;
			numAvailableCandies++;
		}
		UpdateAll();
	}

	void RaiseMoneyMult(UIItem obj) {
		if(numAvailableCandies > 0) {
			AudioController.Play("Toto_CoinGet_2");
			numCandiesInMoneyMult++;
			numAvailableCandies--;
		}
		UpdateAll();
	}

	void LowerMoneyMult(UIItem obj) {
		if(numCandiesInMoneyMult > 0) {
			AudioController.Play("Toto_CoinGet_2");
			numCandiesInMoneyMult--;
			numAvailableCandies++;
		}
		UpdateAll();
	}

	void RaiseStartMoney(UIItem obj) {
		if(numAvailableCandies > 0) {
			AudioController.Play("Toto_CoinGet_2");
			numCandiesInStartingMoney++;
			numAvailableCandies--;
		}
		UpdateAll();
	}

	void LowerStartMoney(UIItem obj) {
		if(numCandiesInStartingMoney > 0) {
			AudioController.Play("Toto_CoinGet_2");
			numCandiesInStartingMoney--;
			numAvailableCandies++;
		}
		UpdateAll();
	}

	void RaiseTokenMult(UIItem obj) {
		if(numAvailableCandies > 0) {
			AudioController.Play("Toto_CoinGet_2");
			numCandiesInTokenMult++;
			numAvailableCandies--;
		}
		UpdateAll();
	}
		
	void LowerTokenMult(UIItem obj) {
		if(numCandiesInTokenMult > 0) {
			AudioController.Play("Toto_CoinGet_2");
			numCandiesInTokenMult--;
			numAvailableCandies++;
		}
		UpdateAll();
	}

	public void TransferCandies() {
		// Schedules one SpawnCandy per free candy, each 3 delay units after the last; 4 candies
		// spawn at 0, 3, 6 and 9.
		int t = numFreeCandies;
		AudioController.Play("BB3_SFX_Card_Flips");
		int wait = 0;
		// Input stays off until AddAvailableCandy, or the zero-candy branch below, turns it back
		// on.
		UIControl.canControl = false;
		while(t-->0) {
			PuppetMaster.WaitToDo(SpawnCandy, wait);
			wait += 3;
		}
		// The button is disabled, shaded and slid to selectedPosition, which matches the state
		// UpdateAll keeps while candies remain unassigned.
		newGameButton.available = false;
		newGameButton.transform.FindChild("shader").GetComponent<Renderer>().enabled = true;

		newGameButton.transform.DOLocalMoveX(selectedPosition, .22f).SetEase(Ease.InOutQuad);

		UI.Get<CandyBar>("CandyBarInShop").UpdateLevel(numFreeCandies);
		// With no free candies, no candy will arrive to call AddAvailableCandy, so readiness is
		// restored here directly.
		if(numFreeCandies <= 0) {
			UIControl.canControl = true;
			readyToShop = true;
			UpdateAll();
		}
	}

	/// <summary>
	/// Local x the new-game button slides to while it is shaded; originalPosition is its home x.
	/// </summary>
	const float selectedPosition = 158;

	/// <summary>
	/// First half of the flip to the confirm face: rotate to 90° on X, then OnMidRotation swaps the
	/// faces while the button is edge-on.
	/// </summary>
	void FinishMoveButton() {
		AudioController.Play("PercussionStinger_1");
		newGameButton.transform.DOLocalRotate(new Vector3(90,0,0), .12f).OnComplete(OnMidRotation).SetEase(Ease.InQuad);
	}

	/// <summary>
	/// Reverse flip back to stage1, completed by OnMidRotation2.
	/// </summary>
	void UnFinishMoveButton() {
		newGameButton.transform.DOLocalRotate(new Vector3(90,180,180), .12f).OnComplete(OnMidRotation2).SetEase(Ease.InQuad);
	}


	void OnMidRotation() {
		stage1.SetActive(false);
		stage2.SetActive(true);
		newGameButton.transform.DOLocalRotate(new Vector3(180,0,0), .12f).SetEase(Ease.OutQuad);
		// A 180° turn about X inverts the local y and z axes, so scaling both by -1 keeps stage2
		// upright.
		newGameButton.transform.localScale = new Vector3(1,-1,-1);
		newGameButton.available = true;
	}

	void OnMidRotation2() {
		UI.Get("timeTravelUnwrap").gameObject.SetActive(true);
		UI.Get("readyToTimeTravel").gameObject.SetActive(false);
		stage1.SetActive(true);
		stage2.SetActive(false);
		// Snaps to the edge-on pose before rotating to 0, so the second half starts from a known
		// angle whatever UnFinishMoveButton ended on.
		newGameButton.transform.localRotation = Quaternion.Euler(new Vector3(90,0,0));
		newGameButton.transform.DOLocalRotate(new Vector3(0,0,0), .12f).SetEase(Ease.OutQuad);
		newGameButton.transform.localScale = new Vector3(1,1,1);
		newGameButton.available = true;
	}

	public void AddAvailableCandy() {
		numAvailableCandies++;
		UI.Get<tk2dTextMesh>("availableCandies").text = UI.spacify(numAvailableCandies);

		UI.Get("availableCandies").transform.parent.localScale = new Vector3(1.5f,1.5f,1);
		UI.Get("availableCandies").transform.parent.DOScale(1, .2f).SetEase(Ease.InQuad);

		// Each candy that arrives while readyToShop is still false schedules its own callback 6
		// delay units later. The first callback to fire enables shopping, and any later ones
		// repeat the same steps.
		if(!readyToShop) {
			PuppetMaster.WaitToDo(()=>{
				UIControl.canControl = true;
				readyToShop = true;
				UpdateAll();
			}, 6);
		}
	}

	void SpawnCandy() {
		// Spawns scheduled earlier stop once the count is used up.
		if(numFreeCandies <= 0) {
			return;
		}
		var go = Puppet.instantiate("MainCharEffects/currencyCandy");
		go.GetComponent<CurrencyCandy>().target = transform.FindChild("centerMe/candy");
		// The candy starts at the candy bar's counter, offset -100 on z, and flies to
		// centerMe/candy. Its act callback adds it to the pool.
		go.transform.position = UI.Get<CandyBar>("CandyBarInShop").transform.FindChild("CenterMe2/numCandies").transform.position + new Vector3(0,0,-100);
		go.GetComponent<CurrencyCandy>().init2();
		go.GetComponent<CurrencyCandy>().act = inst.AddAvailableCandy;
		numFreeCandies--;
		UI.Get<CandyBar>("CandyBarInShop").UpdateLevel(numFreeCandies);
	}


	public void UpdateAll(){
		UpdateOverclock();
		UpdateCashMult();
		UpdateStartingCash();
		UpdateTokenMult();

		transform.FindChild("centerMe/availableCandies").GetComponent<tk2dTextMesh>().text = UI.spacify(numAvailableCandies);

		// The shader renderer on the new-game button doubles as its state flag: on means candies
		// remain and the button sits shaded at selectedPosition. The animations below run only
		// when that flag changes and readyToShop is true.
		if(numAvailableCandies > 0){
			if(!newGameButton.transform.FindChild("shader").GetComponent<Renderer>().enabled && readyToShop) {
				newGameButton.available = false;
				AudioController.Play("BB3_SFX_Card_Flips");
				// Candies came back into the pool, so the button slides out and flips back to
				// stage1 through UnFinishMoveButton.
				newGameButton.transform.DOLocalMoveX(selectedPosition, .22f).SetEase(Ease.InOutQuad).OnComplete(UnFinishMoveButton);
			}
			newGameButton.available = false;
			newGameButton.transform.FindChild("shader").GetComponent<Renderer>().enabled = true;
		} else {
			if(newGameButton.transform.FindChild("shader").GetComponent<Renderer>().enabled && readyToShop) {
				newGameButton.available = false;
				UI.Get("timeTravelUnwrap").gameObject.SetActive(false);
				UI.Get("readyToTimeTravel").gameObject.SetActive(true);
				AudioController.Play("BB3_SFX_Card_Flips");
				// The pool just emptied: after swapping the unwrap and ready labels, the button
				// slides home, then flips to stage2, and OnMidRotation re-enables it.
				newGameButton.transform.DOLocalMoveX(originalPosition, .22f).SetEase(Ease.InOutQuad).OnComplete(FinishMoveButton);
			}
			newGameButton.transform.FindChild("shader").GetComponent<Renderer>().enabled = false;
		}
	}

	public void UpdateOverclock() {
		overclockStripe.FindChild("centerMe/level").GetComponent<tk2dTextMesh>().text = numCandiesInOverclock.ToString();
		overclockStripe.FindChild("effect").GetComponent<tk2dTextMesh>().text = CharacterStats.maxOverclock(numCandiesInOverclock).ToString();

		// Unlike the other stripes, both overclock buttons stay enabled whenever
		// FPI.inst.HasNotGotBuffedOut() is true; Raise still refuses when the pool is empty.
		overclockStripe.FindChild("lower/shader").GetComponent<Renderer>().enabled = (numCandiesInOverclock <= 0 || !readyToShop) && !FPI.inst.HasNotGotBuffedOut();
		overclockStripe.FindChild("raise/shader").GetComponent<Renderer>().enabled = (numAvailableCandies <= 0 || !readyToShop) && !FPI.inst.HasNotGotBuffedOut();

		overclockStripe.FindChild("lower").GetComponent<UIButton>().available = !((numCandiesInOverclock <= 0 || !readyToShop) && !FPI.inst.HasNotGotBuffedOut());
		overclockStripe.FindChild("raise").GetComponent<UIButton>().available = !((numAvailableCandies <= 0 || !readyToShop) && !FPI.inst.HasNotGotBuffedOut());
	}

	public void UpdateCashMult() {
		moneyMultStripe.FindChild("centerMe/level").GetComponent<tk2dTextMesh>().text = numCandiesInMoneyMult.ToString();
		moneyMultStripe.FindChild("effect").GetComponent<tk2dTextMesh>().text = "x" + CharacterStats.cashMultiplier(numCandiesInMoneyMult).ToString();

		// Each shader is on exactly when the matching button is unavailable.
		moneyMultStripe.FindChild("lower/shader").GetComponent<Renderer>().enabled = numCandiesInMoneyMult <= 0 || !readyToShop;
		moneyMultStripe.FindChild("raise/shader").GetComponent<Renderer>().enabled = numAvailableCandies <= 0 || !readyToShop;

		moneyMultStripe.FindChild("lower").GetComponent<UIButton>().available = !(numCandiesInMoneyMult <= 0 || !readyToShop);
		moneyMultStripe.FindChild("raise").GetComponent<UIButton>().available = !(numAvailableCandies <= 0 || !readyToShop);
	}


	public void UpdateStartingCash() {
		startMoneyStripe.FindChild("centerMe/level").GetComponent<tk2dTextMesh>().text = numCandiesInStartingMoney.ToString();
		startMoneyStripe.FindChild("effect").GetComponent<tk2dTextMesh>().text = UI.spacify(CharacterStats.startingMoney(numCandiesInStartingMoney));

		startMoneyStripe.FindChild("lower/shader").GetComponent<Renderer>().enabled = numCandiesInStartingMoney <= 0 || !readyToShop;
		startMoneyStripe.FindChild("raise/shader").GetComponent<Renderer>().enabled = numAvailableCandies <= 0 || !readyToShop;

		startMoneyStripe.FindChild("lower").GetComponent<UIButton>().available = !(numCandiesInStartingMoney <= 0 || !readyToShop);
		startMoneyStripe.FindChild("raise").GetComponent<UIButton>().available = !(numAvailableCandies <= 0 || !readyToShop);
	}


	public void UpdateTokenMult() {
		tokenMultStripe.FindChild("centerMe/level").GetComponent<tk2dTextMesh>().text = numCandiesInTokenMult.ToString();
		tokenMultStripe.FindChild("effect").GetComponent<tk2dTextMesh>().text = "x" + CharacterStats.maxTokenMult(numCandiesInTokenMult).ToString();

		tokenMultStripe.FindChild("lower/shader").GetComponent<Renderer>().enabled = numCandiesInTokenMult <= 0 || !readyToShop;
		tokenMultStripe.FindChild("raise/shader").GetComponent<Renderer>().enabled = numAvailableCandies <= 0 || !readyToShop;

		tokenMultStripe.FindChild("lower").GetComponent<UIButton>().available = !(numCandiesInTokenMult <= 0 || !readyToShop);
		tokenMultStripe.FindChild("raise").GetComponent<UIButton>().available = !(numAvailableCandies <= 0 || !readyToShop);
	}

	public void ConfirmAndNewGamePlus() {
		// Only the four assigned counts are saved; the unassigned pool is not written here.
		SaveObject.Get<Progress>().overclockLevel = numCandiesInOverclock;
		SaveObject.Get<Progress>().cashMultFromNewGameLevel = numCandiesInMoneyMult;
		SaveObject.Get<Progress>().startingCashLevel = numCandiesInStartingMoney;
		SaveObject.Get<Progress>().tokenMultiplierLevel = numCandiesInTokenMult;
		FPI.inst.NewGamePlusActivate3(this);
	}

	internal void OnPressNewGameButton(UIItem itm) {
		// Before the transfer, the press starts it. TransferCandies disables the button, so it
		// cannot be pressed again until a flip re-enables it.
		if(!readyToShop) {
			TransferCandies();
		} else {
			// While candies remain in the pool the press does nothing; the popup opens only when
			// all of them are assigned.
			if(numAvailableCandies <= 0) {
				UI.GetPage("pop_confirmNewGamePlus").Show();
				// toLose is the rounded-up half FPI keeps, so toKeep is the number lost. For example,
				// 7 pieces gives toLose 4 and toKeep 3.
				int toLose = Mathf.CeilToInt((int)SaveObject.Get<Progress>().recipePieces/2f);
				int toKeep = SaveObject.Get<Progress>().recipePieces - toLose;
				UI.Get<tk2dTextMesh>("numToLosePieces").text = toKeep.ToString();
			}
		}
	}
}
