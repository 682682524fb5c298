/*
 * Pops a sprite up from zero scale, spins it one full turn, shrinks it again after 0.35 s, then
 * calls pup.Pool when the spin ends.
 */
using UnityEngine;
using DG.Tweening;

public class BoucanePuff : Base {

	private void OnInstantiate() {
		spr.scale = new Vector2(0f, 0f);
		pup.Tween("popMe", spr.DOSpriteScale(new Vector3(0.33f, 0.33f, 1f), 0.2f).SetEase(Ease.OutBack),
			spr.DOSpriteScale(new Vector3(0f, 0f, 1f), 0.2f).SetEase(Ease.InBack).SetDelay(0.35f), transform.DORotate(new Vector3(0f, 0f, -360f), 0.55f, RotateMode.LocalAxisAdd).OnComplete(pup.Pool).SetEase(Ease.InOutSine));
	}
}
