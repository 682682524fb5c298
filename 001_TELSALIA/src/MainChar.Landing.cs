/*
 * Drives the character from launch to the running game and handles each ground contact, stomp and
 * sky crossing after that, along with an optional time-attack countdown. OnLaunch0 and OnLaunch
 * install fixed-phase updaters on pup. BeginBeginBeginGame is reached either when
 * AgainstOpponentUpdate sees x pass 740 or through the wait that OnLaunch schedules. It shifts the
 * whole world back so the character sits near x 141, then hands horizontal motion to generalSpeed.
 * BaseUpdate then runs each fixed step and clamps the character to floorY, passing landings to
 * currentState.OnLand. OnLand, LandStomp and BounceOnGround set the new vY through
 * calcFinalRebound, and LoseSpeedOnGround ends the round once generalSpeed falls below 9. The
 * stomp flags are shared across these methods and are cleared one wait after each bounce by
 * EndBounce.
 */
using UnityEngine;
using DG.Tweening;
using System;
using System.Linq;
using UnityEngine.Experimental.Director;

public partial class MainChar:BasicSimpleEntity
{
	/// <summary>
	/// Uses up one fuelFajita and rebuilds the stomp HUD with fuelAdd extra slots. For example, a
	/// base maxStomp of 3 with fuelAdd 2 gives maxStomp 5, two special pucks and full stomp points.
	/// </summary>
	public void UpdateStompsWithBonus()
	{
		SaveObject.Get<Progress>().fuelFajita--;

		//HUD
		float addFuel = CharacterStats.fuelAdd;
		stompHud.total = 1;
		stompHud.populate();
		maxStomp = CharacterStats.maxStomp + addFuel;
		// The backing field is set directly here, and the public stompPoints value is then pushed
		// to the special display.
		stompHud.total = _stompPoints = maxStomp;
		stompHud.numSpecialPucks = addFuel;
		stompHud.populate();
		stompHud.setValSpecial(stompPoints);
		stompHud.AwesomeFeedback();
	}

	/// <summary>
	/// Closes the mission UI and clears the camera event mask, so the camera sends no input events
	/// during flight. The speed is capped at 120, and 10 extra upward speed is added. For example,
	/// launchData (3,4,0) with launchPower 200 gives vX 72 and vY 96+10=106.
	/// </summary>
	void OnLaunch0(Vector3 launchData)
	{
		UI.GetPage("missionBeginning",true).Hide(false,false);
		UI.Get<UIButton>("missionBeginning",true).available = false;
		FPI.inst.HideMissionsInHud();
		PuppetMaster.GetStaticPuppet(GameState.Play).CancelTween("tweenMissionPage");
		(UI.GetPage("missionInHudPage",true).transform.Find("hud_missions")).DOLocalMove(new Vector3(-367.4663f,381,-10),.25f,false);

		GameHelper.instance.camera.cam.eventMask = 0;
		// A vector shorter than 1 gives no reliable direction, so it falls back to a straight
		// rightward launch.
		if(launchData.magnitude<1) launchData = new Vector3(1,0,0);

		float calculatedSpd = Mathf.Min(launchPower,120);
		vX = launchData.normalized.x*calculatedSpd;
		vY = launchData.normalized.y*calculatedSpd+10;
		playAnim("launch");
		ropeHook.gameObject.SetActive(false);
		// These fixed-phase updaters keep running until another SetUpdate under the same keys
		// replaces them.
		pup.SetUpdate(AgainstOpponentUpdate,"baseUpdate",UpdatePhase.Fixed);
		pup.SetUpdate(updateGravity,"gravityUpdate",UpdatePhase.Fixed);

		if(SaveObject.Get<Progress>().portalOpen)
		{
			gameObject.layer = 4;
		}
	}

	/// <summary>
	/// BeginBeginBeginGame resets x to about 141, so the x&gt;740 trigger does not fire again
	/// unless x climbs past 740 once more.
	/// </summary>
	void AgainstOpponentUpdate()
	{
		myColl.CheckCollisions();

		if(x>740)
		{
			MissionMaster2.Call("missLaunch");
			BeginBeginBeginGame();
		}

		if(ropePhase1)
		{
			// During the first rope phase, the hook is handed over once the character is 200 units
			// past the rope.
			if(x>rope.transform.position.x+200)
				FinishRopePhase1();
		}
	}

