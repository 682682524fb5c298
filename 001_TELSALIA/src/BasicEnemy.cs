/*
 * Runs one pooled enemy in a side-scrolling run. init2 sets its speed and tint, and update moves
 * it against the world speed and pools it once it is far off screen. The kill paths (getSmashed,
 * getPollod, getExploded, dieForNothing) give bounce, boost, stomp and currency to
 * MainChar.instance, then die and explode spawn splatter and pool it. Per-frame work runs through
 * the Puppet's named update slots, so swapping "mainUpdate" between update, updateEscape, bounce
 * or null changes how it moves. Special enemies leave pooling to dieFinish, which plays the effect
 * for their specialEffect kind.
 */
using UnityEngine;
using DG.Tweening;
using System;

public class BasicEnemy : BasicSimpleEntity {

	/// <summary>
	/// caught2 makes die pool the enemy directly instead of running explode and its splatter.
	/// </summary>
	protected bool isMole, caught2;
	public GameObject victimPrefab;
	/// <summary>
	/// init2 indexes this by the current step (clamped to Length-1) or by the rift or fixed colour
	/// indexes from GameHelper, which are not clamped.
	/// </summary>
	public Color[] colors;
	/// <summary>
	/// Only when set does init2 pick a tint, set priority to 2 and derive splurtColor; otherwise
	/// the prefab colour and splurtColor stay as they are.
	/// </summary>
	public bool isBasicColor;

	[System.NonSerialized]
	public float targetVXInScreen;

	[System.NonSerialized]
	public bool isDead;

	/// <summary>
	/// Like isPolice, makes cashToGive return 0.
	/// </summary>
	protected bool doesntGiveMoney;

	public bool isPolice;
	public int priority;

	/// <summary>
	/// Floor for vX, set by init2 and resetSpeed and enforced at the end of every update.
	/// </summary>
	private float minvX;
	public Color splurtColor;

	/// <summary>
	/// Set once x goes below 0; after that update shifts its speed band and takes an extra 0.17 off
	/// targetVXInScreen each slowing frame.
	/// </summary>
	private bool quittedScreen;
	public SpecialEnemyType specialEffect;

	public bool isGroundEnemy=true;

	/// <summary>
	/// Multiplies vX on each slowing frame. Starts at 1, shrinks by 0.99 per such frame, and update
	/// floors it at 0.8.
	/// </summary>
	private float slowCoefficient;
	[HideInInspector]public bool hooked;
	private bool exploded;
	private float hookedPos;
	public Transform hookMeTransform;
	public bool invincible, isSpecial;

	Color initialColor ;
	[SerializeField]
	FakeCollider otherCol;

	public bool caught;
	bool onDoor;
	int myStep = -1;
	bool isDeadByCotton;

	protected float vR;
	private bool isBoulder;
	public int goodPoliceCostume;

	Transform shadow;

	public float bounceBoostToGive {
		get {
			if (isGroundEnemy) {
				return FieldStats.groundGummyBounce;
			} else {
				return FieldStats.airGummyBounce;
			}
		}
	}

	public float bounceAbsorbToGive {
		get {
			if (isGroundEnemy) {
				return 0f;
			} else {
				return 0.6f;
			}
		}
	}

	/// <summary>
	/// Specials multiply the boost by 2.5, so a special ground enemy gives groundGummyBoost*2.5.
	/// </summary>
	public float horizontalBoostToGive {
		get {
			float multNitro = 1f;
			if (isSpecial) {
				multNitro = 2.5f;
			}
			if (isGroundEnemy) {
				return FieldStats.groundGummyBoost*multNitro;
			} else {
				return FieldStats.airGummyBoost*multNitro;
			}
		}
	}

	/// <summary>
	/// goodPolice returns 0, so getSmashed and getPollod skip the stomp call. For normal enemies
	/// the base stomp is halved when maybeTooMuchCurrency is set, then scaled by 1.2: a base of 10
	/// gives 6 with the flag and 12 without.
	/// </summary>
	public float stompToGive {
		
		get {
			if (specialEffect == SpecialEnemyType.goodPolice) {

				return 0f;
				
			} else if (specialEffect == SpecialEnemyType.mole) {
				
				return FieldStats.groundGummyStomp * 0.75f;
				
			} else if (specialEffect == SpecialEnemyType.goldenMole) {
				
				return FieldStats.groundGummyStomp * 3f;
			}
			if (isGroundEnemy) {
				return FieldStats.groundGummyStomp*(MainChar.instance.maybeTooMuchCurrency?0.5f:1f)*1.2f;
			} else {
				return FieldStats.airGummyStomp*(MainChar.instance.maybeTooMuchCurrency?0.5f:1f)*1.2f;
			}

		}
	}

