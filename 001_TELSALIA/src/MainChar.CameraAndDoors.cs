/*
 * Handles the main character's door crashes, death and revival, the end-of-run summary, camera
 * recentering, and the turning of rewards into stomp points and coins. A crash into a door
 * (SlamIntoDoor) marks the character dead and either schedules a chili-bomb save or ends the
 * round. rekindle undoes that death state and cancels the pending CompileRun waits, so a saved run
 * does not finish. CompileRun waits until GameHelper reports canFinish, then records best
 * distances and shows the debrief. The camera methods stop X-following and tween
 * Cameraman.wantedPosition through repositionCam, which does nothing after finished2 unless
 * forced.
 */
using UnityEngine;
using System;
using DG.Tweening;


public partial class MainChar : BasicSimpleEntity
{

	/// <summary>
	/// Brings the character back after a crash or chili save, and returns at once while inRift so a
	/// rift ending is not undone. With onStomp false, savedByChili is held for a delay of 2, during
	/// which the guarded center methods and CanBreakDoor treat the character as chili-saved.
	/// </summary>
	void rekindle(bool onStomp = false)
	{

		if(inRift)
		{
			return;
		}

		UI.GetPage("pop_youCanClick", true).Hide(false, false);

		MainChar.instance.GetComponent<Renderer>().enabled = true;

		if(!onStomp)
		{
			savedByChili = true;

			pup.WaitToDo(()=>{
				
				savedByChili = false;
				
			},2);
		}

		GameMaster.canControl = true;

		BeginStompControl();

		isDeadToMe = false;

		isDeadDefinitive = false;

		GameMaster.caller.Call("revive");

		// These cancel every route by which CompileRun could still end the run: the "canFinish"
		// listener, the named delayed calls, and the "safeguard" retry that CompileRunMaybe keeps
		// rescheduling on allPlaysPuppet.
		pup.CancelListen("canFinish", CompileRunMaybe);

		pup.CancelWaitToDo("CompileRun");

		pup.CancelWaitToDo("CompileRun2");

		pup.CancelWaitToDo("CompileRun23");

		GameMaster.allPlaysPuppet.CancelWaitToDo("safeguard");

		pup.CancelWaitToDo("spacakestai");

		isDead = false;

		hurted = false;

		myColl.enabled = true;

		ChangeNormalStance();

		resumeVertical();

		// Both speed updates use the key "SpeedUpdate"; finished2 picks which callback runs in the
		// fixed phase.
		if(finished2)
		{
			pup.SetUpdate(speedUpdate2, "SpeedUpdate", UpdatePhase.Fixed);

		}else{

			pup.SetUpdate(speedUpdate, "SpeedUpdate", UpdatePhase.Fixed);
		}

		// Setting the key to null targets the "justToBeSure" cake-part update that SlamIntoDoor
		// installs when a chili save is pending.
		PuppetMaster.SetUpdate(null, "justToBeSure");

		pup.SetUpdate(BaseUpdate, "baseUpdate", UpdatePhase.Fixed);
		
		pup.SetUpdate(null, "gravityUpdate");
		
		pup.SetUpdate(null, "patchMeUp");

        // A stomp revival frames the cake at (300,400) over 0.5; otherwise the camera returns to
        // defaultCamPos over 0.1, unless an end-game chili save holds it.
        if (onStomp)
        {
			centerBurritoForCake();
        }else if(!savedByChiliInEndGame)
        {
			repositionCam(defaultCamPos, 0.1f, Ease.OutQuad, 1.70158f);
        }

		if(SaveObject.Get<Progress>().timeAttackOpen)
		{
			GameMaster.allPlaysPuppet.SetUpdate(UpdateTime, "updateTime");
		}
		
		MissionMaster2.Call("launch");

        AudioController.UnpauseMusic();

		PuppetMaster.GetStaticPuppet().SetUpdate(BeSureLa, "BeSure");
	}

	/// <summary>
	/// rekindle runs first, so the drill state is assigned after rekindle's stance reset and update
	/// re-registration.
	/// </summary>
	void UseDrill()
    {
		rekindle(false);

		currentState = new MainCharStateDoorDrill();
    }

	/// <summary>
	/// Uses a chili only when the caller reports one is present and none has been used yet; the
	/// bomb fires after a delay of 40. Otherwise the end-game cutscene plays straight away.
	/// </summary>
	public void tryChili()
	{
		if(GameMaster.caller.Echo("isThereAChiliHere") && !alreadySavedByChili)
		{
			savedByChili = true;

			savedByChiliInEndGame = true;

            pup.WaitToDo(() =>
            {
				UseChiliBomb();
            }, 40);

		}else{

			GameHelper.instance.GameEndCutsceneAfterChili();
		}
	}
    
