/*
 * Resolves the main character's contacts with enemies, enemy victims, ring opponents, barrels and
 * cash bags, and runs the end-of-run sequence with its optional chili revival. Attack sorts each
 * collision by type. Enemies go to the current state's OnCollideWithEnemy, and the helpers here
 * (AttackEnemy, StompOnEnemy, EffectivelyLandOnEnemy, landOnGummy) decide between stomping,
 * landing, smashing and rewards. Timing runs through pup and GameMaster.allPlaysPuppet, using
 * named updates, tweens and WaitToDo tick delays. endOfRound disables control and collision and
 * picks a path from its reason string; it may schedule UseChiliBomb, and EndChili either
 * relaunches the character or re-enters endOfRound on the last boss.
 */
using System.Collections.Generic;
using Chronos;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using UnityEngine;

public partial class MainChar : BasicSimpleEntity
{
	/// <summary>
	/// Stops the per-frame hook update and cancels the hook tween and the pending hook begin,
	/// finish and rocket callbacks by name, so none of them run after the hook ends.
	/// </summary>
	private void finishHookUpdates()
	{
		pup.SetUpdate(null, "hookUpdate");
		pup.CancelTween("hookTween");
		pup.CancelWaitToDo("hookFinish");
		pup.CancelWaitToDo("hookBegin");
		pup.CancelWaitToDo("showPineRockets");
	}

	public void forcesUpdate()
	{
		updateGravity();
		// Bison and beast forms switch to a fall stomp once vY drops below fallStompPoint, unless
		// a stomp is already running.
		if (vY < fallStompPoint && !stomping && !fallStomping && (isBison || isBeast) && inNormalState)
		{
			fallStomping = true;
		}
		if (vY < 25f && inDoorMode && !isDead && !stomping && inNormalState)
		{
			playAnim("attackDoor");
		}
		if (inDoorMode && inNormalState && !isDead)
		{
			// Spin builds by -2.5 per frame while alreadyParticling2 holds. Otherwise the rolling
			// branch rotates by vR and then decays it by 0.84 per frame. Example: vR -10 rotates
			// -10 and becomes -8.4. Once vR rises above -2.5, the spin stops and the rotation
			// resets.
			if (alreadyParticling2)
			{
				rolling = true;
				vR -= 2.5f;
			}
			// Cotton candy cancels any spin outright, whatever rolling was.
			if (inCottonCandy)
			{
				vR = 0f;
				myTrans.rotation = Quaternion.identity;
				rolling = false;
			}
			else if (rolling)
			{
				myTrans.Rotate(new Vector3(0f, 0f, vR));
				if (vR > -2.5f)
				{
					vR = 0f;
					rolling = false;
					myTrans.rotation = Quaternion.identity;
				}
				vR *= 0.84f;
			}
			else
			{
				vR = 0f;
				myTrans.rotation = Quaternion.identity;
			}
		}
		// When falling begins, only the door-mode branch sets switchedAttack here; the other
		// branch reports goDown and restores the normal stance.
		if (vY < 0f && !switchedAttack && !stomping && !isDead && !hurted && inNormalState)
		{
			if (inDoorMode)
			{
				playAnim("attackDoor");
				switchedAttack = true;
			}
			else
			{
				MissionMaster2.Call("goDown");
				ChangeNormalStance();
			}
		}
	}

	/// <summary>
	/// Sets the time scale at once and cancels any pending "time" job. After timeSustain ticks it
	/// tweens back to 1 over timeFade. TouchOpponent uses (0.05, 4, 0.05) for a brief freeze on a
	/// critical hit.
	/// </summary>
	public void SlowMoInstant(float timeScale, int timeSustain, float timeFade)
	{
		// Fetched lazily here only; SlowMoFade and changeTimeScale use clock as it stands, with no
		// such fallback.
		if (clock == null)
		{
			clock = GlobalClock.theClock;
		}
		GameMaster.allPlaysPuppet.CancelTween("time");
		clock.localTimeScale = timeScale;
		GameMaster.allPlaysPuppet.WaitToDo(delegate
		{
			GameMaster.allPlaysPuppet.Tween("time", clock.DOTimeScale(1f, timeFade));
		}, timeSustain, "time");
	}

	/// <summary>
	/// The sustain delay counts from this call, not from the end of the fade-in. With fadeIn 1 and
	/// sustain 0, the restore tween starts while the fade-in is still running.
	/// </summary>
	public void SlowMoFade(float timeScale, int timeSustain, float timeFadeIn, float timeFadeOut)
	{
		GameMaster.allPlaysPuppet.Tween("time", clock.DOTimeScale(timeScale, timeFadeIn));
		GameMaster.allPlaysPuppet.WaitToDo(delegate
		{
			GameMaster.allPlaysPuppet.Tween("time", clock.DOTimeScale(1f, timeFadeOut));
		}, timeSustain, "time");
	}

