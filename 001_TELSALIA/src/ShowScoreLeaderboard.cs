/*
 * Shows the entry score followed by the translation of the "debrief distance mesure" term.
 */
using UnityEngine;

public class ShowScoreLeaderboard : ShowFacebook {
	public override void OnUpdate () {
		GetComponent<TextMesh>().text = GetComponentInParent<FacebookEntryLink>().entry.score+I2.Loc.LocalizationManager.GetTermTranslation("debrief distance mesure");
	}
}
