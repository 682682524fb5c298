/*
 * Runs the gumbler flight state. OnStart deals three GenieCards with shuffled values, launches the
 * character with wizard particles and a raised camera, brings back mouse controls after 10, and
 * schedules a finish after 300. Releasing the button pushes vY up, and pressing it while vY is
 * under 2 starts an 8-step burst. OnUpdate damps vY and tilts the sprite to match. Landing or
 * hitting a police gummy bounces and quits. OnFinish cancels the pending timers, clamps the exit
 * speed, shakes the camera and briefly locks control.
 */
using UnityEngine;
using System.Collections.Generic;

public class MainCharStateGenie : MainCharState {

	int timeNyan = 210;
	bool finished = false;
	bool succeeded = false;
	bool fallToFinish = false;
	bool startUpDownAnim = false;
	float currY;
	Transform nyan;
	AudioObject nyanMusic;
	bool burst = false;

	ParticleSystem keyWizardParticles;
	GameObject keyWizardGO;
	Transform AnchorParticlesWizard;

	#region implemented abstract members of MainCharState

	public override void OnStart () {
		if (!SaveObject.Get<Progress>().gumblerDone) {
			SaveObject.Get<Progress>().gumblerDone = true;
			pup.WaitToDo(() => {
				UI.GetPage("pop_tutoGumbler").Show(false,false);
			}, 10);
		}

		AudioController.Play("BB3_SFX_HoneyPot_Activate");
		AudioController.Play("BB3_SFX_Wizard_Activate");

		// Each list is dealt out without repeats, so each card gets a distinct x, y and content.
		// Card 0's x is never 0, its y differs from its x, and its content differs from its y. For
		// example, randX 2, randY 0 and randCont 1 give card 0 content 1, y 0 and x 2.
		List<int> x = new List<int> { 0, 1, 2 };
		int randX = Random.Range(0, x.Count);
		while (randX == 0) {
			randX = Random.Range(0, x.Count);
		}
		List<int> y = new List<int> { 0, 1, 2 };
		int randY = Random.Range(0, y.Count);
		while (randY == randX) {
			randY = Random.Range(0, y.Count);
		}
		List<int> content = new List<int> { 0, 1, 2 };
		int randCont = Random.Range(0, content.Count);
		while (randCont == randY) {
			randCont = Random.Range(0, content.Count);
		}

		Puppet.instantiate("enemies/GenieCard", myChar.transform.position).GetComponent<GenieCard>().Begin(0,content[randCont], y[randY], x[randX]);
		content.RemoveAt(randCont);
		// The used entry is removed before re-rolling, so card 1 draws only from undealt values
		// and card 2 takes the single entry left at index 0.
		randCont = Random.Range(0, content.Count);

		y.RemoveAt(randY);
		randY = Random.Range(0, y.Count);

		x.RemoveAt(randX);
		randX = Random.Range(0, x.Count);

		Puppet.instantiate("enemies/GenieCard", myChar.transform.position).GetComponent<GenieCard>().Begin(1,content[randCont], y[randY], x[randX]);

		content.RemoveAt(randCont);
		y.RemoveAt(randY);
		x.RemoveAt(randX);

		Puppet.instantiate("enemies/GenieCard", myChar.transform.position).GetComponent<GenieCard>().Begin(2,content[0], y[0], x[0]);

		// Click input stays off until RegisterControls runs after 10; OnFinish cancels that timer
		// if the state ends first.
		pup.UnRegisterControl("click");
		pup.WaitToDo(RegisterControls, 10, "registerControls");

		myChar.vY = 50;		
		myChar.inNormalState = false;

		pup.WaitToDo(Finish, 300, "finishState");

		myChar.repositionCam(new Vector2(myChar.defaultCamPos.x, 350), 0.1f, DG.Tweening.Ease.OutQuad);
		myChar.playAnim("gumblerFly", true);
		pup.WaitToDo(() => { priority = 1;}, 1);

		pup.WaitToDo(() => {
			AudioController.Play("PercussionStinger_1");
		}, 30);

		AnchorParticlesWizard = myChar.transform.FindChild("AnchorParticlesWizard");

		keyWizardGO = Puppet.instantiate("enemies/99_misc/sparkleWizardParticler");
		keyWizardGO.transform.parent = AnchorParticlesWizard;
		keyWizardGO.transform.localPosition = Vector3.zero;
		keyWizardGO.transform.localRotation = default(Quaternion);
		keyWizardGO.SetActive(true);

		keyWizardParticles = keyWizardGO.GetComponent<ParticleSystem>();
		keyWizardParticles.Play();

		GameHelper.instance.spawnParticles(myChar, "enemies/02_particles/GeniePart",0,0,0,12);
		pup.WaitToDo(() => {
			Puppet.instantiate("enemies/02_particles/GeniePartGummy", myChar.transform.position).GetComponent<EnemyVictim>().Start2(false, false, false, true);
		},2);

		base.OnStart ();
	}

