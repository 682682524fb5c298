/*
 * Shows the entry name at character size 10, then steps down to 9, 7.5, 6 and finally 5 while the
 * rendered half-width exceeds 244, re-reading the bounds after each resize.
 */
using UnityEngine;

public class ShowNameLeaderboard : ShowFacebook {

	public override void OnUpdate () {
		GetComponent<TextMesh>().characterSize = 10;
		GetComponent<TextMesh>().text = GetComponentInParent<FacebookEntryLink>().entry.name;
		if(GetComponent<MeshRenderer>().bounds.extents.x>244f) GetComponent<TextMesh>().characterSize = 9;
		if(GetComponent<MeshRenderer>().bounds.extents.x>244f) GetComponent<TextMesh>().characterSize = 7.5f;
		if(GetComponent<MeshRenderer>().bounds.extents.x>244f) GetComponent<TextMesh>().characterSize = 6;
		if(GetComponent<MeshRenderer>().bounds.extents.x>244f) GetComponent<TextMesh>().characterSize = 5;
	}
}
