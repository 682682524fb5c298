/*
 * Runs the worm drill special. OnStart lines the underground with moles and starts a
 * self-rescheduling mole spawner. It also attaches a worm that follows the hidden character and
 * arms a 400-tick timeout. OnUpdate tracks whether the character is below y = -575, where
 * underground forces, control and dive clicks apply. Finish can be reached from the timeout, a
 * missed golden mole, a door, Success or OnFinish. It cancels pending work and sets finishing, so
 * OnUpdate lifts the character above -450 and calls QuitSpecial. OnFinish then restores the
 * visuals and the control state.
 */
using UnityEngine;
using DG.Tweening;

public class MainCharStateDrill : MainCharState {

	/// <summary>
	/// Set on the first drop below -575. It enables control and sets priority to 1 only once per
	/// start.
	/// </summary>
	public bool firstTimeUnderground = false;
	bool startMoleSpawning = false;
	bool finishing = false;
	bool succeeded = false;
	float previousMoleYPos = 0f;
	int numMolesToSpawn;
	int maxMolesToSpawn;
	bool direction = false;
	/// <summary>
	/// minMoleY is the upper bound and maxMoleY the lower one, so moles are placed between -880 and
	/// -1300.
	/// </summary>
	float minMoleY = -880f;
	float maxMoleY = -1300f;
	bool burst;
	Worm worm;
	int numDiamonds;
	private int numMoles;
	private AudioObject aud;
	private bool alreadyIncrementDoorCrashMission;

	public MainCharStateDrill () {}

	public override void OnStart () {
		MissionMaster2.Call("startSpecial");
		MissionMaster2.Call("inWormageddon");
		AudioController.Play("BB3_SFX_Cotton_Worm_Gummy");

		if (GameHelper.instance.riftLevel>0){
			pup.Listen("doorSpawned", OnDoorSpawned);
		}

		alreadyIncrementDoorCrashMission =false;
		myChar.z = myChar.initZ-100f;
		numMoles = 0;
		previousMoleYPos = 0;
		// Controls the spawn schedule: 27 regular moles, then a golden one, then more regular
		// moles.
		numMolesToSpawn = maxMolesToSpawn = 27;
		MainCharState.canControl = false;
		myChar.wasUnderground = false;
		myChar.immune = true;
		myChar.inNormalState = false;
		firstTimeUnderground = startMoleSpawning = direction = false;
		minMoleY = -880f;
		maxMoleY = -1300f;
		myChar.canGoUnder = true;
		if ( Random.value < 0.5f )
			direction = true;
		// A missed golden mole ends the drill early.
		GameMaster.caller.Listen( "GoldenMoleMissed", Finish );
		numDiamonds = 0;

		pup.SetUpdate( OnUpdate, "currentUpdate");
		FillUndergroundWithMoles ();
		SpawnTHAMOLES ();
		// Clicks are dropped here and registered again only after 10 ticks, so the first 10 ticks
		// of the drill ignore the mouse.
		pup.UnRegisterControl("click");
		pup.WaitToDo(RegisterControls,10,"registerControls");
		myChar.stopVerticalFor(1);
		myChar.receiveHorizontalBoost(GummyStats.drillHorizontal*0.2f, 0.33f, true);
		// Guarantees an upward start of at least 55 before the dive.
		myChar.vY = Mathf.Max (myChar.vY, 55f);
		GameHelper.instance.spawnParticles (myChar, "enemies/02_particles/DrillPart", 0, 0, 0, -30);
		Puppet.instantiate("enemies/02_particles/drillPartGummy", myChar.transform.position).GetComponent<EnemyVictim>().Start2(false,false,false,false);
		WormAppears ();
		// The worm tutorial popup is shown once, 15 ticks in, and the progress flag is saved so it
		// is not shown again.
		if (!SaveObject.Get<Progress>().drillHit && !(GameMaster.playerStats.specialEvents.Contains(SpecialEvent.FirstDrillHit))){
			pup.WaitToDo(()=> { UI.GetPage("pop_tutoWorm", true).Show(false); }, 15);
			SaveObject.Get<Progress>().drillHit = true;
		}
		myChar.GetComponent<Renderer> ().enabled = false;
		GameHelper.groundCam.SetActive (true);
		pup.CancelWaitToDo ("removeGround");
		// Hard limit: after 400 ticks Finish runs even if nothing else ended the drill.
		pup.WaitToDo (Finish, 400, "finishWorm");
		myChar.ZoomTo( 1.01f, 0.55f, 0, Ease.OutQuad,-1 );

	}

