/*
 * Handles what the main character does on touching special enemies, plus explosions, cake
 * slowdown, gravity, police hits and particle effects. EnterSpecial is the entry point: it marks
 * the enemy as handled, clears hurt and float, checks the distance, then branches on the enemy's
 * specialEffect. A branch may swap currentState, apply boosts, spawn a cash bag or report mission
 * events, and gold is granted at the end unless the branch turned it off. State swaps copy the
 * enemy's priority into the new state, so a later special must beat it to take over. Timed
 * follow-ups run through pup.WaitToDo and pup.SetUpdate, and finished particle objects are
 * returned with Pool.
 */
using UnityEngine;
using System.Linq;
using DG.Tweening;

public partial class MainChar : BasicSimpleEntity {

	public void EnterSpecial (BasicEnemy enemy) {
		// Each enemy is handled at most once: a repeat touch returns before any effect or gold.
		if(enemy.alreadyGiven){
			return;
		}
		enemy.alreadyGiven = true;
		prepareForSpecial();
		var shouldntSpawnCash = false;
		// Squared distances in the XY plane avoid a square root. Example: with radius 40 the limit
		// is 240² = 57600, so an enemy 250 units away (62500) is too far. Boosts and state changes
		// are then skipped, but gold and cash bags still apply in branches that don't check this
		// flag.
		var immuneToSpecial = (((Vector2)(enemy.transform.position - transform.position)).sqrMagnitude > (200+col.radius)*(200+col.radius));
		// Police and both mole kinds don't count toward the touchAnySpecial mission call.
		if(enemy.specialEffect != SpecialEnemyType.police &&
			 enemy.specialEffect != SpecialEnemyType.mole &&
			 enemy.specialEffect != SpecialEnemyType.goldenMole)
			MissionMaster2.Call("touchAnySpecial");

		if(enemy.specialEffect == SpecialEnemyType.pogo) {
			// A current state with priority exactly 8 is also replaced by pogo, even when the
			// enemy's priority is not higher.
			if (currentState.priority < enemy.priority || (currentState.priority == 8) ) {
				if(!immuneToSpecial){
					receiveVerticalBoost (2, UnityEngine.Random.Range(27, 30));
					currentState = new MainCharStatePogo ();
					IncrementMixTheFlavour(1);
					// The new state takes the enemy's priority, so only a strictly higher-priority
					// special can replace it later.
					currentState.priority = enemy.priority;
					enemy.caught = true;
				}
			}
		} else if (enemy.specialEffect == SpecialEnemyType.barrel) {
			if (currentState.priority < enemy.priority) {
				if(!immuneToSpecial){
					currentState = new MainCharStateBarrel ();
					IncrementMixTheFlavour(2);
					currentState.priority = enemy.priority;
					enemy.caught = true;
				}
			}
		} else if (enemy.specialEffect == SpecialEnemyType.flappy) {
			if (currentState.priority < enemy.priority) {
				if(!immuneToSpecial){
					currentState = new MainCharStateFlappy ();
					IncrementMixTheFlavour(3);
					currentState.priority = enemy.priority;
					enemy.caught = true;
				}
			}
		} else if (enemy.specialEffect == SpecialEnemyType.drill) {
			if (currentState.priority < enemy.priority) {
				if(!immuneToSpecial){
					receiveVerticalBoost(12, UnityEngine.Random.Range(34, 37));
					currentState = new MainCharStateDrill ();
					IncrementMixTheFlavour(4);
					currentState.priority = enemy.priority;
					enemy.caught = true;
				}
			}
		} else if (enemy.specialEffect == SpecialEnemyType.mole) {
			// A mole only acts during the drill state, and it never gives gold.
			if (currentState is MainCharStateDrill) {
				((MainCharStateDrill)(currentState)).receiveMole();
			}
			shouldntSpawnCash = true;
		} else if (enemy.specialEffect == SpecialEnemyType.goldenMole) {
			// A golden mole ends the current state successfully, with no priority or distance
			// check.
			currentState.Success();
			shouldntSpawnCash = true;
		} else if (enemy.specialEffect == SpecialEnemyType.infiniteStomp) {
			// An infinite stomp state is never restarted by another infinite stomp enemy.
			if (currentState.priority < enemy.priority && !immuneToSpecial && !(currentState is MainCharStateInfiniteStomp)) {
				receiveVerticalBoost (2, UnityEngine.Random.Range(27, 30));
				currentState = new MainCharStateInfiniteStomp ();
				IncrementMixTheFlavour(5);
				currentState.priority = enemy.priority;
				enemy.caught = true;
			}
		} else if (enemy.specialEffect == SpecialEnemyType.stompGoal) { // ___END__ OF__ ROUND__ 
			// Reaching the stomp goal needs no priority check, only proximity.
			if(!immuneToSpecial){
				currentState.Success();
			}
		} else if (enemy.specialEffect == SpecialEnemyType.honeyPot) {
			// Honey pot can replace the pinata state whatever its priority.
			if (currentState.priority < enemy.priority || currentState is MainCharStatePinata) {
				
				if(!immuneToSpecial){
					currentState = new MainCharStateHoneyPot ();
					IncrementMixTheFlavour(6);
					currentState.priority = enemy.priority;
					enemy.caught = true;
				}
			}
		} else if (enemy.specialEffect == SpecialEnemyType.airCash) {
			if(!immuneToSpecial){
				receiveVerticalBoost(6, UnityEngine.Random.Range(22, 28)); // JUMP MODIFIER
			}
			// The air cash bag spawns exactly at the enemy. The bag, not receiveGolds, pays out,
			// which is why gold is turned off.
			receiveCashBag (enemy.transform, GummyStats.airCashGummy, Vector3.zero);
			shouldntSpawnCash = true;
			AudioController.Play("BB3_SFX_Cash_Squash");
		} else if (enemy.specialEffect == SpecialEnemyType.cash) {
			if(!immuneToSpecial){
				receiveVerticalBoost (4, UnityEngine.Random.Range(22, 28));
				// yeah, no specialZoom here because it is literally near goldencoin normal. what da heck, sorrryy
			}
			// The ground cash bag spawns 160 units above the enemy.
			receiveCashBag (enemy.transform, GummyStats.cashGummy, new Vector3(0, 160, 0));
			shouldntSpawnCash = true;
			AudioController.Play("BB3_SFX_Cash_Squash");
		} else if (enemy.specialEffect == SpecialEnemyType.explosive) {
			if(!immuneToSpecial){
				ZoomTo(0.8f, 0.55f, 1.2f, Ease.OutQuad, -1f);
				// Explosive and airExplosive differ only in zoom target and in which GummyStats
				// values drive the boosts.
				receiveVerticalBoost (GummyStats.explosiveVertical, UnityEngine.Random.Range(34, 37), true);
				receiveHorizontalBoost(GummyStats.explosiveHorizontal, 0.33f, true);
				activateBoucaneAfterBurn();
				MissionMaster2.Increment("killBombCarrier", 1);
			}
		} else if (enemy.specialEffect == SpecialEnemyType.airExplosive) {
			if(!immuneToSpecial){
				ZoomTo(0.85f, 0.55f, 1.2f, Ease.OutQuad, -1f);
				receiveVerticalBoost (GummyStats.airExplosiveVertical, UnityEngine.Random.Range(34, 37), true);
				receiveHorizontalBoost(GummyStats.airExplosiveHorizontal, 0.33f, true);
				activateBoucaneAfterBurn();
				MissionMaster2.Increment("killBombCarrier", 1);
			}
		} else if (enemy.specialEffect == SpecialEnemyType.balloon) {
			if (currentState.priority < enemy.priority) {
				if(!immuneToSpecial){
					ZoomTo(0.8f, 0.55f, 1.2f, Ease.OutQuad, -1f);
					// Control is stopped on the outgoing state before the firework state replaces
					// it.
					currentState.StopControlFor(2);
					currentState = new MainCharStateFirework ();
					currentState.priority = enemy.priority;
					enemy.caught = true;
				}
			}
		} else if (enemy.specialEffect == SpecialEnemyType.genie) { // @ GENIE JUMP MODIFIER
			if (currentState.priority < enemy.priority) {
				if(!immuneToSpecial){
					receiveVerticalBoost (2, UnityEngine.Random.Range(27, 30));
					currentState = new MainCharStateGenie();
					currentState.priority = enemy.priority;
					enemy.caught = true;
				}
			}
		} else if (enemy.specialEffect == SpecialEnemyType.glide) {
			// Glide has no distance or priority check. The vertical boost needs the normal state,
			// while the stomp boost always happens.
			if (inNormalState) {
				receiveVerticalBoost (40, 0);
			}
			receiveStompBoost (1, null);
		} else if (enemy.specialEffect == SpecialEnemyType.police) { // @ POLICE JUMP MODIFIER
			// Police only slows a character in the normal state, and not while it is protected by
			// immune or out of range.
			if (inNormalState && (!wasStomping || fallStomping)) {
				if (!immune && !immuneToSpecial) {
					receiveVerticalBoost (2, UnityEngine.Random.Range(27, 30));
					TouchPolice (enemy);
				}
			}
		} else if (enemy.specialEffect == SpecialEnemyType.goodPolice) {
			if(currentState is MainCharStateNormal && !immuneToSpecial){
				// Integer Random.Range excludes its maximum, so this gives exactly 35 when vY is
				// under 2 and 42 otherwise. One step later vY is raised to at least 25.
				if (vY < 2) {
					receiveVerticalBoost (2, UnityEngine.Random.Range(35, 36) , true);
				} else  {
					receiveVerticalBoost (2, UnityEngine.Random.Range(42, 43), true);
				}
				receiveHorizontalBoost (2.5f, 0.5f, true);
				pup.WaitToDo(() => { vY = Mathf.Max(25, vY); }, 1);// STRONG POLICE BASE VY JUMP MODIFIER
			}
			AudioController.Play("yay");
			receiveStompBoost (1, enemy);
			MissionMaster2.Call("wannabearKilled");
			// The event is recorded only once and only while flappy is still locked. The star
			// follows 20 steps later.
			if(!(SaveObject.Get<Progress>().isFlappyUnlocked) &&
				 		!(GameMaster.playerStats.specialEvents.Contains(SpecialEvent.FirstCorruptedCopHit))) {
				GameMaster.playerStats.specialEvents.Add(SpecialEvent.FirstCorruptedCopHit);
				// star that the player got the clue for flappy;
				pup.WaitToDo(() => { GetStar("FirstCorruptedCopHit", 0); }, 20);
			}
		} else if (enemy.specialEffect == SpecialEnemyType.advertisement) { // @ PINATA JUMP MODIFIER

			// Pinata takes over only from states below priority 3. Otherwise a pinata-like cash
			// bag spawns at the character instead.
			if (currentState.priority < 3) {
				currentState = new MainCharStatePinata();
				currentState.priority = enemy.priority;
				enemy.caught = true;
			} else {
				SpawnPinataLikeCashbag(transform.position);
			}
		} else if (enemy.specialEffect == SpecialEnemyType.candyWrapped) {
			AudioController.Play("BB3_SFX_Announcer_Hit2");
			// Candy wrapped has no priority or distance check: it always boosts, spawns its bag
			// and plays its particle and victim effects.
			instance.SpawnCandyWrappedLikeCashbag(transform.position);
			receiveVerticalBoost (2.5f, UnityEngine.Random.Range(34, 37), true);
			receiveHorizontalBoost (5f, 0.75f, true);
			
			enemy.caught = true;
			GameHelper.instance.spawnParticles(this, "enemies/02_particles/CandyWrappedPartHat");
			var victim = Puppet.instantiate("enemies/02_particles/CandyWrappedPartGummy", transform.position, null).GetComponent<EnemyVictim>();
			victim.Start2 (false, false, false, false);
		} else if (enemy.specialEffect == SpecialEnemyType.nyan) {
			if (currentState.priority < enemy.priority && !immuneToSpecial) {
				currentState = new MainCharStateNyan();
				enemy.caught = true;
			}
		} else if (enemy.specialEffect == SpecialEnemyType.genieCard) {
			// The cast relies on the genieCard effect being carried only by GenieCard objects.
			// Discovering one ends an active genie state.
			var genieCard =(GenieCard)enemy;
			genieCard.Discover();
			if (currentState is MainCharStateGenie) {
				QuitSpecial();
			}
		}
		// Gold is given even when immuneToSpecial skipped the effect. Only the cash and mole
		// branches suppress it.
		if(!shouldntSpawnCash)
			receiveGolds(enemy.cashToGive);
	}
	/// <summary>
	/// Plays a mid explosion and then ends any stomp in the way the character variant needs. A dead
	/// character is revived at speed 70. Finally it gets the same zoom and boosts as an air
	/// explosive.
	/// </summary>
	public void BombExplode() {
		midExplosion();
		activateBoucaneAfterBurn();
		// The variant-specific release (Unclick, HookFinish, or both) runs before LandStomp closes
		// the stomp.
		if(stomping){
			if(isPollo){
				Unclick();
			} else if (isPineapple)
			{
				HookFinish(true);
			} else if (isBeast)
			{
				Unclick();
				HookFinish(true);
			}
			LandStomp();
		}
		if(isDead){
			generalSpeed = 70;
			rekindle(false);
			EaseThroughCake();
		}
		ZoomTo(0.85f, 0.55f, 1.2f, Ease.OutQuad, -1f);
		receiveVerticalBoost (GummyStats.airExplosiveVertical, UnityEngine.Random.Range(34, 37), true);
		receiveHorizontalBoost(GummyStats.airExplosiveHorizontal, 0.33f, true);
		activateBoucaneAfterBurn();
	}
	
