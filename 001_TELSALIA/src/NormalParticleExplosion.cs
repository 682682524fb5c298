using UnityEngine;

/// <summary>
/// A burst of scripted particles and particle systems. explode places it, throws every child
/// BaseParticle with the explosion forces plus some spread, and plays the systems. Without
/// withSpeed (bursts parented to the camera) the run's speed is added so the pieces do not scroll.
/// </summary>
public class NormalParticleExplosion : MonoBehaviour {
	public float explosionXForce, explosionYForce;
	public bool withSpeed = true;
	public float spread = 15;

	public void explode(Vector3 pos) {
		transform.position = pos;
		float speed = withSpeed || GameHelper.instance == null ? 0 : GameHelper.instance.generalSpeed;
		foreach (BaseParticle p in GetComponentsInChildren<BaseParticle>()) {
			p.begin();
			p.enabled = true;
			p.vX = explosionXForce + speed + Random.Range(-spread, spread);
			p.vY = explosionYForce + Random.Range(-spread, spread);
		}
		foreach (ParticleSystem s in GetComponentsInChildren<ParticleSystem>()) s.Play();
	}
}
