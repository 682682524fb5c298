using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A burst of particle systems that collide with the planes in allColliders (the ground and door
/// transforms registered by RegisterMeToParticleColliders).
/// </summary>
public class UnityParticleExplosion : MonoBehaviour {
	public static List<Transform> allColliders = new List<Transform>();

	void OnInstantiate() {
		foreach (ParticleSystem s in GetComponentsInChildren<ParticleSystem>()) {
			for (int i = allColliders.Count; i-- > 0;) s.collision.SetPlane(i, allColliders[i]);
			s.Play();
		}
	}
}