	/// <summary>
	/// Each special id (1 to 6) counts toward the mixTheFlavours mission once per list. Repeats are
	/// ignored.
	/// </summary>
	void IncrementMixTheFlavour(int whichOne) {
		if(!mixTheFlavourList.Contains(whichOne)) {
			mixTheFlavourList.Add(whichOne);
			MissionMaster2.Increment("mixTheFlavours", 1);
		}
	}
	
	/// <summary>
	/// In time attack no bag spawns: only ReceiveTimeAttack runs at the enemy's position. Otherwise
	/// the bag is spawned at the offset position and carries the money.
	/// </summary>
	void receiveCashBag (Transform enemy, float money, Vector3 diff) {
		if(SaveObject.Get<Progress>().timeAttackOpen) {
			ReceiveTimeAttack(enemy.transform.position);
			return;
		}
		var newCashBag = Puppet.instantiate("MainCharEffects/CashBag", enemy.position+diff, null).GetComponent<CashBag>();
		newCashBag.money = money;
	}

	/// <summary>
	/// Same time-attack short-circuit as receiveCashBag. The chest path also starts the afterburn
	/// effect.
	/// </summary>
	public void receiveCashChest (BasicEnemy enemy, float money, Vector3 diff) {
		if(SaveObject.Get<Progress>().timeAttackOpen) {
			ReceiveTimeAttack(enemy.transform.position);
			return;
		}
		activateBoucaneAfterBurn();
		var newCashChest = Puppet.instantiate("MainCharEffects/CashChest", enemy.transform.position+diff, null).GetComponent<CashChest>();
		newCashChest.money = money;
	}