	/// <summary>
	/// Builds the end-of-run summary. If GameHelper cannot finish yet, it both listens for
	/// "canFinish" and schedules a safeguard after 300; both paths lead to CompileRunMaybe. The
	/// debriefing flag lets the summary run only once.
	/// </summary>
	void CompileRun()
	{
		UI.GetPage("pop_youCanClick").Hide();

		if(!GameHelper.instance.canFinish)
		{
			pup.Listen("canFinish", CompileRunMaybe);

			GameMaster.allPlaysPuppet.WaitToDo(CompileRunMaybe, 300, "safeguard");
			return;
		}
		

		// This is set before the debriefing guard, so a repeat call still marks the death as
		// final.
		isDeadDefinitive = true;

		if(debriefing)
		{
			return;
		}

		PuppetMaster.GetStaticPuppet().SetUpdate(null, "BeSure");

		debriefing = true;

		Debrief.inst.willShowBestDist = false;

		// The gold total is stored before the debrief, so the debrief can compare against it.
		FPI.inst.previousGold = SaveObject.Get<Progress>().golds;

		if(SaveObject.Get<Progress>().timeAttackOpen)
		{
			// Distances are compared in whole hundreds, truncated. Distance 1250 against a best of
			// 1199 gives 12 > 11, a new record; against a best of 1201 it gives 12 vs 12, no
			// record.
			if(((int)(GameHelper.instance.distance * 0.01f))  > ((int)(((float)SaveObject.Get<Progress>().bestDistanceTA)* 0.01f)))
			{
				SaveObject.Get<Progress>().bestDistanceTA = GameHelper.instance.distance;
				ShowBestDistance();
			}

		}else if(GameHelper.instance.riftLevel > 0)
		{
			// In a rift the run distance is capped at FPI totalDistance and added to
			// bestDistanceCumulated. With cumulated 5000, distance 2300 and a rift best of 7250,
			// 73 > 72, so 7300 is stored.
			GameHelper.instance.distance = Mathf.Min(GameHelper.instance.distance , FPI.inst.totalDistance);
			
			if(((int)(((float)SaveObject.Get<Progress>().bestDistanceCumulated) * 0.01f + (GameHelper.instance.distance * 0.01f)))  > ((int)(((float)SaveObject.Get<Progress>().bestDistanceRift) * 0.01f)))
			{
				SaveObject.Get<Progress>().bestDistanceRift = (GameHelper.instance.distance + ((float)SaveObject.Get<Progress>().bestDistanceCumulated));
				ShowBestDistance();
			}
			
            GameHelper.instance.distanceTotal = (GameHelper.instance.distance + ((float)SaveObject.Get<Progress>().bestDistanceCumulated));

		}else{

            // Outside rifts and time attack, the distance is capped at Level1.dLvl5 + 10000 before
            // the comparison.
            GameHelper.instance.distance = Mathf.Min(GameHelper.instance.distance , Level1.dLvl5 + 10000);

            if ((int)(GameHelper.instance.distance * 0.01f) > ((int)(((float)SaveObject.Get<Progress>().bestDistance) * 0.01f)))
            {
                SaveObject.Get<Progress>().bestDistance = (GameHelper.instance.distance);

				ShowBestDistance();
			}

			GameHelper.instance.distanceTotal = GameHelper.instance.distance;
		}
		

            // When a NewRift event is pending, the debrief opens at once; otherwise it goes
            // through WaitToDo with a delay of 0 under the name "DebriefShow".
            if (GameMaster.playerStats.specialEvents.Contains(SpecialEvent.NewRift))
            {
                Debrief.inst.ShowDebrief();
            }
            else
            {
                pup.WaitToDo(Debrief.inst.ShowDebrief, 0, "DebriefShow");
            }


        // The closing zoom is skipped when the game has just been finished.
        if (!GameMaster.playerStats.specialEvents.Contains(SpecialEvent.FinishedGame))
		{
			ZoomTo(1.3f, 2);
        }
	}


    /// <summary>
    /// A retry loop. While the character can still stomp inside a door outside a rift, or is not
    /// dead, it reschedules itself under "safeguard" after 200. Otherwise it calls CompileRun,
    /// which may wait again if canFinish is still false. Each call clears isDeadToMe.
    /// </summary>
    void CompileRunMaybe()
    {
		isDeadToMe = false;

		if ((canStompInDoor && !inRift) || !isDead)
		{
			GameMaster.allPlaysPuppet.WaitToDo(CompileRunMaybe, 200, "safeguard");
			return;
		}

		CompileRun();
	}

	/// <summary>
	/// The 500 threshold reads the normal-mode bestDistance in every mode; time attack sets the
	/// flag regardless of it.
	/// </summary>
	void ShowBestDistance()
	{
		if((float)SaveObject.Get<Progress>().bestDistance > 500 || SaveObject.Get<Progress>().timeAttackOpen)
		{
			Debrief.inst.willShowBestDist = true;
		}
	}