	public void changeTimeScale(float timeScale, float timeFade)
	{
		GameMaster.allPlaysPuppet.Tween("time", clock.DOTimeScale(timeScale, timeFade));
	}

	public void AttackEnemy(BasicEnemy enem, string colIdentity, bool victimProxy = false)
	{
		// A pollo or beast stomping a ground enemy while holding back gets a special (except from
		// police) and calls getPollod, bypassing the rules below.
		if ((isPollo || isBeast) && stomping && enem.isGroundEnemy && holdingBackStomp1)
		{
			if (enem.specialEffect != SpecialEnemyType.police)
			{
				EnterSpecial(enem);
			}
			enem.getPollod();
		}
		else if (!(!(currentState is MainCharStatePogo) && !(currentState is MainCharStateInfiniteStomp) && vY >= 0f && !GameHelper.instance.sliding && enem.isGroundEnemy && (enem.specialEffect != SpecialEnemyType.police || !(vY < 0f)) && enem.specialEffect != SpecialEnemyType.goodPolice && enem.specialEffect != SpecialEnemyType.cash && enem.specialEffect != SpecialEnemyType.explosive && !canGoUnder && !inHoneyPot))
		{
			if (inCottonCandy)
			{
				enem.getSmashed();
				enem.die();
			}
			else if (!enem.invincible)
			{
				touchedEnemy = enem;
				bool flag = false;
				// Stomp requires stomping, or fall stomping below y -450. The last clause sends a
				// pollo or beast stomping a ground enemy to the landing branch instead.
				if ((stomping || (fallStomping && y < -450f)) && !(currentState is MainCharStateInfiniteStomp) && (inNormalState || enem.isGroundEnemy) && (!isPollo && !isBeast || (!stomping || !enem.isGroundEnemy)))
				{
					StompOnEnemy(enem);
				}
				else
				{
					inStompCooldownSteppedOnGummy = true;
					StompCooldown(2);
					attackedSomeone = true;
					if (!flag && !victimProxy)
					{
						// While a hook is held, a higher-priority enemy overrides it through a
						// normal landing. Otherwise the enemy is smashed in passing and pays a
						// special or gold.
						if (hookEnem != null && (isPineapple || (isBeast && !holdingBackStomp1)))
						{
							if (enem.priority > hookEnem.priority)
							{
								EffectivelyLandOnEnemy(enem);
							}
							else
							{
								if (enem.specialEffect == SpecialEnemyType.goodPolice || enem.specialEffect == SpecialEnemyType.cash || enem.specialEffect == SpecialEnemyType.airCash || enem.specialEffect == SpecialEnemyType.explosive || enem.specialEffect == SpecialEnemyType.airExplosive)
								{
									EnterSpecial(enem);
								}
								else
								{
									receiveGolds(enem.cashToGive);
								}
								enem.getSmashed();
							}
						}
						else
						{
							EffectivelyLandOnEnemy(enem);
						}
					}
					if (currentState is MainCharStateInfiniteStomp && stomping && enem.specialEffect != SpecialEnemyType.none)
					{
						EnterSpecial(enem);
					}
					// touchedEnemy stays set for 8 ticks after contact, then clears.
					pup.WaitToDo(delegate
					{
						touchedEnemy = null;
					}, 8, "nullTouchEnem");
				}
			}
		}
	}

	private void EffectivelyLandOnEnemy(BasicEnemy enem)
	{
		// Ground enemies are queued in touchedEnems and resolved by a zero-delay WaitToDo that
		// picks one through checkEnemyToKill. Air enemies, or ground enemies met while sliding,
		// land at once unless already dead. A stomp or fall stomp on a ground enemy does nothing
		// here.
		if (enem.isGroundEnemy && !GameHelper.instance.sliding)
		{
			if (!stomping && !fallStomping)
			{
				// A held stomp press is released before the landing is queued.
				if (holdingBackStomp1)
				{
					Unclick(true);
				}
				touchedEnems.Add(enem);
				pup.WaitToDo(delegate
				{
					landOnGummy(checkEnemyToKill());
				}, 0, "checkEnemyToKill");
			}
		}
		else if (!enem.isDead)
		{
			landOnGummy(enem);
		}
	}