	/// <summary>
	/// Clearing ropePhase1 first makes this run once. The replacement hook starts at the old hook's
	/// position, clamped to at most 200 right of and 80 above the rope. It is then tweened back to
	/// the rope, with the rope's position converted into the space of the rope's grandparent
	/// because DOLocalMove takes local coordinates.
	/// </summary>
	void FinishRopePhase1()
	{
		ropePhase1 = false;
		var newRopeHook =  GameObject.Find("ropeComeback").transform;
		var vec = ropeHook.position;
		vec.x = Mathf.Min(vec.x , rope.transform.position.x+200);
		vec.y = Mathf.Min(vec.y , rope.transform.position.y+80);
		newRopeHook.position = vec;
		ropeHook = newRopeHook;
		pup.Tween("ropeComeback",newRopeHook.DOLocalMove(rope.transform.parent.parent.InverseTransformPoint(rope.transform.position),0.5f,false).SetEase(Ease.OutElastic,0f));
	}

	void StopRope()
	{
		pup.SetUpdate(null,"updateRope");
		pup.CancelTween("ropeComeback");
	}

	/// <summary>
	/// Rebases the world on the character. With x 900, distance is 758.6502 and x becomes 141.3498.
	/// The level, the camera and every listener of "translateThem" move by the same -distance, so
	/// relative positions are kept.
	/// </summary>
	void BeginBeginBeginGame()
	{
		float distance = x - 141.3498f;
		x-=distance;

		// Horizontal motion moves into generalSpeed. A nonzero generalSpeed is kept; otherwise the
		// current vX is used. After OnLaunch0 with vX 72, generalSpeed becomes 72 and vX becomes
		// 0.
		if(generalSpeed != 0)
			vX = generalSpeed;

		generalSpeed = 0;
		GameHelper.instance.distance = distance;
		GameHelper.instance.levelContainer.Translate(new Vector3(-distance, 0, 0));
		GameHelper.instance.camera.transform.Translate(new Vector3(-distance, 0, 0));
		GameHelper.instance.UpdateDistance();
		
		generalSpeed = vX;

		GameMaster.caller.Call<float>("translateThem",-distance);
		vX = 0;
		BeginBeginGame();

		GameHelper.instance.TutoSetup();	

		GameMaster.caller.Call<float>("launch",1f);
		pup.CancelTween("centerMe");

		// Outside time attack, only the distance line is started. In time attack the sky line is
		// raised to 4312, the clouds start 200 below it, the camera is capped 1200 below it, and a
		// 30 second countdown starts.
		if(!SaveObject.Get<Progress>().timeAttackOpen)
		{
			if(!GameHelper.instance.isEnding)
			{
				UI.GetPage("hud_lengthThisRun").GetComponent<DistanceLine>().InitializeSession();
				UI.Get("hud_lengthThisRun").transform.localScale = new Vector3(GameHelper.instance.reverseScreen? -1:  1,1,1);
			}
		}
		else
		{
			instance.skyPosY = 4312f;
			GameHelper.instance.monitor.CloudSkyPosition.initialY = instance.skyPosY-200;
			Cameraman.inst.maxY = instance.skyPosY-1200;


			if(!GameHelper.instance.isEnding)
			{
				UI.Get<DistanceLine>("hud_lengthThisRun",true).InitializeSession();
				UI.Get("hud_lengthThisRun").transform.localScale = new Vector3(GameHelper.instance.reverseScreen? -1:  1,1,1);
			}

			UI.Get("timeAttackHud",true).gameObject.SetActive(true);
			timeAttackTime = 30;

			GameMaster.allPlaysPuppet.SetUpdate(UpdateTime,"updateTime");
		}

		GameHelper.instance.camera.toFollow = trans;

		if(!hurted)
			ChangeNormalStance();

		// Without a perfect launch, the zoom eases back to regularZoom over 1.21 s after a 0.4 s
		// delay. The flag is cleared so it only affects this launch.
		if(!perfectLaunch)
		{
			GameMaster.allPlaysPuppet.Tween("ZoomCam",DOTween.To(()=>{return camZoom.ZoomFactor;},juju => camZoom.ZoomFactor = juju,regularZoom,1.21f).SetEase(Ease.InQuart).SetDelay(0.4f));
		}

		perfectLaunch = false;

		initZ = z;

		// The beast's juice particles stop emitting until something sets the rates again.
		if(isBeast)
		{
			juiceModule.rate = new ParticleSystem.MinMaxCurve(0,0);
			inheritModule.curve = new ParticleSystem.MinMaxCurve(0,0);
		}

		if(GameHelper.instance.rainbowFlavored)
			GameHelper.instance.StartRainbow();
	}

