/*
 * Drives a gauge that fills with dust, or with points in time attack, and awards candies on each
 * level-up. UpdateGauge either snaps the display or starts a 0.3 s tween. When a level is crossed,
 * the gauge fills to the threshold, BeginNextLevel drains it to zero, and BeginNextLevelFinish
 * raises currentLevel and flies one or two CandyForBar sprites into the counter. It then calls
 * UpdateGauge again with the stored targets, so several levels chain one at a time. The busy flag
 * blocks new tweens during the drain, and FinishUpdateGauge ends the chain by giving back UI
 * control.
 */
using UnityEngine;
using DG.Tweening;

public class CandyBar : MonoBehaviour {

	tk2dClippedSprite gauge;
	tk2dTextMesh dustLeft;
	tk2dTextMesh numCandies;
	/// <summary>
	/// currentLevel and currentDust are the displayed values, which the tweens move toward
	/// targetLevel and targetDust.
	/// </summary>
	int currentLevel = 0;
	long currentDust;


	int targetLevel;
	long targetDust;

	/// <summary>
	/// Subtracted from the shown candy count, so numCandies shows currentLevel, or twice it with
	/// dc, minus this.
	/// </summary>
	int levelsToRemove;

	bool busy;

	Tweener twe;
	public bool isTimeAttack;

	Color originalColor;

	/// <summary>
	/// Time-attack levels taken off currentLevel before DustNeeded is looked up; refreshed from
	/// Progress on every UpdateGauge call.
	/// </summary>
	int timeAttackRemove;

	void Awake() {
		gauge = transform.FindChild("gauge").GetComponent<tk2dClippedSprite>();
		dustLeft = transform.FindChild("gauge/CenterMe/dustLeft").GetComponent<tk2dTextMesh>();
		numCandies = transform.FindChild("CenterMe2/numCandies").GetComponent<tk2dTextMesh>();
		originalColor = gauge.color;

		if(transform.FindChild("x2") != null) {
			transform.FindChild("x2").localScale = new Vector3(0f, 0f, 0f);
		}
	}

	public void UpdateGauge(int level, int levelsToRemove, long dust, bool instant = true) {
		timeAttackRemove = (int)SaveObject.Get<Progress>().timeAttackTotalLevel;
		this.levelsToRemove = levelsToRemove;

		if(instant) {
			currentLevel = targetLevel = level;
			currentDust = targetDust = dust;
			UpdateGaugeInstant();
		} else {
			targetLevel = level;
			targetDust = dust;

			// While busy, the new targets are only stored; the chained UpdateGauge call after the
			// candy animation picks them up.
			if(!busy) {
				if(twe != null) {
					twe.Kill();
				}

				if(isTimeAttack) {
					// In time attack, dust above the level's point cost forces a level-up and
					// targetDust keeps only the surplus; for example, 150 points against a cost of
					// 100 leaves 50 for the next level.
					if(dust > ShopStats.PointsNeededTimeAttack((int)SaveObject.Get<Progress>().timeAttackTotalLevel)) {
						level = currentLevel + 1;
						targetDust -= ShopStats.PointsNeededTimeAttack((int)SaveObject.Get<Progress>().timeAttackTotalLevel);
					}

					// On a level-up, the gauge fills to the full cost and then runs
					// BeginNextLevel; otherwise it tweens straight to targetDust and finishes.
					if(level > currentLevel) {
						twe = DOTween.To(() => currentDust, x => currentDust = x, ShopStats.PointsNeededTimeAttack((int)SaveObject.Get<Progress>().timeAttackTotalLevel), 0.3f).SetEase(Ease.InOutSine).OnComplete(BeginNextLevel).OnUpdate(UpdateGaugeInstant);
						return;
					} else {
						//update current
						twe = DOTween.To(() => currentDust, x => currentDust = x, targetDust, 0.3f).SetEase(Ease.InOutSine).OnComplete(FinishUpdateGauge).OnUpdate(UpdateGaugeInstant);
						return;
					}
				} else if(level > currentLevel) {
					twe = DOTween.To(() => currentDust, x => currentDust = x, ShopStats.DustNeeded(currentLevel - timeAttackRemove), 0.3f).SetEase(Ease.InOutSine).OnComplete(BeginNextLevel).OnUpdate(UpdateGaugeInstant);
					return;
				} else {
					//update current
					twe = DOTween.To(() => currentDust, x => currentDust = x, targetDust, 0.3f).SetEase(Ease.InOutSine).OnComplete(FinishUpdateGauge).OnUpdate(UpdateGaugeInstant);
				}
			}
		}
	}

