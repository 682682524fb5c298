/*
 * Jumping pogo enemy. init2 lifts it 80 units, or 140 with a balloon, and sets the ground level 20
 * above that by default. Each frame it falls under gravity and drifts right by 3. On landing it
 * snaps to ground, steps back 5 and schedules a jump after a delay of 3. A jump either kicks its
 * punch glove out and back or springs its balloon from a squashed to a normal scale. The same
 * motion runs while escaping. isGroundEnemy is false while airborne and true once landed, spawned
 * or pooled.
 */
using UnityEngine;
using DG.Tweening;

public class EnemyPogo : BasicEnemy {
	
	float groundLevel;
	Transform punchGlove;
	tk2dSprite balloon;
	
	float glovePosOut;
	float glovePosIn;
	
	Vector3 balloonScaleIn;
	Vector3 balloonScaleOut;
	
	public float groundLevelModif = 20;
	
	protected override void Awake(){
		base.Awake();
		if (trans.FindChild("punchGlove") != null){
			punchGlove = trans.FindChild("punchGlove").transform;
		}
		
		// Without a glove child, the balloon sprite is used instead.
		if (punchGlove == null){
			beginBalloon();
		} else {
			glovePosIn = punchGlove.localPosition.y;
			// The glove kicks out 30 units below its resting local y.
			glovePosOut = punchGlove.localPosition.y - 30;
		}
		isGroundEnemy = true;
	}
	
	void beginBalloon(){
			balloon = (tk2dSprite)trans.FindChild("balloon").GetComponent<tk2dSprite>();
			balloonScaleIn = new Vector3(1.2f, 0.8f, 1);
			balloonScaleOut = new Vector3(1, 1, 1);
	}
	
	public override void init2(float percentOne){
		isGroundEnemy = false;
		trans.position = new Vector3(trans.position.x, trans.position.y + 80, trans.position.z);
		if (balloon != null){
			trans.Translate(new Vector3(0,60,0));
		}
		groundLevel = y + groundLevelModif;
		base.init2 (percentOne);
	}
	
	public override void OnInstantiate(){
		isGroundEnemy = true;
		base.OnInstantiate ();
	}
	
	public override void update(){
		base.update ();	myUpdate ();
	}
	void myUpdate(){
		// When the next two frames of fall would pass the ground, the balloon starts squashing.
		// beginBalloon covers a missing reference.
		if (y + vY*2 < groundLevel && punchGlove == null){
			if (balloon == null){
				beginBalloon();
			}
			pup.Tween("punchJump", balloon.DOSpriteScale ( balloonScaleIn , 0.05f).SetEase(Ease.InSine));
		}
		
		// Requiring vY <= 0 keeps a rising jump from being caught at the ground. The isGroundEnemy
		// check schedules only one jump per landing.
		if (y <= groundLevel && vY <= 0){
			vY = 0;
			y = groundLevel;
			x -= 5;
			if (!isGroundEnemy){
				isGroundEnemy = true;
				pup.WaitToDo(jump, 3);
			}
		} else {
			// Gravity per frame is normalised to a 60 fps frame time, so it falls at the same rate
			// at other frame rates.
			vY -= 1*Time.smoothDeltaTime/0.016666f;
			x += 3;
		}
	}

	protected override void updateEscape(){
		base.updateEscape();
		myUpdate();
    }

    void jump(){
		isGroundEnemy = false;
		if (punchGlove){
			// The OnComplete callback pulls the glove back after a 0.1 s delay. Tweens share the
			// "punchJump" name.
			pup.Tween("punchJump", punchGlove.DOLocalMoveY( glovePosOut, 0.1f).SetEase(Ease.OutBounce).OnComplete( GloveBackIn ));
		} else {
			pup.Tween("punchJump", balloon.DOSpriteScale ( balloonScaleOut , 1).SetEase(Ease.OutElastic));
		}
		vY = UnityEngine.Random.value*6+20;
	}
	void GloveBackIn(){
		pup.Tween("punchJump", punchGlove.DOLocalMoveY( glovePosIn, 0.15f).SetEase(Ease.OutSine).SetDelay(0.1f));
	}
	
	void OnPool(){
		isGroundEnemy = true;
	}
	
	public override void die(){
		base.die ();
	}
}