	public float cashToGive {
		get {
			if (isPolice || doesntGiveMoney) {
				return 0f;
			}
			if (isGroundEnemy) {
				return FieldStats.groundGummyMoney;
			} else {
				return FieldStats.airGummyMoney;
			}
		}
	}

	/// <summary>
	/// base.Awake runs only when myTrans is still null, because init2 may already have called Awake
	/// by hand. The shadow child is hidden below quality 3. The prefab colour is kept as the
	/// fallback tint.
	/// </summary>
	protected override void Awake() {
		if (myTrans == null) {
			base.Awake();
		}
		shadow = transform.FindChild ("Sprite0");
		if (shadow) {
			if (GameMaster.settings.quality < 3) {
				shadow.gameObject.SetActive (false);
			} else {
				shadow.gameObject.SetActive (true);
			}
		}
		initialColor = spr.color;
	}

	bool mainDied;

	/// <summary>
	/// Replaces the normal movement with updateEscape, so enemies stop slowing down and drift off
	/// once the main character dies.
	/// </summary>
	void onMainDied(){
		mainDied = true;
		pup.SetUpdate (updateEscape, "mainUpdate", UpdatePhase.Late, 0);
	}

	protected virtual void updateEscape() {
		// Moves by its own velocity only, without subtracting world speed, and vX grows by 0.03333
		// per call, so the enemy keeps accelerating until pooled.
		myTrans.position += new Vector3(this.vX*GameHelper.timeTimeScale,this.vY*GameHelper.timeTimeScale, 0); 
		vX+=0.03333f;
		if (myTrans.position.x < -550 || myTrans.position.x > 4000 && ultimateCheckIfOutInAdvance()) {
			pup.Pool();
			return;
		}
	}

	/// <summary>
	/// Instances are reused from the pool, so every per-life flag and collider is reset here before
	/// the base class runs. The listeners pool the enemy when a door covers the screen or
	/// everything is cleared.
	/// </summary>
	public override void OnInstantiate() {
		caught2 = onDoor =false;
		vY = 0;
		isDeadByCotton = false;
		myTrans.localScale = Vector3.one;
		hookMeTransform = myTrans.FindChild ("hookMe");
		invincible =false;
		alreadyGiven = isDead = false;
		isBoulder = false;
		caught = false;
		calledPolice = false;
		if (otherCol) {
			otherCol.enabled = true;
		}
		if (col) {
			col.enabled = true;
		}
		pup.Listen ("mainDied", onMainDied);
		pup.Listen ("doorCovered", pup.Pool);
		pup.Listen ("ClearEverything", pup.Pool);
		base.OnInstantiate ();
	}