	public void ReceiveAd() {
		GameMaster.playerStats.specialEvents.Add(SpecialEvent.Ad);
		GameHelper.SetAddGummySpawnTime();
		GameMaster.playerStats.hadGummyAd = true;
	}

	/// <summary>
	/// Returns the base boost raised by a share that grows as the current speed falls below the
	/// target, both measured above minGameSpd. Example with minGameSpd 20, target 100, current 60,
	/// base 10, percentMod 0.4: struggling = 1 - 40/80 = 0.5, result 10 + 10*0.4*0.5 = 12. At or
	/// above the target, struggling is 0 and the base comes back unchanged.
	/// </summary>
	public float calcSpeedBonusBasedOnStrugglSpd (float baseSpdBoost, float targetHelpSpdBoost, float currentSpd, float percentMod) {
		// Clamping keeps struggling from going negative when the character is already faster than
		// the target.
		currentSpd = Mathf.Min(currentSpd, targetHelpSpdBoost);
		targetHelpSpdBoost -= minGameSpd;
		currentSpd -= minGameSpd;
		var currentStruggling = 1 - (currentSpd / targetHelpSpdBoost);
		var string1 = baseSpdBoost + Mathf.Abs(baseSpdBoost) * percentMod * currentStruggling;
		return string1;
	}

