using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A blast: on init2 it explodes the enemies within radius*power, except those the hero is
/// landing on (enemsTouched), and pools itself after lifeTime ticks.
/// </summary>
public class Explosion : MonoBehaviour {
	public static List<BasicEnemy> enemsTouched = new List<BasicEnemy>();
	public float radius = 250;
	public int lifeTime = 40;

	public static void resetEnemsTouched() {
		enemsTouched.Clear();
	}

	/// <summary>
	/// A power of 0 is a blast for show only.
	/// </summary>
	public void init2(float power = 1) {
		if (power > 0) {
			foreach (BasicEnemy e in FakeCollider.EnemiesAround(transform.position, radius * power)) {
				if (!e.isDead && !enemsTouched.Contains(e)) e.getExploded();
			}
		}
		Puppet pup = GetComponent<Puppet>();
		pup.WaitToDo(pup.Pool, lifeTime, "explosionEnd");
	}
}
