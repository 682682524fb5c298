/*
 * Runs a timed flying special. OnStart attaches a trail effect, swaps the music for its own track,
 * makes the character immune and schedules "fallNyan" after timeNyan. OnUpdate first lets upward
 * speed decay, then hands vY to the NyanUp/NyanDown tweens, which alternate until "fallNyan"
 * cancels them and a falling decay takes over. Any landing ends the special. OnFinish turns off
 * trail emission, pools the trail after 20, restores the music and clears immunity after 5.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class MainCharStateNyan : MainCharState {

	int timeNyan = 210;
	bool finished;
	bool succeeded;
	bool fallToFinish;
	bool startUpDownAnim;
	float currY;
	Transform nyan;
	AudioObject nyanMusic;
	public override void OnStart () 
	{
        if (SaveObject.Get<Progress>().timeAttackOpen)
            myChar.ReceiveTimeAttack(new Vector3());
        AudioController.Play("BB3_SFX_HoneyPot_Activate");
        AudioController.Play("BB3_SFX_Wizard_Activate");

		myChar.music.Pause ();
        nyanMusic = AudioController.Play("nyan");
        AudioController.PauseMusic(0);

		pup.WaitToDo (delegate {
			AudioController.Play("BB3_SFX_Fly_Perfect_Launch");

		}, 15, "john");

		if (Master.occasion =="easter") {
			nyan = Puppet.instantiate ("MainCharEffects/NyanJuiceEaster").transform;
		} else
		{
			nyan = Puppet.instantiate ("MainCharEffects/NyanJuice").transform;
		}

        // OnFinish turns emission off on these particle systems before pooling, so it is switched
        // back on for each child here.
        var parts = nyan.GetComponentsInChildren<ParticleSystem>();
        int i = parts.Length;
        while (i-- > 0) {
            var emiss = parts[i].emission;
            emiss.enabled = true;
        }

		nyan.parent = myChar.transform;
		if (myChar.isBeast)
			nyan.localPosition = new Vector3 (-55, 10, 5);
		else
			nyan.localPosition = new Vector3 (-45, 0, 5);
		MissionMaster2.Call ("startSpecial");
		myChar.inNormalState = false;
		base.OnStart ();
		if (Master.isHolidayEvent && Master.occasion =="easter")
		{
			myChar.playAnim ("nyanEaster", true);
		} else {
			myChar.playAnim("nyanEaster", true);
		}
		myChar.SetvYAfter(UnityEngine.Random.Range(38, 43));
		currY = myChar.y;
		myChar.immune = true;
		finished = false;
		succeeded = false;
		fallToFinish = false;
		startUpDownAnim = false;
		// After 210, the tween loop is cancelled and OnUpdate's falling branch takes control of
		// vY.
		pup.WaitToDo (delegate {
			fallToFinish = true;
			pup.CancelTween("NyanAnim");
		}, timeNyan, "fallNyan");
		myChar.vY = Mathf.Max (myChar.vY, 35);
        priority = 4;
        pup.WaitToDo(delegate {
            Puppet.instantiate("enemies/02_particles/NyanPartGummy", myChar.transform.position).GetComponent<EnemyVictim>().Start2(false, true);
        }, 2);
    }

	public void Finish()
	{
		myChar.QuitSpecial ();
	}
    public override void OnLand()
    {
        BounceOnGround();
    }

    /// <summary>
    /// Any landing ends the special right after a forced bounce and a small forward push.
    /// </summary>
    public override void BounceOnGround()
    {
		myChar.midExplosion ();
		myChar.receiveVerticalBoost(30, UnityEngine.Random.Range(22, 26), false, true);
		myChar.receiveHorizontalBoost(10, .5f,true);
		myChar.QuitSpecial();
	}

	/// <summary>
	/// Clicks are ignored during this state.
	/// </summary>
	public override void OnClick() {
	}

    public override void OnUpdate() {
		base.OnUpdate ();
		if (fallToFinish) {
			myChar.vY -= .55f;
			myChar.vY *= .985f;
        }
        else if (!startUpDownAnim) {
            // vY keeps 97% per update until it is at most .10; starting at 40 that takes about 197
            // updates, and then the up/down tween loop starts.
            if (myChar.vY > .10f) {
                myChar.vY *= .97f;
            } else {
                startUpDownAnim = true;
                myChar.vY = 0;
                NyanDown();
            }
        }
       
        // Over timeNyan updates this adds 2/3 of nyanHorizontal to the forward speed.
        myChar.generalSpeed += GummyStats.nyanHorizontal*2.0f/3.0f / timeNyan;
		// The tilt follows the direction of (60, vY): vY 12 gives about 11.3° for the trail and
		// 17° for the character, and vY -6 gives about -5.7°.
		Vector2 v = new Vector2 (60, myChar.vY);
		float angle = Mathf.Atan2(v.normalized.y, v.normalized.x) * 180 / Mathf.PI;
		nyan.transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
		myChar.transform.rotation = Quaternion.AngleAxis(angle * 1.5f, Vector3.forward);

	}

	public void NyanUp()
	{
        // NyanUp and NyanDown start each other through OnComplete, easing vY between 12 and -6
        // every .25 until "NyanAnim" is cancelled.
        pup.Tween("NyanAnim", DOTween.To(()=> myChar.vY, x => myChar.vY = x, 12, .25f).SetEase(Ease.InOutCubic).OnComplete(NyanDown));
	}
	public void NyanDown()
	{
        pup.Tween("NyanAnim", DOTween.To(() => myChar.vY, x => myChar.vY = x, -6, .25f).SetEase(Ease.InOutCubic).OnComplete(NyanUp));
	}
	/// <summary>
	/// Only forced vertical boosts are applied during flight.
	/// </summary>
	public override void receiveVerticalBoost (float boost, float minBounce = 18, bool isBigBoost = false, bool forceBoost = false, float bounceAbsorb = 0)	{
		if (forceBoost)
			base.receiveVerticalBoost(boost, minBounce, isBigBoost, forceBoost, bounceAbsorb);
	}

    public override void receiveHorizontalBoost(float horizontalBoost, float strugglHelpPercent = 0.5f, bool forceBoost = false)
    {
		if (horizontalBoost > 5 || forceBoost)
			base.receiveHorizontalBoost(horizontalBoost, strugglHelpPercent, forceBoost);
	}

	public override void OnLandOnGummy (BasicEnemy enem) {
		
	}

	public override void OnFinish () {
		MissionMaster2.Call ("specialFinished");
		pup.CancelTween ("NyanAnim");
		MainChar.instance.SpawnNyanHolidayRewardLikeCashbag(MainChar.instance.transform.position);
		GameHelper.instance.spawnParticlesOffWorld(MainChar.instance.transform, "enemies/02_particles/NyanPartEasterHat");
        base.OnFinish ();
		StopControlFor (10);
		var parts = nyan.GetComponentsInChildren<ParticleSystem>();
		int i = parts.Length;
		while (i-- > 0) {
			var emiss = parts[i].emission;
			emiss.enabled = false;
		}
        // Pooling is delayed 20 so the emitted particles can finish.
        pup.WaitToDo(nyan.GetComponent<Puppet>().Pool, 20);
		myChar.midExplosion();
		myChar.activateBoucaneAfterBurn();
		myChar.transform.rotation = new Quaternion ();
		pup.CancelWaitToDo ("john");
        myChar.music.Unpause();
        myChar.music.volume = 1;
        if (nyanMusic != null)
            nyanMusic.Stop();

        nyanMusic = null;
        pup.WaitToDo(delegate {
            myChar.immune = false;
        }, 5);
    }

    public override bool IsAnimOk(string anim) {
        // Any animation whose name contains "nyan" is accepted.
        return anim.Contains("nyan");
    }

    public override void OnDoor() {
		myChar.midExplosion ();
		myChar.activateBoucaneAfterBurn();
		myChar.receiveVerticalBoost(GummyStats.nyanVertical, UnityEngine.Random.Range(22, 26), false, true);
		myChar.receiveHorizontalBoost(GummyStats.nyanHorizontal / 3, .5f, true);
		base.OnDoor();
	}
}