	/// <summary>
	/// A zero position is treated as "use the character's position", so an actual world origin
	/// cannot be passed. One second is added at once and nine more when the icon reaches the logo,
	/// for ten in all. The world point is mapped from the game camera to the UI camera through
	/// viewport coordinates and placed just in front of the logo.
	/// </summary>
	public void ReceiveTimeAttack(Vector3 pos=default(Vector3))
	{
		if(pos == Vector3.zero)
			pos = transform.position;

		timeAttackTime+=1;

		pos = (UI.camera.ViewportToWorldPoint(Cameraman.inst.GetComponent<Camera>().WorldToViewportPoint(pos)));
		pos.z = UI.Get("timeAttackLogo").transform.position.z-.1f;

		Transform tr = Puppet.instantiate("timeAdd",pos).transform;
		tr.localScale = new Vector3(0,0,1);

		AudioController.Play("BB3_SFX_Wizard_Activate");
		tr.DOScale(3,.3f).SetEase(Ease.OutBack).SetDelay(0);
		tr.DOScale(1.5f,.3f).SetEase(Ease.InBack).SetDelay(0.4f);
		// The move starts at 0.2 s and lasts 0.6 s, so it overlaps both scale tweens. On arrival
		// the icon shrinks and returns to the pool, and the HUD text pulses from 1.5 down to 0.8.
		tr.DOMove(UI.Get("timeAttackLogo").transform.position+new Vector3(0,0,-2),.6f,false).SetDelay(.2f).SetEase(Ease.InBack).OnComplete(()=>{
			tr.DOScale(0,.13f).SetEase(Ease.InBack,5f).OnComplete(()=>{
				tr.GetComponent<Puppet>().Pool();
			});
			AudioController.Play("BB3_SFX_Cash_Bag");
			UI.Get<tk2dTextMesh>("timeAttackHud").scale = new Vector3(1.5f,1.5f,1);
			UI.Get<tk2dTextMesh>("timeAttackHud").DOScale(new Vector2(.8f,.8f),.13f).SetEase(Ease.OutQuad);
			timeAttackTime+=9;
		});
	}

	/// <summary>
	/// Measures time with the wall clock rather than Unity time and scales it by timeTimeScale
	/// while in game. lastTime is updated before the 2 second guard, so a long gap (such as a
	/// pause) is dropped once and later frames count normally. The display rounds to the nearest
	/// second, so 12.6 shows as 13.
	/// </summary>
	void UpdateTime()
	{
		if(!GameMaster.allPlaysPuppet.isActiveAndEnabled) return;

		float dt =(float) (DateTime.Now - lastTime).TotalSeconds;
		if(GameMaster.ingame)
			dt *= GameHelper.timeTimeScale;
		lastTime = DateTime.Now;

		if(dt > 2) return;


		timeAttackTime-=dt;

		if(timeAttackTime <= 0)
			FinishTimeAttack();

		UI.Get<tk2dTextMesh>("timeAttackHud").text = UI.Timify((int)(timeAttackTime+.5f));
	}

	void FinishTimeAttack()
	{
		// Removing the updater makes the stopwatch spawn only once.
		GameMaster.allPlaysPuppet.SetUpdate(null,"updateTime");

		GameHelper.SpawnStopwatch();
	}

	/// <summary>
	/// The launch speed is launchPercent of launchPower but never below 14. BaseUpdate takes over
	/// the base slot and gravity is removed, and the game begins after a wait of 10.
	/// </summary>
	void OnLaunch(float launchPercent,string stance) {
		float calculatedSpd = launchPower*launchPercent;

		if(calculatedSpd < 14f)
			calculatedSpd = 14f;

		if(isPaparazzi) {
			calculatedSpd *= CharacterStats.pepperSpeedMult;
			PuppetMaster.gameState = GameState.Pause;
			GameMaster.caller.Call("paparazziPlease");
		}

		pup.SetUpdate(BaseUpdate,"baseUpdate",UpdatePhase.Fixed,1000000);
		pup.SetUpdate(null,"gravityUpdate",UpdatePhase.Fixed);
		pup.WaitToDo(BeginBeginBeginGame,10,"beginbeginbegin");

		anim.AnimationCompleted = ChangeNormalStance;

		// The branches are checked in order, so a "defend" stance against opponent 0 takes the
		// first branch. For example, speed 100 with bounceLvlNorm 0.5 and an "open" stance gives
		// vY 47+3.3+5=55.3.
		if(SaveObject.Get<Progress>().curOpponent == 0 && stance != "open") {
			vY = 40f+calculatedSpd*0.33f*0.1f + bounceLvlNorm*10f;
		}else if (stance == "open") {
			vY = 47f+calculatedSpd*0.33f*0.1f + bounceLvlNorm*10f;
		}else if (stance == "defend") {
			vY = 30;
			Electrocuted();
			calculatedSpd = 30;
		}
		else {
			vY = 32f+calculatedSpd*0.33f*0.1f + bounceLvlNorm*10f;
		}

		generalSpeed = calculatedSpd;
	}