	void FinishUpdateGauge() {
		Master.caller.Call("finishUpdateDustGauge");
		twe = null;
		// If control was locked, the free-candy count is recomputed before control is handed back.
		if(!UIControl.canControl) {
			NewGamePlusShop.numFreeCandies = FPI.GetAmountOfFreeCandies();
		}

		UIControl.canControl = true;
	}

	void BeginNextLevel() {
		// Set before the drain so that UpdateGauge calls arriving meanwhile only store targets and
		// start no competing tween.
		busy = true;
		if(twe != null) {
			twe.Kill();
		}

		twe = null;
		dustLeft.transform.parent.gameObject.SetActive(false);
		gauge.DOSpriteColor(Color.white, 0.1f);
		twe = DOTween.To(() => currentDust, x => currentDust = x, 0L, 0.5f).SetEase(Ease.InQuad).SetDelay(0.2f).OnComplete(BeginNextLevelFinish).OnUpdate(UpdateGaugeInstant);
		AudioController.Play("Toto_powerup_appear_000");
		Master.caller.Call("newLevel");
	}

	void BeginNextLevelFinish() {
		if(isTimeAttack) {
			// Time attack pays the level cost out of the saved points and advances the saved
			// level. Reaching level 6, and separately level 4, each unlock something once, guarded
			// by their saved flags.
			SaveObject.Get<Progress>().timeAttackTotalPoints -= ShopStats.PointsNeededTimeAttack((int)SaveObject.Get<Progress>().timeAttackTotalLevel);
			SaveObject.Get<Progress>().timeAttackTotalLevel += 1;

			if((int)SaveObject.Get<Progress>().timeAttackTotalLevel >= 6 && !SaveObject.Get<Progress>().opponents6Available) {
				SaveObject.Get<Progress>().opponents6Available = true;
				UI.Get<UIBBPopup>("pop_forDebrief", true).Show("unlock opponents 5 title", "op fly title", "unlock opponents 6 desc", "ui_icon_large_opponent_fly");
			}

			MissionMaster2.Set("timeAttackComplete", (int)SaveObject.Get<Progress>().timeAttackTotalLevel);

			if((int)SaveObject.Get<Progress>().timeAttackTotalLevel >= 4 && SaveObject.Get<Progress>().gummyBoostAvailable == false) {
				SaveObject.Get<Progress>().gummyBoostAvailable = true;
				UI.Get<UIBBPopup>("pop_forDebrief", true).Show("bb gummyboost unlock", "bb gummyboost title", "bb gummyboost desc", "ui_icon_large_bb_gummyspeed");
			}
		}

		currentLevel++;

		gauge.color = originalColor;
		dustLeft.transform.parent.gameObject.SetActive(true);

		busy = false;
		// This local shadows the field twe, so the scale tween assigned below is never stored in
		// the field.
		Tweener twe = null;
		Vector3 originalPos = transform.position;
		transform.DOMoveX(transform.position.x - 30f, 0.15f).SetEase(Ease.OutQuart);
		// With dc set, each level gives two candies, so the counter steps to currentLevel*2 -
		// levelsToRemove - 1 and then to currentLevel*2 - levelsToRemove; for example, level 3
		// with 1 removed shows 4, then 5.
		if(SaveObject.Get<KongStats>().dc) {
			GameObject go = Puppet.instantiate("candyForBar");
			go.transform.parent = transform;
			go.GetComponent<CandyForBar>().Go(()=> {
				numCandies.text = UI.spacify(currentLevel * 2 - levelsToRemove - 1);
				twe = numCandies.transform.parent.DOScale(1f, 0.2f);
				numCandies.transform.parent.localScale = new Vector3(1.5f, 1.5f, 1f);
			});

			PuppetMaster.WaitToDo(()=> {
				go = Puppet.instantiate("candyForBar");
				go.transform.parent = transform;
				go.GetComponent<CandyForBar>().Go(()=> {
					numCandies.text = UI.spacify(currentLevel * 2 - levelsToRemove);
					numCandies.transform.parent.localScale = new Vector3(1.5f, 1.5f, 1f);
					numCandies.transform.parent.DOScale(1f, 0.2f);

					// When candiesTotal plus the time-attack level is at most 1, a popup is shown.
					// The next gauge step then waits for "finishedPopup", and that listener
					// cancels itself once it fires.
					if(SaveObject.Get<Progress>().candiesTotal + SaveObject.Get<Progress>().timeAttackTotalLevel <= 1) {
						PuppetMaster.WaitToDo(()=> {
							UI.GetPage("pop_candyReceived").Show();
						}, 15);
						PuppetMaster.CancelWaitToDo("canContinueShotgun");
						Master.caller.Listen("finishedPopup", ()=> {
							PuppetMaster.WaitToDo(()=> {
								UpdateGauge(targetLevel, levelsToRemove, targetDust, false);
								Master.caller.CancelListen("finishedPopup");
							}, 20);
						});
					} else {
						PuppetMaster.WaitToDo(()=> {
							UpdateGauge(targetLevel, levelsToRemove, targetDust, false);
						}, 20);
					}

					// The bar slides back only after the second candy lands.
					transform.DOMoveX(originalPos.x, 0.25f).SetEase(Ease.OutBack);
					if(transform.FindChild("x2") != null) {
						transform.FindChild("x2").localScale = new Vector3(0f, 0f, 0f);
						transform.FindChild("x2").DOScale(1.5f, 0.4f).SetEase(Ease.OutBack);
						transform.FindChild("x2").DOScale(0f, 0.2f).SetEase(Ease.InBack).SetDelay(1f);
						AudioController.Play("BB3_SFX_Card_Flip_Celebration_03");
						Puppet.instantiate("ui/cardSparkles", numCandies.transform.position - new Vector3(0f, 0f, 70f));
					}
				});
				twe.Kill();
			}, 9);
		} else {
			// Without dc, a level gives one candy, shown as currentLevel - levelsToRemove.
			GameObject a = Puppet.instantiate("candyForBar");
			a.transform.parent = transform;
			a.GetComponent<CandyForBar>().Go(()=> {
				numCandies.text = UI.spacify(currentLevel - levelsToRemove);
				numCandies.transform.parent.localScale = new Vector3(1.5f, 1.5f, 1f);
				if(SaveObject.Get<Progress>().candiesTotal + SaveObject.Get<Progress>().timeAttackTotalLevel <= 1) {
					PuppetMaster.WaitToDo(()=> {
						UI.GetPage("pop_candyReceived").Show();
					}, 15);
					PuppetMaster.CancelWaitToDo("canContinueShotgun");
					Master.caller.Listen("finishedPopup", ()=> {
						PuppetMaster.WaitToDo(()=> {
							UpdateGauge(targetLevel, levelsToRemove, targetDust, false);
							Master.caller.CancelListen("finishedPopup");
						}, 20);
					});
				} else {
					PuppetMaster.WaitToDo(()=> {
						UpdateGauge(targetLevel, levelsToRemove, targetDust, false);
					}, 20);
				}

				numCandies.transform.parent.DOScale(1f, 0.2f);
				transform.DOMoveX(originalPos.x, 0.25f).SetEase(Ease.OutBack);
			});
		}
	}

