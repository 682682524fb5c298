using UnityEngine;
using DG.Tweening;

/// <summary>
/// The little bomb shown on a full stomp puck while a stomp in a door is possible: it pops in after
/// a wait and bursts when the puck is spent.
/// </summary>
public class BombForCakesplosion : MonoBehaviour {
	public void appear(int wait) {
		Puppet pup = GetComponent<Puppet>();
		transform.localScale = Vector3.zero;
		pup.WaitToDo(() => pup.Tween("bomb", transform.DOScale(1f, 0.25f).SetEase(Ease.OutBack)), wait, "appear");
	}

	public void GoExplode() {
		Puppet pup = GetComponent<Puppet>();
		AudioController.Play("BB3_SFX_Bomb_Squash");
		pup.Tween("bomb", transform.DOScale(2f, 0.15f).SetEase(Ease.OutQuad).OnComplete(pup.Pool));
	}
}
