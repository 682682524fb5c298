/*
 * Each frame, copies toFollow's world x onto this object and keeps its own y and z.
 */
using UnityEngine;

public class StayAtSameXAs : MonoBehaviour
{
	public Transform toFollow;
	
	void Start () {
		
	}
	
	void Update () {
		Vector3 pos = transform.position;
		pos.x = toFollow.position.x;
		transform.position = pos;
	
	}
}