	/// <summary>
	/// This is only subscribed when riftLevel is above 0. It treats a spawned door like reaching
	/// one.
	/// </summary>
	void OnDoorSpawned(){
		OnDoor();
	}
	void RegisterControls() {
		pup.RegisterControl( InputPhase.Button, ControllerButton.MOUSE, GoDown, "click", 30, 15);
		pup.RegisterControl(InputPhase.ButtonDown, ControllerButton.MOUSE, ClickDown, "clickDown", 30, 15);
	}
	void WormAppears() {
		worm = Puppet.instantiate ("MainCharEffects/worm", myChar.transform.position).GetComponent<Worm> ();
		worm.toFollow = myChar.transform;
	}

	/// <summary>
	/// Does not quit on its own. It cancels the timeout, burst and control callbacks and sets
	/// finishing, and OnUpdate carries out the exit. Repeated calls repeat the same cancels.
	/// </summary>
	void Finish () {
		pup.CancelWaitToDo("finishWorm");
		pup.CancelUpdate("GoingDownBurst");
		pup.CancelWaitToDo("UnBurst");
		pup.CancelWaitToDo("finishPower");
		pup.CancelWaitToDo("registerControls");
		pup.CancelListen("doorSpawned", OnDoorSpawned);
		finishing = true;
		MainCharState.canControl = false;
		pup.UnRegisterControl("clickDown");
	}
	/// <summary>
	/// Below -450, vY is set to 25 so the rise toward the exit starts at once.
	/// </summary>
	public override void OnDoor() {
		if (myChar.y < -450f)
			myChar.vY = 25f;
		Finish ();
	}
	void GoDown() {
		// Each held-click tick pushes down 3.6 scaled by timeScale, for example 1.8 at timeScale
		// 0.5. This is blocked while a burst runs.
		if (MainCharState.canControl && myChar.y < -575f && !burst)
			myChar.vY -= 3.6f * myChar.time.timeScale;
	}
	void GoDownBurst() {
		if (MainCharState.canControl && myChar.y < -575f)
			myChar.vY -= 3.6f * myChar.time.timeScale;
	}
	void ClickDown() {
		// A burst only starts when the character is not already falling faster than 2. GoDownBurst
		// then runs for 8 ticks, and it ignores the burst flag that blocks GoDown until UnBurst
		// clears it.
		if (MainCharState.canControl && myChar.y < -575f && myChar.vY > -2f){
			burst = true;
			pup.SetLimitedUpdate (GoDownBurst, "GoingDownBurst", 8);
			pup.WaitToDo(()=> burst = false , 8, "UnBurst");
		}
	}
	/// <summary>
	/// Vertical boosts are ignored during the drill unless forced.
	/// </summary>
	public override void receiveVerticalBoost (float boost, float minBounce = 18, bool isBigBoost = false, bool forceBoost = false, float bounceAbsorb = 0) {
		if (forceBoost)
			base.receiveVerticalBoost (boost, minBounce, isBigBoost, forceBoost, bounceAbsorb);
	}
	/// <summary>
	/// Horizontal boosts of 5 or less are ignored unless forced.
	/// </summary>
	public override void receiveHorizontalBoost (float horizontalBoost, float strugglHelpPercent = 0.5f, bool forceBoost = false) {
		if (horizontalBoost > 5f || forceBoost)
			base.receiveHorizontalBoost (horizontalBoost, strugglHelpPercent, forceBoost);
	}
	public override void OnLandOnGummy (BasicEnemy enem) {
	}



