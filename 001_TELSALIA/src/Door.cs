/*
 * Runs one pooled door obstacle as it scrolls toward and past the main character. Each frame,
 * LateUpdate measures door x minus character x and fires a set of one-shot stages (spawn, entry,
 * cover, middle, exit, finish), each guarded by a bool that OnInstantiate clears when the door is
 * reused. At entry and at exit it asks MainChar whether forceToHave can be overcome. Success goes
 * through the door, punching holes and paying rewards on exit; failure slams the character to a
 * stop and lets onRevive re-arm that stage. Alongside, it limits the main camera's maxX while the
 * door blocks, positions and hand-renders a separate cake camera, and sends event calls at each
 * stage before finally pooling itself.
 */
using UnityEngine;
using Vectrosity;
using System;
using DG.Tweening;
//this manages the logic for the Door class gameplay-wise
/// <summary>
/// Door.
/// </summary>
public class Door : Base {

	Transform trans;

	public float offset;
	private bool hasSpawned2;
	/// <summary>
	/// Force passed to MainChar.CanBreakDoor at entry (flag false) and at exit (flag true); the
	/// answer chooses between passing through and slamming.
	/// </summary>
	public float forceToHave;
	public float slowing;
	/// <summary>
	/// Gold granted on a successful exit; exitDoor reads it through inst rather than this instance.
	/// </summary>
	public float money;
	/// <summary>
	/// One-shot stage flags tested in LateUpdate; OnInstantiate clears all of them, and onRevive
	/// can clear entered or exited again.
	/// </summary>
	bool entered;
	bool exited;
	bool atMid;
	bool doNotBlock;//instead of blocking you, goes through 
	bool finished;

	Transform hole1;
	Transform hole2;
	Transform MainCharStuckInDoorExit;
	/// <summary>
	/// Distance behind the door's x at which the exit check fires, derived in Start from the back
	/// child.
	/// </summary>
	float exitPos;

	Transform particleCollider;
	Vector3 particleColliderPos;

	FakeCollider myColl;
	/// <summary>
	/// Gap kept between the door and Cameraman.maxX; it is tweened from 200 to -330 after the
	/// character dies far below.
	/// </summary>
	float toClamp = 200;
    bool entered2;
	Transform bothCams;
    public Transform cakeCam;
    static Transform sceneCakeCam;
	Transform blobCam;
	Vector3 initBothPos;
	Vector3 initCakePos;
	Vector3 initBlobPos;

	public static Door inst;
    /// <summary>
    /// Set only when the character really passes entry or exit, so onRevive can tell a slam from a
    /// success.
    /// </summary>
    private bool enteredReally;
    private bool exitedReally;
	private bool alreadyTween;
	private Camera cakeCamCam;

	void Awake(){
		hole1 = Puppet.instantiate("Doors/normal_hole").transform;
        hole2 = Puppet.instantiate("Doors/normal_hole").transform;

        // kept across sessions: the cake camera is switched off between doors, and Find sees active objects only
        if (!sceneCakeCam) sceneCakeCam = GameObject.Find("cakeCam").transform;
        cakeCam = sceneCakeCam;
        cakeCamCam = cakeCam.GetComponent<Camera>();
        // The Camera component stays disabled; LateUpdate renders it by hand with Render while its
        // object is active.
        cakeCamCam.enabled = false;


        var h = GetComponentInChildren<RegisterMeToParticleColliders>();
		particleCollider = h.transform;
		particleColliderPos = particleCollider.localPosition;
		// The particle collider is parked far away until OnInstantiate restores its saved local
		// position.
		particleCollider.localPosition = new Vector3(500000,0,0);
	}