	public virtual void init2(float percentOne) {
		col.enabled = true;
		hooked = quittedScreen = isDead=false;
		if (anim != null && isGroundEnemy) {
			anim.Play("run");
		}
		if (myTrans == null) {
			this.Awake();
		}
		myTrans.localScale = Vector3.one;
		// Example with easedSpeed 40 and gummyBoost 1: max(36.4, 29) = 36.4, plus a random -13..3,
		// gives 23.4 to 39.4.
		this.vX = Mathf.Max(GameHelper.instance.easedSpeed*0.91f,GameHelper.instance.easedSpeed*gummyBoost-11)+UnityEngine.Random.Range(-13f,3f);
		exploded = false;
		// The floor is at least half the start speed, scaled by NormalSpawner.percentOne.
		this.minvX = Mathf.Max(UnityEngine.Random.Range(6f,13f),this.vX*0.5f)*NormalSpawner.percentOne;
		if (this.vX<this.minvX) {
			this.vX = minvX;
		}
		slowCoefficient = 1;
		// The scaling happens after the floor clamp: at percentOne 1 vX is unchanged, and at 0 it
		// is halved. A scaled vX below minvX is raised back by the next update.
		vX*=0.5f+NormalSpawner.percentOne*0.5f;
		targetVXInScreen = this.speedInScreen;
		if (isBasicColor) {
			if (GameHelper.instance.humanFlavored) {
				initialColor = new Color (1f,0.77647058823529411764705882352941f,0.49411764705882352941176470588235f,1);
			} else if (GameHelper.instance.rainbowFlavored) {
				initialColor = GameHelper.rainbowColor;
				// The "colorUpdate" slot repaints the sprite every late phase, so rainbow enemies
				// follow the shared cycling colour.
				pup.SetUpdate(()=>{
					spr.color = GameHelper.rainbowColor;
				},"colorUpdate"
					,UpdatePhase.Late, 0);
			} else
			if (!isGroundEnemy) {
				
				// A negative step means no step colour applies, so the fixed airColor index is
				// used; rift levels use color3 instead.
				if (GameHelper.instance.currentStep<0) {
					this.initialColor = this.colors [GameHelper.instance.airColor];
				} else if (GameHelper.instance.riftLevel > 0) {
					initialColor = colors[GameHelper.instance.color3];
				} else
					this.initialColor = this.colors [Mathf.Min (this.colors.Length - 1,GameHelper.instance.currentStep)];
			} else {
				if (GameHelper.instance.currentStep<0) {
					this.initialColor = this.colors [GameHelper.instance.groundColor];
				} else
				if (GameHelper.instance.riftLevel > 0) {
					// Ground enemies in a rift pick color1 or color2 with even odds.
					if (UnityEngine.Random.value>0.5f) {
						initialColor = colors[GameHelper.instance.color1];
					} else {
						initialColor = colors[GameHelper.instance.color2];
					}
				} else
					this.initialColor = this.colors [Mathf.Min (this.colors.Length - 1,GameHelper.instance.currentStep)];
			}
			priority = 2;
		}

		looksStraight = true;
		if (LevelEventMonitor.numDoors!=myStep) {
			myStep = GameHelper.instance.currentStep;
		}
		if (isBasicColor) {
			// Each channel gets up to ±0.06 of random jitter. The three-argument Color constructor
			// sets alpha to 1.
			this.spr.color = new Color (initialColor.r + UnityEngine.Random.Range (-0.06f, 0.06f),initialColor.g + UnityEngine.Random.Range (-0.06f, 0.06f),initialColor.b + UnityEngine.Random.Range (-0.06f, 0.06f));
			if (GameHelper.instance.humanFlavored) {
				if (GameHelper.instance.rainbowFlavored) {
					splurtColor = GameHelper.rainbowColor;
				} else {
					// In human flavour the splatter is a fixed red unless rainbow is also on.
					// Otherwise it copies the jittered body colour.
					splurtColor = new Color(188f/255f, 32f/255f, 20f/255f);
				}
			} else {
				splurtColor = spr.color;
			}
		}
		transform.rotation = new Quaternion ();
		// Runs one movement step at once so the new speed takes effect on the spawn frame.
		update ();
	}

	void ontranslateAll(float toTranslate) {
		transform.Translate (toTranslate, 0, 0);
	}

	public bool alreadyGiven;

	/// <summary>
	/// Re-arms the speed model as init2 does: the floor becomes half the new speed, and the
	/// on-screen target is taken from the resulting speedInScreen.
	/// </summary>
	public void resetSpeed(float v) {
		vX = v;
		minvX = vX*0.5f;
		targetVXInScreen = speedInScreen;
	}

	public static float gummyBoost;

	public override void update() {
		// While hooked, hookedUpdate owns x, so normal movement is skipped.
		if (hooked) {
			return;
		}
		float xPos = transform.position.x;
		// Far left is always off limits. Past x 4000 the enemy is pooled only when it is
		// outrunning the world, meaning it will not come back into view.
		if (xPos<-1550 || (xPos>4000 && ultimateCheckIfOutInAdvance())) {
			pup.Pool();
			return;
		}
		// Reported once per life; calledPolice is reset in OnInstantiate.
		if (isPolice && !calledPolice && xPos < -600) {
			MissionMaster2.Call ("policePassed");
			calledPolice = true;
		}
		if (isDead) {
			vX = 0;
			return;
		}
		// The world scrolls at generalSpeed, so the net motion is vX - generalSpeed, scaled by the
		// time scale.
		myTrans.position += new Vector3(this.vX-GameHelper.instance.generalSpeed, vY, 0)*GameHelper.timeTimeScale;
		if (xPos < 0) {
			quittedScreen = true;
		}
		float relativeDistance = this.generalSpeed-this.vX;
		if (slowCoefficient<=0.8f) {
			slowCoefficient = 0.8f;
		}
		// When the enemy is more than 6 faster than easedSpeed, the target rises by 0.1 per frame.
		if (relativeDistance<-6) {
			this.targetVXInScreen+=0.1f;
		}
		if (relativeDistance<this.targetVXInScreen-(quittedScreen?4:6) || relativeDistance<this.targetVXInScreen+(quittedScreen?6:4)) {
			// A slowing frame: vX shrinks by the geometric slowCoefficient, and the target decays
			// by 0.0005 and then by 0.3%.
			this.vX*=slowCoefficient;
			slowCoefficient*=0.99f;
			this.targetVXInScreen-=0.0005f;
			targetVXInScreen*=0.997f;
			if (quittedScreen) {
				targetVXInScreen-=0.17f;
			}
		}
		if (this.vX<=this.minvX) {
			this.vX = minvX;
		}
		// Half of the hook speed is pushed onto the enemy as extra leftward motion.
		x-=GameHelper.instance.hookSpeed*0.5f;
	}

