/*
 * Spinning, bouncing enemy. init2 lifts it 80 units and fixes a ground level, then it falls under
 * its own gravity. Each time it reaches that level while moving down, it snaps there and jumps
 * again with a new random upward speed and spin. The same motion also runs while escaping.
 * Granting its special puts the main character into special mode with it.
 */
using UnityEngine;

public class EnemyCandyWrapped : BasicEnemy {
	
	float vX2;
	public static BasicEnemy inst = null;
	float groundLevel;
	
	public float groundLevelModif = 20;
	
	protected override void Awake(){
		base.Awake();
		isGroundEnemy = true;
	}
	
	public override void init2(float percentOne){
		isGroundEnemy = false;
		trans.position = new Vector3(trans.position.x, trans.position.y + 80, trans.position.z);
		groundLevel = y + groundLevelModif;
		base.init2 (percentOne);
	}
	
	public override void OnInstantiate(){
		isGroundEnemy = true;
		vR = UnityEngine.Random.Range (-5f,5f);
		base.OnInstantiate ();
		vX += 17;
		vX *= 1.04f;
		targetVXInScreen = speedInScreen;
	}
	
	public override void update(){
		base.update ();	myUpdate ();
	}
	void myUpdate(){
		transform.Rotate(new Vector3(0,0,vR*time.timeScale));
		
		// Landing needs both conditions, so a body still rising through the ground level is not
		// caught.
		if (y <= groundLevel && vY <= 0){
			vY = 0;
			y = groundLevel;
			jump ();
		} else {
			// Gravity is 1.75 per frame, scaled by the time scale.
			vY -= 1.75f*time.timeScale;
		}
	}

	protected override void updateEscape(){
		base.updateEscape();
		myUpdate();
    }

    void jump(){
		isGroundEnemy = false;
		// Jump speed is in [2, 47), and spin reverses to between -10 and -45.
		vY = UnityEngine.Random.value*45+2;
		vR = -1*UnityEngine.Random.Range (10f,45f);
	}
	
	void OnPool(){
		isGroundEnemy = true;
		inst = null;
	}
	
	protected override void GiveSpecial(){
		base.GiveSpecial();
		MainChar.instance.EnterSpecial(this);
	}
	
	public override void die(){
		base.die ();
	}
}
