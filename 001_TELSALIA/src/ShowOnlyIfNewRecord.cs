/*
 * Shows the renderer only on the player's own entry while Debrief.inst.willShowBestDist holds.
 */
using UnityEngine;

public class ShowOnlyIfNewRecord : ShowFacebook {

	public override void OnUpdate () {
		GetComponent<Renderer>().enabled = Debrief.inst.willShowBestDist&&GetComponentInParent<FacebookEntryLink>().entry.isMe;
	}
}
