/*
 * Runs the flappy special state. OnStart attaches wizard sparkles, spawns a FlappyChest, raises
 * the camera and launches the character, and after that each click flaps against a fixed
 * per-update gravity. The minigame ends either on a "FinishFlappyGame" call or when the state
 * finishes. Both routes go through OnFinishFlappyGame, whose finished flag makes its cleanup and
 * exit boost run only once. Landing ends the state with a bounce, and boosts from outside are
 * dropped unless forced.
 */
using UnityEngine;

public class MainCharStateFlappy : MainCharState {

	private bool canClick = false;
	private bool finished = false;

	/// <summary>
	/// Set by Success; if it is still false at the end, the key-popping sound and particles play.
	/// </summary>
	private bool succeeded;

	private ParticleSystem keyWizardParticles;
	private GameObject keyWizardGO;
	private Transform AnchorParticlesWizard;

	#region implemented abstract members of MainCharState

	public override void OnStart () {
		// Drops any pending "finishFlappy" timer so that an earlier scheduled end cannot cut this
		// run short.
		pup.CancelWaitToDo("finishFlappy");
		MissionMaster2.Call("startSpecial");

		pup.WaitToDo(() => {
			MissionMaster2.Call("inGumdalf");
		},1);

		AudioController.Play("BB3_SFX_Wizard_Activate");

		AnchorParticlesWizard = myChar.transform.FindChild("AnchorParticlesWizard");

		keyWizardGO = Puppet.instantiate("enemies/99_misc/sparkleWizardParticler");
		keyWizardGO.transform.parent = AnchorParticlesWizard;
		keyWizardGO.transform.localPosition = Vector3.zero;
		keyWizardGO.SetActive(true);
		keyWizardGO.transform.localRotation = default(Quaternion);

		keyWizardParticles = keyWizardGO.GetComponent<ParticleSystem>();
		keyWizardParticles.Play();

		canClick = true;

		myChar.inNormalState = false;

		base.OnStart ();
		myChar.playAnim("flappyIdle", true);
		Puppet.instantiate("enemies/FlappyChest", new Vector3(myChar.x, myChar.y, MainChar.instance.transform.position.z -0.6f)).transform.parent = GameHelper.instance.levelContainer;
		// CancelListen in OnFinishFlappyGame removes this handler again.
		GameMaster.caller.Listen("FinishFlappyGame", OnFinishFlappyGame);

		myChar.repositionCam(new Vector2(myChar.defaultCamPos.x, 350), 0.1f, DG.Tweening.Ease.OutQuad);

		myChar.SetvYAfter(Random.Range(38, 43));
		// Reset here so the once-only guard and the success check start clear on each run.
		finished = false;
		succeeded = false;

		// The event is recorded before the delayed tutorial and star are scheduled, so this block
		// runs only once per stats list, and only while the cactus is locked.
		if (!SaveObject.Get<Progress>().isCactusUnlocked && !GameMaster.playerStats.specialEvents.Contains(SpecialEvent.FirstFlappyHit)) {
			GameMaster.playerStats.specialEvents.Add(SpecialEvent.FirstFlappyHit);
			pup.WaitToDo(() => {
				UI.GetPage("pop_tutoFlappy").Show(false,false);
			},15);
			pup.WaitToDo(() => {
				myChar.GetStar("FirstFlappyHit");
			},20);
		}
	}

	void OnFinishFlappyGame() {
		// Reached both from the listener and from OnFinish; the second call returns at once.
		if (finished) return;
		finished = true;
		GameMaster.caller.Call("ClearFlappyGame");
		GameMaster.caller.CancelListen("FinishFlappyGame", OnFinishFlappyGame);
		GameHelper.instance.spawnParticles(MainChar.instance, "enemies/02_particles/FlappyWizHatPart", 0,0,-5,15);
		if (!succeeded) {
			AudioController.Play("__BB3_SFX_Key_Popping");
			GameHelper.instance.spawnParticles(MainChar.instance, "enemies/02_particles/FlappyKeyPart", 0,0,-5,15);
		}

		myChar.receiveVerticalBoost(GummyStats.flappyVertical * 0.66f, Random.Range(18, 22), false, true);
		Finish();
	}

	public void Finish() {
		myChar.QuitSpecial();
	}

	public override void OnLand () {
		myChar.midExplosion();
		myChar.receiveVerticalBoost(GummyStats.flappyVertical * 0.66f, Random.Range(22, 26), false, true);
		myChar.receiveHorizontalBoost(GummyStats.flappyHorizontal * 0.33f, 0.5f, true);
		GameMaster.caller.Call("ClearFlappyGame");
		myChar.QuitSpecial();
		base.OnLand ();
	}

	public override void OnClick () {
		if (canClick) {
			Flap();
		}
	}

	public override void OnUpdate () {
		base.OnUpdate ();
		// Fixed gravity of 0.4 per update. Ignoring other changes, a flap of 28 keeps rising for
		// 70 updates (28 / 0.4).
		myChar.vY -= 0.4f;
	}

	void Flap() {
		// Below y 2000 a flap sets vY to 28. At or above that height it sets only 10 and locks
		// clicks until the "flapCooldown" timer fires after 6, which slows climbing.
		if (myChar.y < 2000) {
			myChar.vY = 28;
		} else {
			myChar.vY = 10;
			canClick = false;
			pup.WaitToDo(() => {
				canClick = true;
			}, 6, "flapCooldown");
		}
	}

	public override void receiveVerticalBoost (float boost, float minBounce = 18, bool isBigBoost = false, bool forceBoost = false, float bounceAbsorb = 0)
	{
		// Only forced boosts, like the ones this class sends itself, get through.
		if (forceBoost) {
			base.receiveVerticalBoost (boost, minBounce, isBigBoost, forceBoost, bounceAbsorb);
		}
	}

	public override void receiveHorizontalBoost (float horizontalBoost, float strugglHelpPercent = 0.5f, bool forceBoost = false)
	{
		// Weak horizontal boosts are dropped unless forced: 3 is ignored, 6 passes.
		if (horizontalBoost > 5 || forceBoost) {
			base.receiveHorizontalBoost (horizontalBoost, strugglHelpPercent, forceBoost);
		}
	}

	public override void OnLandOnGummy (BasicEnemy enem)
	{
	}

	public override void OnFinish ()
	{
		MissionMaster2.Call("specialFinished");
		MissionMaster2.Call("outGumdalf");

		keyWizardParticles.Stop();
		keyWizardGO.SetActive(false);
		keyWizardGO.GetComponent<Puppet>().Pool();

		base.OnFinish ();
		OnFinishFlappyGame();
		myChar.repositionCam(myChar.defaultCamPos, 0.1f, DG.Tweening.Ease.OutQuad);
		StopControlFor(10);
	}

	public override void Success ()
	{
		MissionMaster2.Call("gumdalfSuccess");
		succeeded = true;
		base.Success ();
	}

	#endregion

	public override bool IsAnimOk (string anim)
	{
		return anim.Contains("flappy");
	}

	public override void OnDoor ()
	{
		myChar.midExplosion();
		myChar.activateBoucaneAfterBurn();
		myChar.receiveVerticalBoost(GummyStats.flappyVertical * 0.33f, Random.Range(22, 25), false, true);
		myChar.receiveHorizontalBoost(GummyStats.flappyHorizontal * 0.33f, 0.5f, true);
		base.OnDoor ();
	}
}
