using UnityEngine;

/// <summary>
/// Wiggles its object's scale in a loop while enabled; disabling puts the scale back.
/// </summary>
public class UILoopScaleWiggle : MonoBehaviour {
	public float amount = 0.05f;
	public float speed = 6f;
	Vector3 initScale;

	void Awake() {
		initScale = transform.localScale;
	}

	void Update() {
		float s = 1 + amount * Mathf.Sin(Time.time * speed);
		transform.localScale = new Vector3(initScale.x * s, initScale.y * s, initScale.z);
	}

	void OnDisable() {
		transform.localScale = initScale;
	}
}
