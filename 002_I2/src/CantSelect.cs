/*
 * Hides its GameObject from the editor hierarchy and blocks editing on wake.
 */
using UnityEngine;

public class CantSelect : MonoBehaviour {
	void Awake() {
		gameObject.hideFlags = HideFlags.HideInHierarchy | HideFlags.NotEditable;
	}
}
