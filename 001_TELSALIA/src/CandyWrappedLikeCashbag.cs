/*
 * A CashBag variant that plays a popup sound on spawn. It flies to a randomised point near posToGo
 * while spinning one turn. After 0.65 s it scales to 0.6, then spawns a notification candy and
 * pools itself.
 */
using UnityEngine;
using DG.Tweening;

public class CandyWrappedLikeCashbag : CashBag {
	protected override void OnInstantiate() {
		base.OnInstantiate();
		AudioController.Play("BB3_SFX_Piniata_Popup");
	}

	public override void Go() {
		transform.parent = GameHelper.instance.camera.transform;
		Vector3 pr = (Vector3)posToGo;
		pr.x += Random.Range(-100, 100);
		pr.y += Random.Range(-100, 100);
		pr.z = 300f;
		pup.Tween("WhiteFlash", trans.DOScale(new Vector3(0.6f, 0.6f, 1f), 0.3f).SetEase(Ease.OutQuad).SetDelay(0.65f).OnComplete(PopMe));
		pup.Tween("MoveCenter", trans.DOLocalMove(pr, 0.7f, false).SetEase(Ease.OutBack, 2.1f), (transform).DORotate(new Vector3(0f, 0f, -360f), 0.7f, RotateMode.LocalAxisAdd));

		// After a delay of 40 it stops answering "aBagThere"; if no other listener still answers,
		// the play is allowed to finish.
		GameMaster.allPlaysPuppet.WaitToDo(()=> {
			GameMaster.caller.CancelListenEcho("aBagThere", onBagThere);
			if(GameMaster.caller.Echo<bool>("aBagThere").Length == 0) {
				GameHelper.instance.canFinish = true;
				GameMaster.caller.Call("canFinish");
			}
		}, 40);
	}

	protected override void PopMe() {
		GameObject go = Puppet.instantiate("ui/notificationCandy", trans.position);
		NotificationStar ns = go.GetComponent<NotificationStar>();
		ns.TranslateToInterfaceCam();

		PopMe3();
	}

	protected override void PopMe2() {
		
	}

	protected void PopMe3() {
			poolMe();
	}
}
