/*
 * Snaps the item's local rotation to begin degrees around X, then tweens it to end over time
 * seconds.
 */
using UnityEngine;
using DG.Tweening;

public class UIReactionRotateX : UIReaction {
	public float begin;
	public float end;
	public float time = 0.2f;
	public Ease easing = Ease.Linear;
	
	protected override void OnCalled(bool instant, bool onlyFetchTweens = false) {
		myItem.transform.localRotation = Quaternion.Euler (begin, 0, 0);
		tween = myItem.transform.DOLocalRotate (new Vector3 (end, 0, 0), time).SetEase (easing);
	}
}
