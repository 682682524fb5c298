/*
 * Drives a reward star on the UI camera. Go pops it in, spins it and springs it toward a jittered
 * point. After a wait it runs PopMe2, which flies the star to the slot just right of the
 * "starTray" group, parents it there and bobs it in place. The isCandy, isRift and isRiftStar
 * flags pick the sprite and register echo listeners that hand this star back to callers. A nature
 * call or gotoTarget later pulls the star off the tray and pools it. Both Homein and UpdateFloat
 * run under the "updateFloat" update key, so setting one replaces the other.
 */
using UnityEngine;
using DG.Tweening;
using System;

public class NotificationStar : CashBag
{
    /// <summary>
    /// Wait passed to pup.WaitToDo in PopMe2 before the sprite swap and listener setup run. The
    /// fly-to-tray tween starts without this wait.
    /// </summary>
    public int delay;

    /// <summary>
    /// Angle for UpdateFloat's sine bob. It grows by 0.05 on each call.
    /// </summary>
    float phase;
    /// <summary>
    /// Random point that Homein springs toward. Go sets it.
    /// </summary>
    Vector3 target;
    /// <summary>
    /// Velocity used by Homein. Go resets it to zero.
    /// </summary>
    float vX2;
    float vY2;
    /// <summary>
    /// Set by ListenToNaturesCall. StarFinished uses it to pick the expanded glow.
    /// </summary>
    bool isBig;
    public bool isCandy;
    public bool isRift;
    public bool isRiftStar;
    /// <summary>
    /// Remaining gap to the tray slot. The tween in PopMe2 drives it to zero and UpdateGoToTray
    /// reads it.
    /// </summary>
    public float distance;

    public tk2dSpriteCollectionData sprCol;

	// Use this for initialization
	protected override void OnInstantiate ()
	{
        base.OnInstantiate();
        if (isCandy)
        {
            // Candy stars use a smaller sprite scale. Go also gives them a larger starting
            // transform scale, 7 instead of 3.
            spr.scale = new Vector3(0.3077f, 0.3077f, 1f);
        }
        else
        {
            spr.scale = Vector3.one;
        }
    }

    protected override void PopMe2()
    {
        pup.WaitToDo(delegate
        {
            transform.localScale = new Vector3(1f, 1f, 1f);

            // Clears the "updateFloat" key, which stops the Homein spring that Go started, so the
            // star can fly to the tray.
            pup.SetUpdate(null, "updateFloat");
            UI.Get<CenterMe>("starTray").GetRends();
            ContinueRotate();
            if (isCandy)
            {
                pup.WaitToDo(delegate
                {
                    // Swaps in the candy sprite and cancels the black fade. Doubling the colour
                    // gives a short bright flash, then the star eases to grey and hands off to the
                    // grey pulse loop.
                    spr.SetSprite(sprCol, "ui_fx_unlocknotif_timecandy");
                    pup.CancelTween("ColorToBlack");
                    spr.color *= 2f;
                    pup.Tween("ColorToBlack", spr.DOSpriteColor(new Color(.33f, .33f, .33f, 1f), 0.4f).SetEase(Ease.InOutSine).OnComplete(ColorTweenWhite));
                }, 15);
                // Echo callers of "callCandy" get this star back. "businessInMissionScreen"
                // answers true for as long as the listener stays registered.
                GameMaster.caller.ListenEcho<NotificationStar>("callCandy", ReturnMe);
                GameMaster.caller.ListenEcho("businessInMissionScreen", ReturnTrue);
            }
            else if (isRift)
            {
                pup.WaitToDo(delegate
                {
                    spr.SetSprite(sprCol, "ui_fx_unlocknotif_rift");
                    pup.CancelTween("ColorToBlack");
                    spr.color *= 2f;
                    pup.Tween("ColorToBlack", spr.DOSpriteColor(new Color(.33f, .33f, .33f, 1f), 0.4f).SetEase(Ease.InOutSine).OnComplete(ColorTweenWhite));
                }, 15);
                GameMaster.caller.ListenEcho<NotificationStar>("callRiftAdd", ReturnMe);
                GameMaster.caller.ListenEcho("businessInMissionScreen", ReturnTrue);
            }else
            {
                pup.WaitToDo(delegate
                {
                    spr.SetSprite("ui_fx_unlocknotif_star_small");
                }, 15);
            }
            // Independent of the candy/rift choice above, so a rift star that is also a candy or
            // rift star registers both echoes.
            if (isRiftStar)
            {
                GameMaster.caller.ListenEcho<NotificationStar>("callRiftStar", ReturnMe);
                GameMaster.caller.ListenEcho("businessInMissionScreen", ReturnTrue);
            }
            pup.Tween("ScaleDown", trans.DOScale(new Vector3(1f, 1f, 1f), 0.3f));

            // After 40 on the shared puppet, the star stops answering "aBagThere". If no other
            // listener still reports a bag, the level is marked finishable and "canFinish" is
            // broadcast.
            GameMaster.allPlaysPuppet.WaitToDo(delegate
            {
                GameMaster.caller.CancelListenEcho("aBagThere", onBagThere);
                if (!GameMaster.caller.Echo("aBagThere"))
                {
                    GameHelper.instance.canFinish = true;
                    GameMaster.caller.Call("canFinish");
                }
            }, 40);
        }, delay);
        // Planar (x, y) distance from the star to the slot 30 units right of the tray's rightMost,
        // at the tray's height and depth. The Vector2 cast drops z.
        distance = ((Vector2)(transform.position - new Vector3(UI.Get<CenterMe>("starTray").rightMost + 30f, UI.Get("starTray").transform.position.y, UI.Get("starTray").transform.position.z))).magnitude;
		// Eases distance to 0 over 0.88 s. The actual movement happens in UpdateGoToTray on each
		// tween update, and fajitaAtDestination snaps the star in at the end.
		pup.Tween("tween", DOTween.To(() => distance, x => distance = x, 0f, 0.88f).OnComplete(fajitaAtDestination).SetEase(Ease.InOutQuart).OnUpdate(UpdateGoToTray));

    }

