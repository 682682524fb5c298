/*
 * Shows the renderer only on the player's own entry.
 */
using UnityEngine;

public class ShowOnlyIfIAmMe : ShowFacebook {

	public override void OnUpdate () {
		GetComponent<Renderer>().enabled = GetComponentInParent<FacebookEntryLink>().entry.isMe;
	}
}