	/// <summary>
	/// True when the enemy is faster than the world. Subclasses may override how an enemy counts as
	/// gone to the right.
	/// </summary>
	protected virtual bool ultimateCheckIfOutInAdvance() {
		return vX>GameHelper.instance.generalSpeed;
	}

	float generalSpeed {
		get {
			return GameHelper.instance.easedSpeed;
		}
	}

	/// <summary>
	/// Collider shutdown comes first so a second hit in the same frame cannot smash the enemy
	/// again. die runs at once while sliding, otherwise after 1 or 2 frames (the integer
	/// Random.Range excludes 3).
	/// </summary>
	public virtual void getSmashed() {
		this.vX = 0;
		isDead = true;
		pup.Tween("ecrase",myTrans.DOScale(new Vector3(1.5f,0.5f,1f),0.15f).SetEase(Ease.OutQuart));
		this.col.enabled = false;
		if (specialEffect == SpecialEnemyType.barrel) {
			MissionMaster2.Call("jelEBoomSmash");
		}
		if (otherCol!=null) {
			otherCol.enabled = false;
		}
		pup.WaitToDo(PlaceAtGoodPlace, 0, "place",UpdatePhase.Late,-10000000);
		if (GameHelper.instance.sliding) {
			die ();
		} else {
			pup.WaitToDo (die, UnityEngine.Random.Range (1, 3), null, UpdatePhase.Late,-10000001);
		}
		// The bounce goes only to a main character in its normal state, and only for non-special
		// enemies. The horizontal boost is skipped when this enemy is the hooked one.
		if (bounceBoostToGive!=0 && specialEffect == SpecialEnemyType.none) {
			if (MainChar.instance.currentState is MainCharStateNormal) {
				MainChar.instance.receiveVerticalBoost (bounceBoostToGive, 18f,false,false,bounceAbsorbToGive);
				if (!isGroundEnemy) {
					MainChar.instance.vY+=4f;
				}
			}
		}
		if (horizontalBoostToGive!=0 && specialEffect == SpecialEnemyType.none && MainChar.instance.hookEnem!=this) {
			MainChar.instance.receiveHorizontalBoost(horizontalBoostToGive,0.5f,false);
		}
		if (stompToGive!=0) {
			MainChar.instance.receiveStompBoost(stompToGive);
		}
	}

	/// <summary>
	/// Same squash and delayed death as getSmashed, but with no bounce or horizontal boost; the
	/// cash is paid at once.
	/// </summary>
	public virtual void getPollod() {
		this.vX = 0;
		isDead = true;
		pup.Tween("ecrase",myTrans.DOScale(new Vector3(1.5f,0.5f,1f),0.15f).SetEase(Ease.OutQuart));
		this.col.enabled = false;
		if (otherCol!=null) {
			otherCol.enabled = false;
		}
		pup.WaitToDo(PlaceAtGoodPlace, 0, "place",UpdatePhase.Late,-10000000);
		if (GameHelper.instance.sliding) {
			die ();
		} else {
			pup.WaitToDo (die, UnityEngine.Random.Range (1, 3), null, UpdatePhase.Late,-10000001);
		}
		if (stompToGive!=0) {
			MainChar.instance.receiveStompBoost(stompToGive);
		}
		MainChar.instance.receiveGolds (cashToGive);
	}

	/// <summary>
	/// Clearing mainUpdate freezes the corpse, and detaching it from its parent stops it moving
	/// with that parent.
	/// </summary>
	void PlaceAtGoodPlace() {

		pup.SetUpdate (null, "mainUpdate", UpdatePhase.Late, 0);
		transform.parent = null;
	}