	public void StompOnEnemy(BasicEnemy enem)
	{
		if (fallStomping && !isBeast)
		{
			MissionMaster2.Call("freeFallStomp");
		}
		hurted = false;
		wasStomping = true;
		playAnim("att1");
		// With an active hook on pineapple or a non-holding beast, a higher-priority enemy cancels
		// both the hook and the stomp. Hitting the hooked enemy itself just advances it by its own
		// vX.
		if ((isPineapple || (isBeast && !holdingBackStomp1)) && (bool)enem && !(currentState is MainCharStateInfiniteStomp) && hookEnem != null)
		{
			if (hookEnem == null || enem.priority > hookEnem.priority)
			{
				if (hookEnem != null)
				{
					hookEnem.StopHooked();
				}
				hookEnem = null;
				HookFinish(false);
				stomping = false;
				hooking = false;
				playAnim("att1");
			}
			else if (hookEnem == enem)
			{
				enem.x += enem.vX;
			}
		}
		else if (!enem.isGroundEnemy)
		{
			Explosion.enemsTouched.Add(enem);
			LandStomp();
		}
		else
		{
			stompedOnSomeone = true;
			Explosion.enemsTouched.Add(enem);
			pup.WaitToDo(Explosion.resetEnemsTouched, 10);
		}
	}

	public void AttackEnemyMass(BasicEnemy enem, string colIdentity)
	{
		enem.getExploded();
	}

	protected override void Attack(Base colliding, string colIdentity)
	{
		// Set when a victim was reverted to an enemy in this call, and passed to
		// OnCollideWithEnemy.
		bool flag = false;
		if (colliding is EnemyVictim)
		{
			// In the honey pot state, victims are collected rather than smashed and are not
			// reverted.
			if (!(currentState is MainCharStateHoneyPot))
			{
				if (currentState is MainCharStatePogo)
				{
					currentState.OnLandOnGummy(null);
				}
				((EnemyVictim)colliding).GetSmashed();
				// colliding is replaced by the reverted enemy so the BasicEnemy branch below
				// handles it in the same call.
				colliding = ((EnemyVictim)colliding).RevertToEnemy();
				flag = true;
				if (stomping)
				{
					LandStomp();
				}
			}
			else
			{
				((MainCharStateHoneyPot)currentState).AddToCollection((EnemyVictim)colliding);
			}
		}
		if (colliding is BasicEnemy)
		{
			BasicEnemy basicEnemy = (BasicEnemy)colliding;
			// Hooked or dead enemies are skipped. While stomping, ground enemies are ignored
			// unless the character is pollo or beast.
			if (!basicEnemy.hooked && (!stomping || !basicEnemy.isGroundEnemy || isPollo || isBeast) && !basicEnemy.isDead)
			{
				currentState.OnCollideWithEnemy(basicEnemy, colIdentity, flag);
			}
		}
		else if (colliding is BasicRingOpponent)
		{
			// touchedOpponent makes the opponent hit register once, even if the collision repeats.
			if (!touchedOpponent)
			{
				touchedOpponent = true;
				TouchOpponent(colliding as BasicRingOpponent, colIdentity);
			}
		}
		else if (colIdentity == "barrel")
		{
			TouchedABarrel(colliding as BasicSimpleEntity);
		}
		else if (colIdentity == "cashbag")
		{
			TouchACashbag(colliding as BasicSimpleEntity);
		}
	}

	private void TouchACashbag(BasicSimpleEntity basicSimpleEntity)
	{
		AudioController.Play("BB3_SFX_Cash_Squash");
		MissionMaster2.Call("PricklyCashCaught");
		// A pending quitSpecial is pushed back by 30 ticks, so catching cash extends the running
		// special.
		if (pup.GetWaitToDo("quitSpecial") != null)
		{
			pup.GetWaitToDo("quitSpecial").time += 30f;
		}
		receiveCashBag(basicSimpleEntity.transform, GummyStats.pricklyCash, Vector3.zero);
		basicSimpleEntity.GetComponent<PricklyCash>().GetDestroyed();
	}

	public void SpawnMyAllies()
	{
		// The first ally spawns at once with order 1 and the second after 20 ticks with order 2.
		// The pairing depends on the current character: pollo gets pineapple then burrito,
		// pineapple gets pollo then burrito, and any other gets pollo then pineapple.
		int time = 20;
		if (isPollo)
		{
			SpawnPineappleAlly(1);
			pup.WaitToDo(delegate
			{
				SpawnBurritoAlly(2);
			}, time);
		}
		else if (isPineapple)
		{
			SpawnPolloAlly(1);
			pup.WaitToDo(delegate
			{
				SpawnBurritoAlly(2);
			}, time);
		}
		else
		{
			SpawnPolloAlly(1);
			pup.WaitToDo(delegate
			{
				SpawnPineappleAlly(2);
			}, time);
		}
		ZoomTo(1f, 1.2f, 0f, DG.Tweening.Ease.InOutSine);
		Cameraman.inst.transform.DOMoveY(Cameraman.inst.transform.position.y + 100f, 1.2f).SetEase(DG.Tweening.Ease.InOutSine);
	}

