/*
 * Runs the player character's setup and its slingshot launch, and keeps state flags whose setters
 * also update the HUD, camera, missions and effects. Awake caches child effects and the HUD,
 * copies character stats and registers a pitch listener. Start, which runs after it, fills the
 * stomp gauge, clears particles, spawns helper fairies and, before the first launch, places the
 * best-distance marker and fixed start position. The launch then follows the pointer: a press
 * stores an anchor, each update turns the drag into a clamped offset from startPos, and a release
 * either springs back or launches.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Chronos;


public partial class MainChar : BasicSimpleEntity
{
	/// <summary>
	/// Set in Awake, so the most recently awakened MainChar is the one that static callers reach.
	/// </summary>
	public static MainChar 					instance;
	
	/// <summary>
	/// NonSerialized, so the initializer value applies and a value saved in the scene or inspector
	/// is never loaded.
	/// </summary>
	[System.NonSerialized]
	public Single 							skyPosY = 3800;
	
	public int 									currentAttack;
	private float 							vR;
	
	private FXRocketFlame							rocket2;
	private FXRocketFlame							rocket1;
	
	
	private bool								isThereBoucaneAfterBurn;
	private Transform						AnchorBoucaneAfterBurn;
	private ParticleSystem					boucaneAfterBurn;
	
	private Transform						AnchorBoucaneFinishSlide;
	private ParticleSystem					boucaneFinishSlide;
	
	private List<BasicEnemy> 				touchedEnems 			= new List<BasicEnemy>();
	public BasicEnemy 						touchedEnemy;
	public bool 							inNormalState 			= true;
	[System.NonSerialized]
	public Single 							fallStompPoint 			= -55;
	private Single 							minGameSpd 				= 8;
	
	public bool 							_fallStomping;
	/// <summary>
	/// Only a falling character can stomp-fall: any value is forced to false while vY is zero or
	/// positive. For Bison and Beast the effect starts or stops only on a real change while alive.
	/// The backing field is still written when dead.
	/// </summary>
	public bool 							fallStomping
	{
		set
		{
			if ( vY >= 0f ) value = false;
			
			if(isBison || isBeast) 
			{
				if ( value != _fallStomping && !isDead )
				{
					if(!value)
						stopFreeFallStompAnim();
					else
						startFreeFallStompAnim();
				}
			}
			
			_fallStomping = value;
		}
		get
		{
			return _fallStomping;
		}
	}
	
	
	private bool							_inDoor2;
	/// <summary>
	/// Reading has no side effect, but each write also sets the helper's slow scrolling and the
	/// camera's minimum zoom (1 inside, 0 outside).
	/// </summary>
	private bool							inDoor2
	{
		
		set
		{
			_inDoor2 = value;
			GameHelper.instance.scrollSlow = value;
			if(value)
				GameHelper.instance.camera.tk2dCam.minZoom = 1f;
			else
				GameHelper.instance.camera.tk2dCam.minZoom = 0f;
		}
		get
		{
			return _inDoor2;
		}
	}
	
	private GameObject						bestDistanceSymb;
	private bool							stompedOnSomeone;
	private Vector3							startPos;
	
	public bool 							_inCottonCandy 			= false;
	/// <summary>
	/// Mission events fire only on a change, so writing the same value twice sends nothing.
	/// </summary>
	public bool								inCottonCandy
	{
		set
		{
			if ( value != _inCottonCandy )
			{
				if ( value )
					MissionMaster2.Call("inCotonCandy");
				else 
					MissionMaster2.Call("outCotonCandy");
					
				_inCottonCandy = value;
			}
		}
		get
		{
			return _inCottonCandy;
		}
	}
	
	public bool								inHoneyPot;
	
	public bool								wasUnderground 			= false;
		
	private bool							_hurted;
	/// <summary>
	/// Each write of true shows the red flash, even when already hurt. The "hurt" mission call
	/// happens only on the transition to true and only before either finish flag is set. Clearing
	/// zeroes the Beast juice emission and, outside a rift, resets rotation and clears the
	/// "displayUpdate" slot.
	/// </summary>
	public bool 							hurted
	{
		set
		{
			if(value)
				UI.GetPage("RedFlash").Show(false, true);
				
			if ( _hurted != value )
			{
				_hurted = value;
				
				if ( value )
				{
					if ( !finished && !finished2 )
						MissionMaster2.Call("hurt");
				}
				else
				{
					if(isBeast) 
					{
						juiceModule.rate = new ParticleSystem.MinMaxCurve(0,0);
						inheritModule.curve = new ParticleSystem.MinMaxCurve(0,0);
					}
					
					if (!inRift)
					{
						transform.rotation = Quaternion.Euler(Vector3.zero);
						pup.SetUpdate(null, "displayUpdate");
					}
				}
			}
		}
		get
		{
			return _hurted;
		}
	}
	
	
	private Single 							hookSpeedMagnitude;
	
	private Chronos.GlobalClock				clock;
	
	private Single 							cakeRemoveSlow;
	
	private int 							updateShake;
	
	private ParticleSystem 					particler;
	private Vector3 							particlerPos;
	
	
	
	private ParticleSystem[]				arrayOfCakeParticles;
	
	
	public bool								hitCakePart 			= false;
	public bool								savedByChili;
	
	public bool 							go;
	
	private Single 							fuelRegen;
	private HookVisual 						hookVisual;
	Transform 								grabMeIfNothing;
	
	
	private Transform 						ropeHook;
	private tk2dSlicedSprite 				rope;
	public bool 							isPaparazzi;
	public float 							originalRadius;
	
	public bool 							inRift;
	
	private bool							slowingFall;
	private float							pineappleHookDistToTarget;
	
	private Single 							myZoomInfluence;
	
	
	private tk2dCamera camZoom;
	
	
	private Single 							initialCameraZoom;
	public Single 							heightForCam;
	
	private bool 							lastWasHigher;
	
	
	private Boolean 							inStompCooldownSteppedOnGummy = false;
	
	public ShadowCaster 					shadow;
	public Single 							shadowScale;
	public Single 							groundHeightMod;
	public Boolean 							isPineapple;
	public Boolean 							isPollo;
	public Boolean 							isBison;
	public Boolean 							isBeast;
	
	public bool 							infiniteStomp = false;
	
	public bool 							usedChiliOnDoorEntry;
	
	
	private GameObject 						theCopThatHurts;
	
	private bool 							inStompCooldown;
	
	
	
	
	private float							aerodynamics;//Flight variables
	private float							maxStomp;
	private float							launchPower;
	
	public Single 							maxSpd;
	public Single 							minSpdForShake;
	public Single 							cakecarverpower;
	public Single 							speedAdd;
	public Single 							speedAddGround;
	public Single 							speedAddCop;
	public Single 							bounciness;
	public Single 							bounceLvlNorm;
	public Single 							pickpocket;
	
	
	private float							strength;//Gym variables
	private float							bodybuilding;
	private float							luck;
	
	
	
	
	
	public Single 							wantedSpeed;
	public bool 							setWantedSpeed;
	
	private PucksCollection					stompHud;
	private Single 							_stompPoints;
	/// <summary>
	/// The gap is measured before clamping, so a jump of more than 50 plays the special HUD fill,
	/// and smaller gains or any drop update it plainly. For example, 10 set to 70 takes the special
	/// path and is clamped to maxStomp. Both paths keep the value within 0..maxStomp.
	/// </summary>
	public Single 							stompPoints
	{
		set
		{
			if (value - _stompPoints > 50)
			{
				value = Mathf.Clamp(value, 0, maxStomp);
				stompHud.setValSpecial(value);
				_stompPoints = value;
			}
			else {
				value = Mathf.Clamp(value, 0, maxStomp);
				stompHud.val = _stompPoints = value;
			}
		}
		get
		{
			return _stompPoints;
		}
	}	//Stomp points, for doing a Stomp
	
	/// <summary>
	/// A total of 0.97 or more counts as a full point, so a value slightly under 1 still allows a
	/// stomp. It also needs no cooldown, player control, no door, cotton candy, rift or ending.
	/// </summary>
	public bool canStomp
	{
		get
		{
			return !inStompCooldown && !stomping && (_stompPoints >= 0.97f || infiniteStomp) && !isDead && !inDoor2 && !inCottonCandy && MainCharState.canControl && !GameHelper.instance.isEnding && !inRift;
		}
	}
	
	/// <summary>
	/// Door stomps differ from canStomp: they ignore cooldown and control, test isDeadDefinitive
	/// instead of isDead, and need a positive stompInDoor stat.
	/// </summary>
	public bool canStompInDoor
	{
		get
		{
			return inDoor2 && !stomping && (_stompPoints >= 0.97f || infiniteStomp) && !isDeadDefinitive && !inCottonCandy && stompInDoor > 0f && !inRift;
		}
	}
	
	public bool 									inDoorMode;
	
	public bool 									stomping;
	
	public bool 									attackedSomeone;
	public bool 									isDead;
	
	
	public FakeCollider 							myColl;
	
	public float 									prevvY;
	
	public bool 									wasStomping;
	
	public bool 									switchedAttack;
	
	
	private Vector3 									diffPosLaunch;
	private Vector3 								startPosLaunchMouse;
	
	public MainCharState 							currentState;
	
	private Vector3 								diffPosLaunchMouse;
	
	
	
	#region Initializations
	
	private Boolean alreadySavedByChili = false;
	private List<BasicEnemy> specialGummies = new List<BasicEnemy>();
	
	
	public List<int> mixTheFlavourList 									= new List<int>();
	
	
	private Single _myKick;
	
	public bool called 													= false;
	
	
	public Boolean canGoUnder												= false;
	
	private bool stoppedByPolice 											= false;
	
	public Vector2 defaultCamPos 											= new Vector2(200, 550);
	public float gravity													= 1.19f;
	
	private bool debriefing 												= false;
	
	
	private bool rebounded													= false;
	
	
	private float initx;
	
	private bool ropePhase1 												= true;
	private GameState previousState 										= GameState.Play;
	public bool isLaunching 												= true;
	
	
	private	bool needToFlap 													= false;
	
	private bool holdingBackStomp1;
	
	
	#endregion
	private float lvY;
	private bool lastSpawnedCurrency;
	
	public bool maybeTooMuchCurrency;
	
	private bool hooking;
	
	private Boolean touchedOpponent;
	
	
	private Boolean sustainedAir 											= false;
	
	
	private Boolean sustainingAir;
	private Single startX;
	
	private DG.Tweening.Tweener hookTweenX;
	private DG.Tweening.Tweener hookTweenY;
	public BasicEnemy hookEnem;
	private float timeToCatchUp;
	private float curTimeToCatchUp;
	
	private Int32 timeInCotton;
	
	
	public Boolean doNotDie;
	
	private GameObject myCottonCandyToActivate;
	private tk2dSprite myCottonCandySpr;
	
	private Animator myCottonCandyAnimator;
	
	private GameObject freeFallStompGO;
	
	private tk2dSpriteAnimator freeFallStompAnimator;
	
	//--------------------------------------------------------------------------------
	
	
	public int numBoulderCreated = 0;
	
	public Stack<GameObject> currencyStack;
	
	private bool 	finished;
	public bool 	finished2;
	
	
	private Single 	willRebound;
	
	
	
	private bool savedByChiliInEndGame;
	
	private Speedometer speedometer;
	
	
	
	private ParticlePuppet pPup;
	
	
	#region VAR MODES
	
	public bool onLastBoss;
	
	#endregion
	
	
	public float initZ;
	
	private bool alreadyParticling;
	private bool alreadyParticling2;
	
	public bool savedByChili2;
	
	
	private bool rolling;
	
	private AudioObject cakeLoop;
	
	private AudioObject flyAud;
	
	private float 											lastAudioPitch;
	
	private bool inCotton3;
	private bool inCotton2;
	
	
	private Boolean 									touchedGround;
	
	
	private Boolean 									finished3;
	
	
	private Single 											stompInDoor;
	
	private Boolean 										isDeadDefinitive;
	
	public AudioObject music;
	
	private bool slammedInDoor;
	
	private ParticleSystem juiceSystem;
	private ParticleSystem.EmissionModule juiceModule;
	private ParticleSystem.InheritVelocityModule inheritModule;
	
	public bool immune;
	
	bool perfectLaunch = false;
	
	Boolean isDeadToMe;
	
	
	private float timeAttackTime;
	DateTime lastTime;
	public bool stoppedByStopwatch;
	private int fallStompingMaxSpeed = 45;
	public float regularZoom = 1;
	
	
	//AWAKE
	
	protected override void Awake ()
	{
		// Set before anything else in Awake, so later setup and listeners can already use the
		// static reference.
		instance = this;
		
		// rocket2 is looked up only when rocket1 exists, so the code expects the two to come as a
		// pair.
		if((bool)transform.FindChild("rocket1"))
		{
			rocket1 = transform.FindChild("rocket1").GetComponent<FXRocketFlame>();
			rocket2 = transform.FindChild("rocket2").GetComponent<FXRocketFlame>();
		}
		
		if ( transform.FindChild("CottonCandyOver") )
		{
			myCottonCandyToActivate = transform.FindChild("CottonCandyOver").gameObject;
			myCottonCandySpr = myCottonCandyToActivate.GetComponent<tk2dSprite>();
			myCottonCandySpr.scale = Vector3.one;
			myCottonCandyAnimator = myCottonCandyToActivate.GetComponent<Animator>();
		}
		
		// Read during Awake, so the character flags must already come from serialized data. The
		// effect starts hidden and is shown only by the fallStomping setter.
		if ( isBison || isBeast )
		{
			if ( transform.FindChild("FreeFallStompFX") )
			{
				freeFallStompGO = transform.FindChild("FreeFallStompFX").gameObject;
				freeFallStompGO.SetActive(false);
				freeFallStompAnimator = freeFallStompGO.GetComponent<tk2dSpriteAnimator>();
			}
		}
		
		if ( transform.FindChild("policeHurtMC") )
		{
			theCopThatHurts = transform.FindChild("policeHurtMC").gameObject;
		}
		
		if ( transform.FindChild("AnchorBoucaneAfterBurn") )
		{
			AnchorBoucaneAfterBurn = transform.FindChild("AnchorBoucaneAfterBurn");
		}
		
		if ( transform.FindChild("AnchorBoucaneAfterBurn") )
		{
			AnchorBoucaneFinishSlide = transform.FindChild("AnchorEndBoucaneSlide");
		}
		
		
		// MainCharState gets the static character and puppet here, before base.Awake runs.
		myColl 					= GetComponent<FakeCollider>();
		
		MainCharState.myChar 	= this;
		MainCharState.pup 		= pup;
		
		stompHud 				= UI.Get<PucksCollection>("hud_pucks");
		
		// Must run before the speedometer call below, because it sets maxSpd.
		StartStats();
		
		// The shadow and its scale are cached only at quality 3 or higher, otherwise the field
		// keeps its serialized value.
		if ( GameMaster.settings.quality >= 3 )
		{
			shadow = GetComponent<ShadowCaster>();
			if (shadow) shadowScale = shadow.scale;
		}
		
		currencyStack = Puppet.GetStack("MainCharEffects/currency");
		
		speedometer = UI.Get<Speedometer>("hud_currentSpeed");
		speedometer.SetMaxSpeed(maxSpd);
		
		
		pPup = GetComponent<ParticlePuppet>();
		
		base.Awake();
				
		isLaunching = true;
		
		// Recorded after base.Awake, so it keeps the depth in place once the base setup is done.
		initZ = z;
		
		PuppetMaster.caller.Listen<Single>("changePitch", onChangePitch);
		
		// The Beast juice emits by distance travelled, with rate and inherited velocity both zero
		// until other code raises them. Clearing hurted zeroes them again.
		if ( isBeast )
		{
			juiceSystem = transform.FindChild("juice").GetComponent<ParticleSystem>();
			juiceModule = juiceSystem.emission;
			inheritModule = juiceSystem.inheritVelocity;
			
			juiceModule.type = ParticleSystemEmissionType.Distance;
			juiceModule.rate = new ParticleSystem.MinMaxCurve(0,0);
			inheritModule.curve = new ParticleSystem.MinMaxCurve(0,0);
		}
	}
	
	/// <summary>
	/// Walks the playing list from the end and retunes only the "SFX" and "SFX3" categories. For p
	/// = 0, SFX plays at 0.25 and SFX3 at 0.8. For p = 1, both play at 1.0.
	/// </summary>
	private void onChangePitch(Single p)
	{
		List<AudioObject> playingSFX = AudioController.GetPlayingAudioObjectsInCategory("SFX");
		int i = playingSFX.Count;
		while(i-->0)
		{
			if(playingSFX[i].category.Name == "SFX")
			{
				playingSFX[i].pitch = (1+p*3)*0.25f;
			}
			else if(playingSFX[i].category.Name == "SFX3")
			{
				playingSFX[i].pitch = (4+p)*0.2f;
			}
		}
	}
	
	//START
	
	
	void Start ()
	{
		// Without a ShadowCaster the object is deactivated and nothing below runs, so no rope,
		// input or particles get set up.
		if(GetComponent<ShadowCaster>() == null)
		{
			gameObject.SetActive(false);
			return;
		}

		
		// The gauge is built now and rebuilt after a delay of 2, so it reflects stats set up in
		// the meantime.
		updateStomps();
		PuppetMaster.WaitToDo(updateStomps,2);
		pup.myPlayer = 1;
		if (shadow) shadow.disable();
		startX = x;
		particler = transform.FindChild("particler").GetComponent<ParticleSystem>();
		arrayOfCakeParticles = transform.FindChild("cakeParticles").GetComponentsInChildren<ParticleSystem>();
		// Cake particles are cleared at once and again after a delay, so nothing left over from
		// setup is shown.
		clearAllParticles();
		pup.WaitToDo(clearAllParticles,2);
		particlerPos = particler.transform.localPosition;
		hookVisual = GetComponentInChildren<HookVisual>();
		
		if(hookVisual != null) hookVisual.gameObject.SetActive(false);
		
		grabMeIfNothing = GameObject.Find("GrabMeIfNothing").transform;
		
		pup.Listen("nextDoor", enterDoorState);
		
		pup.Listen("goldenMolePop", onGoldenMolePop);

		// Before the first launch, controls are locked, kill money resets, the marker and
		// slingshot are prepared, and each character gets its own fixed start position. startPos
		// stores it as the origin that every drag offset is added to.
		if ( !called )
		{
			playAnim("prepareToLaunch");
			
			GameMaster.playerStats.killMoney = 0;
			
			MainCharState.canControl = false;
			
			
			StartBestDist();
			StartFling();
			
			if ( isBison )
				transform.position = new Vector3(25.93143f,-479.2234f,129.5f);
			else if ( isPollo )
				transform.position = new Vector3(51.1405f,-451.3705f,129.5f);
			else if ( isPineapple )
				transform.position = new Vector3(76.59482f,-461.957f,129.5f);
			else
				transform.position = new Vector3(28.10523f,-427.4568f,129.5f);
			startPos = transform.position;
		}
		else
		{
			// When already called, only camera follow is set; no slingshot or start position is
			// prepared.
			GameHelper.instance.camera.toFollow = trans;
		}
		
		clock = Chronos.GlobalClock.theClock;
		
		originalRadius = col.radius;
		
		
		// Each explosion collider fills the particle collision plane slot with the same index.
		int i = UnityParticleExplosion.allColliders.Count;
		
		while ( i-- > 0 )
			particler.collision.SetPlane(i,UnityParticleExplosion.allColliders[i]);
		
		Explosion.resetEnemsTouched();
		
		
		// Stores the time scale weighted by the smoothed frame time over 1/60 s. At 30 fps with
		// timeScale 1 it gives about 2.
		GameMaster.allPlaysPuppet.SetUpdate(()=>{GameHelper.timeTimeScale = tm.timeScale*Time.smoothDeltaTime/0.016666f;},"resetTimtimeScale",UpdatePhase.Fixed, 1000000000);
		
		
		SpawnFairies();
		
		UI.Get("fieldRiftLevelHud").gameObject.SetActive(false);
		
		UI.Get("timeAttackHud").gameObject.SetActive(false);
		
		
		if ( SaveObject.Get<Progress>().firstLaunch )
			UI.GetPage("SlidePointer").Show(false);
		
		// The "zoomOut" mod lowers the regular zoom to 0.75, otherwise it stays 1.
		if ( SaveObject.Get<Progress>().activeMods.Contains("zoomOut") )
			regularZoom = .75f;
		else
			regularZoom = 1f;
			
		
		if ( !SaveObject.Get<Progress>().timeAttackOpenOnce && SaveObject.Get<Progress>().reachedTimeAttack )
		{
			UI.GetPage("pop_youCanClickTA").Show(false);
		}
		
		BasicEnemy.gummyBoost = CharacterStats.gummyBoost;
	}
	
	/// <summary>
	/// Each cake system is stopped through the particle puppet, then paused, stopped and cleared,
	/// so no particles stay on screen.
	/// </summary>
	private void clearAllParticles()
	{
		int i = arrayOfCakeParticles.Length;
		while(i-->0)
		{
			pPup.Stop(arrayOfCakeParticles[i]);
			arrayOfCakeParticles[i].Pause();
			arrayOfCakeParticles[i].Stop();
			arrayOfCakeParticles[i].Clear();
		}
	}
	
	/// <summary>
	/// Each owned buddy is spawned after its own staggered delay (25, 35, 45, 55). The Taco buddy
	/// is skipped when isPaparazzi. A buddy adds to "buddiesMet" only when its first-time flag is
	/// still false. n counts this launch's buddies for "buddiesLaunch".
	/// </summary>
	void SpawnFairies()
	{
		int n = 0;
		if ( (int)SaveObject.Get<Progress>().paparazziPepper > 0 && !isPaparazzi)
		{
			pup.WaitToDo(()=>Puppet.instantiate("fairies/Tacorazzi",transform.position+new Vector3(0,0,1)),25);
			if ( !SaveObject.Get<Progress>().firstTimeTaco )
				MissionMaster2.Increment("buddiesMet",1);
			SaveObject.Get<Progress>().firstTimeTaco = true;
			
			n++;
		}
		if ( (int)SaveObject.Get<Progress>().fuelFajita > 0)
		{
			pup.WaitToDo(()=>Puppet.instantiate("fairies/RocketFuel",transform.position+new Vector3(0,0,1)),35);
			if ( !SaveObject.Get<Progress>().firstTimeFajita )
				MissionMaster2.Increment("buddiesMet",1);
			SaveObject.Get<Progress>().firstTimeFajita = true;
			
			n++;
		}
		if ( (int)SaveObject.Get<Progress>().chiliBomb > 0)
		{
			pup.WaitToDo(()=>Puppet.instantiate("fairies/ChiliBomb",transform.position+new Vector3(0,0,1)),45);
			if ( !SaveObject.Get<Progress>().firstTimeChili )
				MissionMaster2.Increment("buddiesMet",1);
			SaveObject.Get<Progress>().firstTimeChili = true;
			
			n++;
		}
		if ( GameMaster.playerStats.doubleMoney )
		{
			pup.WaitToDo(()=>Puppet.instantiate("fairies/Paypals",transform.position+new Vector3(0,0,1)),55);
			if ( !SaveObject.Get<Progress>().firstTimeMoneyachi )
				MissionMaster2.Increment("buddiesMet",1);
			SaveObject.Get<Progress>().firstTimeMoneyachi = true;
			n++;
		}
		
		MissionMaster2.Set("buddiesLaunch",n);
	}
	
	public void SpawnPinataFairy()
	{
		Puppet.instantiate("fairies/Pinata",transform.position+new Vector3(0,0,-2));
	}
	
	
	
	/// <summary>
	/// The rope is redrawn every late update. Mouse input is registered only after a delay of 20,
	/// so no press counts before then. The rope stops when the stage is destroyed.
	/// </summary>
	void StartFling()
	{
		
		rope = GameObject.Find("rope").GetComponentInChildren<tk2dSlicedSprite>();
		
		
		pup.Listen("stageDestroyed", StopRope);
		
		
		
		ropeHook = transform.FindChild("ropeHook");
		
		ropeHook.gameObject.SetActive(true);
		
		
		pup.SetUpdate(UpdateRope,"updateRope",UpdatePhase.Late);
		pup.WaitToDo(()=>
		{
			pup.RegisterControl(InputPhase.ButtonDown, ControllerButton.MOUSE, OnMouseDownFling,"fling");
		},20);
	}
	
	/// <summary>
	/// Once the rope object is destroyed, the Unity null check is true, so the update removes its
	/// own slot and stops. Otherwise the rope's parent turns toward the hook and the sprite
	/// stretches to their flat distance, doubled on HD. An offset of (-30, 40) gives length 50, or
	/// 100 on HD.
	/// </summary>
	private void UpdateRope()
	{
		if ( rope == null)
		{
			pup.SetUpdate(null,"updateRope",UpdatePhase.Late);
			return;
		}
		
		var pos1 = rope.transform.position;
		var pos2 = ropeHook.position;
		var diffPos = pos1 - pos2;
		diffPos.z = 0;
		var angleZ = Mathf.Atan2 (diffPos.normalized.y, diffPos.normalized.x) * Mathf.Rad2Deg;
		rope.transform.parent.rotation = Quaternion.AngleAxis(angleZ,Vector3.forward);
		rope.dimensions = new Vector2(diffPos.magnitude*(GameHelper.instance.firstisHD?2:1), rope.dimensions.y);
	}
	
	/// <summary>
	/// The screen point gets the camera-to-character depth before conversion, so the press lands on
	/// the character's plane. The release handler uses the same "fling" name as the press handler.
	/// </summary>
	void OnMouseDownFling ()
	{
		
		startPosLaunchMouse = Input.mousePosition;
		
		startPosLaunchMouse.z = transform.position.z - GameHelper.instance.camera.transform.position.z;
		
		Vector3 wp = GameHelper.instance.camera.cam.ScreenToWorldPoint(startPosLaunchMouse);
		wp.z = transform.position.z;
		startPosLaunchMouse = wp;
		
		playAnim("launchPull");
		AudioController.Play("BB3_SFX_Cable_Stretch");
		
		pup.SetUpdate(MouseDownFlingUpdate,"mouseDownFlingUpdate");
		pup.RegisterControl(InputPhase.ButtonUp, ControllerButton.MOUSE, OnMouseReleaseFling,"fling");
	}
	
	/// <summary>
	/// A pull shorter than 100 units cancels: returnToOrigin takes the drag slot, the press handler
	/// is registered again and the idle animation returns. A longer pull launches along the
	/// rope-anchor-minus-hook vector.
	/// </summary>
	private void OnMouseReleaseFling()
	{
		if ( diffPosLaunch.magnitude < 100 )
		{
			pup.SetUpdate(returnToOrigin,"mouseDownFlingUpdate");
			pup.RegisterControl(InputPhase.ButtonDown, ControllerButton.MOUSE, OnMouseDownFling,"fling");
			
			playAnim("prepareToLaunch");
			
			return;
		}
		
		AudioController.Play("BB3_SFX_Cable_Boing_ALT");
		AudioController.StopMusic(0f);
		
		
		pup.SetUpdate(null,"mouseDownFlingUpdate");
		var pos1 = rope.transform.position;
		var pos2 = ropeHook.position;
		Vector3 diffPos = pos1 - pos2;
		OnLaunch0(diffPos);
		UI.GetPage("pop_youCanClickTA").Hide(false);
		pup.UnRegisterControl("fling");
		
		GameMaster.caller.Call("LaunchBegin");
	}
	
	/// <summary>
	/// Moves halfway back along the remaining offset on each call. A pull stored as (80, 60) moves
	/// by (40, 30), then (20, 15), closing in on startPos without ever reaching exactly zero.
	/// </summary>
	void returnToOrigin() 
	{
		transform.position += diffPosLaunch*0.5f;
		diffPosLaunch *= 0.5f;
	}
	
	/// <summary>
	/// Each character has its own angle limits and maximum upward drag, and on the first launch the
	/// angle is capped at -45. The anchor is dragged along when the pointer leaves the box x
	/// 0..-150, y maxDistVal..-150, so a reversed drag takes effect at once.
	/// </summary>
	private void MouseDownFlingUpdate()
	{
		float minAngle, maxAngle, maxDistVal;
		
		if ( isBison )
		{
			minAngle = -108;
			maxAngle = -22;
			maxDistVal = 65;
		}
		else if ( isPollo )
		{
			minAngle = -90;
			maxAngle = -18;
			maxDistVal = -10;
		}
		else if ( isPineapple )
		{
			minAngle = -100;
			maxAngle = -10;
			maxDistVal = 0;
		}
		else
		{
			minAngle = -100;
			maxAngle = -18;
			maxDistVal = 0;
		}
		
		if ( SaveObject.Get<Progress>().firstLaunch )
		{
			maxAngle = -45;
		}
		
		
		//Launch by using screen coords and not world ones.
		//We then transform it to world
		
		Vector3 mousePos = Input.mousePosition;
		
		if ( GameHelper.instance.reverseScreen )
			mousePos.x *= -1;
		
		mousePos.z = transform.position.z - GameHelper.instance.camera.transform.position.z;
		
		Vector3 wp = GameHelper.instance.camera.cam.ScreenToWorldPoint(mousePos);
		wp.z = transform.position.z;
		
		diffPosLaunchMouse = wp - startPosLaunchMouse;
		
		
		 //Note that screen 0,0 is bottom left. This is why we don't need to invert to convert to world (aftet transform)
		 //the y value. We apply an invert cheatly!!
		diffPosLaunch = diffPosLaunchMouse;
		
		// The anchor follows the pointer here, which keeps the recomputed offset inside the box.
		if ( diffPosLaunch.x > 0 )
		{
			startPosLaunchMouse.x = wp.x;
		}
		else if (diffPosLaunch.x < -150)
		{
			startPosLaunchMouse.x = wp.x + 150;
		}
		
		if ( diffPosLaunch.y > maxDistVal )
		{
			startPosLaunchMouse.y = wp.y - maxDistVal;
		}
		else if (diffPosLaunch.y < -150)
		{
			startPosLaunchMouse.y = wp.y + 150;
		}
		
		
		diffPosLaunchMouse = wp - startPosLaunchMouse;
		
		
		diffPosLaunch = diffPosLaunchMouse;
		
		float magnitude = diffPosLaunch.magnitude;
		
		// The angle is measured from straight down: (0, -1) gives 0, and (-100, -100) gives -45
		// degrees.
		var angle = Mathf.Atan2(diffPosLaunch.x,-diffPosLaunch.y) * 180 / (float)Math.PI;
		
		if(angle < minAngle)
		{
			angle = minAngle;
		}
		else if(angle > maxAngle)
		{
			angle = maxAngle;
		}
		
		// Upward drag is removed from the length so it cannot add pull.
		if ( diffPosLaunch.y > 0 )
		{
			diffPosLaunch.y = 0;
			magnitude = diffPosLaunch.magnitude;
		}
		
		// Moves 0 degrees to -90 and converts to radians, so -45 becomes -135 degrees and gives an
		// offset toward down-left. For (-100, -100) the magnitude is 141, which rebuilds (-100,
		// -100).
		angle = (angle - 90)/180 * (float)Math.PI;
		
		
			Vector2 magnitude2 = new Vector2(Mathf.Cos(angle) * magnitude, Mathf.Sin(angle) * magnitude);
		
		// The pull is capped at 150 units whatever the pointer distance.
		if ( magnitude2.magnitude > 150 )
		{
			magnitude2 = magnitude2.normalized*150;
		}
		
		transform.position = startPos + (Vector3)magnitude2;
		
		// Stored inverted, pointing from the character back toward startPos. Release tests its
		// length against 100 and returnToOrigin steps along it.
		diffPosLaunch = -magnitude2;
	}
	
	/// <summary>
	/// Returns the unsigned angle of vec2 minus vec1 from +x, made negative when vec2 is lower,
	/// giving -180..180. For (0,0) to (0,-1) the result is -90.
	/// </summary>
	private Single AngleBetweenVector2(Vector2 vec1, Vector2 vec2) 
	{
		Vector2 diference = vec2 - vec1;
		float sign = (vec2.y < vec1.y) ? -1.0f : 1.0f;
		return Vector2.Angle(Vector2.right, diference) * sign;
	}
	
	void StartBestDist()
	{
		if ( SaveObject.Get<Progress>().timeAttackOpen )
		{
			// The marker shows the stored distance in hundreds, e.g. 12000 shows 120.
			if ( SaveObject.Get<Progress>().bestDistanceTA > 500 )
				PlaceABestDistance((int)(SaveObject.Get<Progress>().bestDistanceTA*0.01f));
		}
		else if ( (SaveObject.Get<Progress>().bestDistance > 500 && SaveObject.Get<Progress>().rift == 0) || (SaveObject.Get<Progress>().bestDistanceRift - SaveObject.Get<Progress>().bestDistanceCumulated > 2000) ) 
		{
			if ( bestDistanceSymb )
				Destroy(bestDistanceSymb.gameObject);
			
			// No marker when there is no rift and the best distance is more than 9500 past
			// Level1.dLvl5.
			if(SaveObject.Get<Progress>().bestDistance > Level1.dLvl5 + 9500 && GameHelper.instance.riftLevel == 0)return;
			
			bestDistanceSymb = Puppet.instantiate("Backgrounds/HiDistanceField");
			bestDistanceSymb.transform.parent = GameHelper.instance.levelContainer;
			bestDistanceSymb.GetComponent<HiDistance>().ShowRecord();
			Vector3 getPos = bestDistanceSymb.transform.localPosition;
			getPos.y = -606;
			getPos.z = -100;
			getPos.x += 1000;
			// In a rift the marker sits at the rift best minus the cumulated distance, plus 2000.
			// With 15000 and 12000 it is placed at 5000.
			if ( GameHelper.instance.riftLevel > 0 )
				getPos.x = (float)SaveObject.Get<Progress>().bestDistanceRift - (float)SaveObject.Get<Progress>().bestDistanceCumulated;
			else
				getPos.x = (float)SaveObject.Get<Progress>().bestDistance;
			
			if ( GameHelper.instance.riftLevel > 0 )
				getPos.x += 2000;
			
			bestDistanceSymb.transform.localPosition = getPos;
		}
	}
	
	/// <summary>
	/// An earlier marker is destroyed first, so only one exists. The position is the shown number
	/// times 100, so a stored 12345 shows 123 and sits at 12300.
	/// </summary>
	private void PlaceABestDistance(int distance)
	{
		if ( bestDistanceSymb )
			Destroy(bestDistanceSymb.gameObject);
		
		bestDistanceSymb = Puppet.instantiate("Backgrounds/HiDistanceField");
		bestDistanceSymb.transform.parent = GameHelper.instance.levelContainer;
		bestDistanceSymb.GetComponent<HiDistance>().ShowDistance(distance);
		Vector3 getPos = bestDistanceSymb.transform.localPosition;
		getPos.y = -606;
		getPos.z = -100;
		// This offset is overwritten on the next line; x is the shown distance back in level units.
		getPos.x += 1000;
		getPos.x = distance * 100;
		bestDistanceSymb.transform.localPosition = getPos;
	}
	
	void StartStats()
	{
		stompInDoor = CharacterStats.stompInDoor;
		
		aerodynamics = CharacterStats.aerodynamics;
		launchPower = CharacterStats.launchPower;
		cakecarverpower = CharacterStats.cakecarver;
		pickpocket = CharacterStats.pickpocket;
		
		bounciness = CharacterStats.bounciness;
		bounceLvlNorm = CharacterStats.bouncinessNorm;
		
		speedAdd = CharacterStats.speedAdd;
		speedAddGround = CharacterStats.speedAddGround;
		speedAddCop = CharacterStats.speedAddCop;
		strength = CharacterStats.strength;
		bodybuilding = CharacterStats.bodybuilding;
		
		// minSpdForShake starts equal to maxSpd and is then set by the band maxSpd falls in.
		maxSpd = minSpdForShake = CharacterStats.speedometer;
		
		// At or below the fourth threshold, shaking starts 3 under that threshold. Above the
		// midpoint of the seventh and eighth thresholds, it is capped at that midpoint. Otherwise
		// it starts 3 under maxSpd.
		if ( maxSpd <= CharacterStats.speedometerForShake(4) )
		{
			minSpdForShake = CharacterStats.speedometerForShake(4)-3f;
		}
		else if ( maxSpd > (CharacterStats.speedometerForShake(7) + CharacterStats.speedometerForShake(8)) * .5f )
		{
			minSpdForShake = (CharacterStats.speedometerForShake(7) + CharacterStats.speedometerForShake(8)) * .5f;
		}
		else
		{
			minSpdForShake -= 3f;
		}
		luck = CharacterStats.luck;
	}
	
	void updateStomps()
	{
		// This is zero, so maxStomp equals the stat and no special pucks are added.
		Single bonusForStomps = 0;
		
		// The HUD is populated at size 1 first, then again at the full total.
		stompHud.total = 1;
		stompHud.populate();
		
		
		
		
		maxStomp = CharacterStats.maxStomp + bonusForStomps;
		// Writes the backing field directly, so the gauge is refilled without the setter's HUD
		// update. The special fill below then shows it before the first launch.
		stompHud.total = _stompPoints = maxStomp;
		
		stompHud.numSpecialPucks = bonusForStomps;
		
		stompHud.populate();
		if ( !called )
			stompHud.setValSpecial(stompPoints);
		
		//reset stompPoints
		if(SaveObject.Get<Progress>().firstLaunch) stompPoints = 0;
		
	}
	
	/// <summary>
	/// The gain goes through the setter, so it is clamped to maxStomp, and a gain over 50 plays the
	/// special fill before the feedback effect.
	/// </summary>
	public void sompHudFeedback(Single stomp)
	{
		stompPoints += stomp;
		stompHud.AwesomeFeedback();
	}
}