	void UpdateOnlyGauge() {
		// In time attack, need is replaced by the point cost of the saved level; need must be
		// nonzero for the division below.
		long need = ShopStats.DustNeeded(currentLevel - timeAttackRemove);
		if(isTimeAttack) {
			need = ShopStats.PointsNeededTimeAttack((int)SaveObject.Get<Progress>().timeAttackTotalLevel);
		}

		// The fill fraction is computed in integer thousandths; for example, 250 of 1000 dust
		// gives 250 / 1000 = 0.25 of the clip width.
		float ammount = ((long)currentDust * 1000L / need) / 1000f;
		gauge.clipTopRight = new Vector2(ammount, 1f);


		// Time attack shows a level label instead of the dust still needed.
		if(isTimeAttack) {
			dustLeft.text = I2.Loc.LocalizationManager.GetTermTranslation("timeattacklvl") + SaveObject.Get<Progress>().timeAttackTotalLevel;
		} else {
			dustLeft.text = UI.spacify((need - currentDust)) + " " + I2.Loc.LocalizationManager.GetTermTranslation("time travel exp bar desc");
		}
	}

	void UpdateGaugeInstant() {
		if(SaveObject.Get<KongStats>().dc) {
			numCandies.text = UI.spacify((currentLevel * 2 - levelsToRemove));
		} else {
			numCandies.text = UI.spacify(currentLevel - levelsToRemove);
		}
		UpdateOnlyGauge();
	}

	/// <summary>
	/// Overwrites only the counter text and leaves the gauge and stored levels untouched.
	/// </summary>
	internal void UpdateLevel(int numFreeCandies) {
		numCandies.text = UI.spacify(numFreeCandies);
	}
}
