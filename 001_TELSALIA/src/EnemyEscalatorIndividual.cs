/*
 * Follower in an escalator staircase. It picks its own costume, and while its leader is alive it
 * copies the leader's horizontal speeds each frame so the group moves together. It counts as out
 * ahead of time only when faster than the general speed with the leader past x 4000, and reports a
 * miss if pooled left of -200.
 */
using UnityEngine;

public class EnemyEscalatorIndividual : BasicEnemy {
	
	
	public BasicEnemy leftMost;
	
	public override void OnInstantiate(){
		base.OnInstantiate();
	}
	
	protected override bool ultimateCheckIfOutInAdvance(){
		return vX > GameHelper.instance.generalSpeed && leftMost.transform.position.x > 4000;
	}
	
	public override void init2(float percentOne){
		base.init2(percentOne);
		goodPoliceCostume = (int)(UnityEngine.Random.value*3);
		pup.WaitToDo(()=>{
			anim.Play(goodPoliceCostume.ToString());
		}, 1);
	}
	
	public override void update(){
		base.update();
		// Once the leader dies, the follower keeps whatever speeds it last copied.
		if (leftMost != this && !leftMost.isDead){
			vX = leftMost.vX;
			targetVXInScreen = leftMost.targetVXInScreen;
		}
	}
	
	public override void die(){
		vY = MainChar.instance.vY;
		GameHelper.instance.spawnParticles(this, "enemies/02_particles/StompRegenPart_0" + goodPoliceCostume.ToString(), 0, 0, 6, -16);
		base.die ();
		caught2 = true;
	}
	
	protected override void GiveSpecial(){
		base.GiveSpecial();
		MainChar.instance.EnterSpecial(this);
	}
	
	void OnPool(){
		if (x < -200){
			MissionMaster2.Call ("wannabearMissed");
		}
	}
	
	public override void dieForNothing(){
		base.dieForNothing ();
	}
}