	/// <summary>
	/// Applies upward pull of 3.2 per tick and clamps the floor at -1600. Damping is Lerp(1, 0.9,
	/// timeScale), so it multiplies by 0.9 at timeScale 1 and by 1 when time is stopped.
	/// </summary>
	void UndergroundUpdate() {
		myChar.vY += 3.2f * myChar.time.timeScale;

		if (myChar.y < -1600) {
			myChar.vY = 1;
			myChar.y = -1599;
		}
		myChar.vY *= Mathf.Lerp (1, 0.9f, myChar.time.timeScale);
	}
	public override void OnUpdate() {
		if (myChar.y < -575f) {
			// On entering the ground, the dive is forced to at least 65 downward. The first entry
			// then cuts that by 25 percent, for example -65 becomes -48.75.
			if (!myChar.wasUnderground) {
				if (aud == null) {
					aud = AudioController.Play ("BB3_SFX_Worm_Ground_Eating");
				}else{
					aud.Play();
				}
				MissionMaster2.Call("belowGround");
				myChar.vY = Mathf.Min(-65,myChar.vY);
				myChar.wasUnderground = true;
				GameHelper.instance.shaker.Shock (0.75f, new Vector2 (30, 30), 9, 0.1f);
				if (!firstTimeUnderground) {
					firstTimeUnderground = true;
					MainCharState.canControl = true;
					myChar.vY*=0.75f;
					priority = 1;
				}
			}
			UndergroundUpdate ();
		}else if (myChar.wasUnderground){
			if (aud != null)aud.Pause();
			myChar.vY = Mathf.Max (35,myChar.vY);
			myChar.wasUnderground = false;
			if (myChar.inDoorMode) {
				if(MainChar.instance.inRift) MissionMaster2.Call("doorReached"); 
				alreadyIncrementDoorCrashMission =true;
				myChar.vY = Mathf.Max (35, myChar.vY);
				pup.WaitToDo (Finish, 4);
			}
		}
		// Aligns the character with the worm's mountAngle through Atan2. For example, (1, 1) gives
		// 45 degrees.
		Vector3 amounts =   (Vector3)worm.mountAngle;
		float angle = Mathf.Atan2(amounts.y, amounts.x)* Mathf.Rad2Deg;
		Quaternion toRotation =  Quaternion.AngleAxis(angle,Vector3.forward);
		myChar.transform.rotation = toRotation;
		base.OnUpdate ();
		// Above ground, extra gravity applies: 2.5 per tick while falling and 1 otherwise.
		if (myChar.y > -575) {
			if (myChar.vY < 0)
				myChar.vY -= 2.5f;
			else
				myChar.vY -= 1;
		}

		// During finishing, the character rises 10 per tick, capped at 70, until it passes -450.
		// At that point it gets a forced horizontal boost and quits the special.
		if (finishing) {
			if (myChar.y > -450f) {
				myChar.receiveHorizontalBoost(GummyStats.drillHorizontal*0.2f, 0.33f, true);
				myChar.QuitSpecial ();
			}else {
				myChar.vY += 10 * myChar.time.timeScale;
				myChar.vY = Mathf.Min (myChar.vY, 70);
			}
		}

	}

	/// <summary>
	/// Steps x by 400 to 699 until it passes 3000, placing 5 to 8 moles. The last one can land as
	/// far as x = 3699. The first Y is fully random because OnStart resets previousMoleYPos to 0.
	/// </summary>
	void FillUndergroundWithMoles () {
		float x = 0;
		while ( x <= 3000 ) {
			x += Random.Range (400, 700);
			if (previousMoleYPos == 0)
				previousMoleYPos = Random.Range (minMoleY, maxMoleY);
			else
				previousMoleYPos = FindNewSpawnY ();
			var m = Puppet.instantiate("enemies/DrillMole", new Vector3 (x,previousMoleYPos,  myChar.transform.position.z+0.1f)).GetComponent<Mole>();
		}
	}

