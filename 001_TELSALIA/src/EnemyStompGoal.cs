/*
 * Controls the target enemy in a stomp minigame. On spawn it tweens out ahead of the main
 * character and falls until it lands at y -625. After that, each "stompInput" pulls it toward the
 * character in proportion to stomp progress. "lastStomp" brings it to the character and makes it
 * vulnerable. If it is still invincible after a wait of 330, it runs off and reports
 * "PricklyNotCaught2". The static goingAway flag is shared by every instance and stops further
 * approaches.
 */
using UnityEngine;
using DG.Tweening;

public class EnemyStompGoal : BasicEnemy {
	public static bool goingAway = false;
	float gummyAccel = 0;
	float onStompSlowdownNumber = 0f;
	/// <summary>
	/// Used as an absolute x coordinate in GetCloserOnMainCharStomp's Lerp.
	/// </summary>
	float targetX = 1200;
	/// <summary>
	/// A value of 1 marks the opening run; approaches are ignored until OnEndOfScreen changes it.
	/// </summary>
	float travelTime = 1.3f;

	public override void OnInstantiate() {
		base.OnInstantiate();
		pup.Listen("SucceedStomp", die);
		GameMaster.caller.Listen("stompInput", GetCloserOnMainCharStomp);
		GameMaster.caller.Listen("lastStomp", OnLastStomp);
		gummyAccel = 0;
		col.enabled = false;
		goingAway = false;
		pup.WaitToDo(()=>{col.enabled = true;}, 7);
		travelTime = 1;
		targetX = 1200;
		pup.Tween("posX", transform.DOMoveX(MainChar.instance.transform.position.x + targetX, 1.3f).SetEase(Ease.OutSine).OnComplete(OnEndOfScreen));
		vY = MainChar.instance.vY - Random.Range(5,7);
		pup.SetUpdate(OnCheckHitGround, "CheckHitGround");
		invincible = true;
		pup.WaitToDo(OnFailStompGame, (330), "FailStompGame");
		playAnim("cactusAirTime", true);

	}
	void OnEndOfScreen() {
		travelTime = 0.8f;
		// Each later approach gets faster, going from 0.8 s down toward 0.2 s over one second.
		pup.Tween("travelTime", DOTween.To(()=>travelTime, x=> travelTime = x, 0.2f, 1).SetEase(Ease.OutSine));
		pup.WaitToDo(SpawnCash, Random.Range(5,25));


	}
	private void SpawnCash() {
		// No cash drop while time attack is open.
		if(SaveObject.Get<Progress>().timeAttackOpen) return;
		pup.Tween("posY", transform.DOMoveY(-150, 0.3f).SetEase(Ease.OutSine).OnComplete(SpawnCash2));
		anim.Stop();
		isGroundEnemy = false;
	}
	/// <summary>
	/// Drops PricklyCash 50 units above, then restarts the fall so the enemy lands again.
	/// </summary>
	void SpawnCash2() {
		Puppet.instantiate("enemies/PricklyCash", transform.position + (new Vector3(0, 50, -10)));
		vY = 3;
		pup.SetUpdate(OnCheckHitGround, "CheckHitGround");

	}
	void OnLastStomp() {
		if(goingAway) return;
		pup.Tween("posX", transform.DOMoveX(MainChar.instance.transform.position.x, 0.15f).SetEase(Ease.OutSine));
		invincible = false;
		col.enabled = true;
	}
	void OnFailStompGame() {
		// Skipped once OnLastStomp has made the enemy vulnerable.
		if(!invincible) return;
		goingAway = true;
		
		GameMaster.caller.CancelListen("stompInput", GetCloserOnMainCharStomp);
		pup.Tween("posX",  transform.DOMoveX(x + 1500, 1.4f).SetEase(Ease.InQuad).OnComplete(() => {
			pup.Pool();
			MissionMaster2.Call("PricklyNotCaught2");
		}));
	}
	void OnPool() {
		goingAway = true;

	}
	void GetCloserOnMainCharStomp() {
		if(goingAway || travelTime == 1) return;
		// The target moves from targetX toward the character's x as stomps build up: with targetX
		// 1200, character x 0 and half the stomps done, the target is 600.
		float cowd = Mathf.Lerp(targetX, MainChar.instance.transform.position.x, MainCharStateInfiniteStomp.curNumStomp / MainCharStateInfiniteStomp.numStompToWin);
		pup.Tween("posX", transform.DOMoveX(cowd, travelTime).SetEase(Ease.InOutSine));
		gummyAccel = 0;
	}
	public override void update() {
		base.update();
		// Scales the level speed by the frame time relative to 1/60 s, so movement per second
		// stays the same at any frame rate.
		x += GameHelper.instance.generalSpeed * Time.smoothDeltaTime / 0.016666f * time.timeScale;
		vX = 1;
	}
	void OnCheckHitGround() {
		vY -= 1.23f;
		if(y <= -625) {
			y = -625;
			vY = 0;
			isGroundEnemy = true;
			playAnim("cactusRun", true);
			pup.CancelUpdate("CheckHitGround");
			// Landing during the opening run cuts its x tween short and starts the approach phase
			// at once.
			if(travelTime == 1) {
				pup.CancelTween("posX");
				OnEndOfScreen();
			}
		}
	}
	void OnCheckHitGround2() {
		vY -= 3;
		if(y <= -625) {
			y = -625;
			vY = 0;
			isGroundEnemy = true;
			playAnim("cactusRun", true);
			pup.CancelUpdate("CheckHitGround");

		}
	}
	/// <summary>
	/// Stops reacting to stomp input and shakes the camera before the base death runs.
	/// </summary>
	public override void die() {
		GameMaster.caller.CancelListen("stompInput", GetCloserOnMainCharStomp);
		GameHelper.instance.shaker.Shock(1, new Vector2(45, 45), 9, 0.1f);
		base.die();
	}
}