	/// <summary>
	/// Freezes the main and base updates while the shock animation plays. Control returns at wait
	/// 30, and the game begins at wait 40 under the same key used by OnLaunch. The completion
	/// callback is cleared so ChangeNormalStance does not interrupt the animation.
	/// </summary>
	void Electrocuted()
	{
		pup.SetUpdate(null,"mainUpdate");
		pup.SetUpdate(null,"baseUpdate",UpdatePhase.Fixed,1000000);
		playAnim("launchElectrocuted",true);
		pup.WaitToDo(Electrocuted2,30);
		pup.WaitToDo(BeginBeginBeginGame,40,"beginbeginbegin");
		anim.AnimationCompleted = null;
	}

	void Electrocuted2()
	{
		PuppetMaster.gameState = GameState.Play;
		OnHurt(false);
		pup.SetUpdate(null,"baseUpdate",UpdatePhase.Fixed,1000000);
		pup.SetUpdate(update,"mainUpdate");
	}

	/// <summary>
	/// Resets both float flags and removes every sustain and flap updater or pending wait.
	/// </summary>
	void cancelFloat(){
		sustainingAir = false;
		sustainedAir = false;
		pup.SetUpdate(null,"sustainAir");
		pup.CancelWaitToDo("sustainAir");
		pup.CancelUpdate("sustainAirUpdate");
		pup.CancelUpdate("polloFlap");
	}

	/// <summary>
	/// Places the collider's bottom on the ground line. With radius 40, offset.y 0 and no modifier,
	/// floorY is -595.
	/// </summary>
	public float floorY {
		get{
			return -635f+myColl.radius - myColl.offset.y + groundHeightMod;
		}
	}

	/// <summary>
	/// Runs each fixed step. It enforces minimum speed, clamps to the floor and reports landings,
	/// and handles the sky line. It also drives the speed shake, decays overspeed and detects the
	/// change from falling to rising.
	/// </summary>
	void BaseUpdate() {
		if(generalSpeed < minGameSpd && !isDead && !inDoor2)
			generalSpeed = minGameSpd;

	    myColl.CheckCollisions();

		if(!inRift)
		{
			if(y < floorY)
			{
			if(!canGoUnder)
				{
	                y = floorY;
	                // After snapping to the floor, the landing is skipped while moving upward. It
	                // is also skipped during a pineapple stomp outside cotton candy, unless the
	                // state is infinite stomp.
	                if((isPineapple && !inCottonCandy && stomping && !(this.currentState is MainCharStateInfiniteStomp))||(vY > 0)) return;
	                
	                            this.currentState.OnLand();
	            }
			}
			else{
				// The first step above skyPosY enters cotton candy: vY gets +20, the renderer is
				// hidden, 0.5 stomp points are granted and checkIfCottonNow starts. Each later
				// step above the line adds 0.03 points.
				if(y > skyPosY)
				{
					if(!stomping || !isPineapple)
					{
						if(!inCottonCandy)
						{
							vY += 20;
							inCottonCandy = true;

							// A stomping beast drops its hook, and vY is set to 20, replacing the
							// +20 boost.
							if(isBeast && stomping){
								hookEnem = null;
								StopStomping();

								HookFinish(false);

								vY = 20;
							}
							
							timeInCotton = 0;
							rend.enabled = false;
							myCottonCandyToActivate.SetActive(true);
							myCottonCandyAnimator.Play("CottonCandy");
							numBoulderCreated = 0;
							stompPoints+=0.5f;
							pup.SetUpdate(checkIfCottonNow,"checkCotton");
						}
						else
						{
							stompPoints+=0.030f;
						}
					}
				}
			}
		}
		
		if(isBison || isBeast)
		{
			// On the first upward step after a fall stomp, the speed is clamped and the fall-stomp
			// flag is cleared.
			if(vY >0)
			{
				if(fallStomping)
					ClampVYForFallStomp();	

				fallStomping = false;
			}
		}
		
		// The value is above 1 only when generalSpeed exceeds minSpdForShake. For example, speed
		// 300, threshold 200 and timeScale 1 give 2 and amnt 0.2. A new shake is queued every 5 to
		// 14 steps.
		float candidateShake = (generalSpeed - minSpdForShake) *tm.timeScale*0.01f+1; //momento donde comiena a temblar + la velocidad escalada + slowmo
		if(candidateShake > 1 && !inRift)
		{
			if(updateShake-- < 0)
			{
				updateShake = UnityEngine.Random.Range(5,15);

				float amnt = candidateShake*0.1f; //que tanto temblar

				GameHelper.instance.shaker.Shake(0.5f,new Vector2(Mathf.Max(0,UnityEngine.Random.Range(-80+amnt*8,30+amnt*3))*amnt,Mathf.Max(0,UnityEngine.Random.Range(-80+amnt*8,30+amnt*3))*amnt),UnityEngine.Random.Range(11,24),180);
			}
		}

		bool inBarrel = false;
		if(currentState is MainCharStateBarrel)
			inBarrel = (currentState as MainCharStateBarrel).inBarrel;

		if(generalSpeed > maxSpd && !inBarrel)
		{
			// Overspeed eases toward a point between maxSpd and the current speed. With maxSpd
			// 100, speed 200, aerodynamics 0.9 and timeScale 1, the speed becomes 190. Barrels are
			// exempt.
			generalSpeed = Mathf.Lerp(generalSpeed,Mathf.Lerp(maxSpd,generalSpeed,aerodynamics),tm.timeScale);
		}

		// lvY<0 with vY>0 marks the step where a fall turns into a rise. Three waits later,
		// immunity ends and the bounce is reported.
		if((lvY < 0 && vY > 0) && !stomping && !holdingBackStomp1)
			pup.WaitToDo(()=>{immune = false; MissionMaster2.Call("bounce");},3);

		lvY = vY;

	}