	/// <summary>
	/// Clears the hurt flag and any float before a special's effect is applied.
	/// </summary>
	void prepareForSpecial () {
		hurted = false;
		cancelFloat();
	}
    
	/// <summary>
	/// Runs the per-step vertical physics in a fixed order. A pending wanted speed is applied
	/// first, then door lift, cotton-candy drag and the cotton phase changes, then gravity and the
	/// fast-fall damping.
	/// </summary>
	internal void updateGravity() {
		if(setWantedSpeed) {
			generalSpeed = wantedSpeed;
			setWantedSpeed = false;
		}
		if(inDoor2 && vY < 5) {
			vY += generalSpeed * 0.001f;
		}
		if(inCottonCandy) {
			// Cotton candy pulls down one extra unit per step on top of gravity, capped at -150.
			vY --;
			if(vY < -150) {
				vY = -150;
			}
		}
		// inCotton2 becomes inCotton3 once falling, or at once with vY -10 inside a door.
		// inCotton3 ends as soon as vY turns positive.
		if(inCotton2) {
			if(vY < 0) {
				inCotton2 = false;
				inCotton3 = true;
			} else if (inDoor2) {
				vY = -10;
				inCotton2 = false;
				inCotton3 = true;
			}
		}
		if(inCotton3 && vY > 0 ) {
			inCotton3 = false;
		}
		vY -= gravity*tm.timeScale;
		// Falls faster than -70 lose 1.2% per step, e.g. -100 becomes -98.8. This damping is off
		// during the cotton phases and in doors.
		if(vY < -70 && !inCotton2 && !inCotton3 && !inDoor2) {
			vY *= 0.988f;
		}
	}
	/// <summary>
	/// Uses the same per-step gravity as updateGravity, so particles fall in step with the
	/// character.
	/// </summary>
	public float calcGravityForParticules() {
		return gravity*tm.timeScale;
	}
	
	/// <summary>
	/// Does nothing when already normal. The stance is only changed when the character wasn't
	/// stomping. The mission calls fire 2 and 20 steps later under fixed keys.
	/// </summary>
	internal void QuitSpecial() {
		if(currentState is MainCharStateNormal) {
			return;
		}
		var wasStompingBefore = stomping;
		currentState = new MainCharStateNormal ();
		inNormalState = true;
		if(!wasStompingBefore)
			ChangeNormalStance(null, null);

		pup.WaitToDo(() => { MissionMaster2.Call("noMoreSpecial"); }, 2, "delayedOutSpecialForMission");
		pup.WaitToDo(() => { MissionMaster2.Call("noMoreSpecialExtended"); }, 20, "delayedOutSpecialForMission2");
	}