	public void receiveVerticalBoost(float boost, float minBounce = 18f, bool isBigBoost = false, bool forceBoost = false, float bounceAbsorb = 0)
	{
		// stopVerticalFor(-1) restores the main and state updates immediately, so a dead character
		// still receives the boost.
		if (isDead)
		{
			stopVerticalFor(-1);
		}
		if (isBigBoost)
		{
			// A big boost clears immune 3 ticks later.
			pup.WaitToDo(delegate
			{
				immune = false;
				MissionMaster2.Call("bounce");
			}, 3);
		}
		if (!inCottonCandy)
		{
			currentState.receiveVerticalBoost(boost, minBounce, isBigBoost, forceBoost, bounceAbsorb);
		}
	}

	internal void receiveHorizontalBoost(float horizontalBoost, float strugglHelpPercent = 0.5f, bool forceBoost = false)
	{
		// In cotton candy, horizontal boosts under 5 are dropped unless forced. Dead characters
		// never get them.
		if ((!inCottonCandy || !(horizontalBoost < 5f) || forceBoost) && !isDead)
		{
			currentState.receiveHorizontalBoost(horizontalBoost, strugglHelpPercent, forceBoost);
		}
	}

	private void TouchedABarrel(BasicSimpleEntity barrel)
	{
		if (currentState is MainCharStateBarrel)
		{
			((MainCharStateBarrel)currentState).TouchBarrel(barrel as BarrelBonus);
		}
	}

	public void landOnGummy(BasicEnemy enem)
	{
		// A null enemy, as from an empty checkEnemyToKill, is ignored.
		if (!(enem == null))
		{
			if (inCottonCandy)
			{
				enem.getSmashed();
				return;
			}
			currentState.OnLandOnGummy(enem);
			// A stomp landing smashes without reward; otherwise the enemy pays a special or its
			// gold.
			if (!stomping && !fallStomping)
			{
				if (enem.specialEffect != SpecialEnemyType.none)
				{
					EnterSpecial(enem);
				}
				else
				{
					receiveGolds(enem.cashToGive);
				}
			}
			enem.getSmashed();
			if (!enem.isPolice)
			{
				hurted = false;
			}
		}
	}

	public void dieOnPolice(BasicEnemy enem)
	{
		myColl.enabled = false;
		enem.caught = true;
		// Order matters: speed and collider go first, then endOfRound("police"). After that the
		// position is pinned to y -550, and the vertical updates are restored before currentUpdate
		// is replaced by dieOnPoliceUpdate.
		generalSpeed = 0f;
		enem.disappear();
		endOfRound("police");
		pup.CancelUpdate();
		y = -550f;
		stopVerticalFor(-1);
		MainCharState.canControl = false;
		if (!savedByChili)
		{
			dieOnPoliceFinish();
			Cameraman.inst.followX = null;
		}
		pup.SetUpdate(dieOnPoliceUpdate, "currentUpdate");
	}

	private void dieOnPoliceUpdate()
	{
		// Only downward motion is allowed, and the fall stops and the update ends at y -570.
		if (vY > 0f)
		{
			vY = 0f;
		}
		updateGravity();
		if (y < -570f)
		{
			y = -570f;
			pup.CancelUpdate();
		}
	}

	private void dieOnPoliceFinish()
	{
		playAnim("copEnd", true);
		Vector3 position = base.transform.position;
		position.y = -565f;
		base.transform.position = position;
		anim.AnimationEventTriggered = null;
		Puppet.instantiate("MainCharEffects/BoucaneDieOnPolice", base.transform.position + new Vector3(7f, -85f, -150f));
	}

	public void stopVerticalFor(int time)
	{
		// Both updates are removed. A positive time restores them after that many ticks; zero or
		// negative restores them now and cancels a pending restore.
		pup.SetUpdate(null, "mainUpdate");
		pup.SetUpdate(null, "currentUpdate");
		if (time > 0)
		{
			pup.WaitToDo(resumeVertical, time, "stopVertical");
		}
		else
		{
			resumeVertical();
			pup.CancelWaitToDo("stopVertical");
		}
	}

