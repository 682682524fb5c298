/*
 * Cash enemy. It pools itself right after spawning when time attack is open. Flying and walking
 * variants, chosen by isGroundEnemy, show different death particles. A scoring death also reports
 * the kill type to the mission system, while dieForNothing only shows the particles.
 */
using UnityEngine;

public class EnemyCash : BasicEnemy {
	
	public override void OnInstantiate(){
		base.OnInstantiate();
		if (SaveObject.Get<Progress>().timeAttackOpen){
			pup.Pool();
            return;
		}
	}
	
	public override void die(){
		if (!isGroundEnemy){
			GameHelper.instance.spawnParticles(this, "enemies/02_particles/cashFlyingPart");
            MissionMaster2.Call("robbearFlyingKilled");
		} else {
			GameHelper.instance.spawnParticles(this, "enemies/02_particles/cashWalkerPart");
            MissionMaster2.Call("robbearGroundKilled");
        }
		
		base.die ();
	}
	
	protected override void GiveSpecial(){
		base.GiveSpecial();
		MainChar.instance.EnterSpecial(this);
	}
	
	public override void dieForNothing(){
		if (!isGroundEnemy){
			GameHelper.instance.spawnParticles(this, "enemies/02_particles/cashFlyingPart");
		} else {
			GameHelper.instance.spawnParticles(this, "enemies/02_particles/cashWalkerPart");
		}
		
		base.dieForNothing ();
	}
}
