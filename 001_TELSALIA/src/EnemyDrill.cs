/*
 * Drill enemy: sets its special type before base setup runs.
 */
using UnityEngine;

public class EnemyDrill : BasicEnemy {
	protected override void Awake(){
		specialEffect = SpecialEnemyType.drill;
		base.Awake();
	}
}