	/// <summary>
	/// Holds the character 50 above the sky line while vY climbs by 1 per step. Once vY turns
	/// negative, or the character is in the door, it dives at -75 as a stomp.
	/// </summary>
	void checkIfCottonNow()
	{
		y = skyPosY+50;
		vY+=1f;
		if(vY < 0 || inDoor2)
		{
			vY = -75;
			stomping = true;
			EnterCottonCandy();
		}
	}

	void EnterCottonCandy()
	{
		QuitSpecial();
		AudioController.Play("BB3_SFX_Cotton_Candy_Crash_Whistle");
		hurted = false;
		playAnim("att1");
		timeInCotton = 0;
		// Removing the check makes this entry happen once per cotton visit.
		pup.SetUpdate(null,"checkCotton");
	}

	/// <summary>
	/// The signature matches the tk2d completion callback, so it can be assigned there. It clears
	/// itself so it fires only once per assignment.
	/// </summary>
	void ChangeNormalStance(tk2dSpriteAnimator arg1 = null, tk2dSpriteAnimationClip arg2 = null) {
        anim.AnimationCompleted = null;
		switchedAttack = true;
		currentAttack = GetNewAtt();
		if (!inDoorMode) {
			if(!stomping)
				playAnim("att"+currentAttack);
		}
		else{
			playAnim("attackDoor");
		}
	}

	/// <summary>
	/// Bison draws use a factor of 7 and others use 5. The beast overrides both, so it always uses
	/// attack 1.
	/// </summary>
	public int GetNewAtt(){

		int candidate = (int)(UnityEngine.Random.value*7f+1); //[1,8)
		if(!isBison)
			candidate = (int)(UnityEngine.Random.value*5f+1); //[1,6)

		if(isBeast)
			candidate = 1;

		return candidate;
	}
    
    public void OnLand() {

	    // BeginBounce runs first so wasStomping captures the flags before EndBounce schedules
	    // their reset.
	    BeginBounce();

	    if(isDead && inDoorMode)
	    {
	    	endOfRound("ground");
	    	return;
	    }
	    
		StompCooldown(2);
		MissionMaster2.Call("touchGround");
		switchedAttack = false;



	    if (this.inDoor2) {
	        this.attackedSomeone = false;
	        this.touchedEnems.Clear();
	    }	

	    
       
        // Since && binds tighter than ||, this reads as stomping, or fallStomping below y -500. A
        // plain fall stomp keeps 75% of its vY.
        if (this.stomping || this.fallStomping && this.y < -500f) {
            if (this.fallStomping && !this.stomping) {
				vY *= 0.75f;
				if(!isBeast)
                	MissionMaster2.Call("freeFallStomp");
            }
            if (!this.stomping && !this.stompedOnSomeone && !fallStomping) {
                this.currentState.BounceOnGround();
            }
            if (!this.isDead) {
                this.LandStomp();
            }
        }
        else {
            AudioController.Play("groundImpact");
            if (!this.attackedSomeone) {
                this.currentState.BounceOnGround();
            }
        }
        // Every landing ends any float, marks ground contact and schedules the flag reset.
        this.cancelFloat();

    	touchedGround = true;

		EndBounce();

		if(GameHelper.instance.isEnding && !inDoorMode)
			EndGame();
    }

