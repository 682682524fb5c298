/*
 * Handles the run's ending. OnStart makes vY upward and at least 60, and spawns the last boss 7000
 * ahead if its saved health is above 0. Landing starts a slide where Slide brakes generalSpeed
 * each update. When speed drops to 43 it places the pedestal once, and at 4 or less it stops and
 * starts the end cutscene.
 */
using UnityEngine;
using DG.Tweening;

public class MainCharStateEnding : MainCharState {

	float startingX;
	int numFrames;
	bool spawnedAltar;

	public MainCharStateEnding () {
	}
	public override void OnStart() {
		base.OnStart ();
		myChar.vY = Mathf.Abs (myChar.vY);
		myChar.vY = Mathf.Max (60,myChar.vY);
		if (SaveObject.Get<Progress>().lastBossHealth > 0){
			Puppet.instantiate("enemies/00_opponents/lastBoss", MainChar.instance.transform.position + new Vector3 (7000,0,-1)).transform.parent = GameHelper.instance.levelContainer;
		}
	}
	public override void OnClick() {
	}
	public override void OnLand () {
		base.OnLand ();
		pup.CancelUpdate ();
		pup.CancelWaitToDo ();
		myChar.vY = 0;
		BeginSlide ();
		// After 6 ticks, the slide smoke is turned off if Slide has run fewer than 5 times by
		// then.
		pup.WaitToDo ( ()=> {
			if (numFrames < 5)
				MainChar.instance.deactivateBoucaneFinishSlide();
		}, 6);
		myChar.transform.rotation = new Quaternion ();
		pup.WaitToDo( ()=> {myChar.transform.rotation = new Quaternion ();}, 1);
	}
	void BeginSlide () {
		myChar.ZoomTo( 1.4f, 1.2f, 0, Ease.OutQuad,-1 );
		numFrames = 0;
		startingX = GameHelper.instance.distance;
		MainChar.instance.playAnim ("finishOnGroundSlide",true);
		MainChar.instance.activateBoucaneFinishSlide();
		pup.SetUpdate( Slide, "Slide");
		pup.SetUpdate( myChar.speedUpdate, "SpeedUpdate", UpdatePhase.Fixed, 1);
		AudioController.PauseMusic(2);
		if (!SaveObject.Get<Progress> ().reachedBag) {
			GameHelper.instance.portalLoop = AudioController.Play ("BB3_SFX_Portal_Loop");
			GameHelper.instance.portalLoop.FadeIn (2);
		}
	}
	void Slide() {
		numFrames++;
		// Speed loses 2 percent per update. At or below 15 it also loses a further 1.5 percent,
		// about 3.5 percent in total.
		myChar.generalSpeed *= 0.98f;
		if (myChar.generalSpeed <= 15)
			myChar.generalSpeed *= 0.985f;
		if (myChar.generalSpeed <= 43 && !spawnedAltar){
			spawnedAltar =true;
			Transform bag = Puppet.instantiate("Backgrounds/Environment6Pedestal").transform;
			bag.parent = GameHelper.instance.levelContainer.transform;
			// Places the pedestal 2115 ahead of the character, at a fixed height and depth.
			bag.position= new Vector3 (MainChar.instance.transform.position.x+2715-600, -430f, 222);
			GameHelper.instance.bag = bag;
		}
		if (myChar.generalSpeed <= 4 ){
			myChar.generalSpeed = 0;
			myChar.GameEndCutscene();
			MainChar.instance.deactivateBoucaneFinishSlide();
		}
	}
}