	private void resumeVertical()
	{
		pup.SetUpdate(update, "mainUpdate");
		pup.SetUpdate(currentState.OnUpdate, "currentUpdate", UpdatePhase.Update);
	}

	private void endOfRound(string reason)
	{
		AudioController.PauseMusic(0.5f);
		Debrief.debriefStep = 0;
		MissionMaster2.Call("endRun");
		stopFreeFallStompAnim();
		// Reasons containing "Killed", such as "lastBossKilled" from EndChili, skip both the chili
		// offer and the death calls.
		bool flag = reason.Contains("Killed");
		GameMaster.allPlaysPuppet.SetUpdate(null, "updateTime");
		// After a chili save in the end game, only the ending cutscene runs; everything else is
		// cancelled.
		if (savedByChiliInEndGame)
		{
			GameHelper.instance.GameEndCutsceneAfterChili();
			playAnim("finishOnGround");
			pup.CancelEverything();
			return;
		}
		if (reason == "finished")
		{
			GameHelper.instance.EndGamePrepare();
			finished2 = true;
		}
		if ((int)SaveObject.Get<Progress>().chiliBomb > 0 && reason != "rift" && !alreadySavedByChili && !GameMaster.playerStats.specialEvents.Contains(SpecialEvent.FinishedGame) && !flag && reason != "stopwatch" && !SaveObject.Get<Progress>().timeAttackOpen)
		{
			// Both orders total 61 ticks. In a door with canStompInDoor, the focus comes after 60
			// and the bomb 1 tick later; otherwise the reverse. The callback cancels "CompileRun",
			// so a run summary scheduled below is dropped when the bomb fires.
			pup.WaitToDo(delegate
			{
				instance.FocusOnBurritoNoSlomo(1f);
				isDeadDefinitive = true;
				pup.CancelWaitToDo("CompileRun");
				pup.WaitToDo(delegate
				{
					UseChiliBomb();
				}, inDoor2 && canStompInDoor ? 1 : 60);
			}, inDoor2 && canStompInDoor ? 60 : 1, "CompileRun2");
		}
		myColl.enabled = false;
		GameMaster.canControl = false;
		pup.CancelUpdate();
		// pup updates are cancelled above, so cake parts keep their fixed update through
		// PuppetMaster instead.
		PuppetMaster.SetUpdate(delegate
		{
			if (CakePartManager.currentManager != null)
			{
				CakePartManager.currentManager.fixedUpdate();
			}
		}, "justToBeSure", GameState.Play, 0, UpdatePhase.Fixed);
		if (reason != "rift")
		{
			base.transform.rotation = Quaternion.Euler(Vector3.zero);
			hurted = false;
		}
		fallStomping = false;
		isDead = true;
		QuitSpecial();
		if (reason == "finished")
		{
			playAnim("finishOnGround", true);
		}
		// A finished game only compiles the run after 30 ticks and skips every reason branch
		// below.
		if (GameMaster.playerStats.specialEvents.Contains(SpecialEvent.FinishedGame))
		{
			pup.WaitToDo(CompileRun, 30, "CompileRun");
			return;
		}
		else if (reason == "rift")
		{
			GameMaster.playerStats.specialEvents.Add(SpecialEvent.NewRift);
		}
		else if (reason == "ground")
		{
			// A ground death keeps y clamped to floorY while grinding along the floor.
			pup.SetUpdate(patchForGoThroughFloor, "patchMeUp");
			pup.SetUpdate(grindOnFloor, "mainUpdate");
			playAnim("finishOnGround");
			centerBurrito(2f);
		}
		else if (reason == "police")
		{
			vY = 0f;
			centerBurrito(2f);
		}
		else if (reason == "cake")
		{
			vY = 0f;
			if (!savedByChili)
			{
				centerBurrito(2f);
			}
		}
		else if (reason == "doorEnd")
		{
			vY = 0f;
			centerBurrito(2f);
		}
		else if (reason == "lastBoss" || reason == "stopwatch")
		{
			centerBurrito2(4f, DG.Tweening.Ease.OutQuad);
			fallStomping = false;
			savedByChili2 = savedByChili;
			if (!savedByChili && !flag && reason != "stopwatch")
			{
				UI.GetPage("bossHealth", true).transform.FindChild("content").DOLocalMove(new Vector3(-450f, 0f), 0.7f).SetEase(DG.Tweening.Ease.InOutSine)
					.SetDelay(2.8f);
			}
			savedByChili = false;
		}
		if (!savedByChili && !doNotDie && !flag)
		{
			GameMaster.caller.Call("mainDied");
			if (reason == "rift")
			{
				GameMaster.caller.Call("RiftEnding");
				pup.WaitToDo(CompileRun, 30, "CompileRun");
				if (!inCottonCandy)
				{
					pup.SetUpdate(HurtUpdate, "displayUpdate");
				}
				else
				{
					pup.SetUpdate(null, "displayUpdate");
				}
				pup.SetUpdate(BaseUpdate, "mainUpdate");
			}
			else if (reason == "stopwatch")
			{
				pup.WaitToDo(CompileRun, 90, "CompileRun");
			}
			else if (canStompInDoor && inDoor2 && !inRift)
			{
				GameMaster.caller.Call("appearBombs");
				pup.WaitToDo(RemindThatYouCanStompInDoor, 90, "CompileRun23");
				pup.WaitToDo(CompileRun, 180, "CompileRun");
			}
			else
			{
				// The summary follows 60 ticks after death, or 180 on the last boss. A door with
				// canStompInDoor shows the reminder at 90 ticks and compiles at 180.
				pup.WaitToDo(CompileRun, 60 + ((reason == "lastBoss") ? 120 : 0), "CompileRun");
			}
		}
	}