	void Start () {
		trans = transform;
		myColl = GetComponentInChildren<FakeCollider>();
		
		// Example: a back child at local x 1698 gives exitPos 1500.
		exitPos = transform.FindChild("back").localPosition.x - 198;
		
		colIdentity = "door";
		
		bothCams = GameObject.Find("bothCameras").transform;
		blobCam = GameObject.Find("blobCam").transform;
		initBothPos = bothCams.localPosition;
		initBlobPos = blobCam.localPosition;
		initCakePos = cakeCam.localPosition;
		var arr = bothCams.GetComponentsInChildren<Camera>();
		var index = arr.Length;
		// A zero eventMask stops these cameras from sending mouse events.
		while(index --> 0){
			arr[index].eventMask = 0;
		}
	}

	void LateUpdate () {

		
		if(GameHelper.instance == null)
			return;
		
		var generalSpeed = GameHelper.instance.generalSpeed * GameHelper.timeTimeScale;
		if(generalSpeed > GameHelper.maxNormalSpeed
		   && !GameHelper.instance.scrollSlow){
			// difference is negative here, so the door shifts left by the speed above
			// maxNormalSpeed; a speed of 30 against a cap of 25 moves it 5 units.
			var difference = GameHelper.maxNormalSpeed - GameHelper.instance.generalSpeed * GameHelper.timeTimeScale;
			transform.Translate(new Vector3(difference,0,0));
		}
		if(!hasSpawned2){
            // The spawn range grows with speed: at generalSpeed 10 this fires once x drops below
            // 1400.
            if (trans.position.x - GameHelper.instance.generalSpeed * 20f < 1200)
		    {
				inst = this;
				hasSpawned2 = true;
				doorIsHere();
                cakeCam.gameObject.SetActive(true);
                GetComponentInChildren<CakePartManager>().beginInstantiate2();
            }
		}
		
		if(!doNotBlock){
			// Decided once: if the character can already break the door while the door is under x
			// 750, the camera is no longer clamped for it.
			if(trans.position.x < 750 && MainChar.instance.CanBreakDoor(forceToHave, false)){
				doNotBlock = true;
				MainChar.instance.stomping = false;
			}
		}
		
		// The stage checks below use door x minus character x; with exitPos 1500, entry fires at
		// 0, cover at -500, middle at -500, exit at -1500 and finish at -2700.
		if(trans.position.x - MainChar.instance.transform.position.x <= 0 && !entered
            )
        { 
			entered = true;
			collideWithChar();
		}
		
		
		if(trans.position.x - MainChar.instance.transform.position.x <= -500 && !entered2
		){
			entered2 = true;
			OnDoorCoversEverything();
		}

		if (trans.position.x - MainChar.instance.transform.position.x <= -exitPos && !exited)
        {
			exited = true;
            MissionMaster2.Call("doorOver");
			// Exit is tested with the exit flag true; failing here slams the character at the
			// door's back.
			if(MainChar.instance.CanBreakDoor(forceToHave, true)){
				MainChar.instance.SlowDueToBreakDoor(forceToHave, true);
				exitDoor();
                MissionMaster2.Call("doorExit");
                exitedReally = true;
            }
            else {
				slamIntoDoorAndItsFunny();
			}
		}
		
		if(trans.position.x - MainChar.instance.transform.position.x <= -exitPos - 1200 && !finished){
			finished = true;
			// Pooling is delayed through WaitToDo by 2.
			pup.WaitToDo(PoolMe, 2);
		}
		
		if(trans.position.x - MainChar.instance.transform.position.x <= -exitPos + 1000 && !atMid){
			atMid = true;
			midDoor();
		}
		
		
		// maxX is released every frame and re-clamped below only while the door still blocks, so
		// the clamp never outlasts that condition.
		Cameraman.inst.maxX = 100000;
		if(	(!entered)
		   || GameHelper.instance.generalSpeed == 0
			){
			if(!MainChar.instance.CanBreakDoor(forceToHave, false) && !doNotBlock){
				ClampCamera();
			}
		}
		
		if(!atMid)
			myColl.checkIfAtMyRight();
		//renders cake cam

		PositionCakeCam();

		// Rendered by hand because Awake disabled the Camera component.
		if (cakeCam.gameObject.activeInHierarchy)
		    cakeCamCam.Render();
	}