	/// <summary>
	/// The counter starts at 27. While it is above 0, regular moles come every Random.Range(7 -
	/// toAdd, 9 - toAdd) ticks, and toAdd grows as the count falls. At 27 toAdd is 0, giving 7 to 8
	/// ticks. At 1 it is (1 - 1/27) * 4 = 3.85, truncated to 3, giving 4 to 5 ticks. At 0 the
	/// golden mole spawns. From -1 to -11 moles come every 2 to 4 ticks. At -12 there is a 25-tick
	/// pause, and after that every 6 to 9 ticks until OnFinish cancels SpawnNextMole.
	/// </summary>
	void SpawnTHAMOLES () {
		previousMoleYPos = FindNewSpawnY ();
		if ( numMolesToSpawn > 0 ) {
			int toAdd = (int)(( 1f - (float)numMolesToSpawn/(float)maxMolesToSpawn) * 4);
			SpawnMole ();
			pup.WaitToDo (SpawnTHAMOLES, Random.Range(7 - toAdd , 9- toAdd), "SpawnNextMole");
		}else if ( numMolesToSpawn == 0 ) {
			SpawnGoldenMole ();
			pup.WaitToDo (SpawnTHAMOLES, 2, "SpawnNextMole");
		}else if ( numMolesToSpawn > -12 ){
			SpawnMole ();
			pup.WaitToDo (SpawnTHAMOLES, Random.Range(2, 5), "SpawnNextMole");
		} else if (numMolesToSpawn == -12 ){
			SpawnMole ();
			pup.WaitToDo (SpawnTHAMOLES, 25, "SpawnNextMole");
		} else  {
			SpawnMole ();
			pup.WaitToDo (SpawnTHAMOLES, Random.Range(6, 10), "SpawnNextMole");
		}
		numMolesToSpawn--;
	}

	/// <summary>
	/// Every mole enters at x = 3000 at the last computed Y. Its z grows by 0.01 per mole, so no
	/// two spawned moles share a depth.
	/// </summary>
	void SpawnMole () {
		string path = "enemies/DrillMole";
		float x = 3000;
		float y = previousMoleYPos;
		Mole m;
		m = Puppet.instantiate(path, new Vector3 (x,y,  myChar.transform.position.z+0.1f+(numMoles++ * 0.01f))).GetComponent<Mole>();
	}
	/// <summary>
	/// The golden mole takes its own random Y rather than previousMoleYPos.
	/// </summary>
	void SpawnGoldenMole () {
		Mole m = Puppet.instantiate("enemies/DrillGoldenMole", new Vector3 (3000,Random.Range (minMoleY, maxMoleY), myChar.transform.position.z+0.05f)).GetComponent<Mole>();
		m.isGolden = true;
	}