	private void RemindThatYouCanStompInDoor()
	{
		if (canStompInDoor)
		{
			UI.GetPage("pop_youCanClick", true).Show();
		}
	}

	private void patchForGoThroughFloor()
	{
		if (y < floorY)
		{
			y = floorY;
			vY = 0f;
		}
	}

	private void SpawnPolloAlly(int order)
	{
		GameObject gameObject = Puppet.instantiate("MainCharEffects/polloForEnding");
		gameObject.GetComponent<CharForEnding>().InstantiateMe(order);
	}

	private void SpawnBurritoAlly(int order)
	{
		GameObject gameObject = Puppet.instantiate("MainCharEffects/burritoBisonForEnding");
		gameObject.GetComponent<CharForEnding>().InstantiateMe(order);
	}

	private void SpawnPineappleAlly(int order)
	{
		GameObject gameObject = Puppet.instantiate("MainCharEffects/pineappleForEnding");
		gameObject.GetComponent<CharForEnding>().InstantiateMe(order);
	}

	private void UseChiliBomb(bool isDoorEntry = false)
	{
		UI.GetPage("pop_youCanClick", true).Hide();
		// A negative chili count is clamped to 0; the count is only decremented in EndChili's
		// non-boss branch.
		if ((int)SaveObject.Get<Progress>().chiliBomb <= 0)
		{
			SaveObject.Get<Progress>().chiliBomb = 0;
		}
		if (isDoorEntry)
		{
			usedChiliOnDoorEntry = true;
		}
		BeginChili();
		alreadySavedByChili = true;
	}

	private void BeginChili()
	{
		if (finished3)
		{
			MissionMaster2.Call("chiliBunkerPortal");
		}
		GameMaster.caller.Call("useBomb");
	}

	public void EndChili()
	{
		savedByChili = true;
		activateBoucaneAfterBurn();
		// On the last boss, the chili hurts the boss instead of relaunching. endOfRound gets
		// "lastBossKilled" when the boss health reaches 0, which skips the death path.
		if (onLastBoss)
		{
			LastBoss.instance.GetHurtByChili();
			LastBoss.instance.GetHurt(CharacterStats.chiliBoomHorizontal);
			savedByChili2 = false;
			endOfRound("lastBoss" + ((SaveObject.Get<Progress>().lastBossHealth <= 0f) ? "Killed" : string.Empty));
		}
		else
		{
			SaveObject.Get<Progress>().chiliBomb--;
			rekindle();
			if (finished)
			{
				generalSpeed = 80f;
				// The rebound point is the world x of the viewport's right edge minus 40, and
				// speedUpdate2 slams into the door there.
				willRebound = Cameraman.inst.cam.ViewportToWorldPoint(new Vector3(1f, 1f, 1f)).x - 40f;
			}
			else if (!inDoorMode)
			{
				generalSpeed = CharacterStats.chiliBoomHorizontal;
			}
			else
			{
				generalSpeed = CharacterStats.chiliBoomHorizontal * 0.75f;
			}
			// Below or at y -450 the full chiliBoomVertical applies; higher up, half.
			vY = ((!(y <= -450f)) ? (CharacterStats.chiliBoomVertical * 0.5f) : CharacterStats.chiliBoomVertical);
			if (finished)
			{
				vY = 30f;
			}
			EaseThroughCake();
			if (CakePartManager.currentManager != null)
			{
				CakePartManager.currentManager.touchChar = false;
				CakePartManager.currentManager.VerifyDistanceSections(base.transform.position, CharacterStats.chiliBoomExplosRadius);
			}
			if (finished)
			{
				currentState = new MainCharStateEnding();
			}
			bigExplosion();
		}
	}