	/// <summary>
	/// Acts only before cover, where it tracks the approaching door and is kept locally no further
	/// left than -initCakePos.x, and after exit, where it follows the door's back; between those
	/// stages the positions keep their reset values.
	/// </summary>
	public void PositionCakeCam()
	{
		if (!entered2 && hasSpawned2)
		{
			var f = bothCams.position;
			// Example: with the door at 2000 and the parent at 900, min(1030, 700) gives 700.
			var u = Mathf.Min(transform.position.x - 970, bothCams.parent.position.x - 200);
			f.x = u;
			bothCams.position = f;
            f = bothCams.localPosition;
            f.x = Mathf.Max(f.x, -initCakePos.x);
            bothCams.localPosition = f;
		}
		else if (exited)
		{
			var f = bothCams.position;
			var u = Mathf.Max(transform.position.x + initCakePos.x * 0.5f, bothCams.parent.position.x);
            f.x = u;
			bothCams.position = f;
		}
	}

	/// <summary>
	/// Resets all three cameras to their Start positions and hides the blob camera until exitDoor
	/// turns it back on.
	/// </summary>
	void OnDoorCoversEverything(){
		blobCam.localPosition = initBlobPos;
        cakeCam.localPosition = initCakePos;
        bothCams.localPosition = initBothPos;
        
		blobCam.gameObject.SetActive(false);
		
		GameMaster.caller.Call("doorCovered");
	}

	void PoolMe(){
		inst = null;

        blobCam.localPosition = initBlobPos;
        cakeCam.localPosition = initCakePos;
        bothCams.localPosition = initBothPos;
        cakeCam.gameObject.SetActive(false);

        hole1.position = hole2.position = new Vector3(-10000,-10000,-10000);
		pup.Pool();
		// RemoveAllSections also sets CakePartManager.currentManager to null, so
		// CompilePercentEaten in exitDoor has to have read it before this runs.
		CakePartManager.currentManager.graphics.RemoveAllSections();
        particleCollider.Translate(5000000,0,0);
        
	    if (MainChar.instance.inRift)
	    {
            Destroy(GameObject.Find("SkyCloudsCottonCandy"));
        }
    }
	
	void ClampCamera(){
		// With toClamp 200 and the door at 1000, the camera may go no further than x 800.
		Cameraman.inst.maxX = transform.position.x - toClamp;
		if(MainChar.instance.isDead && MainChar.instance.y < -500
		   && !alreadyTween){
			alreadyTween = true;
			// After the character dies below -500, toClamp eases from 200 to -330 over 2 seconds,
			// letting maxX move up to 330 past the door; PositionCakeCam runs on every tween step.
			pup.Tween("easeCamClamp", DOTween.To(() => toClamp,x=>toClamp=x
			                                     , -330, 2f).SetEase(Ease.InOutSine).OnUpdate(PositionCakeCam));
		}
	}

	void midDoor(){
		GameMaster.caller.Call("midDoor");
	}

	void doorIsHere(){
        cakeCam.localPosition = initCakePos;
        GameMaster.caller.Call("nextDoor");
		stickCamera();
	}
	
	/// <summary>
	/// Called when the door is reused; inst is not set here but later, when LateUpdate finds the
	/// door in spawn range.
	/// </summary>
	public void OnInstantiate(){
		GameMaster.caller.Call("nextDoor0");
		hasSpawned2 = false;
        exitedReally = false;
        entered = false;
        enteredReally = false;
        entered2 = false;
		atMid = false;
		exited = false;
		finished = false;
		doNotBlock = false;
		alreadyTween = false;
		toClamp = 200;
		
		particleCollider.gameObject.SetActive(true);
		particleCollider.localPosition = particleColliderPos;
		
		pup.Listen("revive", onRevive);
		pup.Listen("ClearEverything", PoolMe);
		
		// Outside a rift the current step is passed; at any rift level the step is fixed at 10.
		GetComponentInChildren<CakePartManager>().beginInstantiate(3f, FieldStats.speedRemovedPerBlock,
            GameHelper.instance.riftLevel == 0?GameHelper.instance.currentStep:10, GameHelper.instance.currentCakePercentSlow);
	}
	
