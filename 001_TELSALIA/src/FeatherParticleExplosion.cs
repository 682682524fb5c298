using UnityEngine;

/// <summary>
/// A burst of particle systems that goes off when spawned, runs update each tick and is pooled
/// after lifeTime ticks. Feathers sway as they float.
/// </summary>
public class FeatherParticleExplosion : MonoBehaviour {
	public bool isFeather;
	public int lifeTime = 180;
	protected Puppet pup;
	float sway;

	void Awake() {
		pup = GetComponent<Puppet>();
	}

	void OnInstantiate() {
		explode2();
	}

	protected virtual void explode2() {
		foreach (ParticleSystem s in GetComponentsInChildren<ParticleSystem>()) s.Play();
		pup.SetUpdate(update, "featherUpdate");
		pup.WaitToDo(pup.Pool, lifeTime, "featherEnd");
	}

	public virtual void update() {
		if (isFeather) {
			sway += 0.1f;
			transform.Rotate(0, 0, Mathf.Sin(sway) * 2);
		}
	}
}