    /// <summary>
    /// The target is recomputed each tick so the star follows a tray that moves or grows. Example:
    /// star at (0,0), target (100,0), distance 60. The direction is (-1,0), so goTo is (40,0), and
    /// the lerp places the star halfway, at (20,0).
    /// </summary>
    void UpdateGoToTray()
    {
        Vector3 target = new Vector3(UI.Get<CenterMe>("starTray").rightMost + 30f, UI.Get("starTray").transform.position.y, UI.Get("starTray").transform.position.z);
		Vector2 dif = transform.position - target;
		Vector3 goTo = target + (Vector3)dif.normalized * distance;
        transform.position = Vector3.Lerp(goTo, transform.position, 0.5f);
    }

    bool ReturnTrue()
    {
        return true;
    }

    NotificationStar ReturnMe()
    {
        return this;
    }

	void ContinueRotate(){
		pup.SetUpdate (RotateUpdate, "rotateUpdate");
	}

	void RotateUpdate(){
		// Spins 1.5 degrees clockwise about z on every update.
		transform.Rotate (new Vector3 (0f, 0f, -1.5f));
	}

	void UpdateFloat(){
		phase += 0.05f;
		Vector3 pos = transform.localPosition;
		// Adds a velocity rather than setting an offset. Summed over calls, y swings about
		// 8·(1−cos phase) units, between 0 and 16 above the start, with one cycle every ~126
		// calls.
		pos.y += Mathf.Sin(phase) * 0.4f;
		transform.localPosition = pos;
	}

    void fajitaAtDestination()
    {
		// Replaces whatever runs under "updateFloat" with the bob, then snaps the star exactly
		// into the slot and parents it to the tray so it moves with it.
		pup.SetUpdate (UpdateFloat, "updateFloat");
        transform.position = new Vector3(UI.Get<CenterMe>("starTray").rightMost + 30f, UI.Get("starTray").transform.position.y, UI.Get("starTray").transform.position.z);
        transform.parent = UI.Get("starTray").transform;
        UI.Get<CenterMe>("starTray").GetRends();
    }

    /// <summary>
    /// Maps the star from the game camera to the same screen spot on the UI camera via viewport
    /// space. With reverseScreen, x is mirrored, for example viewport 0.2 becomes 0.8. The scale
    /// grows by 1.5.
    /// </summary>
    public void SwitchToInterfaceCamera()
    {
        Vector3 pos = Cameraman.inst.cam.WorldToViewportPoint(transform.position);
        if (GameHelper.instance.reverseScreen)
        {
            pos.x = 1f - pos.x;
        }
        transform.position = UI.camera.ViewportToWorldPoint(pos);
        Vector3 pos2 = transform.position;
        transform.position = pos2;
        transform.localScale *= 1.5f;
    }

    public override void Go()
    {
        AudioController.Play("__BB3_SFX_Key_Popping");
        transform.parent = UI.camera.transform;
        
        Vector3 target = posToGo;
        // Integer Random.Range excludes the max, so the jitter is −100 to 99 on each axis.
        target.x += UnityEngine.Random.Range(-100, 100);
        target.y += UnityEngine.Random.Range(-100, 100);
        target.z = 300f;
        vX2 = vY2 = vX = vY = 0;
        spr.color = new Color(1f, 1f, 1f, 1f);
        if (isCandy)
        {
            transform.localScale = new Vector3(7, 7, 1);
        }
        else
        {
            transform.localScale = new Vector3(3, 3, 1);
        }
        // Shrinks from the 3 or 7 starting scale to 1 in 0.3 s while fading to black.
        pup.Tween("popScale", trans.DOScale(1f, 0.3f).SetEase(Ease.OutQuad), spr.DOSpriteColor(new Color(0f, 0f, 0f, 1f), 0.3f).SetEase(Ease.InOutSine));
        
        this.target = target;
        // PopMe2 runs after 100. The spring starts earlier, after 20, so the star drifts toward
        // target while it spins.
        pup.WaitToDo(
            PopMe2,
            100
         );
        pup.WaitToDo(
            delegate
            {
                pup.SetUpdate(Homein, "updateFloat");
            },
            20
         );

        // Three full clockwise turns over 2.2 s. Scale rises to 1.5 from 0.4 s to 1.2 s and falls
        // back to 1 from 1.2 s to 2.0 s. Colour returns to white from 0.4 s to 1.2 s.
        pup.Tween("MoveCenter", 
            transform.DORotate(new Vector3(0f, 0f, -1080f), 2.2f, RotateMode.FastBeyond360)
            .SetEase(Ease.InOutQuad),
            transform.DOScale(1.5f, 0.8f)
            .SetDelay(0.4f)
            .SetEase(Ease.InOutQuad),
            transform.DOScale(1f, 0.8f)
            .SetDelay(1.2f)
            .SetEase(Ease.InOutQuad),
            spr.DOSpriteColor(new Color(1f, 1f, 1f, 1f), 0.8f)
            .SetDelay(0.4f)
            .SetEase(Ease.InOutSine)
        );

        // Starts at 1.2 s, fades to black, then enters the grey pulse loop.
        pup.Tween("ColorToBlack", spr.DOSpriteColor(new Color(0f, 0f, 0f, 1f), 0.8f)
            .SetDelay(1.2f)
            .SetEase(Ease.InOutSine)
            .OnComplete(ColorTweenWhite));
    }