	/// <summary>
	/// vY is set again one wait later so the exit bounce survives changes made in the same step.
	/// </summary>
	void EndGame()
	{
		vY = 50;
		pup.WaitToDo(()=>{vY = 50;},1);

		finished = true;
		currentState = new MainCharStateEnding();

		if(isBison || isBeast)
			stopFreeFallStompAnim();

	}

	public void BeginBounce()
	{
		if(isBeast)
		{
			juiceModule.rate= new ParticleSystem.MinMaxCurve(0,0);
			inheritModule.curve = new ParticleSystem.MinMaxCurve(0,0);
		}
		// Recorded before EndBounce clears the stomp flags a wait later.
		wasStomping = stomping || fallStomping;
		JuiceExplosion();
	}
	public void JuiceExplosion()
	{
		if(!isBeast || !inNormalState) return;

		var splurt = Puppet.instantiate("MainCharEffects/EnemySplurt",transform.position+new Vector3(0,-20,20)).GetComponent<ParticleSystem>();
		
		splurt.startColor = juiceSystem.startColor;
	}
	
	public void JuiceExplosion2()
	{
		if(!isBeast || !inNormalState) return;

		var splurt = Puppet.instantiate("MainCharEffects/EnemyExplosionSplurt",transform.position+new Vector3(0,-20,20)).GetComponent<ParticleSystem>();
		
		splurt.startColor = juiceSystem.startColor;
	}

	/// <summary>
	/// The deferred reset is skipped while canGoUnder is set, as it is after a cotton crash, which
	/// clears its own flags.
	/// </summary>
	public void EndBounce()
	{
		if(holdingBackStomp1)
			Unclick(true);

		pup.WaitToDo(()=>{
			if(canGoUnder) return;		

			if(fallStomping)
				ClampVYForFallStomp();
			wasStomping = fallStomping = stomping = stompedOnSomeone = attackedSomeone = false;
		}
			,1,"endBounce");
	}

	private void ClampVYForFallStomp()
	{
		// The speed is made upward, and half of any excess over the cap is removed. With a cap of
		// 60, a vY of 80 becomes 70.
		vY = Mathf.Abs(vY);
		if(vY > fallStompingMaxSpeed)
			vY = (fallStompingMaxSpeed + vY)/2;	
			
	}

	public void BounceOnGround()
	{
		// In cotton, the stomp landing only happens below y 0.
		if(inCottonCandy || inCotton3)
		{
			if(y > 0) return;
			LandStomp();
			return;
		}


		if(!inDoor2)
		{
			this.CalculateReboundOnGround();
			OnHurt(false);
			this.LoseSpeedOnGround();
		}
		else
		{
			// In the door, more speed is kept, and vY rises to at least four times its current
			// value or a rebound of 26 to 31.
			LoseSpeedOnGround(true);
			vY = Mathf.Max(vY*4,calcFinalRebound(UnityEngine.Random.Range(26,32),0));
		}
	}

	/// <summary>
	/// Applying the value again one wait later keeps it from being overwritten by the landing logic
	/// in between.
	/// </summary>
	public void SetvYAfter(float speed)
	{
		vY = speed;
		pup.WaitToDo(()=>{
			vY = speed;
		},1);
	}


	public void CalculateReboundOnGround() {
		vY = calcFinalRebound(UnityEngine.Random.Range(28,32),0);
    }

