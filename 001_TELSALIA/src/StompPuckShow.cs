/*
 * A CashBag variant that spins toward a point in camera space, then flies off and reports
 * giveStomp. Go reparents it to the camera and tweens it to posToGo plus a random offset, and on
 * arrival PopMe2 starts a 0.3 s move and a 0.3 s shrink. The move ends by pooling and calling
 * MainChar.sompHudFeedback, and the shrink ends in PopMe3, which calls poolMe.
 */
using UnityEngine;
using DG.Tweening;

public class StompPuckShow : CashBag {
	
	public float	giveStomp;
	
	protected override void PopMe2() {
		transform.localScale = new Vector3(1f,1f,1f);
		spr.color = new Color(0f,0f,0f,1f);
		
		pup.Tween("tween", transform.DOLocalMove(new Vector3(-1000f, 200f, 10),0.3f).OnComplete(fajitaAtDestination).SetEase(Ease.InSine));
		
		
		pup.Tween("ScaleDown", trans.DOScale(new Vector3(0.5f,0.5f,1f), 0.3f).SetEase(Ease.InBack, 5f).OnComplete(PopMe3));
		// After a wait of 40, stops listening for aBagThere, and if no echo answers, sets
		// canFinish and calls canFinish.
		GameMaster.allPlaysPuppet.WaitToDo(delegate {
			GameMaster.caller.CancelListenEcho("aBagThere", onBagThere);
			if (!GameMaster.caller.Echo("aBagThere")) {
				GameHelper.instance.canFinish = true;
				GameMaster.caller.Call("canFinish");
			}
		},40, null, UpdatePhase.Update);
		
		
		
	}


	void fajitaAtDestination() {
		pup.Pool();
		MainChar.instance.sompHudFeedback(giveStomp);
	}
	
	
	public override void Go() {
		transform.parent = GameHelper.instance.camera.transform;
		
		Vector3 goTargetPos = posToGo;
		// Random.Range with ints excludes the maximum, so each offset falls between -100 and 99.
		goTargetPos.x += Random.Range(-100,100);
		goTargetPos.y += Random.Range(-100,100);
		goTargetPos.z = 300;
		
		
		pup.Tween("MoveCenter", 
		          trans.DOLocalMove(goTargetPos,0.7f).SetEase(Ease.OutBack, 2.1f).OnComplete(PopMe2),
		          transform.DORotate(new Vector3(0f,0f,-560f), 1f, RotateMode.FastBeyond360)
		);
	}
	
	
	protected void PopMe3() {
		poolMe();
	}
	
}