	/// <summary>
	/// All the center methods follow one pattern. If X-following is active, wantedPosition jumps to
	/// the character's camera-space position while keeping the current Y. Clearing followX then
	/// stops X tracking before the tween to a fixed framing. This one targets (300,150) and is
	/// skipped during a chili save.
	/// </summary>
	public void centerBurrito(float time = 2)
	{
		if(savedByChili)
		{
			return;
		}

        if (Cameraman.inst.followX)
        {
			Vector3 burPos = Cameraman.inst.positionFromCam(myTrans);
            burPos.y = Cameraman.inst.wantedPosition.y;
			Cameraman.inst.wantedPosition = burPos;
		}

		Cameraman.inst.followX = null;
		
		repositionCam(new Vector2(300,150), time, Ease.OutQuad);

	}

	/// <summary>
	/// Same as centerBurrito, but the target is (450) with the default camera Y.
	/// </summary>
	public void centerBurrito3(float time = 2)
	{
		if (savedByChili)
		{
			return;
		}

		if (Cameraman.inst.followX)
		{
			Vector3 burPos = Cameraman.inst.positionFromCam(myTrans);
			burPos.y = Cameraman.inst.wantedPosition.y;
			Cameraman.inst.wantedPosition = burPos;
		}

		Cameraman.inst.followX = null;

		repositionCam(new Vector2(450, defaultCamPos.y), time, Ease.OutQuad);
	}

	/// <summary>
	/// Has no savedByChili guard. The target is (-100) with 100 below the default camera Y.
	/// </summary>
	public void centerBurrito4(float time = 2)
	{
		if (Cameraman.inst.followX)
		{
			Vector3 burPos = Cameraman.inst.positionFromCam(myTrans);
			burPos.y = Cameraman.inst.wantedPosition.y;
			Cameraman.inst.wantedPosition = burPos;
		}

		Cameraman.inst.followX = null;

		repositionCam(new Vector2(-100, defaultCamPos.y-100), time, Ease.OutQuad);
	}

	/// <summary>
	/// Has no savedByChili guard and a shorter default of 0.5. It frames the cake at (300,400);
	/// rekindle, beginThroughDoor and EndRift use it.
	/// </summary>
	public void centerBurritoForCake(float time = 0.5f)
	{
		if (Cameraman.inst.followX)
		{
			Vector3 burPos = Cameraman.inst.positionFromCam(myTrans);
			burPos.y = Cameraman.inst.wantedPosition.y;
			Cameraman.inst.wantedPosition = burPos;
		}

		Cameraman.inst.followX = null;

		repositionCam(new Vector2(300, 400), time, Ease.OutQuad);

	}


	/// <summary>
	/// Differs from centerBurrito by clearing followX only when Cameraman has a toFollow target,
	/// and by accepting an ease. The target is (500,400).
	/// </summary>
	public void centerBurrito2(float time = 2 , Ease easeType = Ease.OutQuad)
	{
		if(savedByChili)
		{
			return;
		}

        if (Cameraman.inst.followX)
        {
			Vector3 burPos = Cameraman.inst.positionFromCam(myTrans);
            burPos.y = Cameraman.inst.wantedPosition.y;
			Cameraman.inst.wantedPosition = burPos;
		}

        if (Cameraman.inst.toFollow)
        {
			Cameraman.inst.followX = null;
		}

		repositionCam(new Vector2(500,400), time, easeType);
	}

	/// <summary>
	/// Has no chili guard. It passes doAnyway, so it still moves the camera after finished2, with
	/// an overshoot of 1.6 toward (600,300).
	/// </summary>
	public void centerBurrito20(float time = 2, Ease easeType = Ease.OutQuad)
	{

		if (Cameraman.inst.followX)
		{
			Vector3 burPos = Cameraman.inst.positionFromCam(myTrans);
			burPos.y = Cameraman.inst.wantedPosition.y;
			Cameraman.inst.wantedPosition = burPos;
		}

		if (Cameraman.inst.toFollow)
		{
			Cameraman.inst.followX = null;
		}

		repositionCam(new Vector2(600, 300), time, easeType, 1.6f, true);
	}



	/// <summary>
	/// Returns the camera to defaultCamPos using the same freeze-then-tween pattern.
	/// </summary>
	public void ResetCenterBurrito(float time = 2, Ease easeType = Ease.OutQuad)
	{
		if (Cameraman.inst.followX)
		{
			Vector3 burPos = Cameraman.inst.positionFromCam(myTrans);
			burPos.y = Cameraman.inst.wantedPosition.y;
			Cameraman.inst.wantedPosition = burPos;
		}

		Cameraman.inst.followX = null;

		repositionCam(defaultCamPos, time, easeType);
	}

	/// <summary>
	/// The slow-motion length scales with time: time 1 gives (int)(17*1) = 17. The zoom to 1.3
	/// starts after a delay of 3, while the camera pan starts immediately over 0.5.
	/// </summary>
	public void FocusOnBurrito(float time = 1, float slowMoStr = 0.2f)
	{
		SlowMoFade(slowMoStr, (int)(17 * time),0.5f, 0.05f);

		pup.WaitToDo(()=>{	
				ZoomTo(1.3f , time , 0.5f, Ease.OutQuart);
		},3);
		
		centerBurrito2(0.5f, Ease.OutQuad);
	}

