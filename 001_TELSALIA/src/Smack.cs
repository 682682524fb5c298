/*
 * Pooled hit effect: each spawn starts the sprite at quarter size, tweens it to double size in
 * 0.11 s, then returns it to the pool.
 */
using UnityEngine;
using DG.Tweening;

public class Smack : MonoBehaviour {
	private Puppet pup;
	private tk2dSprite spr;

	public void OnInstantiate() {
		spr.scale = new Vector3(.25f, .25f, 1f);
		pup.Tween("tween", spr.DOSpriteScale(new Vector2(2f, 2f), .11f).SetEase(Ease.InOutSine).OnComplete(pup.Pool));
	}

	// Use this for initialization
	public void Awake() {
		spr = this.GetComponent<tk2dSprite>();
		pup = this.GetComponent<Puppet>();
	}
}