	/// <summary>
	/// Guarded by col.enabled, so only the first call has any effect, and hooked enemies ignore it.
	/// In the first test isBoulder is the parameter, which hides the field, while isDead and
	/// isDeadByCotton still hold their values from before this call.
	/// </summary>
	public virtual void getExploded(bool byCotton=false, bool sustain=false, bool isBoulder=false) {
		if (col.enabled && !this.hooked) {
			this.col.enabled = false;
			exploded = true;
			if ((isBoulder || isDeadByCotton) && !isDead) {
				this.GiveSpecial ();
				MissionMaster2.Call ("gummyKilledBySweetImpact");
			} else if (byCotton) {
				MissionMaster2.Call("gummyKilledBySweetImpact");
			}
			isDead = true;
			isDeadByCotton = byCotton;
			this.isBoulder = isBoulder;
			if (byCotton) {

				// A sustained cotton kill dies at once. Otherwise the body is launched upward at
				// an integer speed of 15 to 49 and spinning. It dies after distance*0.01 frames,
				// so 800 units from the main character gives 8 frames.
				if (sustain) {
					this.die();
				} else {
					this.vX-=GameHelper.instance.generalSpeed;
					float height = (this.transform.position-MainChar.instance.transform.position).magnitude;
					this.vY = UnityEngine.Random.Range(15,50);
					this.pup.WaitToDo(die,(int)(height*0.01f),null,UpdatePhase.Fixed,0);
					pup.CancelUpdate();
					this.vR = UnityEngine.Random.Range(-0.25f,-1f);
					pup.SetUpdate(bounce, "mainUpdate",UpdatePhase.Late,0);
					transform.parent = null;
				}
			} else {
				this.vX = 0;
				// Integer range, so die follows after 0 or 1 fixed frames.
				this.pup.WaitToDo(die,UnityEngine.Random.Range(0,2),null,UpdatePhase.Fixed,0);
			}
			if (specialEffect == SpecialEnemyType.barrel) {
				MissionMaster2.Call("jelEBoomSmash");
			}
		}
	}

	/// <summary>
	/// Empty here; subclasses supply the extra reward for boulder or cotton kills.
	/// </summary>
	protected virtual void GiveSpecial() {

	}

	/// <summary>
	/// vY never changes here, so the body flies in a straight line while rotating by vR each call.
	/// </summary>
	void bounce() {
		myTrans.Translate(0f, vY*tm.timeScale, 0f);
		myTrans.Rotate (0f, 0f, vR);
	}

	/// <summary>
	/// Cotton kills pay double cash and a quarter stomp. Mole and FlappyChest are counted as ground
	/// kills even when they are not ground enemies.
	/// </summary>
	public virtual void die() {
		if (isDeadByCotton) {
			MainChar.instance.receiveGolds (cashToGive*2, base.transform);
			MainChar.instance.receiveStompBoost (stompToGive*0.25f);
		}
		if (isPolice) {
			MissionMaster2.Call ("policeKilled");
		}
		if (!isGroundEnemy && !(this is Mole) && !(this is FlappyChest)) {
			MissionMaster2.Call ("flyingGummyKilled");
		} else {
			MissionMaster2.Call ("groundGummyKilled");	
		}
		isDead = true;
		if (!caught2) {
			this.explode ();
		} else {
			pup.Pool ();
		}
	}

