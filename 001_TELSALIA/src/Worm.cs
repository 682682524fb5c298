using UnityEngine;

/// <summary>
/// The worm the wrestler rides underground: it stays on toFollow and turns along its path;
/// mountAngle is that heading (run speed across, height change up).
/// </summary>
public class Worm : MonoBehaviour {
	public Transform toFollow;
	public Vector2 mountAngle = Vector2.right;
	float lastY;

	void OnInstantiate() {
		mountAngle = Vector2.right;
		lastY = transform.position.y;
	}

	void LateUpdate() {
		if (!toFollow) return;
		Vector3 p = toFollow.position;
		mountAngle = new Vector2(Mathf.Max(GameHelper.instance.generalSpeed, 1), p.y - lastY);
		lastY = p.y;
		transform.position = p;
		transform.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(mountAngle.y, mountAngle.x) * Mathf.Rad2Deg);
	}

	/// <summary>
	/// Bursts the worm when the wrestler climbs out: its particle systems play and it is pooled.
	/// </summary>
	public void Explode() {
		toFollow = null;
		foreach (ParticleSystem s in GetComponentsInChildren<ParticleSystem>()) s.Play();
		GetComponent<Puppet>().WaitToDo(GetComponent<Puppet>().Pool, 30, "wormEnd");
	}
}
