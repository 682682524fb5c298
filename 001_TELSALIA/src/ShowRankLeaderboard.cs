/*
 * Shows the parent entry's rank as text.
 */
using UnityEngine;

public class ShowRankLeaderboard : ShowFacebook {
	public override void OnUpdate () {
		GetComponent<TextMesh>().text = GetComponentInParent<FacebookEntryLink>().entry.rank.ToString();
	}
}
