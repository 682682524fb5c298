/*
 * Passes its SpriteRenderer to the parent FacebookEntryLink entry's ShowFace.
 */
using UnityEngine;

public class ShowFacebookFace : ShowFacebook {
	public override void OnUpdate () {
		GetComponentInParent<FacebookEntryLink>().entry.ShowFace(GetComponent<SpriteRenderer>());
	}
}
