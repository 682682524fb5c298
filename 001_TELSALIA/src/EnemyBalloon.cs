/*
 * Balloon that rides on the enemy it is parented to until that enemy dies. It then re-parents to
 * the enemy's parent, takes over its horizontal speed and coasts while that speed decays.
 */
using UnityEngine;

public class EnemyBalloon : BasicEnemy {
	
	private BasicEnemy wielder;
	private Vector3 startingPos;
	
	protected override void Awake(){
		wielder = transform.parent.GetComponent<BasicEnemy>();
		startingPos = transform.localPosition;
		base.Awake();
		
		// The update runs in the late phase with priority -1000, after the balloon's own base
		// setup.
		pup.SetUpdate (update, "mainUpdate",UpdatePhase.Late, -1000);
	}
	
	public override void update(){
		if (wielder.isDead){
			vX = wielder.vX;
			transform.parent = wielder.transform.parent;
			transform.position += new Vector3 (-vX, 0, 0) ;
			// Swapping the update here makes the detach run once; later frames only decay vX by
			// 10% each.
			pup.SetUpdate (updateWielderDead, "mainUpdate",UpdatePhase.Late, -1000);
			base.update();
		} else {
			// startingPos is the local offset saved in Awake. Adding it to the wielder's world
			// position keeps the balloon at a fixed offset.
			transform.position = wielder.transform.position+startingPos;
		}
	}
	
	void updateWielderDead(){
		vX *= 0.9f;
		base.update();
	}
	
	void OnEnable(){
		if (!wielder.isDead){
			transform.parent = wielder.transform.parent;
			transform.position = startingPos;
		}
	}
	
	void OnPool(){
		transform.parent = (wielder.transform);
	}
	
	void OnDisable(){
		if (!wielder.isDead){
			transform.parent = wielder.transform;
		}
	}
}