	/// <summary>
	/// Queued by explode for specials that were not caught, and responsible for pooling them. Door
	/// kills shift the particles by -20.
	/// </summary>
	void dieFinish() {

		if (specialEffect == SpecialEnemyType.flappy || specialEffect == SpecialEnemyType.drill || specialEffect == SpecialEnemyType.barrel  || specialEffect ==  SpecialEnemyType.honeyPot  || specialEffect ==  SpecialEnemyType.infiniteStomp || specialEffect ==  SpecialEnemyType.pogo ) { 
			MissionMaster2.Call ("specialKill");
		}
		if (caught) {
			pup.Pool ();
			return;
		}
		float positionModifier = onDoor?-20:0;
		switch (specialEffect) {
		case SpecialEnemyType.flappy:
			AudioController.Play("BB3_SFX_Wizard_Activate");
			GameHelper.instance.spawnParticles(this, "enemies/02_particles/FlappyWizHatPart",positionModifier,0,positionModifier,15);
			GameHelper.instance.spawnParticles(this, "enemies/02_particles/FlappyKeyPart",positionModifier,0,positionModifier,15);
			GameHelper.instance.spawnParticles(this, "enemies/02_particles/FlappyWizHatPart",positionModifier,60,positionModifier,15);
			break;
		case SpecialEnemyType.drill:
			AudioController.Play("BB3_SFX_Cotton_Worm_Gummy");
			GameHelper.instance.spawnParticles(this, "enemies/02_particles/DrillPart",positionModifier,0,positionModifier,15);
			Puppet.instantiate("enemies/02_particles/drillPartGummy", transform.position).GetComponent<EnemyVictim>().Start2(onDoor);
			GameHelper.instance.spawnParticles(this, "enemies/02_particles/DrillWormPart",positionModifier,0,positionModifier,15);
			break;
		case SpecialEnemyType.barrel:
			AudioController.Play("BB3_SFX_Barrels_Activate");
			GameHelper.instance.spawnParticles(this, "enemies/02_particles/BarrelPart",positionModifier,0,positionModifier,15);
			Puppet.instantiate("enemies/02_particles/BarrelPartGummy", transform.position).GetComponent<EnemyVictim>().Start2(onDoor);
			break;
		case SpecialEnemyType.honeyPot:
			AudioController.Play("BB3_SFX_HoneyPot_Activate");
			GameHelper.instance.spawnParticles(this, "enemies/02_particles/HoneyPotPart",positionModifier,0,positionModifier,15);
			Puppet.instantiate("enemies/02_particles/honeyPartGummy", transform.position).GetComponent<EnemyVictim>().Start2(onDoor);
			break;
		case SpecialEnemyType.genie:
			GameHelper.instance.spawnParticles(this, "enemies/02_particles/GeniePart",positionModifier,0,positionModifier,15);
			GameHelper.instance.spawnParticles(this, "enemies/02_particles/GenieHand",positionModifier,0,positionModifier,15);
			GameHelper.instance.spawnParticles(this, "enemies/02_particles/GeniePartHat",positionModifier,0,positionModifier,15);
			Puppet.instantiate("enemies/02_particles/GeniePartGummy", transform.position).GetComponent<EnemyVictim>().Start2(onDoor);
			break;
		case SpecialEnemyType.infiniteStomp:
			AudioController.Play("BB3_SFX_Cactus_Activate");
			GameHelper.instance.spawnParticles(this, "enemies/02_particles/HotPepperBalloonPart",positionModifier,0,positionModifier,15);
			Puppet.instantiate("enemies/02_particles/pepperPartGummy", transform.position).GetComponent<EnemyVictim>().Start2(onDoor);
			break;
		case SpecialEnemyType.pogo:
			AudioController.Play("BB3_SFX_Punch_Activate");
			GameHelper.instance.spawnParticles(this, "enemies/02_particles/PogoPartExplode",positionModifier,0,positionModifier,15);
			Puppet.instantiate("enemies/02_particles/pogoPartGummy", transform.position).GetComponent<EnemyVictim>().Start2(onDoor);
			break;
		case SpecialEnemyType.balloon:
			MissionMaster2.Call ("teddyFlareKilled");
			// The end event is scheduled on GameMaster.allPlaysPuppet rather than on pup, which
			// this method pools at its end.
			GameMaster.allPlaysPuppet.WaitToDo(()=>{
				MissionMaster2.Call ("teddyFlareKillEnd");
			},5);
			Puppet.instantiate("enemies/02_particles/fireworkAlone", transform.position+new Vector3(0,0,-20));
			break;
		case SpecialEnemyType.police:
			GameHelper.instance.spawnParticles(this, "enemies/02_particles/PolicePartDead",positionModifier,0,positionModifier,15);

			break;
		case SpecialEnemyType.goodPolice:
			// The costume number is appended to the path, so costume 2 loads "..._02".
			GameHelper.instance.spawnParticles(this, "enemies/02_particles/StompRegenPart_0" + goodPoliceCostume.ToString(),positionModifier,0,positionModifier,15);
			break;
			case SpecialEnemyType.explosive:
			GameHelper.instance.spawnParticles(this, "enemies/02_particles/explosiveWalkerPart",positionModifier,0,positionModifier,15);

				break;
		case SpecialEnemyType.airExplosive:
			GameHelper.instance.spawnParticles(this, "enemies/02_particles/explosiveFlyingPart",positionModifier,0,positionModifier,15);

			break;
		case SpecialEnemyType.cash:
			GameHelper.instance.spawnParticles(this, "enemies/02_particles/cashWalkerPart",positionModifier,0,positionModifier,4);
			
			break;
		case SpecialEnemyType.airCash:
			GameHelper.instance.spawnParticles(this, "enemies/02_particles/cashFlyingPart",positionModifier,0,positionModifier,4);
			
			break;
		case SpecialEnemyType.candyWrapped:
			GameHelper.instance.spawnParticles(this, "enemies/02_particles/CandyWrappedPartHat",positionModifier,0,positionModifier,15);
			Puppet.instantiate("enemies/02_particles/CandyWrappedPartGummy", transform.position).GetComponent<EnemyVictim>().Start2(onDoor);
			break;
		case SpecialEnemyType.nyan:
			Puppet.instantiate("enemies/02_particles/NyanPartGummy", transform.position).GetComponent<EnemyVictim>().Start2(onDoor);
			break;
		}
		pup.Pool ();
	}

	void checkIfOut() {
		if (transform.position.x < -200) {
			pup.Pool();
			return;
		}
	}

	public void disappear() {
		pup.Pool ();
	}