	/// <summary>
	/// A revive after a slam re-arms only the failed stage: entered when entry never succeeded
	/// (putting the character back in door mode), otherwise exited when exit never succeeded, so
	/// that stage fires again on a later LateUpdate.
	/// </summary>
	void onRevive(){
		if(entered && !enteredReally){
			entered = false;
			MainChar.instance.inDoorMode = true;
		}
		else if(exited && !exitedReally){
			exited = false;
		}
	}
	
	void stickCamera(){
	}

	protected virtual void collideWithChar(){
        MissionMaster2.Call("doorReached");
		if(MainChar.instance.CanBreakDoor(forceToHave, false)){
            MissionMaster2.Call("doorBusted");

            MainChar.instance.currentState.OnDoor();

            MainChar.instance.SlowDueToBreakDoor(forceToHave, false);
			// Above y -600 the character is snapped to the door's x for the camera update, and its
			// x is restored after WaitToDo 1.
			if(MainChar.instance.y > -600){
				var pos = MainChar.instance.transform.position;
                GameMaster.allPlaysPuppet.WaitToDo(()=>
				{
					MainChar.instance.x = pos.x;
				},1);
				MainChar.instance.x = transform.position.x;
			}
			Cameraman.inst.update();
			// Time stays frozen while the environment change runs; the keyed WaitToDo of 1 in the
			// Update phase goes through the door and sets timeScale back to 1.
			Time.timeScale = 0;
			GameMaster.allPlaysPuppet.WaitToDo(()=>{
				GameHelper.instance.ChangeEnvironment0();
			},0,"preventBugLIkes");

            GameMaster.allPlaysPuppet.WaitToDo(() => {
                goThroughDoor();
                Time.timeScale = 1f;

            }, 1, "preventBugLIkes2", UpdatePhase.Update);
			//is sucessful
		}
		else{
			slamIntoDoorAndItsFunny();
		}
	}
	
	void goThroughDoor(){
        enteredReally = true;
		Cameraman.inst.followX = null;
		// Below y -600 no hole is punched; the flag is passed on to beginThroughDoor.
		var deadAndInCreditsScreen = MainChar.instance.y < -600;
		if(!deadAndInCreditsScreen){
			spawnHole(true);
		}
		MainChar.instance.beginThroughDoor(deadAndInCreditsScreen);
	}
	
	/// <summary>
	/// Holes are placed in door-local space so they scroll with the door; the exit hole sits at
	/// exitPos + 150 and is mirrored on x.
	/// </summary>
	void spawnHole(bool entry){
		var h = entry ? hole1 : hole2;
		h.parent = transform;
		var adjustY = 0f;
		if(entry){
			adjustY = MainChar.instance.transform.position.y + 
				MainChar.instance.totalSpeed.normalized.y * 40 + 5 + MainChar.instance.vY;
		}
		else{
			adjustY = MainChar.instance.transform.position.y +
				MainChar.instance.totalSpeed.normalized.y * 70 + 10 + MainChar.instance.vY * 1.5f;
			GameHelper.OnExitDoor();
		}
		// Example: an entry at y -490 moving straight down (normalized y -1) with vY -20 gives
		// -545, which is raised to -492.
		adjustY = Mathf.Max(-492, adjustY);
		h.localPosition = new Vector3(entry ? 90 : exitPos + 150, adjustY, 140);
		h.localScale = entry ? Vector3.one : new Vector3(-1,1,1);
		// Punching a hole removes any stuck-at-exit effect left by an earlier slam, such as one
		// from before a revive.
		if(MainCharStuckInDoorExit != null){
			Destroy(MainCharStuckInDoorExit.gameObject);
		}
	}
	
