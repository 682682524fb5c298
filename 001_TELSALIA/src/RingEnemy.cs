/*
 * Ring enemy that sets the static inst in Awake and takes its contact point from the "VIP1" child.
 */
using UnityEngine;

public class RingEnemy : MonoBehaviour {
	public static RingEnemy inst;
	public Transform contactPoint;
	public float goldsToGive = 100;
	// Use this for initialization
	void Awake () {
		inst = this;
		contactPoint = transform.FindChild("VIP1");
	}
	/// <summary>
	/// Hides the "timeline" child and shows the "hurt" renderer.
	/// </summary>
	public void getHit() {
		transform.FindChild("timeline").gameObject.SetActive(false);
		transform.FindChild("hurt").GetComponent<Renderer>().enabled = true;
	}
}
