/*
 * Each frame, moves the object's world x to sit a set distance beyond the parent renderer's left
 * or right bounds edge, leaving y and z unchanged.
 */
using UnityEngine;

public class AddToLeft : MonoBehaviour {
	Renderer toFollow;
	public bool toRightInstead = false;
	public float offset = 50;

	void Awake () {
		toFollow = transform.parent.GetComponent<Renderer>();
	}
	
	// Update is called once per frame
	void Update () {
		if (!toRightInstead) {
			Vector3 temp = transform.position;
			// With bounds min x 10 and offset 50, x becomes -40.
			temp.x = toFollow.bounds.min.x - offset;
			transform.position = temp;
		}
		else {
			Vector3 temp = transform.position;
			temp.x = toFollow.bounds.max.x + offset;
			transform.position = temp;
		}
	}
}
