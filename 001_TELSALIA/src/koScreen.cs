using UnityEngine;

/// <summary>
/// The scene's KO overlay: hidden at start, shown when the ring opponent is knocked out, removed
/// when a hit does not knock it out.
/// </summary>
public class koScreen : MonoBehaviour {
	public static koScreen inst;

	void Awake() {
		inst = this;
		gameObject.SetActive(false);
	}

	public void Show() {
		gameObject.SetActive(true);
	}

	public void DestroyMe() {
		Destroy(gameObject);
	}
}
