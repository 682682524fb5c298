/*
 * Each frame, copies toFollow's world y onto this object and keeps its own x and z.
 */
using UnityEngine;

public class StaySameYAs : MonoBehaviour
{
	public Transform toFollow;
	
	void Update () {
		Vector3 pos = transform.position;
		pos.y = toFollow.position.y;
		transform.position = pos;
	
	}
}
