using UnityEngine;

/// <summary>
/// Honey enemy with no behaviour beyond the base class.
/// </summary>
public class EnemyHoney : BasicEnemy {
	protected override void Awake(){	
		base.Awake();
	}
}