	void LandStomp()
	{
		if(isDead) return;
		if(!hurted)
			playAnim("att1Impact");

		if(!inCottonCandy && inNormalState)
			MissionMaster2.Call("startStomp");

		pup.WaitToDo(()=>{
				MissionMaster2.Call("stompFinished");
			},6);

		StompCooldown(2);
		BeginBounce();

		// While canGoUnder is set, the rebound from the cotton crash is not replaced.
		if(!canGoUnder)
			vY = calcFinalRebound(35,0);	
		
		if(!inCottonCandy)
		{
			if(!(this.currentState is MainCharStateInfiniteStomp))
			{
				AudioController.Play("BB3_SFX_Rocketslam_Ground_Impact");
				StompExplosion();

				if(isPineapple || (isBeast && hooking))
				{
					HookFinish(true);
					playAnim("att1Impact");
				}
			}
		}
		else
		{
			// A cotton landing only explodes below y 0.
			if(y < 0)
				CottonCandyExplosion();
		}
		hooking = false;

		switchedAttack = false;
		currentState.LandStomp();
	
		EndBounce();	
		
		JuiceExplosion2();
	}

	/// <summary>
	/// Sets up the crash rebound: a horizontal boost, a position just above the floor, and an
	/// upward speed of 43 to 46 reapplied after one wait. canGoUnder holds for two waits, so
	/// BaseUpdate skips the floor clamp and EndBounce skips its reset. Boulders spawn around the
	/// cotton after two waits unless the character is in the door.
	/// </summary>
	void CottonCandyExplosion()
	{
		AudioController.Play("BB3_SFX_Cotton_Candy_Crash_impact");
		MissionMaster2.Increment("cottonCandyImpact",1);
		receiveHorizontalBoost(35,0.75f,true);
		y = floorY+5;

		var expl = Puppet.instantiate("MainCharEffects/cottonExplosion", transform.position + new Vector3(vX,-20,-10));
		expl.transform.parent = transform.parent;
		expl.GetComponent<Explosion>().init2(1);
		inCottonCandy = false;

		UnFocusOnBurrito(1,.1f,0);
		ZoomTo(1.3f,0.55f,1.2f,Ease.OutQuad,-1);
		SlowMoFade(0.04f,5,0.1f,0.1f);
		pup.WaitToDo(()=>{
			ZoomTo(0.8f,0.55f,1.2f,Ease.OutQuad,-1);
			},2);

		SetvYAfter(UnityEngine.Random.Range(43,47));
		canGoUnder = true;
		GameHelper.instance.shaker.Shock(0.3f,new Vector2(+50,-150),15,0.01f);
		
		pup.WaitToDo(()=>{canGoUnder = false;},2);
		wasStomping = stomping = false;


		inCotton2 = true;
		myCottonCandyAnimator.Stop();
		rend.enabled = true;

		pup.WaitToDo(()=>{
		GameHelper.instance.spawnParticles(this,"enemies/02_particles/CottonCandyImpactOozePart",+110,-85,0,-25,false,-26);	

			if(!inDoor2)
			{
				numBoulderCreated = 0;
				Puppet.instantiate("MainCharEffects/CottonBoulder",myCottonCandyToActivate.transform.position+new Vector3(-88,38,-40));
				Puppet.instantiate("MainCharEffects/CottonBoulder",myCottonCandyToActivate.transform.position+new Vector3(+65,70,-40));
				Puppet.instantiate("MainCharEffects/CottonBoulder",myCottonCandyToActivate.transform.position+new Vector3(+190,50,-40));
				Puppet.instantiate("MainCharEffects/CottonBoulder",myCottonCandyToActivate.transform.position+new Vector3(-200,95,-40));
				Puppet.instantiate("MainCharEffects/CottonBoulder",myCottonCandyToActivate.transform.position+new Vector3(-57,152,-40));
			}
			else
			{
				CakePartManager.currentManager.touchChar = false;
				CakePartManager.currentManager.VerifyDistanceSections(transform.position,500f,1f);
				MissionMaster2.Call("doorCottonCrash");
			}
		},2,"SpawnCrashCottonPart");

		GameHelper.instance.spawnParticles(this,"enemies/02_particles/CottonCandyPart",-10,myCottonCandyToActivate.transform.position.y-transform.position.y+100,-16,-14,false,0);	

		myCottonCandySpr.scale = Vector3.one;
		myCottonCandyToActivate.SetActive(false);
		
	}

	/// <summary>
	/// Puts the cotton object back under the character at its local offset and hides it.
	/// </summary>
	void CottonCandyAnimCompleted()
	{
		GameHelper.instance.spawnParticles(this,"enemies/02_particles/CottonCandyPart",0,myCottonCandyToActivate.transform.position.y-transform.position.y-25,-16,-14,false,0);	

		myCottonCandySpr.scale = Vector3.one;
		myCottonCandyToActivate.transform.parent = trans;
		myCottonCandyToActivate.transform.localPosition =new Vector3(20f,-45f,-30f);
		myCottonCandyToActivate.SetActive(false);
	}

