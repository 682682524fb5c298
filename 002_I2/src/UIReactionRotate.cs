/*
 * Snaps the item's local rotation to begin degrees around Z, then tweens it to end over time
 * seconds.
 */
using UnityEngine;
using DG.Tweening;

public class UIReactionRotate : UIReaction {
	public float begin;
	public float end;
	public float time = 0.2f;
	public Ease easing = Ease.Linear;
	
	protected override void OnCalled(bool instant, bool onlyFetchTweens = false) {
		myItem.transform.localRotation = Quaternion.Euler (0, 0, begin);
		tween = myItem.transform.DOLocalRotate (new Vector3 (0, 0, end), time).SetEase (easing);
	}
}