	public override void OnFinish ()
	{
		// Finish runs first so its pending callbacks are cancelled before the cleanup.
		Finish ();
		MissionMaster2.Call("specialFinished");
		MissionMaster2.Call("outWormageddon");
		GameMaster.caller.CancelListen( "GoldenMoleMissed", Finish );
		pup.CancelWaitToDo("finishPower");
		pup.CancelWaitToDo("SpawnNextMole");
		pup.SetUpdate(null, "moleSpawn", UpdatePhase.Late);
		myChar.canGoUnder = false;
		myChar.transform.rotation = new Quaternion();
		MainChar.instance.ResetCenterBurrito(0.3f, Ease.OutQuad);
		base.OnFinish ();
		// After a success, control is withheld for 10 ticks. Otherwise it returns immediately.
		if (succeeded)
			StopControlFor(10);
		else
			MainCharState.canControl = true;
		succeeded = false;

		worm.Explode();

		GameHelper.instance.spawnParticles(myChar, "enemies/02_particles/DrillGlassesPart", 0, 0, 0, 0);
		myChar.GetComponent<Renderer> ().enabled = true;
		myChar.z = myChar.initZ;

		// The ground camera is turned off after 15 ticks under removeGround. OnStart cancels that
		// key if a new drill begins in time.
		pup.WaitToDo(()=> {GameHelper.groundCam.SetActive(false); }, 15, "removeGround");

		if (aud != null){
			aud.Pause();
			pup.WaitToDo(aud.Pause, 2);
		}
		aud = null;
		// The character stays immune for 5 more ticks after the drill.
		myChar.immune = true;
		pup.WaitToDo(()=> { myChar.immune = false; }, 5);
	}
	void SpawnBigDiamond () {
		// With time attack open, the counter is reset before it is handed to the diamond, so the
		// diamond receives 0.
		if (SaveObject.Get<Progress>().timeAttackOpen ){
			myChar.ReceiveTimeAttack( Vector3.zero);
			numDiamonds = 0;
		}
		WormDiamond d = Puppet.instantiate("MainCharEffects/WormDiamond2", myChar.transform.position + new Vector3 (25,0,0)).GetComponent<WormDiamond>();
		d.numDiamonds = numDiamonds;
		d.posToGo = Vector2.zero;
		d.Go();
	}

	void FinishUpdateRaise() {
		if (myChar.vY < 20)
			myChar.vY = 20;
	}

	/// <summary>
	/// Keeps consecutive moles at least 55 apart vertically. A too-close Y is pushed 55 from the
	/// previous one, away from the band edge. For example, previous -1000 and new -980 gives -945.
	/// Previous -900 and new -890 gives -955, because -845 would be above -880.
	/// </summary>
	float FindNewSpawnY () {
		float refusedBand = 55;
		float newY = Random.Range (minMoleY, maxMoleY);
		if (newY <= previousMoleYPos + refusedBand && newY >= previousMoleYPos) {
			if (previousMoleYPos + refusedBand > minMoleY) 
				newY = previousMoleYPos - refusedBand;
			else 
				newY = previousMoleYPos + refusedBand;
		} else if (newY <= previousMoleYPos && newY >= previousMoleYPos - refusedBand) {
			if (previousMoleYPos - refusedBand < maxMoleY) 
				newY = previousMoleYPos + refusedBand;
			else 
				newY = previousMoleYPos - refusedBand;
		}
		return newY;
	}
	/// <summary>
	/// Sets succeeded so that OnFinish blocks control for 10 ticks, then hands the exit to Finish.
	/// </summary>
	public override void Success()
	{
		base.Success();
		MissionMaster2.Call("wormageddonSuccess");
		receiveHorizontalBoost (GummyStats.drillHorizontal * 0.06f, 0.75f, true);
		SpawnBigDiamond ();	
		MainChar.instance.SlowMoInstant (0.9f, 1, 0.1f);
		myChar.UnFocusOnBurrito (1, 0.1f, 0);
		succeeded = true;
		Finish ();
	}
	internal void receiveMole()
	{
		// Each mole gives a forced boost of 0.018 times drillHorizontal, doubled when time attack
		// is open. The increment sound's pitch rises 0.02 per mole, so after 10 moles it is 1.05.
		receiveHorizontalBoost (GummyStats.drillHorizontal * (0.018f * (SaveObject.Get<Progress>().timeAttackOpen?2:1)), 0.75f, true);
		numDiamonds++;
		var aud = AudioController.Play("BB3_SFX_Worm_Gummy_Increment_01");
		if (aud != null)
			aud.pitch = 0.85f+numDiamonds*0.02f;
	}
}
