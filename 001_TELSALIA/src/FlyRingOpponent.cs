/*
 * Ring opponent that hovers around its start position without using the base MovieClip setup. A
 * macro timer moves it to a random point about ±250 wide and -100 to 250 high every 50 to 99
 * waits. A micro timer jitters it ±30 around that point every 4 to 15 waits, and both use the
 * "tween" key. After a wait of 30, a ready Tacorazzi with pepper turns on paparazzi mode and stops
 * the macro moves. GetHit cancels all of this and flings it away spinning.
 */
using UnityEngine;
using DG.Tweening;

public class FlyRingOpponent : BasicRingOpponent {
	Vector3 startPos;
	Vector3 targetPos;
	/// <summary>
	/// Replaces the base Start entirely: no clip, stance events, zoom or time-scale sync are set up
	/// here.
	/// </summary>
	protected override void Start () {
		if(destroyed) {
			return;
		}
		inst = this;
		Tacorazzi.ready = false;
		coll = GetComponentInChildren<FakeCollider>();
		colIdentity = "opponent";
		curStance = "open";
		startPos = transform.position;
		// Starts targetPos at startPos, so micro jitter has a centre before the first macro move.
		targetPos = startPos;
		transform.position = startPos + new Vector3(Random.Range(-250,250), Random.Range(-100,250), 0);
		pup.WaitToDo(delegate() {
			if(SaveObject.Get<Progress>().paparazziPepper > 0 && Tacorazzi.ready) {
				MainChar.instance.isPaparazzi = true;
				GameMaster.caller.Call("UseTacorazzi");
				pup.CancelWaitToDo("macro");
			}
		}, 30);
		ChangeTargetMacro();
		ChangeTargetMicro();
	}
	private void ChangeTargetMacro() {
		targetPos = startPos + new Vector3(Random.Range(-250,250), Random.Range(-100,250), 0);
		pup.Tween("tween", transform.DOMove(targetPos, Random.Range(0.15f,0.3f)).SetEase(Ease.InOutQuad));
		pup.WaitToDo(ChangeTargetMacro, Random.Range(50,100), "macro");
	}
	private void ChangeTargetMicro() {
		Vector3 targetMicroPos = targetPos + new Vector3(Random.Range(-30,30), Random.Range(-30,30), 0);
		pup.Tween("tween", transform.DOMove(targetMicroPos, Random.Range(0.15f,0.3f)).SetEase(Ease.InOutQuad));
		pup.WaitToDo(ChangeTargetMicro, Random.Range(4,16), "micro");
	}
	public override void GetHit() {
		Vector3 oldPos = coll.transform.position;
		pup.CancelWaitToDo("micro");
		pup.CancelWaitToDo("macro");
		pup.CancelTween("tween");
		GetComponent<tk2dSpriteAnimator>().Play("hurt");
		pup.Tween("tween2", transform.DORotate(new Vector3(0,0,179), 0.3f));
		AudioController.Play("BB3_SFX_Wizard_Hit");
		pup.Tween("tween", transform.DOMove(transform.position + new Vector3(5000,1200,0), 0.42f).SetEase(Ease.OutQuad));
	}
}
