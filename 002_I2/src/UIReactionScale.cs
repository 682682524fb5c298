/*
 * Tweens the item's local X and Y scale from begin to end, where a zero component means the scale
 * the item had when assigned.
 */
using UnityEngine;
using DG.Tweening;

public class UIReactionScale : UIReaction {
	
	private Vector3 initScale;

	public Ease easing = Ease.Linear;
	public float time = 0.2f;

	public Vector2 begin = new Vector2 (0, 0);
	public Vector2 end = new Vector2 (0, 0);

	public override void SetMyItem(GameObject obj) {
		base.SetMyItem (obj);
		initScale = myItem.transform.localScale;
	}

	protected override void OnCalled(bool instant, bool onlyFetchTweens = false) {
		Vector3 begScale = begin;
		Vector3 endScale = end;

		// For example, with initial scale (2,2,1), begin (0,0.5) and end (0,0), the item starts at
		// (2,0.5,1) and grows to (2,2,1).
		if (begScale.x == 0) {
			begScale.x = initScale.x;
		}
		if (begScale.y == 0) {
			begScale.y = initScale.y;
		}

		if (endScale.x == 0) {
			endScale.x = initScale.x;
		}
		if (endScale.y == 0) {
			endScale.y = initScale.y;
		}

		// Z is forced to 1 whatever the original Z scale was.
		begScale.z = 1;
		endScale.z = 1;

		myItem.transform.localScale = begScale;

		tween = myItem.transform.DOScale (endScale, time).SetEase (easing);
	}

}