    void Homein()
    {
        // Spring step: it moves by the current velocity, pulls toward target with stiffness 0.006,
        // then damps by 0.93. For example, 100 units right of target, vX2 drops by 0.6 before
        // damping.
        transform.Translate(vX2, vY2, 0f);
        Vector2 dif = transform.position - target;
        vX2 -= dif.x * 0.006f;
        vY2 -= dif.y * 0.006f;
        vX2 *= .93f;
        vY2 *= .93f;
    }

    /// <summary>
    /// ColorTweenBlack and ColorTweenWhite call each other on completion, pulsing between 0.33 and
    /// 0.66 grey every 0.45 s under the "color" key.
    /// </summary>
    void ColorTweenBlack()
    {
        pup.Tween("color", spr.DOSpriteColor(new Color(0.33f, 0.33f, 0.33f, 1f), 0.45f)         
            .SetEase(Ease.InOutSine)
            .OnComplete(ColorTweenWhite));
    }

    void ColorTweenWhite()
    {
        pup.Tween("color", spr.DOSpriteColor(new Color(0.66f, 0.66f, 0.66f, 1f), 0.45f)
            .SetEase(Ease.InOutSine)
            .OnComplete(ColorTweenBlack));

    }

    protected void PopMe3()
    {
        poolMe();
    }
    internal void ListenToNaturesCall(string nature)
    {

        // Listens on "nature" plus the given string. Names containing "Pineapple" or "Pollo"
        // (case-sensitive) make this a big star.
        GameMaster.caller.Listen("nature" + nature, OnNatureCalled);
        if (nature.Contains("Pineapple") ||
           nature.Contains("Pollo"))
        {
            this.isBig = true;
        }
    }

    void OnNatureCalled()
    {
        // Detaches from the tray and refreshes it, then flies the star to 5 units in front of the
        // UI camera in 0.6 s before StarFinished.
        transform.parent = null;
        UI.Get<CenterMe>("starTray").GetRends();
        pup.Tween("MoveCenter", transform.DOMove(UI.camera.transform.position + new Vector3(0f, 0f, 5f), 0.6f).SetEase(Ease.InQuad).OnComplete(StarFinished));
    }

    /// <summary>
    /// Flies to target in 0.3 s, runs act, then pools. act is invoked without a null check.
    /// </summary>
    public void gotoTarget(Action act, Vector3 target)
    {
        transform.parent = null;
        UI.Get<CenterMe>("starTray").GetRends();
        pup.Tween("MoveCenter", transform.DOMove(target, 0.3f).SetEase(Ease.InQuad).OnComplete(delegate
        {
            act.Invoke();
            pup.Pool();
        }
        ));
    }

    void StarFinished()
    {
        // Spawns the glow where the star ended. Big stars trigger its expand reaction before the
        // star is pooled.
        GameObject glow = Puppet.instantiate("ui/card_glow", transform.position);
        if (isBig)
        {
            glow.GetComponent<UIReactionExpandMeBrief>().overrideOnEnable();
        }

        pup.Pool();
    }

    /// <summary>
    /// Same viewport mapping as SwitchToInterfaceCamera, without the 1.5 scale.
    /// </summary>
    internal void TranslateToInterfaceCam()
    {
        Vector3 pos = Cameraman.inst.cam.WorldToViewportPoint(transform.position);
        if (GameHelper.instance.reverseScreen)
        {
            pos.x = 1f - pos.x;
        }
        transform.position = UI.camera.ViewportToWorldPoint(pos);
        Vector3 pos2 = transform.position;
        transform.position = pos2;
    }

    void OnDestroy()
    {
        // Only the "businessInMissionScreen" echo is cancelled here, and only when the caller
        // still exists.
        if (GameMaster.caller != null)
        {
            GameMaster.caller.CancelListenEcho("businessInMissionScreen", ReturnTrue);
        }
        UI.Get<CenterMe>("starTray").GetRends();
    }
}
