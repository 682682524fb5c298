/*
 * Copies a target's rotation every frame, mirroring the z angle when the target's parent has a
 * negative x scale.
 */
using UnityEngine;

public class CardShadow : MonoBehaviour {

	public Transform toFollow;

	void Update() {
		Vector3 rot = toFollow.rotation.eulerAngles;
		if(toFollow.parent.localScale.x < 0f) {
			rot.z *= -1f;
		}
		transform.rotation = Quaternion.Euler(rot);
	}
}