	/// <summary>
	/// An entry slam pins the character at the door's x and re-clamps the camera; an exit slam
	/// moves it exitPos further, hides its renderer and shows a character-specific stuck effect
	/// parented to the door.
	/// </summary>
	void slamIntoDoorAndItsFunny(){
		var pos = MainChar.instance.transform.position;
		pos.x = transform.position.x;
		
		if(exited){
			if(MainChar.instance.isBison)
				MainCharStuckInDoorExit = Puppet.instantiate("MainCharEffects/StuckInDoorExitBB").transform;
			
			else if(MainChar.instance.isPollo)
				MainCharStuckInDoorExit = Puppet.instantiate("MainCharEffects/StuckInDoorExitPollo").transform;
			
			else if(MainChar.instance.isPineapple)
				MainCharStuckInDoorExit = Puppet.instantiate("MainCharEffects/StuckInDoorExitPineA").transform;
			else
				MainCharStuckInDoorExit = Puppet.instantiate("MainCharEffects/StuckInDoorExitBeast").transform;
			MainChar.instance.GetComponent<Renderer>().enabled = false;
			MainCharStuckInDoorExit.parent = transform;
			var y = MainChar.instance.transform.position.y +
				MainChar.instance.totalSpeed.normalized.y * 70;
			MainCharStuckInDoorExit.localPosition = new Vector3(exitPos + 85,Mathf.Max(y, -500),135);
			
			pos.x = pos.x + exitPos;
		}
		
		MainChar.instance.transform.position = pos;
		
		MainChar.instance.QuitSpecial();
		
		MainChar.instance.SlamIntoDoor(exited);
		// Stops scrolling; a zero speed also keeps the LateUpdate camera clamp active.
		GameHelper.instance.generalSpeed = 0;
		
		if(!exited)
			ClampCamera();
	}
	
	void exitDoor(){
		blobCam.gameObject.SetActive(true);
		
		var deadAndInCreditsScreen = MainChar.instance.y < -600;
		if(!deadAndInCreditsScreen){
			spawnHole(false);
		}
		Resources.UnloadUnusedAssets();
		// The gold amount is read from inst, the door last registered in LateUpdate.
		MainChar.instance.receiveGolds(inst.money, null, false, true);

        LevelEventMonitor.numDoors += 1;

		MainChar.instance.exitDoor(0, 0);
	    if (!MainChar.instance.inRift)
	    {
            MainChar.instance.receiveStompBoost(1);
	    }


        //save it  
	    SaveObject.Get<Progress>().numDoors = Mathf.Max(SaveObject.Get<Progress>().numDoors,
            LevelEventMonitor.numDoors);

		CompilePercentEaten();


        UI.GetPage("hud_lengthThisRun").GetComponent<DistanceLine>().OnDoorSmashed(GameHelper.instance.distance);
    }

	private void CompilePercentEaten()
	{
		var cake = CakePartManager.currentManager;
		var cakeEaten = cake.percentEaten;

        MissionMaster2.Set("cakeEaten", cakeEaten);
	}

	/// <summary>
	/// Only the first matching component type is handled; enemies below y -700 are left alone.
	/// </summary>
	void OnFakeTriggerEnter2D(FakeCollider col){
        var e = col.GetComponent<BasicEnemy>();
        if(e != null)
        {
            if (e.y < -700) return;
            e.dieForNothing();
            return;
        }
        var e2 = col.GetComponent<BarrelBonus>();
        if(e2 != null)
        {
            e2.dieForNothing();
            return;
        }
        var e3 = col.GetComponent<EnemyVictim>();
        if (e3 != null)
        {
            e3.die(true, false, false);
            return;
        }
        var e4 = col.GetComponent<PricklyCash>();
        if(e4 != null)
        {
            e4.dieForNothing();
            return;
        }
    }
    
    /// <summary>
    /// The holes are separate objects created in Awake, so they are destroyed here explicitly.
    /// </summary>
    void OnDestroy()
    {
        Destroy(hole1.gameObject);
        Destroy(hole2.gameObject);
    }
}