	public void EaseThroughCake()
	{
		// Starts at 0.5 and loses 0.03 per update, reaching 0 and unregistering on the 17th update
		// (0.5 − 16×0.03 = 0.02, then −0.01 clamps to 0).
		cakeRemoveSlow = 0.5f;
		pup.SetUpdate(cakeRemoveSlowUpdate, "updateRemoveSlow");
	}

	private void cakeRemoveSlowUpdate()
	{
		cakeRemoveSlow -= 0.03f;
		if (cakeRemoveSlow <= 0f)
		{
			cakeRemoveSlow = 0f;
			pup.SetUpdate(null, "updateRemoveSlow");
		}
	}

	public void EaseThroughCake2(float p)
	{
		cakeRemoveSlow = p;
		pup.SetUpdate(cakeRemoveSlowUpdate, "updateRemoveSlow");
	}

	public void speedUpdate()
	{
		GameHelper.instance.UpdateDistance();
		ParticleSystem.ForceOverLifetimeModule forceOverLifetime = particler.forceOverLifetime;
		// Particles are pushed against the motion at 40 times the speed; speed 80 gives a force of
		// −3200.
		forceOverLifetime.x = new ParticleSystem.MinMaxCurve(0f - generalSpeed * 40f);
		if (CakePartManager.currentManager != null)
		{
			CakePartManager.currentManager.fixedUpdate();
		}
	}

	private void speedUpdate2()
	{
		x += GameHelper.instance.generalSpeed;
		// rebounded limits the door slam to once; x is snapped to willRebound first.
		if (x >= willRebound && !rebounded)
		{
			x = willRebound;
			rebounded = true;
			SlamIntoDoor(false);
		}
	}

	private void LoopFreeFallStompAnim(tk2dSpriteAnimator arg1, tk2dSpriteAnimationClip arg2)
	{
		freeFallStompAnimator.Play("loop");
	}

	private void sustainAirUpdate()
	{
		// Adds upward speed at 9.2 per second of smoothed frame time.
		vY += 9.2f * tm.timeScale * Time.smoothDeltaTime;
	}

	private void unSustainAir()
	{
		sustainingAir = false;
		// After flapping, polloFlap waits until vY is no longer positive, restores the attack
		// animation, then removes itself.
		pup.SetUpdate(playPreviousAttStance, "polloFlap");
	}

	private void playPreviousAttStance()
	{
		if (vY <= 0f)
		{
			playAnim("att" + currentAttack);
			pup.CancelUpdate("polloFlap");
		}
	}

	private void switchAttack()
	{
		currentAttack = GetNewAtt();
		if (inNormalState && inDoorMode)
		{
			playAnim("attackDoor");
		}
	}

	private void ResetStateMaybe()
	{
		if (currentState is MainCharStatePogo)
		{
			QuitSpecial();
		}
	}

	private void onGoldenMolePop()
	{
		midExplosion();
		receiveHorizontalBoost(GummyStats.drillHorizontal * 0.33f, 0.5f);
		// Random.Range with ints excludes the upper bound, so the minimum bounce is 34, 35 or 36.
		receiveVerticalBoost(GummyStats.drillVertical, Random.Range(34, 37), true, true);
		activateBoucaneAfterBurn();
		ZoomTo(0.75f, 0.55f, 1.2f, DG.Tweening.Ease.OutQuad);
		// Any running stomp is released as that character requires before LandStomp.
		if (stomping)
		{
			if (isPollo)
			{
				Unclick();
			}
			else if (isPineapple)
			{
				HookFinish(true);
			}
			else if (isBeast)
			{
				Unclick();
				HookFinish(true);
			}
			LandStomp();
		}
		// A dead character is revived at speed 70 and eased through cake.
		if (isDead)
		{
			generalSpeed = 70f;
			rekindle(false);
			EaseThroughCake();
		}
	}