	/// <summary>
	/// Skipped during an end-game chili save. The zoom is scheduled on allPlaysPuppet, and the pan
	/// uses centerBurrito20, so it ignores finished2.
	/// </summary>
	public void FocusOnBurritoNoSlomo(float time = 1)
	{
		if(savedByChiliInEndGame)
		{
			return;
		}

		GameMaster.allPlaysPuppet.WaitToDo(()=>{	
			ZoomTo2(1.2f , time , 0.5f, Ease.OutQuart);
		},3);
		
		centerBurrito20(time, Ease.OutQuad);
	}

	/// <summary>
	/// Zooms back to amount and pans to the default position over 0.3.
	/// </summary>
	public void UnFocusOnBurrito(float amount = 1f, float time = 0.1f, float resetTime = 0)
	{
		ZoomTo(amount , time , resetTime, Ease.OutQuad);

		ResetCenterBurrito(0.3f, Ease.OutQuad);
	}


	/// <summary>
	/// Tweens Cameraman.wantedPosition from its current value to pos under the tween name
	/// "repositionCam" on allPlaysPuppet. DOTween uses overshoot only for Back-type eases. After
	/// finished2 it returns unless doAnyway is set.
	/// </summary>
	public void repositionCam(Vector2 pos, float time, Ease easeType = Ease.OutQuad, float overshoot = 1.70158f, bool doAnyway = false)
	{
		if(finished2 && !doAnyway)
		{
			return;
		}

		GameMaster.allPlaysPuppet.Tween("repositionCam",DOTween.To(() => {

               return Cameraman.inst.wantedPosition;
                    
		},x=>{
                    Cameraman.inst.wantedPosition = x;

		},pos,time).SetEase(easeType, overshoot));
	}
	

	/// <summary>
	/// Stops the character dead and removes "mainUpdate". Control is removed only when not in the
	/// second door phase.
	/// </summary>
	void grindOnFloor()
	{ 
        if (!inDoor2)
        {
			MainCharState.canControl = false;
        }

		generalSpeed = 0;

		pup.SetUpdate(null, "mainUpdate");

	}

    /// <summary>
    /// Boosts below 1 are cut in the InfiniteStomp (x0.66) and HoneyPot (x0.5) states and added
    /// directly. Boosts of 1 or more are not cut and travel as a puck. The HUD value is set from
    /// the points before this boost is added.
    /// </summary>
    internal void receiveStompBoost(float stompToGive, BasicEnemy enemy = null)
    {
        if (stompToGive < 1)
        {
			if(currentState is MainCharStateInfiniteStomp)
            {
				stompToGive *= 0.66f;
				
			}else if (currentState is MainCharStateHoneyPot
			)
            {
				stompToGive *= 0.5f;
			}
		}

		stompHud.val = stompPoints;

		if (stompToGive >= 1)
		{
			// The amount is negated here and negated again in spawnStompPuck, so the puck receives
			// the positive boost.
			spawnStompPuck(-stompToGive, enemy);
		}
		else
		{
			stompPoints += stompToGive;
		}
    }

    /// <summary>
    /// Non-powerup cash gains a speed bonus of generalSpeed*0.008 of itself: at speed 50 and 10
    /// cash, 10 + 0.4*10 = 14. It is then cut to 0.666 in the InfiniteStomp and HoneyPot states and
    /// truncated to int.
    /// </summary>
    internal void receiveGolds(float cashToGive, Transform source = null, bool spreadWide = false, bool comesFromPowerup = false)
    {
		if(cashToGive == 0)
        {
			return;
        }

        if (!comesFromPowerup)
        {
			cashToGive += ((generalSpeed * 0.008f) * cashToGive);
        }

        if (source == null)
        {
			source = trans;
        }

		if(currentState is MainCharStateInfiniteStomp || currentState is MainCharStateHoneyPot)
        {
			cashToGive *= 0.666f;
        }

		spawnCurrency((int)cashToGive, source, true);

	}

	/// <summary>
	/// The puck spawns at the enemy, or at the character when there is none, shifted 1 toward the
	/// camera on Z.
	/// </summary>
	void spawnStompPuck(float pts, BasicEnemy enemy = null)
	{
		Puppet.instantiate("MainCharEffects/stompPuckShow",  (enemy == null? transform.position : enemy.transform.position) + new Vector3(0,0,-1)).GetComponent<StompPuckShow>().giveStomp = -pts;
	}