	/// <summary>
	/// Hides the sprite by zeroing alpha, then detaches itself from AnimationCompleted so it runs
	/// only once.
	/// </summary>
	void removeAirSplash(tk2dSpriteAnimator arg1, tk2dSpriteAnimationClip arg2) {
		if (anim != null) {
			Color c = anim.Sprite.color;
			c.a = 0;
			anim.Sprite.color = c;
			anim.AnimationCompleted = null;
		}
	}

	public void GiveSpecialEffect() {
	}

	/// <summary>
	/// Pays cash only when the main character is already dead, and explodes as a door kill.
	/// </summary>
	public virtual void dieForNothing() {
		if (this.isDead) {
			return;
		}
		if (MainChar.instance.isDead) {
			MainChar.instance.receiveGolds (cashToGive, transform);
		}
		explode (true);
		this.isDead = true;
	}

	/// <summary>
	/// Always pays cash and explodes as a normal kill. The isDead check stops a second payout.
	/// </summary>
	public virtual void dieForNothing2() {
		if (this.isDead) {
			return;
		}
		MainChar.instance.receiveGolds (cashToGive, transform);
		explode (false);
		this.isDead = true;
	}

	/// <summary>
	/// When specialHadBeenKilled is set, dieFinish pools the enemy, so every early return below
	/// pools only non-specials. alreadyGiven keeps each reward to one payout per life.
	/// </summary>
	protected virtual void explode(bool OnDoor = false) {
		onDoor = OnDoor;
		bool specialHadBeenKilled = false;
		if (isSpecial && !caught) {
			specialHadBeenKilled = true;
			pup.WaitToDo (dieFinish, 0, "dieFinish",  UpdatePhase.Late,-100000);
		}
		if (specialEffect == SpecialEnemyType.advertisement && !GameMaster.caller.Echo ("alreadyPinata") && !caught && !alreadyGiven) {
			// A door kill close to the player (within 500 vertically and 1500 horizontally) gives
			// no piñata; any other kill spawns one.
			if (onDoor && Mathf.Abs (transform.position.y - MainChar.instance.transform.position.y) < 500 && Mathf.Abs (transform.position.x - MainChar.instance.transform.position.x) < 1500) {
			} else {
				alreadyGiven = true;
				MainChar.instance.SpawnPinataLikeCashbag (transform.position);
			}
		}
		if (specialEffect == SpecialEnemyType.nyan && !caught) {
			if (Master.isHolidayEvent) {
				MainChar.instance.SpawnNyanHolidayRewardLikeCashbag (transform.position);
			} else {
				MainChar.instance.SpawnNyanHolidayRewardLikeCashbag (transform.position);
			}
		}
		if (specialEffect == SpecialEnemyType.goodPolice && !caught && !alreadyGiven && !OnDoor) {
			alreadyGiven = true;
			MainChar.instance.receiveStompBoost (1f, this);
		}

		if ((specialEffect == SpecialEnemyType.cash || specialEffect == SpecialEnemyType.airCash )&& !caught && !alreadyGiven) {
			MainChar.instance.EnterSpecial (this);
			alreadyGiven = true;
		}
		if (specialEffect == SpecialEnemyType.candyWrapped && !caught && !alreadyGiven) {
			alreadyGiven = true;
			MainChar.instance.SpawnCandyWrappedLikeCashbag (transform.position);
		}
		// Police killed after the main character's death leave no splatter.
		if (specialEffect == SpecialEnemyType.police) {
			if (MainChar.instance.isDead) {
				if (!specialHadBeenKilled) {
					pup.Pool ();
				}
				return;
			}
		}
		// A fully transparent splurtColor means no splatter at all.
		if (splurtColor.a == 0) {
			if (!specialHadBeenKilled) {
				pup.Pool ();
			}
			return;
		}
		// Below quality 4 no splatter is drawn at all. Specials are left for dieFinish to pool.
		if (GameMaster.settings.quality <4) {
			if (!specialHadBeenKilled) {
				pup.Pool ();
			}
			return;
		}
		ParticleSystem s;
		if (OnDoor) {
			// Door splatter is skipped when the enemy is more than 800 away vertically or the main
			// character is over 200 ahead of it.
			if (Mathf.Abs(this.y-MainChar.instance.y)>800 || MainChar.instance.x>x+200) {
				if (!specialHadBeenKilled) {
					pup.Pool ();
				}
				return;
			}
			s = Puppet.instantiate ("MainCharEffects/EnemySplurtDoor",
				this.transform.position+new Vector3(0,10,20)).GetComponent<ParticleSystem> ();
			// The collision module writes straight through to the particle system. Drops bounce
			// hard for 20 frames, then switch to low bounce and high dampening so they settle.
			ParticleSystem.CollisionModule colllll = s.collision;
			colllll.bounce = new ParticleSystem.MinMaxCurve(0.8f);
			colllll.dampen = new ParticleSystem.MinMaxCurve(0.01f);
			s.GetComponent<Puppet>().WaitToDo(()=>{colllll.bounce = new ParticleSystem.MinMaxCurve(0.1f);
				colllll.dampen = new ParticleSystem.MinMaxCurve(0.8f);
			},20);
		} else
		if (!isGroundEnemy) {
			s = Puppet.instantiate ("MainCharEffects/EnemyExplosionSplurt",
				this.transform.position 
				+ new Vector3(0,10,20)).GetComponent<ParticleSystem> ();
		} else if (GameHelper.instance.sliding) {
			s = Puppet.instantiate ("MainCharEffects/EnemySplurtStompSlide",
				this.transform.position+new Vector3(0,10,20)).GetComponent<ParticleSystem> ();
		} else {
			s = Puppet.instantiate ("MainCharEffects/EnemySplurt",
				this.transform.position+new Vector3(0,10,20)).GetComponent<ParticleSystem> ();
		}
		s.startColor = splurtColor*new Color(1f,1f,1f,0.8f);
		AudioController.Play("gummy_squash");
		if (OnDoor) {
			s.GetComponent<EnemySplurt>().vX=0;
		} else if ((MainChar.instance.transform.position-this.myTrans.position).sqrMagnitude < 200*200) { 
			MainChar.instance.SplurtMe(s.startColor, s.transform.position);
		}
		// exploded is set only by getExploded. It adds a second burst, with a separate prefab for
		// cotton kills that are not boulders.
		if (exploded) {
			if (isDeadByCotton && !isBoulder) {
				s = Puppet.instantiate ("MainCharEffects/EnemyExplosionByCottonSplurt",
				this.transform.position+new Vector3(0,10,20)).GetComponent<ParticleSystem> ();
			} else {
				s = Puppet.instantiate ("MainCharEffects/EnemyExplosionSplurt",
				this.transform.position+new Vector3(0,10,20)).GetComponent<ParticleSystem> ();
			}
			s.startColor = splurtColor*new Color(1f,1f,1f,0.8f);
		}
		if (!specialHadBeenKilled) {
			// Pooling is queued at the same late-phase order as dieFinish rather than done at
			// once.
			pup.WaitToDo (()=>
				{
					pup.Pool ();
				}
				, 0,null,  UpdatePhase.Late,-100000);
		}
	}

