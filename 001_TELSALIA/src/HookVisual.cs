using UnityEngine;

/// <summary>
/// The hook line: stretched from the character to the hooked target each late update. A shot
/// line grows to full length over four frames; otherwise it appears at once.
/// </summary>
public class HookVisual : MonoBehaviour {
	public float length = 100;
	Transform target;
	float reach;

	public void HookTo(Transform t, bool shoot = true) {
		target = t;
		reach = shoot ? 0 : 1;
		gameObject.SetActive(true);
	}

	public void Stop() {
		target = null;
		gameObject.SetActive(false);
	}

	void LateUpdate() {
		if (!target) {
			Stop();
			return;
		}
		reach = Mathf.Min(1, reach + 0.25f);
		Vector2 d = target.position - transform.position;
		transform.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(d.y, d.x) * Mathf.Rad2Deg);
		transform.localScale = new Vector3(d.magnitude * reach / length, 1, 1);
	}
}