	/// <summary>
	/// Splits pts into at most six coin pieces. When maybeTooMuchCurrency is set, only one visual
	/// spawn is allowed per delay of 2. Calls inside that window credit the value straight through
	/// onCurrencyAtChar.
	/// </summary>
	void spawnCurrency(float pts, Transform source, bool spreadWide)
	{

		if (maybeTooMuchCurrency)
		{
            if (lastSpawnedCurrency)
            {
                onCurrencyAtChar(pts);
                return;
            }


            lastSpawnedCurrency = true;

			pup.WaitToDo(
				()=>{
					lastSpawnedCurrency = false;
				}, 2);
		}

	
		// Tier values come from FieldStats._groundGummyMoney at indices 0,1,2,3,4,6 and 8, each
		// scaled.
		int bronze = (int)(FieldStats._groundGummyMoney[0] * 0.8f);
     
        int silver = (int)(FieldStats._groundGummyMoney[1] * 0.9f);


		int gold = (int)(FieldStats._groundGummyMoney[2] * 1.05f);
 
		int diamond = (int)(FieldStats._groundGummyMoney[3] * 1.25f);
	 
		int superDiamond = (int)(FieldStats._groundGummyMoney[4] * 1.5f);
	  
        int crystal = (int)(FieldStats._groundGummyMoney[6] * 1.8f);
      
        int gem = (int)(FieldStats._groundGummyMoney[8] * 2.15f);
												

		int i = 6;

		Currency currency = null;

		// Greedy split: a tier is taken when the remainder after it exceeds a quarter of the next
		// lower tier. With bronze 10, silver 20, gold 50 and larger higher tiers, 75 becomes gold
		// (25 left), then silver (5 left), then a final piece of 5, which ends the loop.
		while (i-- > 0) {
			bool shouldExit = false;
			var currency2 = Puppet.instantiate("MainCharEffects/currency", source.position - new Vector3(0, 0, 10), currencyStack);


				currency = currency2.GetComponent<Currency>();

				if (pts - gem > crystal * 0.25)
				{
					currency.pts = gem;
					pts -= gem;

					currency2.GetComponent<tk2dSprite>().SetSprite("currency_006");


				}
				else if (pts - crystal > superDiamond * 0.25)
				{
					currency.pts = crystal;
					pts -= crystal;

					currency2.GetComponent<tk2dSprite>().SetSprite("currency_005");

				}
				else if (pts - superDiamond > diamond * 0.25)
				{
					currency.pts = superDiamond;
					pts -= superDiamond;
					currency2.GetComponent<tk2dSprite>().SetSprite("currency_004");


				}
				else if (pts - diamond > gold * 0.25)
				{
					currency.pts = diamond;
					pts -= diamond;

					currency2.GetComponent<tk2dSprite>().SetSprite("currency_003");
				}
				else if (pts - gold > silver * 0.25)
				{
					currency.pts = gold;
					pts -= gold;

					currency2.GetComponent<tk2dSprite>().SetSprite("currency_002");
				}
				else if (pts - silver > bronze * 0.25)
				{
					currency.pts = silver;
					pts -= silver;

					currency2.GetComponent<tk2dSprite>().SetSprite("currency_001");
				}
				else if (pts >= bronze)
				{

					currency.pts = bronze;
					pts -= bronze;

					currency2.GetComponent<tk2dSprite>().SetSprite("currency_000");

				}
				else
				{

					currency2.GetComponent<tk2dSprite>().SetSprite("currency_000");

					currency.pts = pts;
					pts = 0;
					currency.init2();
					shouldExit = true;
				}

				currency.spreadWide = spreadWide;
				currency.init2();

				// Each coin is parented to the camera, so it moves with the view rather than the
				// level.
				currency2.transform.parent = GameHelper.instance.camera.transform;

				if (shouldExit)
				{
					break;
				}

		}

		// If six pieces did not use up pts, the remainder is added to the last coin, so the total
		// is kept.
		currency.pts += pts;
	}



	/// <summary>
	/// Negative values are ignored. Fractions are truncated into killMoney, and the new total is
	/// sent to the "money" mission counter.
	/// </summary>
	public void onCurrencyAtChar(float val)
	{
		if(val < 0)
		{
			return;
		}
		
		GameMaster.playerStats.killMoney+=(long)val;

		MissionMaster2.Set("money", GameMaster.playerStats.killMoney);
	}

