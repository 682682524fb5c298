using UnityEngine;

/// <summary>
/// Shakes the camera container around its rest position. Shock is a punch that swings along
/// strength and dies out; Shake jitters at random within strength.
/// </summary>
public class Shaker : MonoBehaviour {
	Vector3 rest;
	Vector2 strength;
	float duration, elapsed, vibrato, randomness;
	bool random, shaking;

	public void Shock(float duration, Vector2 strength, float vibrato, float randomness) {
		Begin(duration, strength, vibrato, randomness, false);
	}

	public void Shake(float duration, Vector2 strength, float vibrato, float randomness) {
		Begin(duration, strength, vibrato, randomness, true);
	}

	void Begin(float duration, Vector2 strength, float vibrato, float randomness, bool random) {
		if (!shaking) rest = transform.localPosition;
		shaking = true;
		this.duration = Mathf.Max(duration, 0.01f);
		this.strength = strength;
		this.vibrato = vibrato;
		this.randomness = randomness;
		this.random = random;
		elapsed = 0;
	}

	void Update() {
		if (!shaking) return;
		elapsed += Time.deltaTime;
		float k = 1 - elapsed / duration;
		if (k <= 0) {
			shaking = false;
			transform.localPosition = rest;
			return;
		}
		Vector2 o;
		if (random) {
			o = new Vector2(Random.Range(-1f, 1f) * strength.x, Random.Range(-1f, 1f) * strength.y);
		} else {
			o = strength * Mathf.Cos(elapsed / duration * vibrato * Mathf.PI) * (1 + Random.Range(-randomness, randomness));
		}
		transform.localPosition = rest + (Vector3)(o * k);
	}
}
