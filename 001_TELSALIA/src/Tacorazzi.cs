/*
 * A Fairy driven by three messages. UseTacorazzi reparents it under stageSymb, starts a Flash loop
 * that reschedules itself, turns it toward the opponent's FakeCollider on each update, and gives
 * it a new empty GameObject as its follow target. paparazziPlease pauses the game, spends one
 * saved paparazziPepper and flies it to MainChar, where ExplodeBoom spawns an explosion, resumes
 * play and destroys the object. LaunchBegin cancels pending work and registers paparazziPlease
 * again.
 */
using UnityEngine;
using DG.Tweening;

public class Tacorazzi : Fairy {
	
	public static bool ready;
	
	protected override void OnInstantiate() {
		base.OnInstantiate();
		ready = true;
		pup.Listen("UseTacorazzi", OnUseMe);			
		pup.Listen("LaunchBegin", OnLaunch);
		pup.Listen("paparazziPlease", OnPaparazzi);
	}
	
	void OnPaparazzi() {
		// Unity's == treats a destroyed object as null, so a call that arrives after destruction,
		// or while the renderer is off, does nothing.
		if (this == null || GetComponent<Renderer>().enabled == false) {
			return;
		}
		time.FinishTimeScale();
		PuppetMaster.gameState = GameState.Pause;
		pup.CancelEverything();
		// Each accepted call uses up one saved pepper.
		SaveObject.Get<Progress>().paparazziPepper--;
		transform.Translate(0,0,-100);
		pup.Tween("tween2", transform.DOScale(new Vector3(2f, 2f, 1f),0.2f).SetEase(Ease.OutBack));
		pup.Tween("tween", transform.DOScale(new Vector3(1f, 1f, 1f),0.2f).SetEase(Ease.InOutSine).SetDelay(0.3f),
		          transform.DOMove(MainChar.instance.transform.position + new Vector3(150f,0f,-10),0.3f, false).SetEase(Ease.InBack,3f).SetDelay(0.3f).OnComplete(ExplodeBoom));
	}
	
	void ExplodeBoom() {
		AudioController.Play("BB3_SFX_Bomb_Squash");
		GameObject go = Puppet.instantiate("MainCharEffects/ExplosionTaco", transform.position - new Vector3(0,0,40), null);
		go.transform.parent = GameHelper.instance.levelContainer;
		// Restores the Play state that OnPaparazzi set to Pause, before the object is destroyed.
		PuppetMaster.gameState = GameState.Play;
		DestroyImmediate(gameObject);
	}
	
	void OnLaunch() {
		pup.CancelEverything();
		pup.Listen("paparazziPlease", OnPaparazzi);
		transform.parent = GameObject.Find("stageSymb").transform;
	}
	
	Transform targetToFlash;
	
	
	void OnUseMe() {
		transform.parent = GameObject.Find("stageSymb").transform;
		dist = 0;
		Flash();
		targetToFlash = BasicRingOpponent.inst.GetComponentInChildren<FakeCollider>().transform;
		
		pup.SetUpdate(faceTheOpponent, "update2", UpdatePhase.Update);
		
		
		toFollow = new GameObject().transform;
		toFollow.parent = transform.parent;
		toFollow.position = transform.position;
		followFrict = 0.86f;
		
		followForce = 0.024f;
		
		floatMult = 0.25f;
		
		pup.CancelTween("followFrict");
		
	}
	
	void faceTheOpponent() {
		Vector2 heading = targetToFlash.position - transform.position;
		float rot_z = Mathf.Atan2(heading.normalized.y, heading.normalized.x) * 180 / Mathf.PI;
		// Turns only half the angle: a target straight above gives 90°, so the rotation is 45°.
		transform.rotation = Quaternion.AngleAxis(rot_z*0.5f, Vector3.forward);
	}


	void Flash() {
		AudioController.Play("BB3_SFX_Tacorazzi_Picture");
		int timeAccum = 0;
		// Gives 0, 1 or 2 extra flashes, each 7 to 16 wait units after the previous one. With
		// delays of 10 and 12, for example, ChangePosition runs at 22 and the next Flash runs 30
		// to 59 units after that.
		int counter = Random.Range(0,3);
		
		UI.GetPage("WhiteFlash2").Show(false, true);
		while(counter-- > 0) {
			timeAccum += Random.Range(7,17);
			pup.WaitToDo(delegate {
				UI.GetPage("WhiteFlash2").Show(false, true);
				Puppet.instantiate("fairies/Smack",transform.position + new Vector3(0,0,-1));
			}, timeAccum);
		}
		
		pup.WaitToDo(ChangePosition, timeAccum);
		// Flash schedules itself again, so the loop repeats for as long as the scheduled calls
		// stand.
		pup.WaitToDo(Flash, timeAccum + Random.Range(30,60));
		
		Puppet.instantiate("fairies/Smack",transform.position + new Vector3(0,0,-1));
	}
	
	void ChangePosition() {
		// After each move, followForce starts slightly negative and tweens to 0.02 over 1 s.
		followForce = -0.002f;
		
		pup.Tween("tweenFrict", 
		          	DOTween.To(()=> followForce, x=> followForce = x, 0.02f, 1f));
		
		toFollow.position = new Vector3(Random.Range(150,400),Random.Range(50,-300),toFollow.position.z);
	}

	/// <summary>
	/// Skips the base cleanup while MainChar.instance.isPaparazzi is true.
	/// </summary>
	protected override void OnDestroyFairies() {
		if (!MainChar.instance.isPaparazzi) {
			base.OnDestroyFairies();
		}
	}
}
