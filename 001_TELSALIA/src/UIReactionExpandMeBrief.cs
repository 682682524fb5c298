using UnityEngine;
using DG.Tweening;

/// <summary>
/// Reaction that swells its item for a moment and settles back to its own scale.
/// </summary>
public class UIReactionExpandMeBrief : UIReaction {
	public float expand = 1.4f;
	public float time = 0.3f;
	Vector3 initScale;

	public override void SetMyItem(GameObject obj) {
		base.SetMyItem(obj);
		initScale = myItem.transform.localScale;
	}

	/// <summary>
	/// Plays the reaction now, for an object taken from the pool (no fresh enable to react to).
	/// </summary>
	public void overrideOnEnable() {
		OnCalled(false);
	}

	protected override void OnCalled(bool instant, bool onlyFetchTweens = false) {
		if (tween != null) tween.Kill();
		myItem.transform.localScale = initScale * expand;
		tween = myItem.transform.DOScale(initScale, time).SetEase(Ease.OutBack);
	}
}
