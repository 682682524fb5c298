/*
 * Runs a special stomping mode in which the character carries an inflated balloon. OnStart resizes
 * the collider, raises the ground height, attaches the balloon and spawns a goal object one delay
 * unit later. It also schedules a named "quitSpecial" exit after 370. Each landing bounces the
 * character, squashes the balloon and restores the ground height, and OnStomp counts stomps until
 * the last one is flagged. Success swaps in a loose deflating balloon and lengthens the exit timer
 * from the hotPepper progress value, after which OnUpdate runs Spprrrrrrrrt every update to wobble
 * and push the character forward. OnFinish undoes the setup, applies an outcome-dependent boost
 * and cancels the named scheduled tasks.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class MainCharStateInfiniteStomp : MainCharState 
{
	/// <summary>
	/// Stomp count that sets lastStomp when OnStomp reaches it; with 25, LandStomp gives each stomp
	/// 1/25 of its horizontal share.
	/// </summary>
	public static float numStompToWin = 25;
	/// <summary>
	/// Static, so it is shared by every instance; OnStart resets it to 0.
	/// </summary>
	public static float curNumStomp;
	bool midAnim;
	bool lastStomp;
	float rot;
	float vRot = 0, vR = 0;
	int cooldownChangeRot = 0;
	Transform balloonDeflate;
	Transform balloonFlated;
	tk2dSprite balloon;
	FakeCollider balloonCol;
	Vector3 balloonScaleIn, balloonScaleOut;
	AudioObject aud;
	bool succeeded;
	bool wasIn;
	public override void OnStart () 
	{
		base.OnStart();

		MissionMaster2.Call("inPricklyPair");
		MissionMaster2.Call("startSpecial");

		AudioController.Play("BB3_SFX_Cactus_Activate");

		vRot = vR = 0;

		// Raises this state's priority to 6 one delay unit after starting.
		pup.WaitToDo(delegate {
			priority = 6;
        }, 1);

        myChar.maybeTooMuchCurrency = true;

        GameMaster.caller.Listen("GummyStompGoalEscaped", OnGummyStompGoalEscaped);
        curNumStomp = 0;
        myChar.groundHeightMod = 75;
        myChar.col.radius = 80;
        myChar.inNormalState = false;
        myChar.infiniteStomp = true;
        myChar.playAnim("boot", true);
        // The name lets Success and OnUpdate change this timer's time and OnFinish cancel it.
        pup.WaitToDo(Finish, 370, "quitSpecial");
        myChar.vY = 30;
        myChar.stopVerticalFor(1);

        balloonFlated = Puppet.instantiate("enemies/BalloonFlated").transform;
        balloon = balloonFlated.GetComponent<tk2dSprite>();
        balloonScaleIn = new Vector3(1.3f, .7f, 1);
        balloonScaleOut = new Vector3(1, 1, 1);

        balloonFlated.parent = myChar.transform;
        succeeded = false;

        // Places the balloon at the character's anchor child, which keeps it offset correctly
        // while it stays parented.
        balloonFlated.localPosition = myChar.transform.FindChild("AnchorBalloonFlated").transform.localPosition;

        // The goal is spawned at an offset from the character and then unparented, so it does not
        // follow the character.
        pup.WaitToDo(delegate {
            Puppet.instantiate("enemies/StompsGoal", 
                new Vector3(myChar.x + 100, myChar.y + 50, myChar.z - 6)).transform.parent = null;
        }, 1, "InstanciateBanana");

        // Recording the event before scheduling the popup means the tutorial and star are given
        // only once, and only while the drill is still locked.
        if (!SaveObject.Get<Progress>().isDrillUnlocked && (!GameMaster.playerStats.specialEvents.Contains(SpecialEvent.FirstCactusHit))) {
            GameMaster.playerStats.specialEvents.Add(SpecialEvent.FirstCactusHit);
            pup.WaitToDo(delegate {
                UI.GetPage("pop_tutoCactus", true).Show(false, false);
            }, 15);
            pup.WaitToDo(delegate {
                myChar.GetStar("FirstCactusHit");
            }, 20);
        }
    }

    void Finish() {
        myChar.stomping = false;
        myChar.QuitSpecial();
    }

    void OnGummyStompGoalEscaped() {
        myChar.stomping = false;
        myChar.QuitSpecial();
    }

	public override void OnClick() 
	{
		base.OnClick();
		// Clicks act only while stomping. After Success (midAnim), a click ends the special and
		// stomps if allowed. Before that, a click squashes the balloon over .05 and lowers the
		// ground height to 40, which OnLand's "putGroundHeightBack" task later sets back to 75.
		if (myChar.stomping) {
			if (midAnim) {
				myChar.stomping = false;
				if (myChar.canStomp) {
					Finish();
					myChar.Stomp();
                }
            } else {
                pup.Tween("punchJump", DOTweenExtensions.DOSpriteScale(balloon, balloonScaleIn, .05f).SetEase(Ease.OutQuad));
                myChar.groundHeightMod = 40;
            }
		}

	}

	public override void OnFinish() {
		base.OnFinish();
		// Clearing stomping before the success branch means the check on myChar.stomping at 122
		// sees false.
		myChar.stomping = false;

		MissionMaster2.Call("outPricklyPair");
		MissionMaster2.Call("specialFinished");

		myChar.col.offset.x = 0;
		myChar.UnFocusOnBurrito (1f, 0.1f, 0);

		if (aud != null) {
			aud.Stop();
			aud = null;
		}

		// A success gives a strong forced vertical boost with a minimum bounce of 34 to 36, a
		// third of the horizontal boost and pools the deflating balloon. A failure gives only 15%
		// of the vertical boost with a minimum bounce of 10 to 12.
		if (succeeded) {
			AudioController.Play("BB3_SFX_Cactus_Deflate");
			if (!myChar.stomping)
				receiveVerticalBoost(GummyStats.hotPepperVertical, UnityEngine.Random.Range(34, 37), true, true);
			receiveHorizontalBoost(GummyStats.hotPepperHorizontal*.33f, .33f, true);
            balloonDeflate.GetComponent<Puppet>().Pool();
        } else {
            receiveVerticalBoost(GummyStats.hotPepperVertical* .15f, UnityEngine.Random.Range(10, 13), false, true);
        }

        if (balloonFlated != null)
        {
            balloonFlated.GetComponent<Pooled>().Pool();
            balloonFlated = null;
        }

        if (succeeded)
			myChar.Kickback(0f, .1f, 0, .9f, Ease.Linear, Ease.OutQuad);
        GameHelper.instance.spawnParticles(myChar, "enemies/02_particles/HotPepperBalloonPart");

        GameMaster.caller.CancelListen("GummyStompGoalEscaped", OnGummyStompGoalEscaped);

        // Cancels by name the timers and the per-update balloon follower set up in OnStart, OnLand
        // and Success, so none of them fire after the state has ended.
        pup.CancelWaitToDo("quitSpecial");
        pup.CancelUpdate("updateBalloon");

        StopControlFor(3);
        pup.CancelWaitToDo("putGroundHeightBack");
        pup.CancelWaitToDo("decreasePriority");
        pup.CancelWaitToDo("sound2");

        myChar.infiniteStomp = false;
        pup.CancelTween("slipAnim");
        // Resets the tilt left by Spprrrrrrrrt and Success.
        myChar.transform.rotation = new Quaternion();

        GameHelper.instance.sliding = false;
        myChar.maybeTooMuchCurrency = false;

        pup.WaitToDo(myChar.CheckIfFinishedOnDoor, 3);
    }


	/// <summary>
	/// Boosts of 5 or less are dropped unless forced, which keeps small pushes from disturbing the
	/// special.
	/// </summary>
	public override void receiveHorizontalBoost (float horizontalBoost, float strugglHelpPercent = 0.5f, bool forceBoost = false) {
		if (horizontalBoost > 5 || forceBoost)
			base.receiveHorizontalBoost(horizontalBoost, strugglHelpPercent, forceBoost);
	}

	public override void Success () {

        // midAnim is set below, so success runs only once per activation.
        if (midAnim)
            return;
		MissionMaster2.Call ("pricklyPairSuccess");

        myChar.infiniteStomp = false;
		MissionMaster2.Call ("outPricklyPair0");
		MainCharState.canControl = false;
		pup.WaitToDo (delegate {
			MainCharState.canControl = true;
		}, 25);
		midAnim = true;
		myChar.transform.rotation = Quaternion.Euler (new Vector3 (0, 0, -10));
		if (balloonFlated) {
			balloonFlated.GetComponent<Pooled>().Pool();
			balloonFlated = null;
		}
		Puppet.instantiate ("enemies/99_misc/BigSmackExplosion", myChar.transform.position + new Vector3 (0, 0, -10));
		GameHelper.instance.shaker.Shock(.3f, new Vector2(25, 25), 16, .1f);
		// The deflating balloon is parented to the character's parent rather than the character,
		// so it can rotate on its own. The "updateBalloon" update below keeps its position on the
		// character each update.
		balloonDeflate = Puppet.instantiate ("enemies/BalloonDeflate").transform;
		balloonDeflate.parent = myChar.transform.parent;
		balloonDeflate.position = myChar.transform.FindChild("AnchorBalloonFlated").position + new Vector3 (0, 0, .1f);
		balloonCol = balloonDeflate.GetComponent<FakeCollider>();
		if (balloonCol) {
			balloonCol.attachedRigidbody = myChar.transform;
		}
		myChar.playAnim ("bootDeflate", true);
		pup.CancelWaitToDo("putGroundHeightBack");
		myChar.groundHeightMod = 0;
		myChar.col.radius = myChar.originalRadius;
		succeeded = true;
		aud = AudioController.Play ("BB3_SFX_Cactus_Reward_Blast_begin");

		pup.SetUpdate(delegate {
			balloonDeflate.position = myChar.transform.position + new Vector3 (0, 0, .1f);
		}, "updateBalloon");

		pup.WaitToDo (delegate {
			myChar.UnFocusOnBurrito (1f, 0.1f, 0);
		}, 15, "unfocus");

		// Lengthens the exit with progress. For example, hotPepper 2 gives 85+36=121, so "sound2"
		// fires at 121-105=16 and the priority drop fires at 121/2=60 by integer division.
		pup.GetWaitToDo ("quitSpecial").time = 85+18*(int)SaveObject.Get<Progress>().hotPepper;
		pup.WaitToDo (sound2, (int)pup.GetWaitToDo ("quitSpecial").time-105, "sound2");
		pup.WaitToDo (delegate {
			priority = 1;
		}, (int)pup.GetWaitToDo ("quitSpecial").time/2, "decreasePrior");
		GameMaster.caller.Call ("SucceedStomp");
		GameHelper.instance.sliding = true;
		vR = vRot = 0;
		myChar.vY = 0;
		// Holds vY at 0 over the next 10 updates so the kickback starts level.
		pup.SetLimitedUpdate(delegate {
			myChar.vY = 0;
		}, "updateNull", 10);
		myChar.Kickback (-200f, 0, 100, .9f, Ease.Linear, Ease.OutQuad);
		// Shifts the collider 200 back along x to match the kickback; OnFinish sets this offset
		// back to 0.
		myChar.col.offset.x = -200;
		myChar.receiveHorizontalBoost (GummyStats.hotPepperHorizontal*.33f, .33f, true);
		base.Success ();
		if (SaveObject.Get<Progress>().timeAttackOpen)
			myChar.ReceiveTimeAttack(new Vector3());
    }
    /// <summary>
    /// Crossfades the blast-begin sound into the end sound over .15 on each side, and keeps the new
    /// sound in aud so OnFinish can stop it.
    /// </summary>
    void sound2() {
        if (aud)
            aud.FadeOut(.15f);
        aud = AudioController.Play("BB3_SFX_Cactus_Reward_Blast_end");
        aud.FadeIn(.15f);
    }
    public override bool IsAnimOk (string anim) {
		return (anim == "boot");
    }

    public override void BounceOnGround() {
        // The integer overload of Random.Range gives 18 to 21 before calcFinalRebound adjusts it.
        myChar.vY = myChar.calcFinalRebound(UnityEngine.Random.Range(18, 22));
    }

    /// <summary>
    /// Only forced vertical boosts reach the base class; unforced ones are ignored during this
    /// state.
    /// </summary>
    public override void receiveVerticalBoost (float boost, float minBounce = 18, bool isBigBoost = false, bool forceBoost = false, float bounceAbsorb = 0)	{
		if (forceBoost)
			base.receiveVerticalBoost(boost, minBounce, isBigBoost, forceBoost, bounceAbsorb);

	}

	public override void OnLandOnGummy (BasicEnemy enem) {
		
	}

    public override void OnLand()
    {
        // The stomp cooldown is applied before the early return, so it takes effect even while
        // control is blocked or during the success animation.
        myChar.StompCooldown(3);
        if (!canControl || midAnim)
            return;
        // The automatic bounce happens unless the character is stomping and was already stomping.
        if (!myChar.stomping || !myChar.wasStomping)
            BounceOnGround();
		// wasIn is not reset in OnStart, so only this instance's first handled landing sends
		// "inPricklyPair2", 20 later.
		if (!wasIn) {
			wasIn = true;
			pup.WaitToDo(delegate {
				MissionMaster2.Call("inPricklyPair2");
			}, 20);
		}
        base.OnLand();
        myChar.StompExplosion();
        GameHelper.instance.shaker.Shock(.2f, new Vector2(40, 30), 18, .1f);
        // Snaps the balloon to its squashed scale, then bounces it back to full size over 1.
        balloon.scale = balloonScaleIn;
        pup.Tween("punchJump", DOTweenExtensions.DOSpriteScale(balloon, balloonScaleOut, 1f).SetEase(Ease.OutBounce));
        pup.WaitToDo(delegate {
            myChar.groundHeightMod = 75;
        }, 3, "putGroundHeightBack");
    }

    public override void LandStomp()
    {
        base.LandStomp();
        AudioController.Play("cactusBounce");
        GameMaster.caller.Call("stompInput");
        // The horizontal push is split over the winning stomp count, giving
        // hotPepperHorizontal×.33/25 per stomp at 25.
        myChar.receiveHorizontalBoost(GummyStats.hotPepperHorizontal/ numStompToWin*.33f, .25f, true);
	}

    public override void OnUpdate()
	{
		base.OnUpdate();
		if (succeeded) 
		{
            Spprrrrrrrrt();
        }
		
		// Once the winning stomp has happened and the character drops below -250, the exit is
		// extended by 30 and the camera focuses. Clearing the flag makes this happen once.
		if (lastStomp && myChar.y < -250 && !EnemyStompGoal.goingAway) {
			pup.GetWaitToDo ("quitSpecial").time += 30;
			myChar.FocusOnBurrito (1.4f, 0.2f);
			GameMaster.caller.Call ("lastStomp");
			lastStomp = false;
		}
	}

	void Spprrrrrrrrt() {
        // Forward speed grows by 0.2% of hotPepperHorizontal per update, scaled by timeScale.
        myChar.generalSpeed += GummyStats.hotPepperHorizontal * .002f * myChar.time.timeScale;
		
		// Post-decrement: after a reset to n (2 to 6), the wobble impulse comes on the (n+1)th
		// update. The random range -6 to 4.5 leans toward negative rotation.
		if (cooldownChangeRot-- <= 0) {
			vRot *= .45f;
			vRot += UnityEngine.Random.Range(-6f, 4.5f)*myChar.time.timeScale;
			cooldownChangeRot = UnityEngine.Random.Range(2, 7);
		}
		vRot *= .96f;

		balloonDeflate.Rotate(new Vector3(0, 0, vRot*myChar.time.timeScale));
		// eulerAngles.z is 0 to 360; mapping it to -180 to 180 turns 350 into -10, so the ±18
		// limits work on both sides.
		float ang = balloonDeflate.rotation.eulerAngles.z;
		if (ang > 180)
			ang -= 360;

		// A soft limit: past ±18°, the balloon's spin is damped and pushed back by 1 each update.
		if (ang > 18) {
			vRot *= .9f;
			vRot--;
		} else if (ang < -18) {
			vRot *= .9f;
			vRot++;
		}
		// Keeps the balloon from sinking below the floor.
		if (balloonDeflate.position.y < myChar.floorY) {
			Vector3 newP = balloonDeflate.position;
			newP.y = myChar.floorY;
			balloonDeflate.position = newP;
		}

        Vector2 v = balloonDeflate.position - myChar.transform.position;
        v += new Vector2(0, 30);
        // Lift comes from the balloon's tilt. At 18°, right.y≈0.31 gives about +4.3 per update at
        // timeScale 1, plus a constant 2, and the total is then damped to 94%.
        myChar.vY += (balloonDeflate.transform.right.y) * myChar.time.timeScale*myChar.time.timeScale *14;
        myChar.vY += 2;

        myChar.vY *= .94f;

        // On the floor while falling, vertical speed stops and the character's tilt eases 10%
        // toward upright.
        if (myChar.y <= myChar.floorY && myChar.vY < 0) {
            myChar.vY = 0;
            ang = myChar.transform.rotation.eulerAngles.z;
            if (ang > 180)
                ang -= 360;
            vRot++;
            myChar.transform.rotation = Quaternion.Euler(new Vector3(0, 0, Mathf.Lerp(ang, 0, .1f)));
        } 
        
        // The character's spin follows its vertical speed, has soft ±20° limits and is then scaled
        // to 80% of its angle, so 20° becomes 16°.
        vR += myChar.vY *myChar.time.timeScale * .055f;
        vR *= .95f;
        myChar.transform.Rotate(new Vector3(0, 0, vR*myChar.time.timeScale));
        ang = myChar.transform.rotation.eulerAngles.z;
        if (ang > 180)
            ang -= 360;
            
        if (ang > 20) {
            vR *= .9f;

            vR -= 2;
        } if (ang < -20) {
            vR *= .9f;
            vR += 2;
        }
        
        myChar.transform.rotation = Quaternion.Euler(new Vector3(0, 0, ang * .8f));
        if (balloonCol)
            balloonCol.CheckCollisions();

    }


    Vector2 RotateVector(Vector2 v, float angle) {
        float sin = Mathf.Sin(angle * Mathf.Deg2Rad);
        float cos = Mathf.Cos(angle * Mathf.Deg2Rad);
        float tx = v.x;
        float ty = v.y;
        v.x = (cos * tx) - (sin * ty);
        v.y = (sin * tx) + (cos * ty);

        return v;
    }

    void rotateUpdate() {
        float desiredRotat = 20;
        if (myChar.vY > 0)
            desiredRotat = -20;

        float rot = myChar.transform.rotation.eulerAngles.z;
        if (rot > 300)
            rot -= 360;
        float newRot = Mathf.Lerp(rot, desiredRotat, Mathf.Abs(myChar.vY / 200));
        myChar.transform.rotation = Quaternion.Euler(new Vector3(0, 0, newRot));
    }

	internal void OnStomp ()  
	{
		// Pre-increment with exact equality, so lastStomp is set only on the stomp that reaches
		// the count and not on later ones.
		if (++curNumStomp == numStompToWin)
			lastStomp = true;
	}

	/// <summary>
	/// Door hits always get forced boosts of a third of the vertical and horizontal amounts before
	/// the base handling.
	/// </summary>
	public override void OnDoor ()  {
		myChar.receiveVerticalBoost (GummyStats.hotPepperVertical*.33f, UnityEngine.Random.Range(22, 25), false, true);
		myChar.receiveHorizontalBoost (GummyStats.hotPepperHorizontal*.33f, .5f, true);
		base.OnDoor ();
	}
}
