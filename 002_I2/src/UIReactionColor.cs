/*
 * Tweens the combined color of the item's sprites from begin to end through a ColorUnifier, adding
 * one to the item when it has none.
 */
using UnityEngine;
using DG.Tweening;

public class UIReactionColor : UIReaction {
	public float time;
	public Ease easing = Ease.Linear;
	public Color begin = Color.black;
	public Color end = Color.black;

	private ColorUnifier unifier;

	public override void SetMyItem(GameObject obj) {
		base.SetMyItem (obj);
		unifier = obj.GetComponent<ColorUnifier> ();
		if (unifier == null) {
			unifier = obj.AddComponent<ColorUnifier> ();
		}
		// Black marks an unset endpoint, and such an endpoint takes the item's current color
		// instead.
		if (begin == Color.black) {
			begin = unifier.color;
		}
		if (end == Color.black) {
			end = unifier.color;
		}
	}

	protected override void OnCalled(bool instant, bool onlyFetchTweens = false) {
		// Jumping to begin first makes each call replay the whole fade.
		unifier.color = begin;
		tween = 
			DOTween.To(()=> {return unifier.color;}, x=> unifier.color = x, end, time).SetEase(easing);

	}
}
