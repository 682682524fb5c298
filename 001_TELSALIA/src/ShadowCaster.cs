using UnityEngine;

/// <summary>
/// Keeps the character's shadow on the ground under it, shrinking with height; scale sets its full
/// size.
/// </summary>
public class ShadowCaster : MonoBehaviour {
	public Transform shadow;
	public float scale = 1;
	public float groundY = -630;
	bool shown;

	public void enable() {
		Show(true);
	}

	public void disable() {
		Show(false);
	}

	void Show(bool on) {
		shown = on;
		if (shadow) shadow.gameObject.SetActive(on);
	}

	public void updateScale(float s) {
		scale = s;
	}

	void LateUpdate() {
		if (!shown || !shadow) return;
		Vector3 p = transform.position;
		// Full size on the ground, gone 2500 units above it.
		float k = scale * Mathf.Clamp01(1 - (p.y - groundY) / 2500f);
		p.y = groundY;
		shadow.position = p;
		shadow.rotation = Quaternion.identity;
		shadow.localScale = new Vector3(k, k, 1);
	}
}
