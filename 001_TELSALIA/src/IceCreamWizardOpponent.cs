/*
 * Ring wizard that moves to a random spot near its start each time it appears. Its collider is
 * switched off on disappear and back on at normal stance.
 */
using UnityEngine;
using DG.Tweening;

public class IceCreamWizardOpponent : BasicRingOpponent {
	Vector3 startPos;
	protected override void Start () {
		// Must be recorded before base.Start, which registers the clip events.
		startPos = transform.position;
		base.Start();
		clip.Listen("appear", OnAppear);
		clip.Listen("disappear", OnDisappear);
		OnAppear();
	}
	void OnDisappear() {
		coll.enabled = false;
	}
	protected override void OnNormal() {
		coll.enabled = true;
		base.OnNormal();
	}
	void OnAppear() {
		transform.position = startPos + new Vector3(Random.Range(-250,250), Random.Range(-100,250), 0);
	}
}