	/// <summary>
	/// For example, speed 100, bounceLvlNorm 0.5, vY -60 and minRebound 35 give a floor of 46 and a
	/// candidate of 66. The factor is min(0.65+0.033, 0.8), which gives 45.08, so the result is 46.
	/// </summary>
	public float calcFinalRebound(float minRebound = 0, float bounceAbsorb = 0)
	{
		float candidateRebound=0;

		float auxSpdBonus = Mathf.Min(generalSpeed,200)*0.05f;

		minRebound += bounceLvlNorm*12+auxSpdBonus;

	    if ((isPineapple || isBeast)&& stomping)
		{
			// A pineapple or beast stomp uses distance to the hook target instead of fall speed. A
			// distance of 750 gives 59.
			candidateRebound = 50f + 18*Mathf.Min(pineappleHookDistToTarget/1500f,1);
		}
		else
		{
			candidateRebound = Mathf.Abs(vY);
		}

		candidateRebound += bounceLvlNorm*12;

		float propMinRebound = 0.6f+bounceLvlNorm*0.1f;

		float propRebound;

		float limitSpeed = 150f;
		// Above 150, speed adds to the proportion at half the rate. Speed 250 gives 0.0495+0.0165.
		if(generalSpeed < limitSpeed)
			propRebound = (generalSpeed)*0.00033f;
		else
		{
			propRebound = limitSpeed*0.00033f+ (generalSpeed-limitSpeed)*0.000165f;
		}


		candidateRebound *= Mathf.Min(propMinRebound+ propRebound,0.8f);

		candidateRebound*= 1-bounceAbsorb;

		candidateRebound = Mathf.Max(candidateRebound,minRebound);
		return candidateRebound;
	}

	public void StompExplosion()
	{
		GameObject tempEx;
		// The explosion spawns at the feet, vX ahead, and is parented to the character's parent so
		// it stays in level space.
		if(isBison || isBeast)
			tempEx = Puppet.instantiate("MainCharEffects/burritoStompExplosion",transform.position + new Vector3(vX, -myColl.radius+30-groundHeightMod,-10));
		else
			tempEx = Puppet.instantiate("MainCharEffects/stompExplosion",transform.position + new Vector3(vX, -myColl.radius+30-groundHeightMod,-10));
		tempEx.transform.parent = transform.parent;
		tempEx.GetComponent<Explosion>().init2(1);
	}

	private void LoseSpeedOnGround(bool inDoor = false)
	{
		float propKeep;

		// The kept fraction is clamped to [0.95,1]. At step 2 with no upgrades, 0.94 becomes 0.95.
		if(GameHelper.instance.riftLevel == 0)
			propKeep = Mathf.Clamp(0.98f-GameHelper.instance.currentStep*0.02f + GameHelper.avgUpgLvlsForFriction*0.025f  ,0.95f,1);
		else
			propKeep = Mathf.Clamp(0.90000004f-GameHelper.instance.riftLevel*GameHelper.riftLevelMultiplier*0.00667f +GameHelper.avgUpgLvlsForFriction*0.02f , 0.95f,1);

		// In the door, two thirds of the lost fraction are returned, so 0.95 becomes 0.983.
		if(inDoor)
			propKeep += (1-propKeep)*0.66f;

		generalSpeed *=propKeep;

		float bonusSpeed = calcSpeedBonusBasedOnStrugglSpd(FieldStats.groundSlowing + speedAddGround,GameHelper.targetHelpSpdBoost,generalSpeed,0.5f);

		// The bonus is capped at -2, so a ground touch always costs at least 2, and 2 more below
		// that. In the door it is scaled into the range -2 to -0.66.
		bonusSpeed = Mathf.Min(bonusSpeed,-2);

		if(inDoor)
		{
			GameHelper.instance.shaker.Shock(0.1f,new Vector2(UnityEngine.Random.value > 0.5f? - 8 : 8,-8),10,0.1f);
			bonusSpeed = Mathf.Max(bonusSpeed*0.33f,-2);
		}
		else
			GameHelper.instance.shaker.Shock(0.1f,new Vector2(UnityEngine.Random.value > 0.5f? - 20 : 20,-20),20,0.1f);

		generalSpeed += bonusSpeed;
		generalSpeed -=2;

		// Below 9, the run stops on the ground.
		if(generalSpeed < 9f)
		{
			generalSpeed = 0;
			endOfRound("ground");
		}

	}

}