	/// <summary>
	/// Shakes the camera, multiplies speed by a damping factor, then subtracts a flat loss, never
	/// going below 8.
	/// </summary>
	internal void LoseSpeedOnPolice() {
		GameHelper.instance.shaker.Shock(0.15f, new Vector2(0, 30), 20, 0.5f);
		float speedDampLost;
		if(GameHelper.instance.riftLevel == 0) {
			speedDampLost = 0.95f - GameHelper.instance.currentStep*0.05f + GameHelper.avgUpgLvlsForPolice * 0.05f;
			// The clamp to 0.90 to 1 caps the multiplicative loss at 10% in both branches.
			// Example: step 2, average upgrade level 1 gives 0.95 - 0.1 + 0.05 = 0.90.
			speedDampLost = Mathf.Clamp(speedDampLost, 0.90f, 1);
		} else {
			speedDampLost = 0.75f - GameHelper.instance.riftLevel * GameHelper.riftLevelMultiplier * 0.0167f + GameHelper.avgUpgLvlsForPolice * 0.05f;
			speedDampLost = Mathf.Clamp(speedDampLost, 0.90f, 1);
		}
		generalSpeed *= speedDampLost;

		// The flat loss is at most -2, so each hit removes at least 2 speed. Example: 50 becomes
		// 45 after a 0.9 damping, then 43.
		var piecesLostPolice = Mathf.Min(FieldStats.policeSlowing+speedAddCop-4, -2);
		generalSpeed += piecesLostPolice;
		generalSpeed = Mathf.Max(generalSpeed, 8);

	}

	float calcSpdLostOnPolice(float baseSpdLost, float currentSpd) {
		var finalSpdLoss = baseSpdLost;
		return finalSpdLoss;
	}
	
	/// <summary>
	/// Skips unless normal and not stomping. The bounce is clamped between 38 and 55. The collider
	/// is off for one step so the same contact can't hit again at once.
	/// </summary>
	internal void TouchPolice(BasicEnemy enem) {
		if(!inNormalState || wasStomping || fallStomping) {
			return;
		}
		stoppedByPolice = false;
		AudioController.Play("BB3_SFX_Bear_Trap");
		LoseSpeedOnPolice();
		OnHurt(true);
		enem.caught = true;
		vY = Mathf.Clamp(vY, 38, 55);
		myColl.enabled = false;
		pup.WaitToDo(() => { myColl.enabled = true; }, 1);
	}
	
	/// <summary>
	/// Cuts the speed vector's length by p along its current direction. It returns false and ends
	/// the round once the character is too slow, and true otherwise.
	/// </summary>
	internal bool SlowDown(float p) {
		if(isPineapple) {
			p *= 1.25f;
		} else if (isPollo) {
			p *= 1.15f;
		}
		// cakeRemoveSlow scales the slowdown down and decays by 0.01 on each call.
		if(cakeRemoveSlow > 0) {
			p *= (1 - cakeRemoveSlow);
			cakeRemoveSlow -= 0.01f;
		}
		var spd = totalSpeed;
		// At 60 fps smoothDeltaTime is about 0.016666, so this reduces to sqrMagnitude < 25, i.e.
		// a speed under 5.
		if(spd.sqrMagnitude / Time.smoothDeltaTime * 0.016666f < 25) {
			StopInCake();
			return false;
		}
		var globalspd = spd.magnitude;
		spd = spd.normalized * (globalspd - p);
		generalSpeed = spd.x;
		if(!slowingFall && !inCottonCandy && vY < 0) {
			slowingFall = true;
			// Falling starts SlowFall as a limited update. slowingFall resets next step, so the
			// next call can start it again.
			pup.SetLimitedUpdate(SlowFall, "slowFallInDoor", 2);
			pup.WaitToDo(() => { slowingFall = false; }, 0);
		}
		if(!_inCottonCandy) {
			if(spd.x < 10) {
				vY *= 0.9f;
			} else if (vY < 0) {
				// The lerp rate grows at low horizontal speed: spd.x 25 gives 50/25 = 2, so 0.15
				// while falling and 0.005 while rising. Clamping keeps the multiplier between 1
				// and 5.
				vY = Mathf.Lerp(vY, spd.y, 0.075f * Mathf.Clamp(50/spd.x, 1, 5));
			} else {
				vY = Mathf.Lerp(vY, spd.y, 0.0025f * Mathf.Clamp(50/spd.x, 1, 5));
			}
		}
		stomping = false; // to prevent the jump as its is in door
		fallStomping = false;
		// alreadyParticling resets next step, so the spin animation replays on every call.
		// alreadyParticling2 keeps the six particles and the looping sound from restarting until
		// the stop scheduled 2 steps later runs.
		if(!alreadyParticling) {
			if(!alreadyParticling2) {
				var streu = 6;
				while(streu --> 0) {
					pPup.PlayOne(arrayOfCakeParticles[streu]);
				}
				if(cakeLoop == null) {
					cakeLoop = AudioController.Play("BB3_SFX_Cake_Carving_Loop");
				} else {
					cakeLoop.Play(0);
				}
				alreadyParticling2 = true;
			}
			playAnim("inCakeSpin", false);
			alreadyParticling = true;
			pup.WaitToDo(() => { alreadyParticling = false; }, 0);
			pup.WaitToDo(() => { 
				var streu = 6; 
				while(streu --> 0) {
					pPup.Stop(arrayOfCakeParticles[streu]);
				} 
				cakeLoop.Pause();
				alreadyParticling2 = false;
			}, 2, "cakeParticles");
			
		}
		return true;
	}
	
