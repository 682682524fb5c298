/*
 * Exploding enemy with flying and walking variants. Flying ones animate their wing child on spawn.
 * On explosion it plays a bomb sound, spawns a big explosion, reports the variant's kill to the
 * mission system and spawns variant particles whose last argument is raised by the matching
 * GummyStats value. Air-explosive specials add bomb particles.
 */
using UnityEngine;

public class EnemyExploder : BasicEnemy {
	
	tk2dSpriteAnimator wings;
	
	protected override void Awake(){
		base.Awake();
		// The wing lookup runs after base.Awake and only for flying variants, so wings stays null
		// on ground ones.
		if (!isGroundEnemy)
			wings = trans.Find("inside/wing").GetComponent<tk2dSpriteAnimator>();
	}
	
	public override void OnInstantiate(){
		if (!isGroundEnemy)
			wings.Play("fly");
			
		base.OnInstantiate();
	}
	
	protected override void explode(bool OnDoor = false){
		AudioController.Play("BB3_SFX_Bomb_Squash");
		Puppet.instantiate("MainCharEffects/ExplosionBig", transform.position + new Vector3(0,0,-30), null).GetComponent<Explosion>().init2();
		
		if (!isGroundEnemy) {
            MissionMaster2.Call ("jellyRogerFlyingKilled");
			GameHelper.instance.spawnParticles(this, "enemies/02_particles/explosiveFlyingPart", 0, 0, -9, 32+GummyStats.airExplosiveVertical);
		} else {
			MissionMaster2.Call ("jellyRogerKilled");
			GameHelper.instance.spawnParticles(this, "enemies/02_particles/explosiveWalkerPart", 0, 0, -9, 26+GummyStats.explosiveVertical);
		}
		
		if (specialEffect == SpecialEnemyType.airExplosive) {
			// The offset is -20 on a door and 25 otherwise. It is passed in two argument
			// positions.
			float bombPart = OnDoor ? -20 : 25;
			GameHelper.instance.spawnParticles(this, "enemies/02_particles/BombParticle", bombPart, 0, bombPart, 125);
		}
		
		
		base.explode (OnDoor);
	}
}
