using UnityEngine;
using DG.Tweening;

/// <summary>
/// The game's own tweens of tk2d sprites and texts, colour groups and the Chronos clock.
/// </summary>
public static class DOTweenExtensions {
	/// <summary>
	/// These tweens get no target, as DOTween.To sets none, so killing tweens by sprite or text
	/// does not reach them.
	/// </summary>
	public static Tweener DOSpriteColor(this tk2dBaseSprite target, Color endValue, float duration) {
		return DOTween.To(() => target.color, x => target.color = x, endValue, duration);
	}

	public static Tweener DOSpriteColor(this tk2dTextMesh target, Color endValue, float duration) {
		return DOTween.To(() => target.color, x => target.color = x, endValue, duration);
	}

	public static Tweener DOSpriteScale(this tk2dBaseSprite target, Vector3 endValue, float duration) {
		return DOTween.To(() => target.scale, x => target.scale = x, endValue, duration);
	}

	public static Tweener DOScale(this tk2dTextMesh target, Vector3 endValue, float duration) {
		return DOTween.To(() => target.scale, x => target.scale = x, endValue, duration);
	}

	public static Tweener DOColor(this ColorUnifier target, Color endValue, float duration) {
		return DOTween.To(() => target.color, x => target.color = x, endValue, duration);
	}

	public static Tweener DOClipRight(this tk2dClippedSprite target, float endValue, float duration) {
		// Only x is tweened. y is read again at each step, so a DOClipTop running on the same
		// sprite keeps its value.
		return DOTween.To(() => target.clipTopRight.x, x => target.clipTopRight = new Vector2(x, target.clipTopRight.y), endValue, duration);
	}

	public static Tweener DOClipTop(this tk2dClippedSprite target, float endValue, float duration) {
		return DOTween.To(() => target.clipTopRight.y, y => target.clipTopRight = new Vector2(target.clipTopRight.x, y), endValue, duration);
	}

	/// <summary>
	/// The sound effects' pitch follows the time scale ("changePitch").
	/// </summary>
	public static Tweener DOTimeScale(this Chronos.Clock target, float endValue, float duration) {
		// The pitch is set at every step, so sound effects follow the scale as it changes, not
		// only at the end.
		return DOTween.To(() => target.localTimeScale, x => {
			target.localTimeScale = x;
			Master.caller.Call<float>("changePitch", x);
		}, endValue, duration);
	}
}
