/*
 * Runs the main character's hurt reaction, stomp input, dive-and-hold stomps, hook attacks and
 * camera zoom as parts of the MainChar class. Almost all timing goes through the `pup` puppet.
 * Per-frame work is registered with `SetUpdate` under a tag and removed by passing null for that
 * tag, and delayed work is scheduled with `WaitToDo` and cancelled by tag. A stomp either drops
 * the character straight down, holds it back for the hold-stomp variants, or starts a hook. The
 * hook picks a target enemy or the ground, pulls the character toward it each frame, and then
 * hands off to the landing stomp. State shared across these steps includes `vY`, `stomping`,
 * `hooking`, `holdingBackStomp1`, `hookEnem` and the speed stored on `GameHelper.instance`.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using GameMasterClasses;
using DG.Tweening;
using Prime31;

public partial class MainChar : BasicSimpleEntity
{
    /// <summary>
    /// Starts the hurt reaction: picks a spin rate and vertical kick, plays either a police or a
    /// plain hurt animation, and registers `HurtUpdate` to spin the body.
    /// </summary>
    public void OnHurt(bool onPolice = false)
    {
        hurted = true;

        // One random draw in [0,1] drives both the spin and the vertical kick, so a hard spin
        // comes with a low bounce.
        float vRR = UnityEngine.Random.value;

        // Spin grows with the square root of the shared speed; with generalSpeed 16 and vRR 0.5
        // this gives -1 - 4 * 1.5 = -7.
        vR = -vRR * 2f - Mathf.Sqrt(generalSpeed) * (1f + vRR);

        if (isBeast)
        {

            JuiceExplosion();

            // Juice emission scales with the spin, so vR = -7 gives a rate between 0.063 and
            // 0.077.
            juiceModule.rate = new ParticleSystem.MinMaxCurve(0.009f * Mathf.Abs(vR), 0.011f * Mathf.Abs(vR));
            inheritModule.curve = new ParticleSystem.MinMaxCurve(1, 1);
        }


        // Adds between -2 and +3 to vY, depending on the same draw.
        vY += vRR * -5f + 3f;
        transform.rotation = Quaternion.Euler(Vector3.zero);
        
        // The police variant is skipped once `stoppedByPolice` is set, and the plain hurt is
        // played instead.
        if (onPolice && !stoppedByPolice)
        {
            theCopThatHurts.SetActive(true);
            // The offsets below key off `currentAnim` as read after this call, and any value other
            // than the first two falls to the third pose.
            playAnim("hurtPolice" + ((int)((UnityEngine.Random.value * 3f) + 1)));

            // Each character type places the cop sprite at its own local offset and angle for each
            // of the three hurt poses.
            if (isBison)
            {
                if (currentAnim == "hurtPolice1")
                {
                    theCopThatHurts.transform.localPosition = new Vector3(-84f, 108f, 0);
                    theCopThatHurts.transform.eulerAngles = new Vector3(0, 0, 267f);
                }
                else if (currentAnim == "hurtPolice2")
                {
                    theCopThatHurts.transform.localPosition = new Vector3(75f, 99f, 0);
                    theCopThatHurts.transform.eulerAngles = new Vector3(0, 0, 171);
                }
                else
                {
                    theCopThatHurts.transform.localPosition = new Vector3(57f, -60f, 0);
                    theCopThatHurts.transform.eulerAngles = new Vector3(0, 0, 74f);
                }
           }
            else if (isPollo)
            {
                if (currentAnim == "hurtPolice1")
                {
                    theCopThatHurts.transform.localPosition = new Vector3(119f, 46f, 0);
                    theCopThatHurts.transform.eulerAngles = new Vector3(0, 0, 151);
                }
                else if (currentAnim == "hurtPolice2")
                {
                    theCopThatHurts.transform.localPosition = new Vector3(-91f, 95f, 0);
                    theCopThatHurts.transform.eulerAngles = new Vector3(0, 0, 256);
                }
                else
                {
                    theCopThatHurts.transform.localPosition = new Vector3(-72f, 64f, 0);
                    theCopThatHurts.transform.eulerAngles = new Vector3(0, 0, 246);
                }
            }
            else if (isPineapple)
            {
                if (currentAnim == "hurtPolice1")
                {
                    theCopThatHurts.transform.localPosition = new Vector3(104f, 15f, 0);
                    theCopThatHurts.transform.eulerAngles = new Vector3(0, 0, 118.5f);
                }
                else if (currentAnim == "hurtPolice2")
                {
                    theCopThatHurts.transform.localPosition = new Vector3(-64f, -75f, 0);
                    theCopThatHurts.transform.eulerAngles = new Vector3(0, 0, -19);
                }
                else
                {
                    theCopThatHurts.transform.localPosition = new Vector3(-82f, -83f, 0);
                    theCopThatHurts.transform.eulerAngles = new Vector3(0, 0, 349f);
                }
            }
            else
            {
                if (currentAnim == "hurtPolice1")
                {
                    theCopThatHurts.transform.localPosition = new Vector3(18f, -89f, 0);
                    theCopThatHurts.transform.eulerAngles = new Vector3(0, 0, 46.53f);
                }
                else if (currentAnim == "hurtPolice2")
                {
                    theCopThatHurts.transform.localPosition = new Vector3(91f, 49f, 0);
                    theCopThatHurts.transform.eulerAngles = new Vector3(0, 0, 150.7f);
                }
                else
                {
                    theCopThatHurts.transform.localPosition = new Vector3(-100f, -9f, 0);
                    theCopThatHurts.transform.eulerAngles = new Vector3(0, 0, 311.6f);
                }
            }
        }
        else
        {
            playAnim("hurt" + ((int)(((UnityEngine.Random.value * 3f)) + 1)));
            // Clears the rolling state and spawns a hit-ground splash 40 units below the character
            // and pushed toward the camera on z.
            rolling = false;
            Puppet.instantiate("MainCharEffects/SplurtBoucaneHitGround", transform.position + new Vector3(0f, -40f, -150f));
        }

        // Registered under the "displayUpdate" tag, so any other update using that tag is the one
        // this spin displaces.
        pup.SetUpdate(HurtUpdate, "displayUpdate", UpdatePhase.Update, 0);

    }

    public void HurtUpdate()
    {
        // Spins by vR scaled by time scale, but never less than 0.4 degrees clockwise per frame;
        // with vR -7 and timeScale 1 it turns 7 degrees, and with timeScale 0 it still turns 0.4.
        transform.Rotate(new Vector3(0, 0, Mathf.Min(vR * tm.timeScale, -.4f)));
    }

    /// <summary>
    /// Speed is stored globally on `GameHelper.instance`; the setter passes both the new and
    /// previous values to the speedometer so it can animate the change.
    /// </summary>
    public float generalSpeed
    {
        get
        {
            return GameHelper.instance.generalSpeed;
        }
        set
        {
            float val = GameHelper.instance.generalSpeed;
            GameHelper.instance.generalSpeed = value;

            speedometer.SetSpeed(value, val);
        }
    }

    
    /// <summary>
    /// Keeps an existing "stompCooldown" wait if it already has at least `time` left; otherwise it
    /// sets the flag and schedules a new clear under that tag.
    /// </summary>
    public void StompCooldown(int time)
    {
        Delay resultWait = pup.GetWaitToDo("stompCooldown");
        if (resultWait != null)
        {
            if (resultWait.time >= time)
            {
                return;
            }
        }

        
        inStompCooldown = true;
        pup.WaitToDo(() =>
        {
            // Ending the cooldown also clears the gummy-specific cooldown flag.
            inStompCooldown = inStompCooldownSteppedOnGummy = false;
        },  time, "stompCooldown");
    }

    /// <summary>
    /// Resets run state and starts the gameplay updates and music; the `called` guard keeps the
    /// delayed control unlock, fuel call, tutorial and "BeginBeginGame" broadcast from repeating.
    /// </summary>
    private void BeginBeginGame()
    {
        rope = null;
        MainCharState.lastState = null;

        currentState = new MainCharStateNormal();
        GameHelper.instance.camera.wantedPosition = defaultCamPos;
        camZoom = Cameraman.inst.GetComponent<tk2dCamera>();

        if (!called)
        {
            // Stomping is not allowed until 12 frames after start, and the fuel call follows at
            // 30.
            pup.WaitToDo(BeginStompControl, 12);


            pup.WaitToDo(()=> {
                GameMaster.caller.Call("callFuel");
            }, 30);
            
            // The saved `polloPlayed` flag is set before the popup is scheduled, so the tutorial
            // shows at most once per save.
            if (isPollo && !SaveObject.Get<Progress>().polloPlayed)
            {
                SaveObject.Get<Progress>().polloPlayed = true;
                pup.WaitToDo(() => {
                    UI.GetPage("pop_tutoPollo").Show(false, false);
                }, 30);
            }

            GameMaster.caller.Call("BeginBeginGame");
        }

        // Camera height starts at the current height; `UpdateHeightForCam` then tracks the peak
        // from here.
        heightForCam = y;

        if (shadow)
        {
            shadow.enable();
        }

        pup.SetUpdate(speedUpdate, "SpeedUpdate", UpdatePhase.Late, 0);
        pup.SetUpdate(BaseUpdate, "baseUpdate", UpdatePhase.Late, 0);
        // Passing null under "gravityUpdate" removes any gravity update registered under that tag.
        pup.SetUpdate(null, tag: "gravityUpdate");
        initx = x;
        AudioController.SetCategoryVolume("BGM", 1f);
        AudioObject resultMusic = AudioController.PlayMusic("gameplay1", 1f, 0f);
        // Keeps the previous music object when `PlayMusic` returns null.
        if (resultMusic != null)
        {
            music = resultMusic;
        }



        // The stall check runs on the static Play puppet rather than `pup`.
        PuppetMaster.GetStaticPuppet(GameState.Play).SetUpdate(BeSureLa, "BeSure", UpdatePhase.Update, 0);
        if (isLaunching)
        {
            MissionMaster2.Call("launch");
            if (!SaveObject.Get<Progress>().portalOpen)
            {
                MissionMaster2.Call("notInRift");
            }
            else
            {
                MissionMaster2.Call("InRift");
            }
        }

        // Cleared after the mission calls, so the launch missions fire only once per launch.
        isLaunching = false;
    }

    /// <summary>
    /// Stall safeguard: when speed and vertical speed both drop below 5, it marks the run as dead
    /// after 300 frames; `isDeadToMe` makes it schedule only once.
    /// </summary>
    void BeSureLa()
    {
        if (GameHelper.instance.generalSpeed < 5f && Mathf.Abs(vY) < 5f && !isDeadToMe)
        {
            isDeadToMe = true;
            GameMaster.allPlaysPuppet.WaitToDo(() => { isDead = true; CompileRunMaybe(); }, 300, "safeguard");
        }
    }

    /// <summary>
    /// Tweens the camera zoom factor to `amount` and, unless `resetTime` is 0, tweens it back after
    /// `resetTime` seconds.
    /// </summary>
    public void ZoomTo(float amount, float time = .55f, float resetTime = 1.2f, Ease easeType = Ease.OutQuad, float backTime = -1)
    {
        // In door or rift modes, zooms below 1 are refused entirely.
        if (inDoorMode || inDoor2 || inRift)
        {
            if (amount < 1)
            {
                return;
            }
        }
        if (backTime == -1)
        {
            // Default return duration is 2.2 times the zoom time, so the default 0.55 gives 1.21
            // seconds.
            backTime = time * 2.2f;
        }
        if (amount <= 1)
        {
            // Targets of 1 or less never go above `regularZoom`: with regularZoom 0.8, an amount
            // of 0.9 becomes 0.8.
            amount = Mathf.Min(regularZoom, amount);
        }

        if (resetTime == 0)
        {
            pup.Tween("ZoomCam", DOTween.To(()=> { return camZoom.ZoomFactor; }, (float x)=> { camZoom.ZoomFactor = x; }, amount, time).SetEase(easeType));
        }
        else
        {
            pup.Tween("ZoomCam", DOTween.To(() => { return camZoom.ZoomFactor; }, (float x) => { camZoom.ZoomFactor = x; }, amount, time).SetEase(easeType));
            // The delay is converted to frames at 60 per second, so the default 1.2 gives 72;
            // `inDoor2` is read when the return starts, not when the zoom was requested.
            pup.WaitToDo(() =>
            {
                pup.Tween("ZoomCam", DOTween.To(() => { return camZoom.ZoomFactor; }, (float x) => { camZoom.ZoomFactor = x; }, inDoor2 ? 1 : regularZoom, backTime).SetEase(Ease.InQuart));
            }, (int)(resetTime * 60));
        }
    }

    /// <summary>
    /// Same as `ZoomTo`, but the tweens and wait live on `GameMaster.allPlaysPuppet` instead of
    /// `pup`.
    /// </summary>
    public void ZoomTo2(float amount, float time = .55f, float resetTime = 1.2f, Ease easeType = Ease.OutQuad, float backTime = -1)
    {
        if (inDoorMode || inDoor2 || inRift)
        {
            if (amount < 1)
            {
                return;
            }
        }
        if (backTime == -1)
        {
            backTime = time * 2.2f;
        }
        if (amount <= 1)
        {
            amount = Mathf.Min(regularZoom, amount);
        }

        if (resetTime == 0)
        {
            GameMaster.allPlaysPuppet.Tween("ZoomCam", DOTween.To(() => { return camZoom.ZoomFactor; }, (float x) => { camZoom.ZoomFactor = x; }, amount, time).SetEase(easeType));
        }
        else
        {
            GameMaster.allPlaysPuppet.Tween("ZoomCam", DOTween.To(() => { return camZoom.ZoomFactor; }, (float x) => { camZoom.ZoomFactor = x; }, amount, time).SetEase(easeType));
            GameMaster.allPlaysPuppet.WaitToDo(() =>
            {
                GameMaster.allPlaysPuppet.Tween("ZoomCam", DOTween.To(() => { return camZoom.ZoomFactor; }, (float x) => { camZoom.ZoomFactor = x; }, inDoor2 ? 1 : regularZoom, backTime).SetEase(Ease.InQuart));
            }, (int)(resetTime * 60));
        }
    }

    /// <summary>
    /// Takes the current zoom factor as the new baseline and drops this character's zoom influence
    /// to 0.
    /// </summary>
    void EaseToSupposedZoom()
    {
        initialCameraZoom = camZoom.ZoomFactor;
        myZoomInfluence = 0;
    }

    void UpdateCameraZoom()
    {
        if (inDoorMode)
        {
            return;
        }
    }

    /// <summary>
    /// Zoom-by-height is decided by the active state object.
    /// </summary>
    float GetZoomFromHeight(float heightForCam)
    {
        return currentState.GetZoomFromHeight(heightForCam);
    }

    void UpdateCameraZoomLerp()
    {
        UpdateHeightForCam();
    }

    /// <summary>
    /// `heightForCam` follows the character up at once, but after a descent starts it waits 2.3 s
    /// and then eases down to -500 over 1.8 s.
    /// </summary>
    void UpdateHeightForCam()
    {
        if (heightForCam < y)
        {
            heightForCam = y;
            if (!lastWasHigher)
            {
                // Going back up cancels a pending lowering tween, only on the frame the direction
                // flips.
                pup.CancelTween("lowerCamHeight");
            }
            lastWasHigher = true;
        }
        else
        {
            // `lastWasHigher` makes the lowering tween start once per descent rather than every
            // frame.
            if (lastWasHigher)
            {
                lastWasHigher = false;
                pup.Tween("lowerCamHeight", DOTween.To(() => { return heightForCam; }, x => { heightForCam = x; }, -500, 1.8f).SetDelay(2.3f).SetEase(Ease.InOutSine));
            }

        }
    }

    /// <summary>
    /// Unlocks player control; during the holiday event it also shows the easter popup once,
    /// guarded by the saved `showNyan` flag.
    /// </summary>
    void BeginStompControl()
    {
        MainCharState.canControl = true;
        if (SaveObject.Get<Progress>().showNyan && Master.isHolidayEvent)
        {
            SaveObject.Get<Progress>().showNyan = false;
            UI.GetPage("pop_NyanEaster").Show(false, false);
        }
    }

    /// <summary>
    /// Routes a stomp press: a normal stomp if allowed, the in-door stomp if in door 2, otherwise a
    /// buffered retry.
    /// </summary>
    public void TryToStompOnInput()
    {
        if (canStomp)
        {
            Stomp();
        }
        else
        {
            if (inDoor2 && canStompInDoor)
            {
                DoStompInDoor();
            }
            else
            {
                // Reports a bad stomp only when out of stomp points in the normal state.
                if (_stompPoints < 1 && inNormalState)
                {
                    Master.caller.Call("badStomp");
                }
                // Buffers the press: `checkIfCanStompLater` is polled for 5 frames, so a press
                // slightly before stomping becomes possible still goes through.
                PuppetMaster.GetStaticPuppet(GameState.Play).SetLimitedUpdate(checkIfCanStompLater, tag: "checkStompLater", numFrames: 5);
            }
        }
    }

    void DoStompInDoor()
    {
        // Rift mode ignores in-door stomps.
        if (inRift)
        {
            return;
        }

        GameMaster.caller.Call("appearBombs");

        // Cancels the pending end-of-run waits so the stomp can keep the run going.
        pup.CancelWaitToDo("CompileRun2");
        pup.CancelWaitToDo("CompileRun");
        pup.CancelWaitToDo("CompileRun23");
        UI.GetPage("pop_youCanClick").Hide(false, false);

        // Goes through the `stompPoints` property, unlike the `_stompPoints` field read in
        // `TryToStompOnInput`.
        stompPoints--;
        if (slammedInDoor)
        {
            postPoneDeathForStompInDoor();
        }
        else if (isDead)
        {
            // A dead character gets 120 frames; the round ends with "cake" only if still dead
            // then.
            pup.WaitToDo(() =>
            {
                if (isDead)
                {
                    endOfRound("cake");
                }
            }, 120, "CompileRun");
        }
    }

    /// <summary>
    /// Tweens `myKick` out to `amount` over `kickTime`, then back to 0 over `easeBack` starting at
    /// `kickTime + sustain`; defaults push to 250 in 0.1 s and return over 0.9 s.
    /// </summary>
    public void Kickback(float amount = 250, float kickTime = .1f, float sustain = 0, float easeBack = 0.9f, Ease kickEase = Ease.OutCubic, Ease backEase = Ease.InOutQuad)
    {
        pup.Tween("kickback",
            DOTween.To(() => { return myKick; }, x => { myKick = x; }, amount, kickTime).SetEase(kickEase),
            DOTween.To(() => { return myKick; }, x => { myKick = x; }, 0, easeBack).SetEase(backEase).SetDelay(kickTime + sustain));
    }

    /// <summary>
    /// Spends one saved fuel item for 1000 stomp points, and does nothing when none are left.
    /// </summary>
    void UseFuelFajita()
    {
        if (SaveObject.Get<Progress>().fuelFajita >0)
        {
            stompPoints = 1000;
            SaveObject.Get<Progress>().fuelFajita -= 1;
        }
    }

    void checkIfCanStompLater()
    {
        if (canStomp)
        {
            Stomp();
        }
    }
    
    /// <summary>
    /// Performs one stomp press; which branch runs depends on the character type and on whether the
    /// state is the infinite-stomp state.
    /// </summary>
    public void Stomp()
    {
        cancelFloat();
        if (hurted)
        {
            hurted = false;
        }

        fallStomping = false;
        stomping = true;
        if (!infiniteStomp)
        {
            // The point is spent before the pineapple branch returns, so hooking also costs a
            // point.
            stompPoints--;
        }
        if (isPineapple && !(currentState is MainCharStateInfiniteStomp))
        {
            BeginHook();
            return;

        }
        else if (currentState is MainCharStateInfiniteStomp)
        {
            ((MainCharStateInfiniteStomp)currentState).OnStomp();
        }
        playAnim("stomp");
        // Forces a downward speed of at least 45: vY 10 becomes -45, and vY -50 becomes -55.
        vY = Mathf.Min(-35f - 10f, vY - 5f);
        // Pollo and beast hold the stomp back: they rise and dive before the real drop, which
        // `Unclick` releases.
        if ((isPollo || isBeast) && !(currentState is MainCharStateInfiniteStomp))
        {
            if (!isBeast)
            {
                MissionMaster2.Call("flyingPollo");
            }
            vY *= .8f;
            hooking = false;
            flyAud = AudioController.Play("BB3_SFX_ElPollo_Flap_Fly");
            holdingBackStomp1 = true;
            if (isBeast)
            {
                juiceModule.rate = new ParticleSystem.MinMaxCurve(0.15f, 0.15f);
                inheritModule.curve = new ParticleSystem.MinMaxCurve(0, 0);
                JuiceExplosion();
            }
            // Sustain starts 5 frames in; `Unclick` runs at 75 frames, so the hold releases
            // automatically if the player never lets go.
            pup.WaitToDo(BeginSustain, 5, "beginSustain");
            pup.WaitToDo(Unclick, 75, "unholdbackStomp", UpdatePhase.Late, -10000);
            pup.SetUpdate(rotateForDive, "rotateForDive", UpdatePhase.Update, 0);

            playAnim("stompHold");
        }
        else
        {
            // The infinite-stomp state skips the rocket visuals.
            if (!infiniteStomp)
            {
                rocket1.Show();
                rocket2.Show();
                burstStompBoucane();
            }
        }
    }

    /// <summary>
    /// Not started once the run is finished or in the ending state; completion hooks into the loop
    /// handler.
    /// </summary>
    public void startFreeFallStompAnim()
    {
        if (!finished && !finished2 && !(currentState is MainCharStateEnding))
        {
            freeFallStompGO.SetActive(true);
            freeFallStompAnimator.Play("ignition");
            freeFallStompAnimator.AnimationCompleted = LoopFreeFallStompAnim;
        }
    }

    public void stopFreeFallStompAnim()
    {
        // Only bison and beast stop the effect here; other characters return without touching it.
        if (!isBison && !isBeast)
        {
            return;
        }

        freeFallStompGO.SetActive(false);
        freeFallStompAnimator.Stop();
        freeFallStompAnimator.AnimationCompleted = null;
    }

    /// <summary>
    /// Tilts the body toward its motion; 57.29578 turns radians into degrees. Falling speed is
    /// quartered, so vY 32 tilts 45 degrees up but vY -32 only about 14 degrees down.
    /// </summary>
    void rotateForDive()
    {
        float angle = Mathf.Atan2(vY > 0 ? vY : vY * .25f, 32f) * 57.29578f;
        myTrans.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
    }

    /// <summary>
    /// Runs 5 frames after a hold stomp; resets the ground flag and damps vY before the per-frame
    /// hold-back starts.
    /// </summary>
    void BeginSustain()
    {
        touchedGround = false;
        stomping = true;
        vY *= .8f;
        pup.SetUpdate(HoldBackStomp, "holdBackStomp", UpdatePhase.Update, 0);
    }

    /// <summary>
    /// Each frame decays vY and adds lift: from -45 it goes to -38.2, then 5 more while still at or
    /// below 6, giving -33.2.
    /// </summary>
    void HoldBackStomp()
    {

        vY *= .96f;
        vY += 5f;

        if (vY > 6)
        {
            playAnim("stompDive");
        }
        else
        {
            vY += 5f;
        }

        // Above 39 the rise is done, so rotation is reset and both the tilt and hold-back updates
        // are removed.
        if (vY > 39)
        {
            playAnim("stompHold");
            myTrans.rotation = new Quaternion();
            pup.SetUpdate(null, tag: "rotateForDive");
            pup.SetUpdate(null, tag: "holdBackStomp");
        }
    }

    /// <summary>
    /// Parameterless form used by the 75-frame timeout in `Stomp`.
    /// </summary>
    internal void Unclick()
    {
        Unclick(false);
    }

    /// <summary>
    /// Ends a hold stomp: it clears the hold updates, sound and waits, then drops or hooks unless
    /// `onCancel` or an earlier release already cleared the hold.
    /// </summary>
    internal void Unclick(bool onCancel)
    {
        // "notFlyingPollo" fires only if the ground was not touched during the hold.
        if (!touchedGround)
        {
            MissionMaster2.Call("notFlyingPollo");
        }
        MissionMaster2.Call("notFlyingPollo2");
        touchedGround = false;
        if (flyAud)
        {
            flyAud.Stop();
            flyAud = null;
        }

        pup.SetUpdate(null, tag: "rotateForDive");
        pup.SetUpdate(null, tag: "holdBackStomp");
        pup.CancelWaitToDo("beginSustain");
        pup.CancelWaitToDo("unholdbackStomp");
        // Cancelling both waits makes a manual release and the timeout mutually exclusive.
        pup.CancelWaitToDo("holdBack2");



        if (stomping)
        {
            myTrans.rotation = new Quaternion();
        }
        if (onCancel)
        {
            holdingBackStomp1 = false;
        }

        // A second call after the hold was released or cancelled stops here.
        if (!holdingBackStomp1)
        {
            return;
        }
        holdingBackStomp1 = false;

        // In door 2 the release only ends the stomp, with no drop.
        if (inDoor2)
        {
            stomping = false;
            return;
        }


        if (isBeast)
        {
            BeginHook();
        }
        else
        {
            playAnim("stomp");

            rocket1.Show();
            rocket2.Show();
            burstStompBoucane();
            // The release drop is harder than the first press: at least 55 downward, or 10 more
            // than the current fall.
            vY = Mathf.Min(-35f - 20f, vY - 10f);
        }
    }

    /// <summary>
    /// Starts a hook: beast sets its trail particles, plays the throw sound, pops the character up
    /// with vY 15, then picks a target.
    /// </summary>
    void BeginHook()
    {
        if (isBeast)
        {
            juiceModule.rate = new ParticleSystem.MinMaxCurve(0.1f, 0.1f);
            inheritModule.curve = new ParticleSystem.MinMaxCurve(0.4f, 0.4f);
        }
        else
        {
            MissionMaster2.Call("beginHook");
        }
        AudioController.Play("BB3_SFX_Pineapple_Hook_Throw");
        playAnim("stomp");
        hooking = true;
        vY = 15;

        ChooseGummyToAim();
    }

    /// <summary>
    /// Searches an area given by four points offset from the character, reaching up to 1900 units
    /// forward and 1600 down, for the hook target.
    /// </summary>
    void ChooseGummyToAim()
    {
        Vector2 myPosition = (Vector2)this.transform.position;
        List<FakeCollider> cols = FakeCollider.GetAllInCustomCoords(myPosition + new Vector2(-110f, 150f), myPosition + new Vector2(-300f, -1600f),
                            myPosition + new Vector2(200f, 150f), myPosition + new Vector2(1900f, -1500f));

        int j = cols.Count;

        BasicEnemy result = null;
        Transform minusTrans = null;

        // -10 marks "nothing chosen yet", so the first candidate found is always taken.
        int prix = -10;
        EnemyVictim prin = null;

        // Ties are broken by distance to a point 200 units below the character, not to the
        // character itself.
        Vector3 adjusterDistance = new Vector3(0, -200, 0);

        while (j-- > 0)
        {
            BasicEnemy com = cols[j].GetComponentInParent<BasicEnemy>();
            if (com != null)
            {
                if (prix < -1)
                {
                    result = com;
                    prix = com.priority;
                    minusTrans = com.transform;
                }
                else if (com.priority > prix || (com.priority == prix && (com.transform.position - (transform.position + adjusterDistance)).sqrMagnitude < (minusTrans.transform.position - (transform.position + adjusterDistance)).sqrMagnitude))
                {
                    result = com;
                    prin = null;
                    prix = com.priority;
                    minusTrans = com.transform;
                }
                continue;
            }
            else
            {
                EnemyVictim math = cols[j].GetComponentInParent<EnemyVictim>();
                if (math != null)
                {
                    // Victims are always given priority 2 before being compared.
                    math.enemyPriority = 2;
                    if (prix < -1)
                    {
                        minusTrans = math.transform;
                        prix = math.enemyPriority;
                        prin = math;
                    }
                    else if (math.enemyPriority > prix || (math.enemyPriority == prix && (math.transform.position - (transform.position + adjusterDistance)).sqrMagnitude < (minusTrans.transform.position - (transform.position + adjusterDistance)).sqrMagnitude))
                    {
                        prin = math;
                        result = null;
                        prix = math.enemyPriority;
                        minusTrans = math.transform;
                    }
                }
            }
        }

        // Only a winner with priority 0 or above is hooked; otherwise the hook goes to the ground
        // after 5 frames.
        if ((result != null || prin != null) && prix > -1)
        {
            if (prin != null)
            {
                // A chosen victim is turned back into an enemy first, and that enemy becomes the
                // hook target.
                result = prin.RevertToEnemy(true);
            }
            hookToEnemy(result);
        }
        else
        {
            pup.WaitToDo(() => { hookToGround(); }, 5, "hookBegin");
        }


        // The rockets show 8 frames after aiming, whether the target is an enemy or the ground.
        pup.WaitToDo(() => {

            rocket1.Show();
            rocket2.Show();
            burstStompBoucane();
            if (isBeast)
            {
                playAnim("stompGo", true);
            }
        }, 8, "showPineRockets");
    }

    /// <summary>
    /// Hooks to a ground anchor moved under the character's current x, then pulls in the Late
    /// phase.
    /// </summary>
    void hookToGround()
    {
        pineappleHookDistToTarget = y;

        Vector3 npos = grabMeIfNothing.transform.position;
        npos.x = x;

        grabMeIfNothing.transform.position = npos;

        hookVisual.HookTo(grabMeIfNothing, false);
        // Vertical physics is paused for a very long span; `HookFinish` restores it by passing -1.
        stopVerticalFor(100000);
        vY = 0;
        hookEnem = null;
        hookSpeedMagnitude = 5;
        // Pull speed ramps from 5 to 100 over 0.28 s with an ease-in, so the hook starts slowly
        // and snaps in.
        pup.Tween("hookTween", DOTween.To(() => hookSpeedMagnitude, xm => { hookSpeedMagnitude = xm; }, 100, .28f).SetEase(Ease.InQuad));
        pup.SetUpdate(updateHook, "hookUpdate", UpdatePhase.Late, 0);
    }

    /// <summary>
    /// The rope shows at once, on the enemy's hook point if it has one, and the pull starts 5
    /// frames later.
    /// </summary>
    void hookToEnemy(BasicEnemy enem)
    {
        pineappleHookDistToTarget = y - enem.y;
        hookEnem = enem;
        hookVisual.HookTo(enem.hookMeTransform != null ? enem.hookMeTransform : enem.transform);

        pup.WaitToDo(() =>
        {
            hookToEnemy2(enem);
        }, 5, "hookBegin");

        enem.getHooked();
    }
    void hookToEnemy2(BasicEnemy enem)
    {
        stopVerticalFor(100000);
        vY = 0;
        JuiceExplosion();
        hookSpeedMagnitude = 5;
        pup.Tween("hookTween", DOTween.To(() => hookSpeedMagnitude, x => { hookSpeedMagnitude = x; }, 100, .28f).SetEase(Ease.InQuad));
        // The enemy pull runs in Update with a very low order value, unlike the ground pull in
        // Late.
        pup.SetUpdate(updateHook, "hookUpdate", UpdatePhase.Update, -100000000);
    }

    /// <summary>
    /// Moves the character toward the target each frame and ends the hook on arrival or when the
    /// target enemy dies or is disabled.
    /// </summary>
    void updateHook()
    {
        bool fail = false;
        if (hookEnem)
        {
            if (hookEnem.isDead || !hookEnem.enabled)
            {
                hookEnem = null;
                fail = true;
            }
        }
        Vector3 displacement;
        displacement = new Vector3();

        if (hookEnem != null)
        {
            displacement = hookEnem.transform.position - transform.position;
        }
        else
        {
            // The ground target is a fixed height of -575.
            displacement = new Vector3(0, -575 - transform.position.y, 0);
        }
        displacement.z = 0;


        if (fail)
        {
            // After a failed hook, `hookEnem` is already null, so the falling speed comes from the
            // ground direction scaled by the current pull speed.
            HookFinish(true);
            vY = (displacement.normalized * hookSpeedMagnitude).y;
            return;
        }

        // The horizontal gap is turned into world scroll speed at 35 percent and removed, so the
        // character itself moves only vertically.
        GameHelper.instance.hookSpeed = displacement.x * 0.35f;
        displacement.x = 0;

        transform.position += displacement.normalized * (hookSpeedMagnitude);
        // Arrives once within 150 units plus one step: at speed 100, a gap of 240 gives 90, which
        // is less than 100, so the hook ends.
        if (displacement.magnitude - 150 < hookSpeedMagnitude)
        {
            if (hookEnem)
            {
                hookEnem.x = x;
                y = hookEnem.transform.position.y;
            }
            else
            {
                y = -575;
            }
            HookFinish();
        }
    }


    /// <summary>
    /// Finishes a hook; beast particles stop even when no hook is active, and `hooking` guards the
    /// rest against running twice.
    /// </summary>
    void HookFinish(bool enemyDead = false)
    {
        if (isBeast)
        {
            juiceModule.rate = new ParticleSystem.MinMaxCurve(0, 0);
            inheritModule.curve = new ParticleSystem.MinMaxCurve(0, 0);
        }

        if (!hooking)
        { return; }
        hooking = false;
        GameHelper.instance.hookSpeed = 0;
        // Keeps the character from ending the hook below the floor.
        y = Mathf.Max(y, floorY);
        finishHookUpdates();
        stopVerticalFor(-1);
        stomping = true;
        // The landing stomp is skipped when the target died or the character is dead.
        if (!enemyDead && !isDead)
        {
            LandStomp();
        }

        if (hookEnem)
        {
            hookEnem.HookedFinish();
            hookEnem.x = x;
            QueueSpecialEffect(hookEnem);
        }
        hookEnem = null;
        hookVisual.Stop();
        // Two frames later the stomp and attack flags clear and the end-of-hook and bounce
        // missions fire.
        pup.WaitToDo(() =>
        {
            attackedSomeone = stomping = false;
            MissionMaster2.Call("endHook");
            MissionMaster2.Call("bounce");
        }, 2);
    }
}