	void RegisterControls() {
		pup.RegisterControl(InputPhase.ButtonUp, ControllerButton.MOUSE, GoUp, "click", 30, 15);
		pup.RegisterControl(InputPhase.ButtonDown, ControllerButton.MOUSE, ClickDown, "clickDown", 30, 15);
	}

	void GoUp() {
		// While a burst runs, GoDownBurst supplies the push instead; above y 3000 neither handler
		// adds speed.
		if (canControl && !burst && myChar.y < 3000) {
			myChar.vY += 4 * myChar.time.timeScale;
		}
	}

	void GoDownBurst() {
		if (canControl && myChar.y < 3000) {
			myChar.vY += 4 * myChar.time.timeScale;
		}
	}
		
	void ClickDown() {
		// The "UnBurst" timer clears the burst after 8, the same count as the limited update.
		if (canControl && myChar.vY < 2) {
			burst = true;
			pup.SetLimitedUpdate(GoDownBurst, "GoingDownBurst", 8);
			pup.WaitToDo(() => {
				burst = false;
			}, 8, "UnBurst");
		}
	}

	public void Finish() {
		myChar.QuitSpecial();
	}

	public override void OnLand () {
		BounceOnGround();
	}

	public override void BounceOnGround ()
	{
		myChar.midExplosion();
		myChar.receiveVerticalBoost(GummyStats.flappyVertical * 0.66f, Random.Range(22, 26), false, true);
		myChar.receiveHorizontalBoost(GummyStats.flappyHorizontal * 0.33f, 0.5f, true);
		GameMaster.caller.Call("ClearFlappyGame");
		Finish();
	}

	public override void OnClick () {
		
	}

	public override void OnUpdate () {
		base.OnUpdate ();
		// At timeScale 1, vY is multiplied by 0.97 each update; at timeScale 0 the factor is 1 and
		// the speed is kept.
		myChar.vY *= Mathf.Lerp(1, 0.97f, myChar.time.timeScale);

		// Tilts the character along its path, taking 150 as a fixed forward speed: vY 150 gives 45
		// degrees and vY 0 gives 0.
		float angle = Mathf.Atan2(myChar.vY, 150) * Mathf.Rad2Deg;
		Quaternion q = Quaternion.AngleAxis(angle, Vector3.forward);
		myChar.transform.rotation = q;
	}
		
	public override void receiveVerticalBoost (float boost, float minBounce = 18, bool isBigBoost = false, bool forceBoost = false, float bounceAbsorb = 0)
	{
		if (forceBoost) {
			base.receiveVerticalBoost (boost, minBounce, isBigBoost, forceBoost, bounceAbsorb);
		}
	}

	public override void OnLandOnGummy (BasicEnemy enem)
	{
		// Only police gummies react, and they are handled as a landing.
		if (enem.specialEffect == SpecialEnemyType.police) {
			OnLand();
			base.OnLandOnGummy (enem);
		}
	}

	public override void OnFinish ()
	{
		pup.UnRegisterControl("clickDown");

		pup.CancelWaitToDo("finishState");
		pup.CancelWaitToDo("registerControls");

		myChar.repositionCam(myChar.defaultCamPos, 0.1f, DG.Tweening.Ease.OutQuad);

		// The exit speed is vY + 30, held between 40 and 60: vY -20 gives 40, vY 20 gives 50, and
		// vY 45 gives 60.
		myChar.vY = Mathf.Min(Mathf.Max(myChar.vY + 30, 40), 60);

		GameHelper.instance.shaker.Shock(0.3f, new Vector2(100, 100), 16, 0.1f);

		canControl = false;
		pup.WaitToDo(() => {
			canControl = true;
		}, 6);

		keyWizardParticles.Stop();
		keyWizardGO.SetActive(false);
		keyWizardGO.GetComponent<Puppet>().Pool();
		GameHelper.instance.spawnParticles(MainChar.instance, "enemies/02_particles/GenieHand",0,0,-5,15);
	}

	public override void OnDoor ()
	{
		base.OnDoor ();
	}

	#endregion

	public override bool IsAnimOk (string anim)
	{
		return anim.Contains("gumbler");
	}
}
