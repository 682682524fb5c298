/*
 * Tweens the item's local position from begin to end, treated as absolute coordinates. Each zero
 * component falls back to the item's position when assigned.
 */
using UnityEngine;
using DG.Tweening;

public class UIReactionSlide : UIReaction {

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
		
		Vector3 begPos = begin;
		Vector3 endPos = end;
		
		// For example, with initPos (3,4,1), begin (0,-5,0) and end (0,0,0), the item starts at
		// (3,-5,1) and moves to (3,4,1).
		if (begin.z == 0) {
			begPos.z = initPos.z;
		}
		if (end.z == 0) {
			endPos.z = initPos.z;
		}

		if (begPos.x == 0) {
			begPos.x = initPos.x;
		}
		if (begPos.y == 0) {
			begPos.y = initPos.y;
		}

		if (endPos.x == 0) {
			endPos.x = initPos.x;
		}
		if (endPos.y == 0) {
			endPos.y = initPos.y;
		}
		
		myItem.transform.localPosition = begPos;
		tween = myItem.transform.DOLocalMove (endPos, time).SetEase (easing);
	}
}