	internal void getHooked() {
		// hookUpdate replaces mainUpdate. The 60-frame timer calls StopHooked as a fallback if
		// nothing ends the hook first.
		pup.SetUpdate (hookedUpdate, "hookUpdate", UpdatePhase.Late, 0);
		pup.SetUpdate (null, "mainUpdate", UpdatePhase.Late, 0);
		transform.parent = null;
		this.hookedPos = x-MainChar.instance.x;
		hooked = true;
		pup.WaitToDo (StopHooked, 60, "stopHookedSafe",UpdatePhase.Fixed,0);
	}

	internal void getHooked2() {
	}

	public void StopHooked() {
		// Cancels the fallback timer so it cannot fire after an explicit stop, then restores
		// normal movement.
		pup.CancelWaitToDo("stopHookedSafe");
		pup.SetUpdate (null, "hookUpdate", UpdatePhase.Late, 0);
		pup.SetUpdate (update, "mainUpdate", UpdatePhase.Late, 0);
		hooked = false;
	}

	void hookedUpdate() {
		// Closes 12% of the gap each call: a gap of 100 becomes 88, then 77.44.
		x = Mathf.Lerp (x, MainChar.instance.x, 0.12f);
	}

	/// <summary>
	/// Clears both movement slots so the enemy stays put while the main character lands on it.
	/// </summary>
	public void HookedFinish() {
		pup.SetUpdate (null, "mainUpdate", UpdatePhase.Late, 0);
		pup.SetUpdate (null, "hookUpdate", UpdatePhase.Late, 0);
		MainChar.instance.landOnGummy(this);
		hooked = false;
	}

	/// <summary>
	/// Positive when the enemy is slower than easedSpeed, so it drifts left on screen.
	/// </summary>
	public float speedInScreen {
		get {
			return this.generalSpeed-this.vX;
		}
	}

	bool calledPolice;

	/// <summary>
	/// Cancels every pending timer and parks the enemy far off screen. VictimFinished pools it
	/// later.
	/// </summary>
	internal void GetVictimized() {
		pup.CancelEverything ();
		transform.position = new Vector3 (-1000, -1000, -1000);
	}

	public void VictimFinished() {
		pup.Pool();
	}
}
