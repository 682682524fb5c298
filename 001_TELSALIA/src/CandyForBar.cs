/*
 * Animates one candy sprite. From a fixed local start point it flies about 180 units left, with a
 * random offset of up to 30 on each axis, while spinning and growing to scale 2. It then dives
 * back to the start point and shrinks to 1, after which Go3 runs the callback given to Go and
 * destroys the object.
 */
using UnityEngine;
using DG.Tweening;

public class CandyForBar : MonoBehaviour {

	Vector3 startPoint = new Vector3(-305.0615f, -77.9f, 0.1f);
	System.Action actionFinish;

	internal void Go(System.Action actionFinish) {
		this.actionFinish = actionFinish;
		transform.localPosition = startPoint;
		transform.rotation = Quaternion.Euler(0f, 0f, -270f);
		transform.DORotate(new Vector3(0f, 0f, -135f), 0.35f).SetEase(Ease.OutQuad);
		transform.DOLocalMove(startPoint + new Vector3(-180f, 0f, 0f) + new Vector3(Random.Range(-30, 30), Random.Range(-30, 30), 0f), 0.35f).SetEase(Ease.OutQuint).OnComplete(Go2);
		transform.DOScale(2f, 0.4f).SetEase(Ease.OutBack);
	}

	private void Go2() {
		transform.DOLocalMove(startPoint + new Vector3(0f, 0f, -10f), 0.25f).SetEase(Ease.InQuint).OnComplete(Go3);
		transform.DORotate(new Vector3(0f, 0f, 0f), 0.2f).SetEase(Ease.InQuad);
		transform.DOScale(1f, 0.2f).SetEase(Ease.InQuart).SetDelay(0.05f);
	}

	private void Go3() {
		actionFinish();
		Destroy(gameObject);
	}
}