	/// <summary>
	/// Lifts and damps the fall more the further speed is below 100. Example: speed 60 gives 0.4² =
	/// 0.16, so vY is scaled by 0.984 and raised by about 0.2. At 100 or more nothing changes.
	/// </summary>
	void SlowFall() {
		var lostIncAmount = Mathf.Max((100 - generalSpeed) / 100f, 0);
		lostIncAmount *= lostIncAmount;
		vY *= 1 - lostIncAmount * 0.1f;
		vY += 1.2f * lostIncAmount * 1.05f;
	}
	
	/// <summary>
	/// Horizontal speed comes from generalSpeed and vertical speed from vY, the pair SlowDown works
	/// on.
	/// </summary>
	public Vector2 totalSpeed {
		get {
			return new Vector2(generalSpeed, vY);
		}
	}
	internal void StopInCake() {
		endOfRound("cake");
	}
	
	internal void NewCharCalled () {
		called = true;
		BeginBeginGame();
	}
	
	/// <summary>
	/// Only the current instance clears the shared static references and unloads textures, so
	/// destroying another copy leaves the live one intact.
	/// </summary>
	void OnDestroy() {
		GameMaster.caller.CancelListen("nextDoor", enterDoorState);
		if(instance == this) {
			instance = null;
			MainCharState.myChar = null;
			MainCharState.pup = null;
			spr.Collection.UnloadTextures();
		}
	}

	public void bigExplosion() {
		AudioController.Play("BB3_SFX_Bomb_Squash");
		// Explosions are placed at the collider's bottom plus 30, adjusted by groundHeightMod, and
		// 30 units toward the camera on z.
		Puppet.instantiate("MainCharEffects/ExplosionBig", transform.position + new Vector3(0, -myColl.radius + 30 - groundHeightMod, -30), null).GetComponent<Explosion>().init2(1);
	}

	public void flashExplosion() {
		Puppet.instantiate("enemies/99_misc/BigSmackExplosion", transform.position + new Vector3(-50, 0, -250), null);
		UI.GetPage("WhiteFlash2").Show(false);
	}
	public void bigExplosion(float rotation) {
		AudioController.Play("BB3_SFX_Bomb_Squash");
		var boom = Puppet.instantiate("MainCharEffects/ExplosionBig", transform.position + new Vector3(0, -myColl.radius + 30 - groundHeightMod, -30), null);
		boom.GetComponent<Explosion>().init2(1);
		boom.transform.rotation = Quaternion.Euler(0, 0, rotation);
	}
	internal void midExplosion() {
		AudioController.Play("BB3_SFX_Bomb_Squash");
		Puppet.instantiate("MainCharEffects/ExplosionMid", transform.position + new Vector3(0, -myColl.radius + 30 - groundHeightMod, -30), null).GetComponent<Explosion>().init2(1);
	}

	public void cakeSplosionExplosion() {
		AudioController.Play("BB3_SFX_Bomb_Squash");
		Puppet.instantiate("MainCharEffects/ExplosionCakeSplosion", transform.position + new Vector3(0, -myColl.radius + 30 - groundHeightMod, -30), null).GetComponent<Explosion>().init2(1);
	}
	internal void midExplosion(float rotation) {
		AudioController.Play("BB3_SFX_Bomb_Squash");
		var boom = Puppet.instantiate("MainCharEffects/ExplosionMid", transform.position + new Vector3(0, -myColl.radius + 30 - groundHeightMod, -30), null);
		// This rotated mid explosion passes 0 to init2, where the other explosions pass 1.
		boom.GetComponent<Explosion>().init2(0);
		boom.transform.rotation = Quaternion.Euler(0, 0, rotation);
	}
	
	/// <summary>
	/// The emitter jumps to the splat point, then tweens back to particlerPos over 0.15 s. Its time
	/// is reset before Play so each splat starts fresh.
	/// </summary>
	internal void SplurtMe(Color color, Vector3 position) {
		particler.transform.position = position;
		pup.Tween("splurtTween", particler.transform.DOLocalMove(particlerPos, 0.15f).SetEase(Ease.InSine));
		particler.startColor = color;
		particler.time = 0;
		particler.Play();
	}
	
