/*
 * Slides the item between offsets begin and end, added to its local position when assigned.
 */
using UnityEngine;
using DG.Tweening;

public class UIReactionRelativeSlide : UIReaction {

	private Vector3 initPos;

	public float time = 0.2f;
	public Ease easing = Ease.Linear;
	public Vector3 begin = new Vector3 (0, 0, 0);
	public Vector3 end = new Vector3 (0, 0, 0);
	
	public override void SetMyItem(GameObject obj) {
		base.SetMyItem (obj);
		initPos = myItem.transform.localPosition;
	}

	protected override void OnCalled(bool instant, bool onlyFetchTweens = false) {
		// For example, with initPos (5,0,0), begin (-10,0,0) and end (0,0,0), the item jumps to
		// (-5,0,0) and then tweens back to (5,0,0).
		myItem.transform.localPosition = initPos + begin;
		tween = myItem.transform.DOLocalMove (initPos + end, time).SetEase (easing);
	}
}