	private void TouchOpponent(BasicRingOpponent opponent, string colIdentity)
	{
		AudioObject audioObject = AudioController.PlayMusic("gameplay1", 1f, 0f, 0f);
		if (audioObject != null)
		{
			music = audioObject;
		}
		playAnim("launchHit");
		if (ropePhase1)
		{
			FinishRopePhase1();
		}
		// Damage starts from bodybuilding, multiplied by pepperHurtMult for paparazzi. An open
		// stance takes 2.5 times that and a defend stance none; for example, 10 becomes 25 when
		// open.
		float num = bodybuilding;
		if (isPaparazzi)
		{
			num *= CharacterStats.pepperHurtMult;
		}
		if (opponent.curStance == "open")
		{
			GameHelper.instance.hurtOpponent(num * 2.5f);
		}
		else if (opponent.curStance != "defend")
		{
			GameHelper.instance.hurtOpponent(num);
		}
		if (opponent.clip != null)
		{
			// Non-open hits mute the clip's own sounds and play PinataHit instead.
			opponent.clip.dontDoSounds = opponent.curStance != "open";
			if (opponent.clip.dontDoSounds)
			{
				AudioController.Play("PinataHit");
			}
		}
		// An open stance gives the perfect launch: a crit with a brief freeze unless KO, a camera
		// shift of +1000/+600 and a zoom after 10 ticks.
		if (opponent.curStance == "open")
		{
			MissionMaster2.Call("touchOpponent");
			if (!BasicRingOpponent.inst.isKO)
			{
				SlowMoInstant(0.05f, 4, 0.05f);
				ShowCrit();
			}
			pup.Tween("centerMe", GameHelper.instance.camera.transform.DOMoveX(base.transform.position.x + 1000f, 0.7f), GameHelper.instance.camera.transform.DOMoveY(base.transform.position.y + 600f, 0.7f));
			OnLaunch(CharacterStats.opponentPerfectLaunch, "open");
			MissionMaster2.Call("perfectLaunch");
			perfectLaunch = true;
			pup.WaitToDo(delegate
			{
				ZoomTo(0.7f, 0.55f, 1.2f, DG.Tweening.Ease.OutQuad);
			}, 10);
			opponent.GetHit();
		}
		else if (opponent.curStance == "defend")
		{
			MissionMaster2.Call("failLaunch");
			MissionMaster2.Call("failPerfectLaunch");
			OnLaunch(CharacterStats.opponentDefendLaunch, "defend");
			if (opponent.clip != null)
			{
				opponent.clip.Stop();
			}
		}
		else
		{
			MissionMaster2.Call("touchOpponent");
			MissionMaster2.Call("failPerfectLaunch");
			OnLaunch(CharacterStats.opponentNormalLaunch, "normal");
			opponent.GetHit();
			if (BasicRingOpponent.inst.isKO)
			{
				pup.WaitToDo(delegate
				{
					ZoomTo(1f, 0.55f, 0f, DG.Tweening.Ease.OutQuad);
				}, 10);
			}
		}
	}

	private void ShowCrit()
	{
		GameObject gameObject = Puppet.instantiate("ui/crit", base.transform.position + new Vector3(125f, -25f, 0.1f));
		gameObject.transform.parent = Cameraman.inst.transform;
	}

	private BasicEnemy checkEnemyToKill()
	{
		// The strict > keeps the earlier enemy on a priority tie. The list is replaced every call,
		// and an empty list returns null.
		BasicEnemy basicEnemy = null;
		foreach (BasicEnemy touchedEnem in touchedEnems)
		{
			if ((bool)basicEnemy)
			{
				if (touchedEnem.priority > basicEnemy.priority)
				{
					basicEnemy = touchedEnem;
				}
			}
			else
			{
				basicEnemy = touchedEnem;
			}
		}
		touchedEnems = new List<BasicEnemy>();
		touchedEnemy = basicEnemy;
		return basicEnemy;
	}

	private Vector2 aim(Vector3 origin, Vector3 target, float gravity, int time)
	{
		// Returns per-tick velocity: horizontal distance over time, and vertical from the gravity
		// terms. Example: origin (0,0), target (100,−50), gravity 2, time 10 gives num2 = −100 +
		// 10 + 50 = −40, so (10, −4).
		float num = target.x - origin.x;
		float num2 = origin.y - gravity * (float)time * (float)time * 0.5f + gravity * (float)time * 0.5f - target.y;
		float x = num / (float)time;
		float y = num2 / (float)time;
		return new Vector2(x, y);
	}

	private void enterDoorState()
	{
		inDoorMode = true;
		hurted = false;
		// The door attack animation is skipped while stomping or outside the normal state.
		if (!stomping && inNormalState)
		{
			playAnim("attackDoor");
		}
		ZoomTo(1.2f, 0.6f, 0f, DG.Tweening.Ease.OutQuad);
	}

	private void enterDoorState2()
	{
	}
}