	/// <summary>
	/// Moves the character to layer 9, shows the rift HUD with the saved rift number and leaves
	/// door mode.
	/// </summary>
	internal void SwitchRift () {
		gameObject.layer = 9;
		StartBestDist();
		UI.Get("fieldRiftLevelHud").gameObject.SetActive(true);
		UI.Get<tk2dTextMesh>("fieldRiftLevelHud").text = SaveObject.Get<Progress>().rift.ToString();
		inDoor2 = inDoorMode = false;
		MissionMaster2.Call("startRift");
	}
	/// <summary>
	/// A positive kick shifts x left of initx by the kick amount. Zero or negative restores initx.
	/// The camera offset follows at a quarter, e.g. kick 40 gives x = initx - 40 and offset 10.
	/// </summary>
	public float myKick {
		get {
			return _myKick;
		}
		set {
			_myKick = value;
			if(value > 0) {
				x = initx - _myKick;
			} else {
				x = initx;
			}
			Cameraman.inst.wantedOffset.x = _myKick * 0.25f;
		}
	}
	
	internal void GameEndCutscene() {
		playAnim("finishOnGround", true);
		finished3 = true;
		// The first time the bag is reached, the round ends as "finished" and records the story
		// completion. clickedMissions is reset only when ngp is 0. Later runs end as "ground".
		if(!(SaveObject.Get<Progress>().reachedBag)) {
			if(SaveObject.Get<Progress>().ngp == 0) {
				SaveObject.Get<Progress>().clickedMissions = false;
			}
			SaveObject.Get<Progress>().reachedBag = true;
			GameMaster.playerStats.specialEvents.Add(SpecialEvent.FinishedGame);
			MissionMaster2.Increment("storyCompleted", 1);
			endOfRound("finished");
		}else {
			endOfRound("ground");
		}
	}

	internal void DestroyBestDist() {
		Destroy(bestDistanceSymb);
	}
	
	/// <summary>
	/// Cancels any pending stomp check and zeroes vertical speed along with the stomp flags.
	/// </summary>
	internal void StopStomping() {
		Unclick(true);
		stomping = false;
		pup.CancelUpdate("checkStompLater");
		fallStomping = false;
		vY = 0;
	}

    /// <summary>
    /// Snaps to the boss's anchor and freezes vertical motion. The end reason is "lastBoss" or
    /// "lastBossKilled".
    /// </summary>
    internal void StoppedByLastBoss(LastBoss lastBoss, bool killed) {
        onLastBoss = true;
		transform.position = lastBoss.charPosTransform.position;
        stopVerticalFor(100000);
        endOfRound("lastBoss" + (killed? "Killed": string.Empty));
    }

	/// <summary>
	/// Stores the current height. The delayed calls keep reapplying the hurt animation, that height
	/// and the vertical freeze while the stopwatch follows x. The update at the end keeps moving
	/// the watch every step.
	/// </summary>
	public void StoppedByStopWatch(LastBoss watch) { // A LAST BOSS HIT US WITH HIS PROJECTED STOPWATCH
		stoppedByStopwatch = true;
		StopStomping();
		var ty = y;
		stopVerticalFor(1000000);
		AudioController.Play("BB3_SFX_Final_Boss_Impact");
		instance.currentState.OnDoor();
		if(hooking){
			HookFinish(false);
		}
		playAnim("doorHurt", true);
		pup.WaitToDo(() => {
			playAnim("doorHurt", true);
			y = ty;
			stopVerticalFor(1000000);
			watch.x = x;
		}, 1);
		pup.WaitToDo(() => {
			playAnim("doorHurt", true);
			y = ty;
			stopVerticalFor(1000000);
			watch.x = x;
		}, 2);
		pup.WaitToDo(() => {
			playAnim("doorHurt", true);
			y = ty;
			stopVerticalFor(1000000);
			watch.x = x;
		}, 5);
		endOfRound("stopwatch");
		pup.WaitToDo(() => {
			playAnim("doorHurt", true);
			y = ty;
			stopVerticalFor(1000000);
			watch.x = x;
		}, 1);
		pup.WaitToDo(() => {
			playAnim("doorHurt", true);
			y = ty;
			stopVerticalFor(1000000);
			watch.x = x;
		}, 2);
		pup.WaitToDo(() => {
			playAnim("doorHurt", true);
			y = ty;
			stopVerticalFor(1000000);
			watch.x = x;
		}, 5);
		pup.WaitToDo(() => {
			playAnim("doorHurt", true);
			y = ty;
			stopVerticalFor(1000000);
			watch.x = x;
		}, 5);
		pup.SetUpdate(() => {
			watch.x = x;
		}, "updateThis");
	}
	/// <summary>
	/// Two bursts spawn at the rockets, offset ±40 on z, and are stopped and pooled after 36 steps
	/// under a key that includes x.
	/// </summary>
	void burstStompBoucane () {
		AudioController.Play("BB3_SFX_RocketSlam_Activate");
		var rocketSlamBoucane1 = Puppet.instantiate("MainCharEffects/boucaneBurst", rocket1.transform.position + new Vector3(0,0,40.0f), null).GetComponent<ParticleSystem>();
		var rocketSlamBoucane2 = Puppet.instantiate("MainCharEffects/boucaneBurst", rocket2.transform.position+ new Vector3(0,0,-40.0f), null).GetComponent<ParticleSystem>();
		rocketSlamBoucane1.Play();
		rocketSlamBoucane2.Play();
		pup.WaitToDo(() => { 
			rocketSlamBoucane1.Stop(); 
			rocketSlamBoucane2.Stop(); 
			rocketSlamBoucane1.GetComponent<ParticlePuppet>().Pool(); 
			rocketSlamBoucane2.GetComponent<ParticlePuppet>().Pool(); 
		}, 36, "poolStompBoucane" + x);
	}
	