	/// <summary>
	/// Breaking out of a door. On the story's final door it hides the HUD and keeps speed up
	/// through EndingBeginning. Outside rifts the camera resets, and after a delay of 5 it zooms to
	/// 1.01 when ending or to regularZoom otherwise.
	/// </summary>
	internal void exitDoor(float slowDown, float money)
	{
		AudioController.Play("BB3_SFX_Crash_Through_Door_Impact_End");

		if (GameHelper.instance.isEnding)
		{
			MissionMaster2.Call("reachStoryEnd");
			UI.HideGroup("hud");
            UI.HideGroup("pauseHud");

            EndingBeginning();
		}

		inDoorMode = false;
		inDoor2 = false;
		attackedSomeone = false;

		if (GameHelper.instance.riftLevel <= 0)
		{
			repositionCam(defaultCamPos, 1f, Ease.OutQuad);

			pup.WaitToDo(() => {
                ZoomTo(GameHelper.instance.isEnding ? 1.01f : regularZoom, 0.35f);
			}, 5);

		}

		// Below y -600 the door flags and camera are reset, but the slow-mo, particles, money and
		// rift end are all skipped.
		if (y < -600)
		{
			return;
		}

		SlowMoInstant(0.1f, 4, 0.1f);

        pup.WaitToDo(exitDoor2, 30);

		var gui2 = Puppet.instantiate("Doors/doorBreak");

		gui2.transform.position = transform.position;
		var particle = gui2.GetComponent<NormalParticleExplosion>();

        particle.explosionXForce = generalSpeed;
        particle.explosionYForce = vY * 0.25f;

        particle.explode(transform.position);

		// Freezes the camera X at the character, as the center methods do, but leaves followX as
		// it is.
		Vector3 burPos = Cameraman.inst.positionFromCam(myTrans);

		burPos.y = Cameraman.inst.wantedPosition.y;

		Cameraman.inst.wantedPosition = burPos;

        // Door money is passed as a powerup, so it gets no speed bonus.
        receiveGolds(money, null, false, true);
		
		GameHelper.instance.shaker.Shock(0.2f, new Vector2(70, 0f), 20, 0.1f);

		currentState.StopControlFor(2);

		if (GameHelper.instance.riftLevel > 0)
		{
            EndRift();
		}

		hurted = false;

		rolling = false;

		playAnim("attackDoor");

		GameMaster.caller.Call("ThroughDoor");

        // New-mission notices fire only for steps below 5 that pass the saved lastStep, and only
        // while the saved rift value is 0.
        if (GameHelper.instance.currentStep < 5 && GameHelper.instance.currentStep > SaveObject.Get<Progress>().lastStep 
			&& (int)SaveObject.Get<Progress>().rift == 0)
		{
			SaveObject.Get<Progress>().lastStep = GameHelper.instance.currentStep;

			SpawnNotificationNewMissions();
		}
	}

    /// <summary>
    /// Raises speed to at least the last-door threshold now, and again through a limited update
    /// named "vX Steady".
    /// </summary>
    private void EndingBeginning()
    {
		generalSpeed = Mathf.Max(FieldStats.speedNeededToGothroughLastDoor, generalSpeed);

		pup.SetLimitedUpdate(() => {

			generalSpeed = Mathf.Max(FieldStats.speedNeededToGothroughLastDoor, generalSpeed);

		}, "vX Steady", 1);
    }

    /// <summary>
    /// Ends a rift run. The time scale tweens back to 1 over 2, and only then does
    /// endOfRound("rift") run. inRift makes later rekindle calls do nothing. In cotton candy only
    /// rotation is stopped; otherwise vertical motion and gravity are zeroed.
    /// </summary>
    private void EndRift()
    {
		if (Master.isContentUpdate)
		{
			SpawnNotificationRift();

			CheckIfNewUnlock();

            // Only on rift level 12, only on a new game plus (ngp > 0), and only while the second
            // rating flow is still locked.
            if (GameHelper.instance.riftLevel == 12 && SaveObject.Get<Progress>().ngp > 0 && !SaveObject.Get<Progress>().isRatingFlowUnlocked2)
            {
                GameMaster.playerStats.specialEvents.Add(SpecialEvent.RatingFlowBeginning2);
            }
        }

		SlowMoInstant(1f, 1000, 1);
		
		if(clock == null)
		{
			clock = Chronos.GlobalClock.theClock;
		}

		GameMaster.allPlaysPuppet.CancelTween("time");

		GameMaster.allPlaysPuppet.Tween("time", clock.DOTimeScale(1f, 2).OnComplete(() =>
		{

			endOfRound("rift");
		}));

		UI.HideGroup("hud", true);
		UI.HideGroup("pauseHud", true);

		GameMaster.canControl = false;
		inRift = true;

		GameHelper.instance.camera.tk2dCam.minZoom = 1;
		GameMaster.caller.Call("noGravity");

		if (!inCottonCandy)
		{
			vY = 0;
			gravity = 0;
			vR =  0.2f;
			pup.SetUpdate(HurtUpdate, "displayUpdate");
		}
		else
		{
			vR = 0;
		}

		shadow.disable();

		FindObjectOfType<SpeedLinesGen>().enabled = false;

		UnityParticleExplosion.allColliders.Clear();

		centerBurritoForCake();
	}

