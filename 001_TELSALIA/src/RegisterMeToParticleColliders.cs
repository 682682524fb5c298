using UnityEngine;

/// <summary>
/// Lists this transform as a collision plane for particles (UnityParticleExplosion.allColliders).
/// </summary>
public class RegisterMeToParticleColliders : MonoBehaviour {
	void Awake() {
		UnityParticleExplosion.allColliders.Add(transform);
	}

	void OnDestroy() {
		UnityParticleExplosion.allColliders.Remove(transform);
	}
}
