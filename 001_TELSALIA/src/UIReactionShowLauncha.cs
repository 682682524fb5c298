using UnityEngine;
using DG.Tweening;

/// <summary>
/// Reaction that pops its item (a luchador card) in from nothing; a click on a child replays it.
/// </summary>
public class UIReactionShowLauncha : UIReaction {
	public float time = 0.4f;
	Vector3 initScale;

	public override void SetMyItem(GameObject obj) {
		base.SetMyItem(obj);
		initScale = myItem.transform.localScale;
	}

	public void OnClick() {
		OnCalled(false);
	}

	protected override void OnCalled(bool instant, bool onlyFetchTweens = false) {
		if (tween != null) tween.Kill();
		myItem.transform.localScale = Vector3.zero;
		tween = myItem.transform.DOScale(initScale, time).SetEase(Ease.OutBack);
	}
}