	/// <summary>
	/// Runs only on the first playthrough (ngp 0). Rift values 1, 2 and 5 each grant a star and an
	/// unlock event; other values grant nothing.
	/// </summary>
	private void CheckIfNewUnlock()
	{
		if (SaveObject.Get<Progress>().ngp > 0)
		{
			return;
		}

		if((int)SaveObject.Get<Progress>().rift == 1)
		{
			GetStar("Recipe", 120);

			GameMaster.playerStats.specialEvents.Add(SpecialEvent.RecipesUnlocked);
		}else if ((int)SaveObject.Get<Progress>().rift ==2)
        {
			GameMaster.playerStats.specialEvents.Add(SpecialEvent.GlitchUnlocked);

			GetStar("Glitch", 120);
        }else if((int)SaveObject.Get<Progress>().rift == 5)
        {
            GetStar("TimeTravel", 120); 
            GameMaster.playerStats.specialEvents.Add(SpecialEvent.TimeTravelUnlocked);

        }
    }

    /// <summary>
    /// Runs 30 after the door exit and restores the attack only if the character survived.
    /// </summary>
    void exitDoor2()
	{
        if (!isDead)
        {
			switchAttack();
        }
	}

	/// <summary>
	/// Crashing into a door kills the character. With a chili bomb in stock and none used yet, the
	/// death is made final, the cake-part update is kept running, the camera focuses, and after 20
	/// the chili fires. When not exiting, UseChiliBomb(true) runs before the plain call.
	/// </summary>
	internal void SlamIntoDoor(bool exit)
	{
		if (exit)
		{
			stopVerticalFor(250);
		}

		if (!isDead && (int)SaveObject.Get<Progress>().chiliBomb > 0 && !alreadySavedByChili)
        {

			isDeadDefinitive = true;

            PuppetMaster.SetUpdate(() => {

				if (CakePartManager.currentManager != null)
				{
					CakePartManager.currentManager.fixedUpdate();
				}

			}, "justToBeSure");

            instance.FocusOnBurritoNoSlomo();

            pup.WaitToDo(() => {

                if (!exit)
                {
					inDoorMode = false;
					
					UseChiliBomb(true);
                }

				UseChiliBomb();

			}, 20);

		}

		JuiceExplosion2();
		
		AudioController.Play("BB3_SFX_Crash_Into_Door");

		isDead = true;

		if(isPollo || isBeast)
		{
			Unclick(true);
		}
		
		if(isPineapple || isBeast)
		{
			HookFinish(false);
		}

		finishHookUpdates();

		vY = 0;

		myColl.enabled = false;

		inDoorMode = true;

		attackedSomeone = false;

		GameHelper.instance.shaker.Shock(0.25f, new Vector2(50, 5f), 18, 0.1f);

		QuitSpecial();

		// A crash on entry only pauses vertical motion for 25. A crash on exit ends the round with
		// "doorEnd" unless a chili save or doNotDie applies.
		if(!exit)
		{
			stopVerticalFor(25);


        }else if(!savedByChili && !doNotDie)
        {
			endOfRound("doorEnd");

			slammedInDoor = true;

			stopVerticalFor(100000);
		}

		hurted = false;

		generalSpeed = 0;

		playAnim("doorHurt");
	}

	/// <summary>
	/// inDoor2 is set even underground, but the underground case skips the sound, shake and camera.
	/// </summary>
	internal void beginThroughDoor(bool isUnderground)
	{

		inDoor2 = true;

		if(isUnderground)
		{
			return;
		}

		AudioController.Play("BB3_SFX_Crash_Through_Door_Impact");

		GameHelper.instance.shaker.Shock(0.25f, new Vector2(30, 5f), 18, 0.1f);

		QuitSpecial();
    
		if(isPollo || isBeast)
		{
			Unclick(true);
				myTrans.rotation = new Quaternion();
		}

		if (canStompInDoor)
		{
			MainCharState.canControl = true;
		}

		if (isPineapple || isBeast)
		{
			if (hooking)
			{
				HookFinish(false);
			}
		}

		centerBurritoForCake();

	}

	/// <summary>
	/// Drill state, chili save and cotton candy always break the door. Otherwise the speed must
	/// reach max(forceToHave - strength, minSpeed). With force 100 and strength 30, entering needs
	/// 70; exiting at rift level 0 needs 95 - 30 = 65, but never less than 30.
	/// </summary>
	internal bool CanBreakDoor(float forceToHave, bool exiting = false)
	{

		if ((currentState is MainCharStateDrill) || savedByChili || inCottonCandy)
		{
			if (exiting && inCottonCandy)
			{
				MissionMaster2.Call("doorCottonCrash");
			}

			return true;
        }

		int minSpeed = 35;

        if (exiting)
        {
			minSpeed = 30;

			if(GameHelper.instance.riftLevel == 0)
			{
				forceToHave *= 0.95f;
			}else{

				forceToHave *= 0.85f;
			}

            // On the final door only the fixed last-door threshold counts; strength is ignored.
            if (GameHelper.instance.isEnding)
            {
				return generalSpeed >= FieldStats.speedNeededToGothroughLastDoor;
			}
		}

		return generalSpeed >= Mathf.Max(forceToHave - strength, minSpeed);
	}

