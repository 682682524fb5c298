using UnityEngine;

/// <summary>
/// Ties a leaderboard object to its FacebookEntry; its Show* children read the entry from here.
/// </summary>
public class FacebookEntryLink : MonoBehaviour {
	public FacebookEntry entry;
}
