/*
 * Barrel enemy with the barrel special type that spawns a mid-size explosion just below and in
 * front of itself as it dies.
 */
using UnityEngine;

public class EnemyBarrel : BasicEnemy {
	
	public override void die(){
		Puppet.instantiate("MainCharEffects/ExplosionMid", transform.position + new Vector3 (0,-30,-30), null).GetComponent<Explosion>().init2();
		base.die ();
	}
	
	protected override void Awake(){
		specialEffect = SpecialEnemyType.barrel;
		base.Awake();
	}
	
}