	internal void SlowDueToBreakDoor(float forceToHave, bool exiting = false)
	{
        float lostSpeedDueToDoor, slowMulti;
        
		float lostSpeedDueToDoor2 = 0f;

        if (!exiting)
        {
            slowMulti = 1;
            
            if (GameHelper.instance.riftLevel == 0)
            {
                lostSpeedDueToDoor = (forceToHave - strength) * (0.3f + (GameHelper.instance.currentStep / 8));
			}
			else
            {
				lostSpeedDueToDoor = (forceToHave - strength);
			}
			
		}
        else
        {
            slowMulti = 0.5f;

            if (GameHelper.instance.riftLevel == 0)
			{
				lostSpeedDueToDoor2 = 0.11f;
			}
			
			// Exit loss at rift level 0: force 100, strength 30 and step 3 give
			// 70*0.5*(0.4+0.11*2) = 21.7. In rifts the step term is 0, giving 14.
			lostSpeedDueToDoor = ((forceToHave - strength) * slowMulti * ((0.4f + (lostSpeedDueToDoor2 * (GameHelper.instance.currentStep-1)))));
		}

        // A chili used on door entry cuts the loss to 5% once and then clears the flag.
        if (usedChiliOnDoorEntry)
        {
			lostSpeedDueToDoor*=0.05f;

			usedChiliOnDoorEntry = false;
        }


        // The loss is at least 5 on entry or 2.5 on exit, and speed never drops below 20.
        generalSpeed -= Mathf.Max(lostSpeedDueToDoor , 5*slowMulti);
        generalSpeed = Mathf.Max(generalSpeed, 20);
	}

	/// <summary>
	/// The state can veto an animation unless playAnyway is set. While hooking in the normal state,
	/// only stompGo and doorHurt pass. On success the rockets are hidden, but stompGo returns false
	/// even when base.playAnim played it.
	/// </summary>
	public override bool playAnim(string animation, bool playAnyway = false)
	{

		if (currentState != null && !currentState.IsAnimOk(animation) && !playAnyway)
		{
		
			return false;
		}

		if(animation == "attackDoor")
        {

			if (rolling)
			{
				animation = "inCakeSpin";
			}
			else
			{
                myTrans.rotation = new Quaternion();
            }
			
			hurted = false;
		}


		if(hooking && !(animation == "stompGo") &&  inNormalState && animation != "doorHurt")
		{
			return false;
		}
		

        // Leaving any hurtPolice animation hides the cop. Death particles play unless the next
        // animation is copEnd.
        if ((currentAnim == "hurtPolice1" && animation != "hurtPolice1") || (currentAnim == "hurtPolice2" && animation != "hurtPolice2") || (currentAnim == "hurtPolice3" && animation != "hurtPolice3"))
        {
			theCopThatHurts.SetActive(false);

            if (animation != "copEnd")
            {
                GameHelper.instance.spawnParticles(this, "enemies/02_particles/PolicePartDead");

                ParticleSystem particle = Puppet.instantiate("MainCharEffects/EnemyExplosionSplurt", base.transform.position + new Vector3(0 , 10, 20)).GetComponent<ParticleSystem>();

				particle.startColor = new Color(1,1,0, 0.8f);
			}

		}

		if (base.playAnim(animation, playAnyway) && animation != "stompGo")
        {
            if (rocket1)
            {
				rocket1.gameObject.SetActive(false);

				rocket2.gameObject.SetActive(false);
			}

			return true;
        }

		return false;
	}

	
	/// <summary>
	/// The five listed special types are queued, and pickSpecial runs after a delay of 0, so
	/// several collected together resolve to one. Other specials start at once, and plain enemies
	/// pay cash through receiveGolds.
	/// </summary>
	internal void QueueSpecialEffect(BasicEnemy enemy)
    {
		var specialType = enemy.specialEffect;

		if (specialType != SpecialEnemyType.none)
        {
            
            if (specialType == SpecialEnemyType.barrel
                              || specialType == SpecialEnemyType.drill 
                              || specialType == SpecialEnemyType.infiniteStomp 
                              || specialType == SpecialEnemyType.pogo 
                              || specialType == SpecialEnemyType.police
				)
            {
                specialGummies.Add(enemy);
                pup.WaitToDo(pickSpecial, 0, "pickSpecial");

            }
            else
            {

				EnterSpecial(enemy);

			}

		}
        else
        {
            receiveGolds(enemy.cashToGive);
        }

	}

	/// <summary>
	/// Scans from the newest entry; the strict &gt; keeps the latest added on equal priority. The
	/// queue is cleared after the chosen special is entered.
	/// </summary>
	void pickSpecial()
    {
        var nr = specialGummies.Count;

		int priority = -1;

		BasicEnemy enemy = null;

        while (nr-- > 0)
        {
			var enemyOk = specialGummies[nr];
			if (enemyOk.priority > priority)
			{
				priority = enemyOk.priority;
				enemy = enemyOk;
				
			}

		}

		EnterSpecial(enemy);

		specialGummies.Clear();


	}
}