	/// <summary>
	/// Does nothing on the last boss. An existing system is stopped and replayed next step.
	/// Otherwise one is spawned and parented to the anchor. The sprite is darkened and tweens back
	/// to white over the system's duration, and a late update pools the system once its particles
	/// are gone.
	/// </summary>
	public void activateBoucaneAfterBurn () {
        if(onLastBoss) {
            return;
        }
		if(isThereBoucaneAfterBurn) {
			boucaneAfterBurn.Stop();
			pup.WaitToDo(() => {
				boucaneAfterBurn.Play();
			}, 1, "playBoucaneAfterBurn" + x);
		} else {
			boucaneAfterBurn = Puppet.instantiate("MainCharEffects/boucaneAfterBurn", AnchorBoucaneAfterBurn.position, null).GetComponent<ParticleSystem>();
			boucaneAfterBurn.transform.parent = AnchorBoucaneAfterBurn;
			boucaneAfterBurn.transform.localPosition = Vector3.zero;
			isThereBoucaneAfterBurn = true;
			boucaneAfterBurn.Play();
		}
		spr.color = new Color(0.33f, 0.33f, 0.33f);
		pup.Tween("BurnFade", DOTweenExtensions.DOSpriteColor(spr, Color.white, boucaneAfterBurn.duration).SetEase(Ease.OutSine));
		pup.SetUpdate(checkParticleBoucaneAfterBurnOver, "waitTillNoMoreParticlesBoucane", UpdatePhase.Late);
	}
	
	/// <summary>
	/// The finish-slide system is created once and reused until deactivation pools it.
	/// </summary>
	public void activateBoucaneFinishSlide() {
		if(boucaneFinishSlide == null) {
			boucaneFinishSlide = Puppet.instantiate("MainCharEffects/boucaneFinishSlide", AnchorBoucaneFinishSlide.position, null).GetComponent<ParticleSystem>();
		}
		boucaneFinishSlide.transform.parent = instance.AnchorBoucaneFinishSlide;
		boucaneFinishSlide.transform.localPosition = Vector3.zero;
		boucaneFinishSlide.Play();
	}
	
	public void deactivateBoucaneFinishSlide() {
		boucaneFinishSlide.Stop();
		// After 120 steps the system is pooled and the field cleared, so the next activation
		// spawns a new one.
		pup.WaitToDo(() => {
			boucaneFinishSlide.GetComponent<Puppet>().Pool();
			boucaneFinishSlide = null;
		}, 120);
	}
	
	/// <summary>
	/// Clearing isThereBoucaneAfterBurn after pooling makes the next activation spawn a fresh
	/// system.
	/// </summary>
	void checkParticleBoucaneAfterBurnOver() {
		if(!boucaneAfterBurn.IsAlive()) {
			boucaneAfterBurn.Stop();
			boucaneAfterBurn.GetComponent<ParticlePuppet>().Pool();
			isThereBoucaneAfterBurn = false;
		}
	}

	internal void SpawnPinataLikeCashbag (Vector3 vector3) {
		// Nothing spawns while the caller echoes alreadyPinata. Otherwise the ad event is recorded
		// before the bag appears.
		if(GameMaster.caller.Echo("alreadyPinata")) {
			return;
		}
		instance.ReceiveAd ();
		var obj = Puppet.instantiate("MainCharEffects/PinataLikeCashbag", vector3, null);
	}

	internal void SpawnCandyWrappedLikeCashbag (Vector3 vector3) {
		var obj = Puppet.instantiate("MainCharEffects/CandyWrappedLikeCashbag", vector3, null);
	}
}
