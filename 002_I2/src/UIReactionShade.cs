/*
 * Shows a shading page at the item's position when the reaction fires and hides it when the
 * reaction is undone. The shade is instantiated from shadingPage on first use and reused after
 * that, and it is placed 10 units further along Z than the item.
 */
using UnityEngine;
using DG.Tweening;

public class UIReactionShade : UIReaction {
	public UIPage shadingPage;

	private UIPage shade;

	protected override void Awake() {
		interrupt = false;

		// Other triggers only log a warning; setup still continues.
		if (trigger != ReactionTrigger.HighlightUnHighlight && 
			trigger != ReactionTrigger.SelectUnselect && 
			trigger != ReactionTrigger.ShowHide) {
			Debug.LogWarning ("It is better to use a UIReactionShade with a bilateral trigger like ReactionTrigger.ShowHide, " +
				"if you really want to control when to show/hide a shade layer, use a simple page that will be shown/hidden when wanted");
		}
		base.Awake ();
	}

	protected override void OnCalled(bool instant, bool onlyFetchTweens = false) {
		// An inactive item gets no shade.
		if (!myItem.gameObject.activeSelf) {
			return;
		}
		if (shade == null) {
			shade = Puppet.instantiate (shadingPage.gameObject).GetComponent<UIPage> ();
		}
		shade.Show ();
		shade.transform.position = myItem.transform.position + new Vector3 (0, 0, 10);

	}

	protected override void OnUnCalled(bool instant) {
		// If no shade was ever created, there is nothing to hide.
		if (shade != null) {
			shade.Hide (instant);
		}
	}
}
